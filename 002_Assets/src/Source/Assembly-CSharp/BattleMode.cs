// Kind of battle a battle controller runs (the result screen is customized after it).
namespace OBREZA
{
	public enum BattleMode
	{
		None,
		Quest,
		Online,
		Raid,
		Replay
	}
}
