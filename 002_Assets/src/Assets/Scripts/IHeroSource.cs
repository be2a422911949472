// Where the map editor adds and removes heroes (the player's Game or the edited Map).
public interface IHeroSource {
	void AddHero(HeroInstance hero);
	/// <summary>
	/// Heroes are removed by uniqueId, not by the instance itself.
	/// </summary>
	void RemoveHero(int uniqueId);
}
