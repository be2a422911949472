// Where the village panels read the shown player's name, clan, trophies and resources (the player's Game or a battle's defender).
public interface IVillageInfoSource {
	string playerDisplayName { get; }
	string playerClanName { get; }
	string playerClanIconSpriteName { get; }
	int trophies { get; }
	/// <summary>
	/// The weekly event battle returns zero for any type other than gold, elixir or dark elixir.
	/// </summary>
	float GetResource(ResourceType resourceType);
	float GetResourceMax(ResourceType resourceType);
}
