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
            ["TutorialIntro"] = new[] { O(typeof(TutorialIntroController)).With(O(typeof(SetPlayerInfoPanel)).Then(TutorialRegistration)) },
            ["Main"] = new[]
            {
                O(typeof(OBREZA.Cheater)),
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
            ["OtherVillage"] = new[]
            {
                O(typeof(Camera), typeof(CameraPan)), O(typeof(OtherVillageSceneController)), O(typeof(Grid)), O(typeof(GridCursor)),
                O(typeof(PopupHudRoot)), O(typeof(BuildingPool)),
            },
            ["OtherVillageGui"] = new[] { O(typeof(OBREZA.UI.OtherVillageGui)) },
            ["MapEditor"] = new[]
            {
                O(typeof(Camera), typeof(CameraPan)).Then(LooksAtTheMap), O(typeof(OBREZA.MapEditorController)),
                O(typeof(Grid), typeof(BoxCollider)).Then(go => { go.GetComponent<Grid>().gridSize = new Vector2(40, 40); var c = go.GetComponent<BoxCollider>(); c.center = new Vector3(20, 0, 20); c.size = new Vector3(40, 0, 40); }),
                O(typeof(GridCursor)),
                O(typeof(PopupHudRoot)), O(typeof(BuildingPool)),
            },
            ["MapEditorGui"] = new[]
            {
                O(typeof(OBREZA.MapEditorGuiController)).With(Each(typeof(OBREZA.MapName), typeof(OBREZA.NPCSettings)))
                    .With(O(typeof(OBREZA.Tray)).Then(go => go.transform.Find("firstItem").gameObject.SetActive(true)))
                    .With(TroopCounter("armyTroops", false), TroopCounter("armyHouseTroops", true)),
                O(typeof(FramesPerSecondLabel), typeof(UILabel)), O(typeof(HPSliderWidget), typeof(TweenAlpha)),
            },
            ["EeafTest"] = new[] { O(typeof(mainTestPlugin)) },
            ["SingleplayerAttack"] = new[] { O(typeof(SingleplayerController)) },
            ["BattleReplay"] = new[] { O(typeof(BattleReplayController)) },
        };

        // The intro's own registration panel, in its tutorial mode, is the one its controller shows.
        static void TutorialRegistration(GameObject go)
        {
            var panel = go.GetComponent<SetPlayerInfoPanel>();
            typeof(SetPlayerInfoPanel).GetField("tutorial", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(panel, true);
            go.transform.parent.GetComponent<TutorialIntroController>().playerInfoPanel = panel;
        }

        // The scene's camera looks down on the middle of the 40 by 40 map and shows it whole.
        static void LooksAtTheMap(GameObject go)
        {
            go.transform.rotation = Quaternion.Euler(30f, 45f, 0f);
            go.transform.position = new Vector3(20, 0, 20) - go.transform.forward * 50f;
            go.GetComponent<Camera>().orthographicSize = 20f;
            var pan = go.GetComponent<CameraPan>();
            pan.minPosition = go.transform.position - new Vector3(20, 0, 20);
            pan.maxPosition = go.transform.position + new Vector3(20, 0, 20);
        }

        // A troop counter of the map editor, as its inspector sets it: the troop it counts, for the map's army or the selected army house.
        static SceneObject TroopCounter(string name, bool armyHouse) => O(typeof(OBREZA.MapEditTroopCounter)).Then(go =>
            { go.name = name; var c = go.GetComponent<OBREZA.MapEditTroopCounter>(); c.unitId = "buna"; c.isSetTroopForEnemyArmyHouse = armyHouse; });
    }
}
