// A scene controller that tells how many troops of a kind the player sent into the battle.
public interface IBattleResultSource
{
	int GetSpawnedTroops(UnitDefinition unitDefinition);
}
