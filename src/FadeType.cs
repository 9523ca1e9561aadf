public enum FadeType
{
	DISAPPEAR,
	APPEAR
}
