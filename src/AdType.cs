public enum AdType
{
	INTERSTICIAL,
	VIDEO,
	REWARDED
}
