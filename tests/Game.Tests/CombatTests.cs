// Combat in the battle scene (SingleplayerAttack on a test map): troops, defenses, traps, hero skills, boss tower.
using System.IO;
using System.Linq;
using OBREZA;
using PathologicalGames;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Each test loads SingleplayerAttack on a map file written here, runs simulated seconds, then
    /// checks health, targeting or recorded hits. Troops come either from the tray or straight from
    /// their prefabs.
    /// </summary>
    public class CombatTests : PlayerTest
    {
        /// <summary>
        /// Builds one armed, level 1 map object at grid tile (x, y). BossTowerUsesItsSkills swaps
        /// its empty metadata and properties by text replacement, so that exact spelling must stay.
        /// </summary>
        static string At(string id, int x, int y) => "{\"idString\":\"" + id + "\",\"level\":1,\"x\":" + x + ",\"y\":" + y + ",\"state\":\"armed\",\"metadata\":{},\"properties\":[]}";

        /// <summary>
        /// The map's metadata overrides the tray with 2 buna, the only unit Tray can drop.
        /// singleplayerMap 0 plus testMap point the controller at this file, and five frames follow
        /// before the test acts.
        /// </summary>
        void Battle(params string[] mapObjects)
        {
            var map = Path.Combine(DataFolder, "map.json");
            File.WriteAllText(map, "{\"width\":40,\"height\":40,\"mapObjects\":[" + string.Join(",", mapObjects) + "],\"metadata\":{\"troopOverride\":\"true\",\"buna\":\"2\"},\"heroes\":[]}");
            Run("set GameConfig singleplayerMap 0", "scene SingleplayerAttack", "set SingleplayerController testMap " + map, "frames 5");
        }

        // As AttackUnitPlacement drops a troop: the unit's prefab from the UnitDatabase, on the player's layer.
        static Character Place(string unitId, float x, float z)
        {
            // Bypasses the tray, so no buna are used up and any unit id in the UnitDatabase can be
            // placed.
            var go = (GameObject)Object.Instantiate(UnitDatabase.instance.GetUnitById(unitId).prefab, new Vector3(x, 0, z), Quaternion.identity);
            // The layer marks the unit as an attacker. DefendingHeroesMagicBallKnocksATroopBack
            // moves a hero to the enemy layer to make it a defender instead.
            NGUITools.SetLayer(go, GameConfig.PlayerUnitLayer);
            return go.GetComponent<Character>();
        }

        // Drops the map's buna from the tray at world (x, z): the camera looks down on the grid's centre, 18 pixels a tile.
        Character Tray(float x, float z)
        {
            // Example: Tray(18, 23) touches (604, 414), since 640 + (18 - 20) * 18 = 604 and 360 +
            // (23 - 20) * 18 = 414. Invariant formatting keeps the decimal point in fractional
            // pixels under any culture.
            Run("click Troops/T000", System.FormattableString.Invariant($"touch {640 + (x - 20) * 18} {360 + (z - 20) * 18}"));
            // The dropped troop is taken to be the newest Character, so nothing else may spawn
            // between the touch and this call.
            return Character.AllInstances.Last();
        }

        /// <summary>
        /// First throws when no building on the map has that id.
        /// </summary>
        static Health Building(string id) => Object.FindObjectsOfType<GridObject>().First(g => g.unitDefinition.idString == id).GetComponent<Health>();

        [Fact]
        public void TroopWalksToTheNearestTargetAndDestroysIt()
        {
            // The troop at (10, 10) is nearer the mine at (18, 18) than the hut at (34, 34). The
            // untouched hut shows the troop picked the mine.
            Battle(At("gold_mine", 18, 18), At("builders_hut", 34, 34));
            var troop = Place("matutake", 10, 10);
            Run("wait 8");
            Health mine = Building("gold_mine"), hut = Building("builders_hut");
            Assert.True(mine.dead);
            Assert.Equal(hut.maxHitpoints, hut.hitpoints);
            Assert.False(mine.GetComponent<Targetable>().isTargetable);
            // Tile (19, 19) lies inside the mine's footprint from (18, 18), and a destroyed
            // building must free its grid cells.
            Assert.Null(Grid.instance.objectAtPosition(new Vector2(19, 19)));
            Assert.InRange(Vector3.Distance(troop.transform.position, mine.transform.position), 0f, 3f);
        }

        [Fact]
        public void CannonShootsGroundTroopsInRangeUntilTheyDie()
        {
            Battle(At("turret", 14, 18), At("crossbow", 30, 2), At("wizard_tower", 2, 2), At("tesla", 2, 34));
            // Each eri sits beside one defense, while far at (38, 38) is out of every range. The
            // troop beside the turret is made flying to show the turret ignores air units.
            Character near = Tray(18, 23), far = Tray(38, 38), air = Place("eri", 12, 22), byBow = Place("eri", 32, 9), byWizard = Place("eri", 8, 8), byTesla = Place("eri", 5, 33);
            air.flying = true;
            Run("wait 2");
            // The lower bound of 1 means a target killed within the first 2 seconds fails too;
            // each must be hurt yet alive.
            Assert.InRange(near.health.hitpoints, 1f, near.health.maxHitpoints - 1f);
            Assert.InRange(byBow.health.hitpoints, 1f, byBow.health.maxHitpoints - 60f); // the crossbow's bolts
            Assert.InRange(byWizard.health.hitpoints, 1f, byWizard.health.maxHitpoints - 11f); // the wizard tower's splash
            Assert.InRange(byTesla.health.hitpoints, 1f, byTesla.health.maxHitpoints - 34f); // the hidden tesla's shots
            Assert.Equal(far.health.maxHitpoints, far.health.hitpoints);
            Assert.Equal(air.health.maxHitpoints, air.health.hitpoints);
            Run("wait 4");
            // Unity's overloaded == makes a destroyed object compare equal to null, so the turret
            // must have killed near within 6 seconds.
            Assert.True(near == null);
            Assert.DoesNotContain(near, Character.AllInstances);
            Assert.Equal(air.health.maxHitpoints, air.health.hitpoints);
        }

        [Fact]
        public void TrapGoesOffWhenATroopStepsIn()
        {
            // The trap at (14, 14) lies on the straight path from the troop at (10, 10) to the
            // mine at (18, 18).
            Battle(At("gold_mine", 18, 18), At("bomb_trap", 14, 14));
            var troop = Tray(10, 10);
            var trap = Object.FindObjectOfType<Trap>();
            Run("wait 1");
            // Untriggered after 1 second but triggered by 3 seconds pins when the troop reaches
            // the trap.
            Assert.False(trap.isTriggered);
            Run("wait 2");
            Assert.True(trap.isTriggered);
            Assert.Equal(troop.health.maxHitpoints - 20, troop.health.hitpoints);
        }

        // As AttackUnitPlacement drops a hero: its hero prefab, given the hero it stands for.
        static Hero PlaceHero(string characterId, float x, float z)
        {
            // Unlike Place, a hero comes from the single Hero resource rather than a unit prefab.
            var hero = (Hero)Object.Instantiate(Resources.Load<Hero>("Hero"), new Vector3(x, 0, z), Quaternion.identity);
            NGUITools.SetLayer(hero.gameObject, GameConfig.PlayerUnitLayer);
            // Assigning hero tells the generic prefab which character it is, at level 1.
            hero.hero = new HeroInstance { characterId = characterId, level = 1, uniqueId = 1 };
            return hero;
        }

        [Fact]
        public void HeroActiveAndPassiveSkillsTakeEffect()
        {
            Battle(At("town_hall", 18, 18));
            var hero = PlaceHero("shiitake", 16, 16);
            var hits = new System.Collections.Generic.List<float>();
            // Damage to the town hall is recorded in order so the first, second and late hits can
            // be compared.
            Building("town_hall").OnDamaged += (h, d) => hits.Add(d);
            Run("frames 1", "click Hero(Clone)/ActivateSkill", "wait 6");
            // The third argument is precision: values are compared to three decimal places.
            Assert.Equal(18f, hits[0], 3);
            Assert.Equal(12f, hits[1], 3);
            Run("wait 30");
            Assert.Equal(12.36f, hits.Last(), 3);
        }

        [Fact]
        public void HealerHeroHealsAWoundedTroop()
        {
            Battle();
            var troop = Place("maitake", 16, 16);
            var hero = PlaceHero("kinugasa", 10, 10);
            Run("frames 1");
            // The damage is dealt after a frame has run, so the troop starts wounded by exactly
            // 50.
            troop.health.Damage(50);
            Run("wait 3.5");
            // Exactly one heal of the hero's attackPower is expected: max - 50 + attackPower.
            // Either no heal or a second one within 3.5 seconds fails.
            Assert.Equal(troop.health.maxHitpoints - 50 + hero.character.attackPower, troop.health.hitpoints, 3);
        }

        [Fact]
        public void BossTowerUsesItsSkills()
        {
            // Replace swaps At's empty metadata and properties for the boss's hero, skill name and
            // a multiplier of 1. If At's text changed, Replace would match nothing and the tower
            // would get none of them.
            Battle(At("boss_tower", 18, 18).Replace("\"metadata\":{},\"properties\":[]",
                "\"metadata\":{\"heroId\":\"shiitake\",\"skillName\":\"boss_zenmetsu\"},\"properties\":[{\"key\":\"skillRequirementMultiplier\",\"value\":1}]"));
            var troop = Place("eri", 12, 12);
            var hits = new System.Collections.Generic.List<float>();
            troop.health.OnDamaged += (h, d) => hits.Add(d);
            Run("wait 5");
            // The hits must include one of half the troop's max hitpoints and one of 40.
            Assert.Contains(troop.health.maxHitpoints * 0.5f, hits);
            Assert.Contains(40f, hits);
        }

        [Fact]
        public void DefendingHeroesMagicBallKnocksATroopBack()
        {
            Battle();
            var troop = Place("buna", 16, 10);
            var hero = PlaceHero("benitengu", 10, 10);
            NGUITools.SetLayer(hero.gameObject, GameConfig.EnemyUnitLayer); // defending, as HeroAltar.ShowHero sets it
            Vector3? hit = null;
            // ??= keeps only the position at the first damage.
            troop.health.OnDamaged += (h, d) => hit ??= troop.transform.position;
            // Runs single frames, up to 100, until the first hit. If none comes, hit.Value below
            // throws.
            for (int i = 0; i < 100 && hit == null; i++) Run("frames 1");
            Run("wait 0.3");
            // In the 0.3 seconds after the hit, the troop must move 0.5 to 1 units further from
            // the hero.
            Assert.InRange(Vector3.Distance(troop.transform.position, hero.transform.position) - Vector3.Distance(hit.Value, hero.transform.position), 0.5f, 1f);
        }

        [Fact]
        public void AirDefenseShootsTheFlyingTroopNotTheGroundOne()
        {
            Battle(At("air_defense", 14, 18));
            Character owl = Place("hukuro", 18, 24), ground = Place("buna", 12, 23);
            Run("wait 1");
            // The owl must be destroyed within a second while the ground buna beside the air
            // defense is untouched.
            Assert.True(owl == null);
            Assert.Equal(ground.health.maxHitpoints, ground.health.hitpoints);
        }

        [Fact]
        public void MortarShellsTroopsInRangeButNotTooClose()
        {
            Battle(At("mortar", 14, 18));
            // near at (16.5, 19.5) is about 2.9 units from tile (14, 18), and far at (22, 26) is
            // about 11.3.
            Character near = Place("eri", 16.5f, 19.5f), far = Place("eri", 22, 26);
            Run("wait 2");
            // Exactly one 40 point shell reaches the far troop in 2 seconds, and none the near
            // one.
            Assert.Equal(far.health.maxHitpoints - 40, far.health.hitpoints);
            Assert.Equal(near.health.maxHitpoints, near.health.hitpoints);
        }
    }
}
