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
        public SceneObject(Type[] components) { Components = components; }
        public SceneObject With(params SceneObject[] children) { Children = Children.Concat(children).ToArray(); return this; }
        public readonly Dictionary<string, object> Fields = new Dictionary<string, object>();
        public SceneObject Set(string field, object value) { Fields[field] = value; return this; }
    }

    public static class Scenes
    {
        public const string Boot = "Boot";
        static SceneObject O(params Type[] components) => new SceneObject(components);
        static SceneObject[] Each(params Type[] components) => Array.ConvertAll(components, c => O(c));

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
            ["SingleplayerAttack"] = new[]
            {
                O(typeof(Camera)), O(typeof(SingleplayerController)), O(typeof(Grid), typeof(Apex.WorldGeometry.GridComponent)).Set("gridSize", new Vector2(40, 40)), O(typeof(AttackUnitPlacement)), O(typeof(BuildingPool)), O(typeof(PopupHudRoot)),
            },
            ["EeafTest"] = new[] { O(typeof(mainTestPlugin)) },
        };
    }
}
