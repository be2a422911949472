// The player's resources and counted assets (costs, storages, producers, rewards).
public enum ResourceType {
	Gold,
	Elixir,
	DarkElixir,
	Gems,
	Builders,
	Troops,
	RevivePotions
}
