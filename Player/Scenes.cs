// The scene table: each scene of the game and the game's own root objects that it holds (Unity's scene files are not
// shipped; these are the objects the code looks up, finds or reaches through `instance`). An object carries the listed
// components (the first names it) and may hold children, as a loader keeps its parts under it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GamePlayer
{
    public sealed class SceneObject
    {
        public readonly Type[] Components;
        public SceneObject[] Children = new SceneObject[0];
        public string Name;
        public bool Inactive;
        public readonly Dictionary<string, object> Fields = new Dictionary<string, object>();
        public SceneObject(Type[] components) { Components = components; }
        public SceneObject Set(string field, object value) { Fields[field] = value; return this; }
        public SceneObject With(params SceneObject[] children) { Children = Children.Concat(children).ToArray(); return this; }
    }

    public static class Scenes
    {
        public const string Boot = "Boot";
        static SceneObject O(params Type[] components) => new SceneObject(components);
        static SceneObject N(string name, params Type[] components) => new SceneObject(components) { Name = name };
        static SceneObject[] Each(params Type[] components) => Array.ConvertAll(components, c => O(c));

        static SceneObject[] Battle(Type controller) => new[]
        {
            O(typeof(Camera)).Set("orthographicSize", 20f).Set("position", new Vector3(20, 30, 20)).Set("rotation", Quaternion.Euler(90, 0, 0)),
            O(controller), O(typeof(Grid)), O(typeof(AttackUnitPlacement)).With(new SceneObject(new[] { typeof(Hero), typeof(Character), typeof(Health), typeof(BoxCollider),
                typeof(Apex.Units.UnitComponent), typeof(Apex.Steering.Components.SteerForPathComponent), typeof(Apex.Steering.Components.HumanoidSpeedComponent), typeof(PathologicalGames.TargetTracker) }) { Name = "heroPrefab", Inactive = true }), O(typeof(PopupHudRoot)), O(typeof(BuildingPool)),
        };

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
                O(typeof(OBREZA.UI.Attack.AttackUI)).With(O(typeof(OBREZA.UI.Attack.Header)).Set("commonGameObjects", new[] { "resourcePlace", "progressPlace" }))
                    .With(Each(typeof(OBREZA.UI.Attack.Footer), typeof(OBREZA.UI.Attack.Progress),
                    typeof(OBREZA.UI.Attack.ProgressView), typeof(Result), typeof(OBREZA.UI.Attack.Timer))).With(O(typeof(OBREZA.UI.Attack.Troops), typeof(UIGrid))
                    .Set("unitCategories", new[] { UnitCategory.TroopTier1, UnitCategory.TroopTier2, UnitCategory.TroopTier3 })
                    .With(O(typeof(TrayHeroButton), typeof(UIToggle)).Set("group", 1), N("firstItem", typeof(OBREZA.UnitDisplay), typeof(OBREZA.TroopDisplay), typeof(UIToggle)).Set("group", 1))),
            },
            ["EeafTest"] = new[] { O(typeof(mainTestPlugin)) },
        };
    }
}
