/*
 * Relays toggle selections of map nodes to subscribers. Start wires the UIToggle of each child
 * ScenarioNode, while event nodes are wired only when AddDelegateForEventNodes is called. Each
 * handler passes a node on only when its toggle has turned on, storing it as the current selection
 * before invoking the matching action.
 */
using System;
using UnityEngine;

namespace OBREZA.UI.Quest {
	public class Map : PanelController {
		
		public Action<ScenarioNode> OnNodeSelectedAction;
		private ScenarioNode selectedNode;
		
		public Action<EventMapNode> OnEventNodeSelectedAction;
		private EventMapNode selectedEventNode;

		private void Start() {
			ScenarioNode[] nodes = gameObject.GetComponentsInChildren<ScenarioNode>();
			for (int i = 0; i < nodes.Length; i++) {
				ScenarioNode node = nodes[i];
				UIToggle toggle = node.gameObject.GetComponent<UIToggle>();
				// node is declared inside the loop, so each closure keeps its own node rather than
				// sharing the last one.
				EventDelegate.Add(toggle.onChange, () => {
					OnNodeSelected(node);
				});
			}
		}

		public void AddDelegateForEventNodes()
		{
			EventMapNode[] nodes = gameObject.GetComponentsInChildren<EventMapNode>();
			for (int i = 0; i < nodes.Length; i++) {
				EventMapNode node = nodes[i];
				UIToggle toggle = node.gameObject.GetComponent<UIToggle>();
				EventDelegate.Add(toggle.onChange, () => {
					OnEventNodeSelected(node);
				});
			}
		}
		
		public void OnNodeSelected(ScenarioNode node) {
			// UIToggle.current is the toggle that raised onChange; a toggle turning off is
			// ignored.
			bool value = UIToggle.current.value;
			if(value)
			{
				selectedNode = node;
				if (OnNodeSelectedAction != null)
				{
					OnNodeSelectedAction(selectedNode);
				}
			}
		}

		public void OnEventNodeSelected(EventMapNode node) {
			bool value = UIToggle.current.value;
			if(value)
			{
				selectedEventNode = node;
				if (OnEventNodeSelectedAction != null)
				{
					OnEventNodeSelectedAction(selectedEventNode);
				}
			}
		}
	}
}
