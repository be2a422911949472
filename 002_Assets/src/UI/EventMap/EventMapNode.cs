/*
 * Shows one stage node on an event map. Its state comes from the star count of its own map and of
 * the map before it, in rescue or ranking events. Start and OnEnable switch the cleared, unlocked
 * and locked objects and the star display. The context menu commands run in the editor on
 * ScenarioNode objects and on ScenarioDatabase to set up scenario chains and breadcrumbs and to
 * resize sprites.
 */
using UnityEngine;

public class EventMapNode : MonoBehaviour {


    public int mapIndex;
    public UILabel[] nameLabels;
    public GameObject[] unlockedObjects;
    public GameObject[] lockedObjects;
    public GameObject[] clearedObjects;
    public UISprite lockedSprite;
    public UISprite unlockedSprite;
    public UISprite clearedSprite;
    public UISprite[] stars;
    public GameObject Score;

    public string boss = string.Empty;
    /// <summary>
    /// Key used to look up this node's stars in the current event.
    /// </summary>
    public string mapShortCode = string.Empty;
    public string mapName = string.Empty;
    public string mapDescription = string.Empty;

    /// <summary>
    /// Map that must be fully cleared before this node unlocks. Empty means always unlocked.
    /// </summary>
    public string previousMapShortCode = string.Empty;

    /// <summary>
    /// Unlocked only when no previous map is set, or when the previous map has exactly 3 stars in
    /// the active rescue or ranking event. Outside both events, any node with a previous map reads
    /// as locked.
    /// </summary>
    public bool IsLocked {
        get
        {
            if(string.IsNullOrEmpty(previousMapShortCode)) {
                return false;
            }

            if (Game.instance.isRescueEvent)
            {
                if (Game.instance.GetRescueMapStars(previousMapShortCode) == 3)
                {
                    return false;
                }
            }
            else if(Game.instance.isRankingEvent)
            {
                if (Game.instance.GetRankingMapClearStars(previousMapShortCode) == 3)
                {
                    return false;
                }
            }

            return true;
        }        
    }

    void Start() {
        SetNameLabels();
        SetActiveObjects();
        PositionScore();
    }

    public void SetNameLabels() {
    }

    /// <summary>
    /// Refreshes the display each time the node is enabled, so the star state is current after
    /// returning to the map.
    /// </summary>
    void OnEnable() {
        SetNameLabels();
        SetActiveObjects();
    }

    /// <summary>
    /// Stars stay 0 outside rescue and ranking events. With 3 stars only the cleared objects show.
    /// Otherwise the unlocked or locked set shows according to IsLocked.
    /// </summary>
    public void SetActiveObjects() {
        int stars = 0;
        if (Game.instance.isRescueEvent)
        {
            stars = Game.instance.GetRescueMapStars(mapShortCode);            
        }
        else if (Game.instance.isRankingEvent)
        {
            stars = Game.instance.GetRankingMapClearStars(mapShortCode);
        }
               

        //クリアしてる
        if(stars == 3)
        {
            foreach (GameObject cleared in clearedObjects)
            {
                cleared.SetActive(true);
            }
            foreach (GameObject unlocked in unlockedObjects)
            {
                unlocked.SetActive(false);
            }
            foreach (GameObject locked in lockedObjects)
            {
                locked.SetActive(false);
            }

        }        
        else
        {

            foreach (GameObject cleared in clearedObjects)
            {
                cleared.SetActive(false);
            }
            foreach (GameObject unlocked in unlockedObjects)
            {
                unlocked.SetActive(!IsLocked);
            }
            foreach (GameObject locked in lockedObjects)
            {
                locked.SetActive(IsLocked);
            }
        }

        PositionScore();

        // Needs at least three star sprites. For example, 2 stars shows the Score object with the
        // first two stars.
        if (stars > 0){
            this.Score.gameObject.SetActive(true);
            this.stars[0].gameObject.SetActive(stars >= 1);
            this.stars[1].gameObject.SetActive(stars >= 2);
            this.stars[2].gameObject.SetActive(stars >= 3);
        }
        else{
            this.Score.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Refreshes the labels, objects and score position of every ScenarioNode in the scene.
    /// </summary>
    public static void UpdateAllNodes() {
        ScenarioNode[] nodes = GameObject.FindObjectsOfType<ScenarioNode>();
        foreach(ScenarioNode node in nodes) {
            node.SetNameLabels();
            node.SetActiveObjects();
            node.PositionScore();
        }
    }

    public void PositionScore() {
    }

    /// <summary>
    /// Links each scenario to the one before it in key order. Keys [10, 20, 30] make 20 require 10
    /// and 30 require 20, and the first scenario is left unchanged.
    /// </summary>
    [ContextMenu("SetAllParents")]
    public void SetAllParents() {
        int[] keys = ScenarioDatabase.instance.GetKeys();

        for(int i = 0; i < keys.Length; i++) {
            if(i > 0) {
                int key = keys[i];
                int prev = keys[i - 1];
                ScenarioDatabase.instance.scenarios[key].requireParent = new int[] { prev };
            }
        }
    }

    /// <summary>
    /// Gives every breadcrumb under each ScenarioNode the same stone sprite at 44 by 26.
    /// </summary>
    [ContextMenu("UpdateBreadcrumbs")]
    public void UpdateAllBreadcrumbs() {
        ScenarioNode[] nodes = GameObject.FindObjectsOfType<ScenarioNode>();
        foreach(ScenarioNode node in nodes) {
            BreadcrumbTrail trail = node.transform.GetComponentInChildren<BreadcrumbTrail>();
            if(trail != null) {
                foreach(Transform crumb in trail.crumbs) {
                    UISprite sprite = crumb.GetComponent<UISprite>();
                    sprite.spriteName = "mapicon_stone_01";
                    sprite.width = 44;
                    sprite.height = 26;
                }
            }
        }

    }

    /// <summary>
    /// Activates both the unlocked and locked objects of every ScenarioNode so that
    /// GetComponentsInChildren finds their sprites. Both sets stay active afterwards. It also moves
    /// each Score to local y 156. A SelectedToggle child with a UISprite must exist on every node.
    /// </summary>
    [ContextMenu("FixSpriteSizes")]
    public void FixSpriteSizes() {
        ScenarioNode[] nodes = GameObject.FindObjectsOfType<ScenarioNode>();
        foreach(ScenarioNode node in nodes) {
            node.unlockedSprite.MakePixelPerfect();
            node.lockedSprite.MakePixelPerfect();
            foreach(GameObject unlockedObject in node.unlockedObjects) {
                unlockedObject.SetActive(true);
                UISprite[] sprites = unlockedObject.GetComponentsInChildren<UISprite>();
                foreach(UISprite sprite in sprites)
                    sprite.MakePixelPerfect();
            }
            foreach(GameObject lockedObject in node.lockedObjects) {
                lockedObject.SetActive(true);
                UISprite[] sprites = lockedObject.GetComponentsInChildren<UISprite>();
                foreach(UISprite sprite in sprites)
                    sprite.MakePixelPerfect();
            }
            Vector3 position = node.Score.transform.localPosition;
            position.y = 156;
            node.Score.transform.localPosition = position;
            Transform toggle = node.transform.FindChild("SelectedToggle");
            toggle.GetComponent<UISprite>().MakePixelPerfect();
        }
    }

    [ContextMenu("UpdateSprite")]
    public void UpdateSprites() {
    }
}
