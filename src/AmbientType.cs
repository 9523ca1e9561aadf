public enum AmbientType
{
	NIGHT_1,
	NIGHT_2,
	WIND,
	RAIN,
	VOLCANO
}
