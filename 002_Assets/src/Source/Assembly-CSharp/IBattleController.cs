// The running battle as the game and the battle screens read it (Game.instance.battleController).
public interface IBattleController
{
	float timeLeft { get; }
	int starRating { get; }
	OBREZA.BattleMode mode { get; }
	float availableGold { get; }
	float availableElixir { get; }
	float availableDarkElixir { get; }
	float totalGold { get; }
	float totalElixir { get; }
	float totalDarkElixir { get; }
	OBREZA.TroopValuePair[] spawnedTroops { get; }
	OBREZA.HeroValuePair[] spawnedHeroes { get; }
}
