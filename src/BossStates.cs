public enum BossStates
{
	IN_CLOUD,
	IDLE,
	RECOVERING,
	DAMAGING,
	DYING
}
