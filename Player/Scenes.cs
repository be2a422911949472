// The scene table: each scene of the game and the game's own root objects that it holds (Unity's scene files are not
// shipped; these are the objects the code looks up, finds or reaches through `instance`). An object carries the listed
// components (its given name, a prefab part that a field or GetComponent reaches; a template
// starts inactive; else the first names it) and may hold children, as a loader keeps its parts under it.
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
        public bool Template;
        public SceneObject(Type[] components) { Components = components; }
        public SceneObject With(params SceneObject[] children) { Children = Children.Concat(children).ToArray(); return this; }
    }

    public static class Scenes
    {
        public const string Boot = "Boot";
        static SceneObject O(params Type[] components) => new SceneObject(components);
        static SceneObject N(string name, params Type[] components) => new SceneObject(components) { Name = name };
        static SceneObject T(string name, params Type[] components) => new SceneObject(components) { Name = name, Template = true };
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
                    typeof(VillagePanel), typeof(ShopPanel), typeof(GachaResultPanel), typeof(TrainingPanel),
                    typeof(OBREZA.ResearchPanel), typeof(InfoPanel), typeof(LeaguePanel), typeof(PlayerProfilePanel),
                    typeof(RankingPanel), typeof(RankingPointEventPanel), typeof(MissionPanel), typeof(MailPanel), typeof(EventPanel),
                    typeof(VillageAttackedMessagesPanel), typeof(ClanPanel), typeof(BattlePanel)))
                    .With(O(typeof(HeroSynthPanel)).With(N("heroStatus", typeof(HeroStatusWidget))))
                    .With(O(typeof(LeaderPanel)).With(N("currentHeroItem", typeof(WidgetHeroItem)), N("newHeroItem", typeof(WidgetHeroItem)),
                        N("itemGrid", typeof(UIGrid)).With(O(typeof(WidgetHeroItem)))))
                    .With(O(typeof(HeroPanel)).With(N("currentHeroCard", typeof(WidgetHeroCard), typeof(UIButton)).With(N("skillDetail", typeof(SkillDetailWidget))), T("cardPrefab", typeof(WidgetHeroCard), typeof(UIButton))))
                    .With(O(typeof(ZukanPanel)).With(T("widget_ZukanEntry", typeof(Widget_ZukanEntry))), O(typeof(HeroDetailsPanel)).With(N("heroImage", typeof(UI2DSprite), typeof(UIButton)))
                        .With(Array.ConvertAll(new[] { "hpStatusBar", "attackStatusBar", "specialDamageBar", "reviveTimeBar" }, n => N(n, typeof(StatusBarWidget), typeof(UIProgressBar)))))
                    .With(O(typeof(GachaPanel)).With(N("dailyPanel", typeof(UIPanel), typeof(TweenAlpha), typeof(GachaDailyPanel)),
                        N("premiumPanel", typeof(UIPanel), typeof(TweenAlpha), typeof(GachaPremiumPanel)), N("exchangePanel", typeof(UIPanel)).With(O(typeof(Widget_GachaExchangeEntry))))),
                O(typeof(ContextWidget), typeof(UIWidget), typeof(UIGrid), typeof(TweenAlpha)),
            },
            ["EeafTest"] = new[] { O(typeof(mainTestPlugin)) },
        };
    }
}
