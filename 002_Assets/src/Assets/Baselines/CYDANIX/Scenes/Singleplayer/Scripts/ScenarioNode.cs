/*
 * Shows one map node for a scenario from ScenarioDatabase. It picks which child objects show the
 * locked, unlocked or cleared state, how many stars are lit and where the score widget sits.
 * Because it runs in edit mode, Start and OnEnable refresh nodes in the editor too. The
 * context-menu methods are editor helpers: they rewrite the database's parent chain, breadcrumb
 * sprites, sprite sizes and sprite names.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScenarioNode : MonoBehaviour {
    
    [ScenarioIndex]
    public int scenarioIndex = 0;
    public Scenario scenario {
        get {
            // Index 0 means no scenario and returns null; other indices are read directly from the
            // database's scenarios collection.
            if (scenarioIndex == 0) {
                return null;
            }
            return ScenarioDatabase.instance.scenarios[scenarioIndex];
        }
    }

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
    /// Delegates to the scenario, so a non-null scenario is required.
    /// </summary>
    public bool IsLocked {
        get {
            return scenario.IsLocked;
        }
    }
    

	/// <summary>
	/// OnEnable skips PositionScore, but SetActiveObjects calls it itself for every scenario that
	/// is not a Money type.
	/// </summary>
	void Start () {
        SetNameLabels();
        SetActiveObjects();
        PositionScore();
	}

    void OnEnable() {
        SetNameLabels();
        SetActiveObjects();
    }

    public void SetNameLabels() {
        foreach (UILabel label in nameLabels) {
            label.text = scenario.name;
        }
    }

    /// <summary>
    /// Three stars counts as cleared, and then only clearedObjects stay active. Otherwise
    /// clearedObjects are hidden and the unlocked or locked objects follow IsLocked.
    /// </summary>
    public void SetActiveObjects() {
        int stars = scenario.stars;
        if (stars == 3) {
            foreach (GameObject obj in clearedObjects) {
                obj.SetActive(true);
            }
            foreach (GameObject obj in unlockedObjects) {
                obj.SetActive(false);
            }
            foreach (GameObject obj in lockedObjects) {
                obj.SetActive(false);
            }

        }

        else {
            // Sprites based on cleared/locked status.    
            foreach (GameObject obj in clearedObjects) {
                obj.SetActive(false);
            }
            foreach (GameObject obj in unlockedObjects) {
                obj.SetActive(!IsLocked);
            }
            foreach (GameObject obj in lockedObjects) {
                obj.SetActive(IsLocked);
            }
        }

        // Money scenarios never show the score. Other types show it once at least one star is
        // earned, with one star object per star: stars = 2 enables stars[0] and stars[1] and hides
        // stars[2]. The stars array therefore needs at least three entries.
        if (scenario.type == ScenarioType.Money) {
            Score.gameObject.SetActive(false);
        }
        else {
            PositionScore();

            if (stars > 0) {
                // When scenario is cleared.
                Score.gameObject.SetActive(true);
                this.stars[0].gameObject.SetActive(stars >= 1);
                this.stars[1].gameObject.SetActive(stars >= 2);
                this.stars[2].gameObject.SetActive(stars >= 3);
            }
            else {
                // When scenario is unlocked but not cleared.
                Score.gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Refreshes every active ScenarioNode in the loaded scenes; FindObjectsOfType skips inactive
    /// ones.
    /// </summary>
    public static void UpdateAllNodes() {
        ScenarioNode[] nodes = FindObjectsOfType<ScenarioNode>();
        foreach (ScenarioNode node in nodes) {
            node.SetNameLabels();
            node.SetActiveObjects();
            node.PositionScore();
        }
    }

    public void PositionScore() {
        // Both boss types raise the score to y = 203; every other type uses y = 156.
        switch (scenario.type) {
        case ScenarioType.TakenokoBoss:
            Score.transform.localPosition = new Vector3(0, 203, 0);
            break;
        case ScenarioType.KinokoBoss:
            Score.transform.localPosition = new Vector3(0, 203, 0);
            break;
        default:
            Score.transform.localPosition = new Vector3(0, 156, 0);
            break;
        }
    }

    [ContextMenu("SetAllParents")]
    public void SetAllParents() {
        // Chains scenarios in key order. For keys [1, 2, 5], scenario 2 gets requireParent {1} and
        // scenario 5 gets {2}. The first key keeps whatever parents it had.
        int[] keys = ScenarioDatabase.instance.GetKeys();
        for (int i = 0; i < keys.Length; i++) {
            if (i > 0) {
                // Each scenario requires the previous one as its parent.
                int j = keys[i];
                int jplus1 = keys[i - 1];
                ScenarioDatabase.instance.scenarios[j].requireParent = new int[]{ jplus1 };
            }
        }
    }
    
    [ContextMenu("UpdateBreadcrumbs")]
    public void UpdateAllBreadcrumbs() {
        // Works on every active node in the scene, not just this one. Each crumb in a node's first
        // BreadcrumbTrail gets the same stone sprite at 44x26, so each crumb needs a UISprite.
        ScenarioNode[] nodes = FindObjectsOfType<ScenarioNode>();
        foreach (ScenarioNode node in nodes) {
            BreadcrumbTrail trail = node.transform.GetComponentInChildren<BreadcrumbTrail>();
            if (trail != null) {
                foreach (Transform tr in trail.crumbs) {
                    UISprite sprite = tr.GetComponent<UISprite>();
                    sprite.spriteName = "mapicon_stone_01";
                    sprite.width = 44;
                    sprite.height = 26;
                }
            }
        }
    }

    [ContextMenu("FixSpriteSizes")]
    public void FixSpriteSizes() {
        // Also works on the whole scene. It resizes sprites to their native size and leaves both
        // unlocked and locked objects active, so SetActiveObjects must run afterwards to restore
        // the normal state. The score y is forced to 156 whatever the scenario type.
        ScenarioNode[] nodes = FindObjectsOfType<ScenarioNode>();
        foreach (ScenarioNode node in nodes) {
            node.unlockedSprite.MakePixelPerfect();
            node.lockedSprite.MakePixelPerfect();

            foreach (GameObject obj in node.unlockedObjects) {
                obj.SetActive(true);
                foreach (UISprite sprite in obj.GetComponentsInChildren<UISprite>()) {
                    sprite.MakePixelPerfect();
                }
            }

            foreach (GameObject obj in node.lockedObjects) {
                obj.SetActive(true);
                foreach (UISprite sprite in obj.GetComponentsInChildren<UISprite>()) {
                    sprite.MakePixelPerfect();
                }
            }

            Vector3 scorepos = node.Score.transform.localPosition;
            scorepos.y = 156.0f;
            node.Score.transform.localPosition = scorepos;
            
            // Expects a child named SelectedToggle that carries a UISprite.
            Transform click = node.transform.FindChild("SelectedToggle");
            click.GetComponent<UISprite>().MakePixelPerfect();
        }
    }

    [ContextMenu("UpdateSprite")]
    public void UpdateSprites() {
        // Affects only this node. A bottom pivot keeps each sprite's base in place when
        // MakePixelPerfect changes its height.
        lockedSprite.pivot = UIWidget.Pivot.Bottom;
        unlockedSprite.pivot = UIWidget.Pivot.Bottom;
        clearedSprite.pivot = UIWidget.Pivot.Bottom;
        // FixedBattle, Money and any unlisted type leave clearedSprite's name as it was.
        switch (scenario.type) {
        case ScenarioType.Battle:
            lockedSprite.spriteName = "stage_battle_disable";
            unlockedSprite.spriteName = "stage_battle";
            clearedSprite.spriteName = "stage_battle_c";
            break;
        case ScenarioType.FixedBattle:
            lockedSprite.spriteName = "stage_fix_disable";
            unlockedSprite.spriteName = "stage_fix";
            break;
        case ScenarioType.KinokoBoss:
            lockedSprite.spriteName = "stage_boss_kinoko_disable";
            unlockedSprite.spriteName = "stage_boss_kinoko";
            clearedSprite.spriteName = "stage_boss_takenoko_c";
            break;
        case ScenarioType.Money:
            lockedSprite.spriteName = "stage_money_disable";
            unlockedSprite.spriteName = "stage_money";
            break;
        case ScenarioType.TakenokoBoss:
            lockedSprite.spriteName = "stage_boss_takenoko_disable";
            unlockedSprite.spriteName = "stage_boss_takenoko";
            clearedSprite.spriteName = "stage_boss_takenoko_c";
            break;
        }

        lockedSprite.MakePixelPerfect();
        unlockedSprite.MakePixelPerfect();
        clearedSprite.MakePixelPerfect();
        
        PositionScore();
    }
}
