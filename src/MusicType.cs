public enum MusicType
{
	MainMenu,
	CommonLevel,
	BossLevel
}
