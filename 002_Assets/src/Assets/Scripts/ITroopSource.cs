// Where troop counts are read (the player's Game or the current scene's controller).
public interface ITroopSource {
	/// <summary>
	/// The weekly event battle reads counts from map metadata when troops are overridden.
	/// </summary>
	int GetTroops(UnitDefinition unitDefinition);
}
