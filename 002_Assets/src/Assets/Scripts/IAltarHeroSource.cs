// Where the heroes set on altars are read (the player's Game or the current scene's controller).
using System.Collections.Generic;

/// <summary>
/// A battle controller takes this role on Game while it is enabled.
/// </summary>
public interface IAltarHeroSource {
	HeroInstance GetHeroForAltarId(int altarId);
	List<HeroInstance> GetAltarHeroes();
}
