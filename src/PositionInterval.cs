public enum PositionInterval
{
	X,
	Y
}
