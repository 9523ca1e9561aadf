public enum LanguagesList
{
	None,
	English,
	Russian,
	Turkish,
	Japanese,
	ChineseSimplified,
	ChineseTraditional,
	Arabic
}
