// The scene table: each scene of the game and the game's own root objects that it holds (Unity's scene files are not
// shipped; these are the objects the code looks up, finds or reaches through `instance`). An object carries the listed
// components (the first names it) and may hold children, as a loader keeps its parts under it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace GamePlayer
{
    public sealed class SceneObject
    {
        public readonly Type[] Components;
        public SceneObject[] Children = new SceneObject[0];
        public string Name;
        public Action<GameObject> Setup;
        public SceneObject(Type[] components) { Components = components; }
        public SceneObject With(params SceneObject[] children) { Children = Children.Concat(children).ToArray(); return this; }
        /// <summary>Inspector values the scene file keeps for this object, set once it is built and wired.</summary>
        public SceneObject Then(Action<GameObject> setup) { Setup += setup; return this; }
    }

    public static class Scenes
    {
        public const string Boot = "Boot";
        static SceneObject O(params Type[] components) => new SceneObject(components);
        static SceneObject N(string name, params Type[] components) => new SceneObject(components) { Name = name };
        static void Grouped(GameObject go) => go.GetComponent<UIToggle>().group = 1;
        static SceneObject[] Each(params Type[] components) => Array.ConvertAll(components, c => O(c));

        // A battle scene: the camera looking down on the enemy village, the controller, the grid, the tray's placement with its hero prefab.
        static SceneObject[] Battle(Type controller) => new[]
        {
            O(typeof(Camera)).Then(go => { go.GetComponent<Camera>().orthographicSize = 20; go.transform.position = new Vector3(20, 30, 20); go.transform.rotation = Quaternion.Euler(90, 0, 0); }),
            O(controller), O(typeof(Grid)), O(typeof(AttackUnitPlacement)).With(N("heroPrefab", typeof(Hero), typeof(Character), typeof(Health), typeof(BoxCollider), typeof(Apex.Units.UnitComponent),
                typeof(Apex.Steering.Components.SteerForPathComponent), typeof(Apex.Steering.Components.HumanoidSpeedComponent), typeof(PathologicalGames.TargetTracker)).Then(go => go.SetActive(false))),
            O(typeof(PopupHudRoot)), O(typeof(BuildingPool)),
        };
        static void Put(GameObject go, Type type, string field, object value) => type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(go.GetComponent(type), value);
        static GameObject[] Children(GameObject go, params string[] names) => Array.ConvertAll(names, n => { var c = new GameObject(n); c.transform.SetParent(go.transform, false); return c; });

        public static readonly Dictionary<string, SceneObject[]> Table = new Dictionary<string, SceneObject[]>
        {
            [Boot] = new[] { O(typeof(DownloadObb)) },
            ["LoadingGui"] = new[]
            {
                O(typeof(LevelLoader)).With(Each(typeof(GameClient), typeof(GameMessageHandler), typeof(LoadingPanel), typeof(LoadTransitionPanel),
                    typeof(SetPlayerInfoPanel), typeof(AlertPanel), typeof(BusyPanel), typeof(TouchBlockerPanel), typeof(Tutorial))),
            },
            ["UseAgreement"] = new[] { O(typeof(UseAgreementController)) },
            ["TutorialIntro"] = new[] { O(typeof(TutorialIntroController)) },
            ["Main"] = new[]
            {
                O(typeof(Camera), typeof(CameraPan)), O(typeof(GameController)), O(typeof(Grid)), O(typeof(GridCursor)),
                O(typeof(PopupHudRoot)), O(typeof(BuildingPool)),
            },
            ["Gui"] = new[]
            {
                O(typeof(GuiController)).With(O(typeof(OBREZA.UI.Main.Home.HomePanel), typeof(Animation))).With(Each(typeof(HeaderPanel),
                    typeof(VillagePanel), typeof(ShopPanel), typeof(HeroPanel), typeof(HeroSynthPanel), typeof(GachaPanel), typeof(GachaResultPanel), typeof(TrainingPanel),
                    typeof(OBREZA.ResearchPanel), typeof(InfoPanel), typeof(LeaderPanel), typeof(LeaguePanel), typeof(PlayerProfilePanel),
                    typeof(RankingPanel), typeof(RankingPointEventPanel), typeof(MissionPanel), typeof(MailPanel), typeof(EventPanel),
                    typeof(VillageAttackedMessagesPanel), typeof(ClanPanel), typeof(BattlePanel))),
                O(typeof(ContextWidget), typeof(UIWidget), typeof(UIGrid), typeof(TweenAlpha)),
            },
            ["SingleplayerAttack"] = Battle(typeof(SingleplayerController)),
            ["OnlinePlayerAttack"] = Battle(typeof(OnlineBattleController)),
            ["BattleReplay"] = Battle(typeof(BattleReplayController)),
            ["RankingEventBattle"] = Battle(typeof(RankingEventBattleController)),
            ["RescueEventBattle"] = Battle(typeof(RescueEventBattleController)),
            ["WeeklyEventBattle"] = Battle(typeof(WeeklyEventBattleController)),
            ["AttackGui"] = new[]
            {
                O(typeof(OBREZA.UI.Attack.AttackUI)).With(O(typeof(OBREZA.UI.Attack.Header)).Then(go => Put(go, typeof(OBREZA.UI.Attack.Header), "commonGameObjects", Children(go, "resourcePlace", "progressPlace"))))
                    .With(Each(typeof(OBREZA.UI.Attack.Footer), typeof(OBREZA.UI.Attack.Progress), typeof(Result), typeof(OBREZA.UI.Attack.Timer)))
                    .With(O(typeof(OBREZA.UI.Attack.ProgressView)).Then(go => Put(go, typeof(OBREZA.UI.Attack.ProgressView), "ratingSprites",
                        Array.ConvertAll(Children(go, "star1", "star2", "star3"), star => star.AddComponent<UISprite>())))).With(O(typeof(OBREZA.UI.Attack.Troops), typeof(UIGrid))
                    .Then(go => Put(go, typeof(OBREZA.UI.Attack.Troops), "unitCategories", new[] { UnitCategory.TroopTier1, UnitCategory.TroopTier2, UnitCategory.TroopTier3 }))
                    .With(O(typeof(TrayHeroButton), typeof(UIToggle)).Then(Grouped), N("firstItem", typeof(OBREZA.UnitDisplay), typeof(OBREZA.TroopDisplay), typeof(UIToggle)).Then(Grouped))),
            },
            ["EeafTest"] = new[] { O(typeof(mainTestPlugin)) },
        };
    }
}
