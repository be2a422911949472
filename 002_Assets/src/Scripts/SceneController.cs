/*
 * Declares the troop count, troop level and altar-hero operations each scene controller supplies,
 * so shared code can query any active scene the same way.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class SceneController : MonoBehaviour, ITroopSource, IAltarHeroSource {
  public abstract int GetTroops(UnitDefinition unitDefinition);
  public abstract void SetTroops(UnitDefinition unitDefinition, int count);
  public abstract bool ConsumeTroops(UnitDefinition unitDefinition, int count);
  public abstract int GetTroopLevel(UnitDefinition unitDefintion);

  public abstract HeroInstance GetHeroForAltarId(int altarId);
  public abstract List<HeroInstance> GetAltarHeroes();
  public abstract bool SetHeroToAltar(int uniqueId, int altarId);
}
