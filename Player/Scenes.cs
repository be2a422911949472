// The scene table: each scene of the game and the game's own root objects that it holds (Unity's scene files are not
// shipped; these are the objects the code looks up, finds or reaches through `instance`). An object carries the listed
// components (its given name, a prefab part that a field or GetComponent reaches; a template
// starts inactive; else the first names it) and may hold children, as a loader keeps its parts under it.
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
        public Action<GameObject> Setup;
        public string Name;
        public Action<GameObject> Init; // the values the scene file holds for its components
        public bool Template;
        public SceneObject(Type[] components) { Components = components; }
        public SceneObject With(params SceneObject[] children) { Children = Children.Concat(children).ToArray(); return this; }
        /// <summary>Inspector values the scene file keeps for this object, set once it is built and wired.</summary>
        public SceneObject Then(Action<GameObject> setup) { Setup += setup; return this; }
        /// <summary>Inspector values of the scene object, set before it is wired and wakes.</summary>
        public SceneObject Set(Action<GameObject> setup) { Init += setup; return this; }
    }

    public static class Scenes
    {
        public const string Boot = "Boot";
        static SceneObject O(params Type[] components) => new SceneObject(components);
        static SceneObject N(string name, params Type[] components) => new SceneObject(components) { Name = name };
        // One button of that kind per troop of the shipped data, named after the troop it shows.
        static readonly string[] TroopIds = UnitDatabase.instance.GetUnitIdsForType(UnitType.Troop);
        static SceneObject[] Troops(params Type[] button) => Array.ConvertAll(TroopIds, id => new SceneObject(button)
            { Name = id, Init = go => Put(go, button[0], "troopId", id) });
        static SceneObject T(string name, params Type[] components) => new SceneObject(components) { Name = name, Template = true };
        static void Grouped(GameObject go) => go.GetComponent<UIToggle>().group = 1;
        static SceneObject[] Each(params Type[] components) => Array.ConvertAll(components, c => O(c));
        static SceneObject[] Named(string[] names, params Type[] components) => Array.ConvertAll(names, n => N(n, components));

        // A battle scene: the camera looking down on the enemy village, the controller, the grid, the tray's placement with its hero prefab (the shipped one).
        static SceneObject[] Battle(Type controller) => new[]
        {
            O(typeof(Camera)).Then(go => { go.GetComponent<Camera>().orthographicSize = 20; go.transform.position = new Vector3(20, 30, 20); go.transform.rotation = Quaternion.Euler(90, 0, 0); }),
            O(controller), O(typeof(Grid), typeof(Apex.WorldGeometry.GridComponent)).Set(go => go.GetComponent<Grid>().gridSize = new Vector2(40, 40)), O(typeof(AttackUnitPlacement)).Set(go => Put(go, typeof(AttackUnitPlacement), "heroPrefab", Resources.Load<Hero>("Hero"))),
            O(typeof(PopupHudRoot)), O(typeof(BuildingPool)),
        };
        static void Put(GameObject go, Type type, string field, object value) => type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(go.GetComponent(type), value);
        static GameObject[] Children(GameObject go, params string[] names) => Array.ConvertAll(names, n => { var c = new GameObject(n); c.transform.SetParent(go.transform, false); return c; });
        static UISprite[] Sprites(GameObject go, params string[] names) => Array.ConvertAll(Children(go, names), c => c.AddComponent<UISprite>());

        // A mission list as its prefab holds it: the grid, and the entry template with its three level sprites (SetInfo lights the first level - 1).
        static readonly string[] Levels = { "level1", "level2", "level3" };
        static SceneObject[] MissionList() => new[] { N("grid", typeof(UIGrid)), T("widget_MissionEntry", typeof(Widget_MissionEntry))
            .With(Named(Levels, typeof(UISprite))).With(N("rewardContents").With(N("awardButton", typeof(UIButton))))
            .Then(go => go.GetComponent<Widget_MissionEntry>().activeLevel = Array.ConvertAll(Levels, n => go.transform.Find(n).gameObject))
            .Then(Links<Widget_MissionEntry>("onClick", "rewardContents/awardButton", "GetAward")) };

        // A ranking's three top entries, the children prefix1..3.
        static Widget_RankEntry[] TopThree(GameObject go, string prefix) => Array.ConvertAll(new[] { 1, 2, 3 }, i => go.transform.Find(prefix + i).GetComponent<Widget_RankEntry>());

        public static readonly Dictionary<string, SceneObject[]> Table = new Dictionary<string, SceneObject[]>
        {
            [Boot] = new[] { O(typeof(DownloadObb)) },
            ["LoadingGui"] = new[]
            {
                O(typeof(LevelLoader)).With(Each(typeof(GameClient), typeof(GameMessageHandler), typeof(LoadingPanel), typeof(LoadTransitionPanel),
                    typeof(SetPlayerInfoPanel), typeof(AlertPanel), typeof(BusyPanel), typeof(TouchBlockerPanel), typeof(Tutorial), typeof(EELineController))),
            },
            ["UseAgreement"] = new[] { O(typeof(UseAgreementController)) },
            ["TutorialIntro"] = new[] { O(typeof(TutorialIntroController)).With(O(typeof(SetPlayerInfoPanel)).Then(TutorialRegistration)) },
            ["Main"] = new[]
            {
                O(typeof(OBREZA.Cheater)),
                VillageCamera(45, -45, 10, 40), // the angle FaceCamera and GridObject turn the sprites to
                O(typeof(GameController)), O(typeof(Grid)).Set(go => go.GetComponent<Grid>().gridSize = new Vector2(40, 40)), O(typeof(GridCursor)),
                O(typeof(PopupHudRoot)), O(typeof(BuildingPool)), O(typeof(PopupPurchasePanel)), O(typeof(OBREZA.InputReceiver)).With(O(typeof(Apex.Input.SelectionRectangleComponent))),
            },
            ["Gui"] = new[]
            {
                O(typeof(GuiController)).With(O(typeof(TrainingPanel)).With(N("troopButtons").With(Troops(typeof(OBREZA.UI.Main.Training.TroopButton), typeof(Animation), typeof(BoxCollider))),
                        N("queueGrid", typeof(UIGrid), typeof(Animation)).With(Named(TroopIds.Select((id, i) => "queueItem" + (i + 1)).ToArray(), typeof(TroopQueueItemView)))) // a slot per kind of troop queued
                        .Then(go => Put(go, typeof(TrainingPanel), "queueItems", go.transform.Find("queueGrid").GetComponentsInChildren<TroopQueueItemView>(true))))
                    .With(O(typeof(OBREZA.ResearchPanel)).With(Troops(typeof(OBREZA.ResearchButton)))
                        .Then(go => Put(go, typeof(OBREZA.ResearchPanel), "researchButtons", go.GetComponentsInChildren<OBREZA.ResearchButton>(true))))
                    .With(O(typeof(OBREZA.UI.Main.Home.HomePanel), typeof(Animation)), O(typeof(InfoPanel)).With(N("firstItem", typeof(OBREZA.UI.Main.Info.Property))))
                    .With(O(typeof(OptionsPanel)).Then(Links<OptionsPanel>("onChange", "soundFxToggle", "SoundFxToggleChange", "musicToggle", "MusicToggleChange")))
                    .With(O(typeof(GachaResultPanel)).With(N("gachaAnimator", typeof(Animator)).Set(GachaFlow)).Then(go => { Ranked(go, "rarity"); Ranked(go, "kinoko"); }))
                    .With(Each(typeof(HeaderPanel), typeof(VillagePanel),
                        typeof(MailPanel), typeof(EventPanel),
                        typeof(VillageAttackedMessagesPanel), typeof(BattlePanel), typeof(WeeklyEventPanel), typeof(AdventEventPanel)))
                    .With(O(typeof(ClanPanel)).With(O(typeof(ChatPanel)), T("joinInfo", typeof(WidgetClanJoinInfo)).With(N("grid", typeof(UIGrid)))))
                    .With(O(typeof(MissionPanel)).With(MissionList()))
                    .With(O(typeof(PlayerProfilePanel)).With(N("scrollView", typeof(UIScrollView), typeof(UIPanel))).With(MissionList()))
                    .With(O(typeof(RankingPanel)).With(Named(new[] { "myRankEntry", "firstEntry", "top1", "top2", "top3", "myRankingEventEntry", "rankingEventFirstEntry",
                        "eventTop1", "eventTop2", "eventTop3" }, typeof(Widget_RankEntry), typeof(UIButton)))
                        .Then(go => { var p = go.GetComponent<RankingPanel>(); p.topThree = TopThree(go, "top"); p.rankingEventTopThree = TopThree(go, "eventTop"); }))
                    .With(O(typeof(RankingPointEventPanel)).With(Named(new[] { "top1", "top2", "top3", "aroundMeTop1", "aroundMeTop2", "aroundMeTop3" }, typeof(Widget_RankEntry), typeof(UIButton)))
                        .With(T("firstEntry", typeof(Widget_RankEntry), typeof(UIButton)), T("myEntry", typeof(Widget_RankEntry), typeof(UIButton)))
                        .Then(go => { var p = go.GetComponent<RankingPointEventPanel>(); p.topThree = TopThree(go, "top"); p.aroundMeTopThree = TopThree(go, "aroundMeTop"); }))
                    .With(O(typeof(LeaguePanel)).With(N("leagueGrid", typeof(UIGrid))).With(Named(new[] { "playerLeagueEntry", "bronzeLeagueEntry", "silverLeagueEntry", "goldLeagueEntry", "eliteLeagueEntry",
                        "challengerLeagueEntry", "expertLeagueEntry" }, typeof(Widget_LeagueEntry))))
                    .With(O(typeof(ShopPanel)).With(N("firstButton", typeof(ShopButton)), N("gsItemButtonPrefab", typeof(ShopButton), typeof(UIDragScrollView)),
                        N("shieldButtonPrefab", typeof(ShopButton), typeof(UIDragScrollView)),
                        N("itemPanel", typeof(AnimatedPanel)), N("treasurePanel", typeof(AnimatedPanel)), N("shieldPanel", typeof(AnimatedPanel))))
                    .With(O(typeof(HeroSynthPanel)).With(N("heroStatus", typeof(HeroStatusWidget))))
                    .With(O(typeof(LeaderPanel)).With(N("currentHeroItem", typeof(WidgetHeroItem)), N("newHeroItem", typeof(WidgetHeroItem)),
                        N("itemGrid", typeof(UIGrid)).With(O(typeof(WidgetHeroItem)))))
                    .With(O(typeof(HeroPanel)).With(N("currentHeroCard", typeof(WidgetHeroCard), typeof(UIButton)).With(N("skillDetail", typeof(SkillDetailWidget))), T("cardPrefab", typeof(WidgetHeroCard), typeof(UIButton), typeof(BoxCollider)),
                        N("changeToggle", typeof(UIToggle)).Then(ModeToggle), N("sellToggle", typeof(UIToggle)).Then(ModeToggle)))
                    .With(O(typeof(ZukanPanel)).With(T("widget_ZukanEntry", typeof(Widget_ZukanEntry))), O(typeof(HeroDetailsPanel)).With(N("heroImage", typeof(UI2DSprite), typeof(UIButton)))
                        .With(Named(new[] { "hpStatusBar", "attackStatusBar", "specialDamageBar", "reviveTimeBar" }, typeof(StatusBarWidget), typeof(UIProgressBar))))
                    .With(O(typeof(GachaPanel)).With(N("dailyPanel", typeof(UIPanel), typeof(TweenAlpha), typeof(GachaDailyPanel)).With(N("gachaButton", typeof(UIButton))),
                        N("premiumPanel", typeof(UIPanel), typeof(TweenAlpha), typeof(GachaPremiumPanel)).With(Named(new[] { "ticketGacharuButton", "gemGacharuButton" }, typeof(UIButton))), N("exchangePanel", typeof(UIPanel)).With(O(typeof(Widget_GachaExchangeEntry), typeof(UIButton)).Then(ExchangeEntry)),
                        N("tabGrid", typeof(UIGrid)).With(Tab("dailyPanel"), Tab("premiumPanel"), Tab("exchangePanel"),
                            Tab("eventPanel").Set(go => Put(go.transform.parent.parent.gameObject, typeof(GachaPanel), "eventTab", go.GetComponent<UIToggle>()))))
                        .Then(Links<GachaPanel>("onClick", "dailyPanel/gachaButton", "DailyGacharu", "premiumPanel/ticketGacharuButton", "PremiumGacharu", "premiumPanel/gemGacharuButton", "PremiumGacharu",
                            "premiumPanel/btn_SRgacha", "SRRankTicketGacharu", "premiumPanel/btn_SSRgacha", "SSRRankTicketGacharu"))),
                O(typeof(ContextWidget), typeof(UIWidget), typeof(UIGrid), typeof(TweenAlpha)), O(typeof(DarkTonic.MasterAudio.MasterAudio), typeof(DarkTonic.MasterAudio.PlaylistController)),
            },
            ["OtherVillage"] = new[]
            {
                VillageCamera(45, -45, 10, 40), O(typeof(OtherVillageSceneController)), O(typeof(Grid)), O(typeof(GridCursor)),
                O(typeof(PopupHudRoot)), O(typeof(BuildingPool)),
            },
            ["OtherVillageGui"] = new[] { O(typeof(OBREZA.UI.OtherVillageGui)) },
            ["MapEditor"] = new[]
            {
                VillageCamera(30, 45, 20, 50), O(typeof(OBREZA.MapEditorController)),
                O(typeof(Grid), typeof(BoxCollider)).Set(go => { go.GetComponent<Grid>().gridSize = new Vector2(40, 40); var c = go.GetComponent<BoxCollider>(); c.center = new Vector3(20, 0, 20); c.size = new Vector3(40, 0, 40); }),
                O(typeof(GridCursor)),
                O(typeof(PopupHudRoot)), O(typeof(BuildingPool)),
            },
            ["MapEditorGui"] = new[]
            {
                O(typeof(OBREZA.MapEditorGuiController)).With(O(typeof(OBREZA.MapName)).Then(Links<OBREZA.MapName>("onChange", "nameInput", "OnChange")),
                        O(typeof(OBREZA.NPCSettings)).Then(Links<OBREZA.NPCSettings>("onChange", "trophiesInput", "OnTrophyCountChange", "expInput", "OnEXPChange")))
                    .With(O(typeof(OBREZA.Tray)).Then(go => go.transform.Find("firstItem").gameObject.SetActive(true)))
                    .With(TroopCounter("armyTroops", false), TroopCounter("armyHouseTroops", true)),
                O(typeof(FramesPerSecondLabel), typeof(UILabel)), O(typeof(HPSliderWidget), typeof(TweenAlpha)).Then(Links<HPSliderWidget>("onChange", "hpSlider", "SliderValueChanged")),
            },
            ["SingleplayerAttack"] = Battle(typeof(SingleplayerController)),
            ["OnlinePlayerAttack"] = Battle(typeof(OnlineBattleController)),
            ["BattleReplay"] = Battle(typeof(BattleReplayController)),
            ["RankingEventBattle"] = Battle(typeof(RankingEventBattleController)),
            ["RescueEventBattle"] = Battle(typeof(RescueEventBattleController)),
            ["WeeklyEventBattle"] = Battle(typeof(WeeklyEventBattleController)),
            ["AttackGui"] = new[]
            {
                O(typeof(OBREZA.UI.Attack.AttackUI)).With(O(typeof(OBREZA.UI.Attack.Header)).Then(go => Put(go, typeof(OBREZA.UI.Attack.Header), "commonGameObjects", Children(go, "resourcePlace", "progressPlace")))
                    .Then(go => go.transform.Find("enemyTrophies").GetComponent<UILabel>().text = "0")) // the label's text in the prefab, a number
                    .With(Each(typeof(OBREZA.UI.Attack.Footer), typeof(OBREZA.UI.Attack.Progress), typeof(Result), typeof(OBREZA.UI.Attack.Timer)))
                    .With(O(typeof(OBREZA.UI.Attack.ProgressView)).Then(go => Put(go, typeof(OBREZA.UI.Attack.ProgressView), "ratingSprites", Sprites(go, "star1", "star2", "star3")))).With(O(typeof(OBREZA.UI.Attack.Troops), typeof(UIGrid))
                    .Then(go => Put(go, typeof(OBREZA.UI.Attack.Troops), "unitCategories", new[] { UnitCategory.TroopTier1, UnitCategory.TroopTier2, UnitCategory.TroopTier3 }))
                    .With(O(typeof(TrayHeroButton), typeof(UIToggle)).Then(Grouped), N("firstItem", typeof(OBREZA.UnitDisplay), typeof(OBREZA.TroopDisplay), typeof(UIToggle)).Then(Grouped))),
            },
            ["EeafTest"] = new[] { O(typeof(mainTestPlugin)) },
            ["CampaignMap"] = new[]
            {
                O(typeof(OBREZA.UI.Quest.QuestUI)).Then(AttackButton), O(typeof(OBREZA.UI.Quest.Overlay)),
                O(typeof(OBREZA.UI.Quest.Map), typeof(OBREZA.SingleplayerMap)).With(QuestNode(1), QuestNode(2), QuestNode(3)),
            },
            ["RescueEventMap"] = new[]
            {
                O(typeof(OBREZA.UI.Quest.QuestUI)).Then(AttackButton), O(typeof(OBREZA.UI.Quest.Overlay)),
                O(typeof(OBREZA.UI.Quest.Map)).With(O(typeof(LoadEventMap), typeof(EventMap)).With(O(typeof(EventMapNode), typeof(UIToggle)).With(O(typeof(BreadcrumbTrail))).Then(Node))),
            },
        };

        // The result screen's controller: the draw starts its show, a touch on it reveals the hero, the next one dismisses it.
        static void GachaFlow(GameObject go) => go.GetComponent<Animator>().transitions = new[] { ">start>Base Layer.WaitTouchOne",
            "Base Layer.WaitTouchOne>touchDown>Base Layer.TouchDown", "Base Layer.TouchDown>touchUp>Base Layer.WaitTouchTwo", "Base Layer.WaitTouchTwo>touchUp>Base Layer.Dismiss" };

        // The result screen's sprites for each rank (N, R, SR, SSR) in its array `field`Sprites.
        static void Ranked(GameObject go, string field) =>
            Put(go, typeof(GachaResultPanel), field + "Sprites", Sprites(go, Array.ConvertAll(new[] { "N", "R", "SR", "SSR" }, rank => field + rank)));

        // A mode tab of the hero panel (change, sell): one of its own toggle group, whose change runs the panel's ToggleModeValueChanged with itself.
        static void ModeToggle(GameObject go)
        {
            var toggle = go.GetComponent<UIToggle>();
            toggle.group = 2;
            toggle.onChange.Add(new EventDelegate(go.transform.parent.GetComponent<HeroPanel>(), "ToggleModeValueChanged") { parameters = new[] { new EventDelegate.Parameter(toggle) } });
        }

        // A tab of the gacha panel: one of a toggle group, showing its panel while checked (the premium one, which the panel first shows).
        static SceneObject Tab(string panel) => N(panel.Replace("Panel", "Tab"), typeof(UIToggle), typeof(UIToggledObjects)).Then(go =>
        {
            Grouped(go);
            go.GetComponent<UIToggle>().value = panel == "premiumPanel";
            go.GetComponent<UIToggledObjects>().activate.Add(go.transform.parent.parent.Find(panel).gameObject);
        });

        // The medal exchange entry, a button that runs its Exchange, for its cost in medals.
        static void ExchangeEntry(GameObject go)
        {
            Put(go, typeof(Widget_GachaExchangeEntry), "cost", 200);
            go.GetComponent<UIButton>().onClick.Add(new EventDelegate(go.GetComponent<Widget_GachaExchangeEntry>(), "Exchange"));
        }

        // Editor-wired event links: the widget at each path under the object runs the method of its script T after it, from the
        // event list named `list` (a button's onClick; a toggle's, input's or slider's onChange).
        static Action<GameObject> Links<T>(string list, params string[] links) where T : MonoBehaviour => go =>
        {
            for (int i = 0; i < links.Length; i += 2)
            {
                var widget = go.transform.Find(links[i]).GetComponents<Component>().First(c => c.GetType().GetField(list) != null);
                ((List<EventDelegate>)widget.GetType().GetField(list).GetValue(widget)).Add(new EventDelegate(go.GetComponent<T>(), links[i + 1]));
            }
        };

        // The quest map's attack button runs the overlay's OnAttack.
        static void AttackButton(GameObject go) =>
            go.transform.Find("attackButton").GetComponent<UIButton>().onClick.Add(new EventDelegate(UnityEngine.Object.FindObjectOfType<OBREZA.UI.Quest.Overlay>(), "OnAttack"));

        // The quest map's node for scenario `index`, its sprites named as the editor's UpdateSprites left them.
        static SceneObject QuestNode(int index) => O(typeof(ScenarioNode), typeof(UIToggle)).With(O(typeof(BreadcrumbTrail)))
            .Then(go => { go.name = "Node" + index; go.GetComponent<ScenarioNode>().scenarioIndex = index; Node(go); go.GetComponent<ScenarioNode>().UpdateSprites(); });

        // A map node as its prefab holds it: its sprite for each state, three stars on its score, one of a toggle group.
        static void Node(GameObject go)
        {
            var node = go.GetComponents<MonoBehaviour>()[0].GetType();
            GameObject Child(string name) => go.transform.Find(name).gameObject;
            foreach (var state in new[] { "locked", "unlocked", "cleared" })
                Put(go, node, state + "Objects", new[] { Child(state + "Sprite") });
            Put(go, node, "stars", Sprites(Child("Score"), "star1", "star2", "star3"));
            Grouped(go);
        }

        // The intro's own registration panel, in its tutorial mode, is the one its controller shows.
        static void TutorialRegistration(GameObject go)
        {
            Put(go, typeof(SetPlayerInfoPanel), "tutorial", true);
            go.transform.parent.GetComponent<TutorialIntroController>().playerInfoPanel = go.GetComponent<SetPlayerInfoPanel>();
        }

        // The scene's orthographic camera, turned to look down on the middle (20, 0, 20) of the 40 by 40 map from that distance,
        // panning over the map.
        static SceneObject VillageCamera(float pitch, float yaw, float size, float distance) => O(typeof(Camera), typeof(CameraPan)).Set(go =>
        {
            go.transform.rotation = Quaternion.Euler(pitch, yaw, 0);
            go.transform.position = new Vector3(20, 0, 20) - go.transform.forward * distance;
            go.GetComponent<Camera>().orthographicSize = size;
            var pan = go.GetComponent<CameraPan>();
            pan.minPosition = go.transform.position - new Vector3(20, 0, 20);
            pan.maxPosition = go.transform.position + new Vector3(20, 0, 20);
        });

        // A troop counter of the map editor, as its inspector sets it: the troop it counts, for the map's army or the selected army house.
        static SceneObject TroopCounter(string name, bool armyHouse) => O(typeof(OBREZA.MapEditTroopCounter)).Then(go =>
            { go.name = name; var c = go.GetComponent<OBREZA.MapEditTroopCounter>(); c.unitId = "buna"; c.isSetTroopForEnemyArmyHouse = armyHouse; });
    }
}
