/*
 * Runs the singleplayer map. At start it moves the map so the chosen leftmost node sits at world x
 * = 0 and resets y and z. Each frame it clamps horizontal scrolling. It records the node picked by
 * a toggle and loads the attack or main scene.
 */
using UnityEngine;

namespace OBREZA {
    public class SingleplayerMap : MonoBehaviour {
        private ScenarioNode selectedNode;
	
        [SerializeField]
        private UIScrollView scrollView;
        
        private ScenarioNode[] nodes;
        int mostRecentClearNode = 0;

        void Start() {
            nodes = gameObject.GetComponentsInChildren<ScenarioNode>();
            
            float x = float.MaxValue;
            ScenarioNode curr = null;
            for (int i = 0; i < nodes.Length; i++) {
                ScenarioNode node = nodes[i];
                // A locked node is considered only while nothing is chosen, which means the first
                // node. Its x still limits later picks: if node 0 is locked at x = 5, an unlocked
                // node at x = 8 is not chosen.
                if (!node.IsLocked || curr == null) {
                    if (node.transform.position.x < x) {
                        curr = node;
                        x = node.transform.position.x;
                    }
                }
                
                // Ends as the index of the last three-star node in child order.
                if (node.scenario.stars == 3) {
                    mostRecentClearNode = i;
                }
            }

            if (curr != null) {
                transform.position = new Vector3(transform.position.x - curr.transform.position.x, 0, 0);
            }
        }

        void Update() {
            // Caps the scroll view at local x = 470 and sets the clip offset to minus x, so x =
            // 500 becomes 470 with a clip offset of -470.
            scrollView.transform.localPosition = new Vector3(Mathf.Clamp(scrollView.transform.localPosition.x, float.MinValue, 470), scrollView.transform.localPosition.y, scrollView.transform.localPosition.z);        
            scrollView.GetComponent<UIPanel>().clipOffset = new Vector2(-scrollView.transform.localPosition.x, 0);
        }
        
        void OnDestroy() {
        }

        public void NodeSelected(ScenarioNode node) {
            // UIToggle.current is the toggle raising this callback. Deselecting a toggle leaves
            // the previous node selected.
            bool value = UIToggle.current.value;
            if (value) {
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
}
