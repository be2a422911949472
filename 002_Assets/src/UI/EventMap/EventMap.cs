/*
 * Holds the event map's scroll and node selection. Start moves the map so a chosen node sits at
 * world x 0. Update clamps the scroll view and keeps the panel clip in step with it. Buttons
 * select a node or load the attack or home scene.
 */
using UnityEngine;

public class EventMap : MonoBehaviour {
    private EventMapNode selectedNode = null;

    [SerializeField]
    private UIScrollView scrollView;

    private EventMapNode[] nodes;

    private int mostRecentClearNode;

    // Use this for initialization
    void Start () {
        UpdateScroll();
    }

    /// <summary>
    /// The first node in the array is always a candidate, and after that only unlocked nodes can
    /// replace it when they lie further left. So the result is the leftmost unlocked node, unless
    /// the first node is locked and further left than all of them.
    /// </summary>
    public void UpdateScroll() {
        nodes = this.gameObject.GetComponentsInChildren<EventMapNode>();
        float min = float.MaxValue;
        EventMapNode pos = null;
        for(int i = 0; i < nodes.Length; i++) {
            if(nodes[i].IsLocked == false || pos==null) {
                if(nodes[i].transform.position.x < min) {
                    pos = nodes[i];
                    min = nodes[i].transform.position.x;
                }
            }
        }

        if(pos != null) {
            // Moves the map by minus the node's x, so a node at x 400 ends at 0. y and z are
            // forced to 0.
            transform.position = new Vector3(transform.position.x - pos.transform.position.x, 0, 0);
        }
    }

    // Update is called once per frame
    void Update () {
        // Limits the scroll view's local x to 470 at most. It then sets the clip offset to the
        // negated x so the visible region stays fixed on screen.
        scrollView.transform.localPosition = new Vector3(Mathf.Clamp(scrollView.transform.localPosition.x, float.MinValue, 470), scrollView.transform.localPosition.y, scrollView.transform.localPosition.z);
        scrollView.GetComponent<UIPanel>().clipOffset = new Vector2(-scrollView.transform.localPosition.x,0);

    }
    void OnDestroy() {
      
    }

    public void NodeSelected(EventMapNode node) {

        // Only a toggle switching on changes the selection. Switching off leaves the previous node
        // selected.
        bool toggled = UIToggle.current.value;
        if(toggled) {
            selectedNode = node;
        }
    }

    public void Attack() {
        LevelLoader.LoadLevel("SingleplayerAttack", true);
    }

    public void Home() {
        LevelLoader.LoadLevel("Main", true);
    }
}
