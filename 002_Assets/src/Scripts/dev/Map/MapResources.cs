/*
 * Totals the gold, elixir and dark elixir values of every object on the editor's map and shows
 * each sum in its CostView. A coroutine started at Start recomputes the totals once a second. They
 * are also recomputed whenever a Map message arrives while the component is enabled.
 */
using UnityEngine;
using System.Collections;
using Apex.Services;

namespace OBREZA {
	public class MapResources : MonoBehaviour, IHandleMessage<Map> {
		[SerializeField] CostView goldCostView;
		[SerializeField] CostView elixirCostView;
		[SerializeField] CostView darkElixirCostView;

		void OnEnable() {
			GameServices.messageBus.Subscribe<Map>(this);
		}
		void OnDisable() {
			GameServices.messageBus.Unsubscribe<Map>(this);
		}

		void Start() {
			StartCoroutine(RefreshCoroutine());
		}

		public void Handle(Map map) {
			Refresh();
		}

		IEnumerator RefreshCoroutine() {
			while (true) {
				Refresh();
				yield return new WaitForSeconds(1);
			}
		}

		void Refresh() {
			float gold = 0;
			float elixir = 0;
			float darkElixir = 0;

			// Each object is indexed by resource name and the three values are summed separately;
			// an empty map shows zero for all three.
			foreach (MapObject mapObject in MapEditorController.instance.map) {
				gold += mapObject["gold"];
				elixir += mapObject["elixir"];
				darkElixir += mapObject["darkElixir"];
			}
			// Each view is optional, and a missing one is skipped.
			if (goldCostView) {
				goldCostView.SetCost(ResourceType.Gold, gold);
			}
			if (elixirCostView) {
				elixirCostView.SetCost(ResourceType.Elixir, elixir);
			}
			if (darkElixirCostView) {
				darkElixirCostView.SetCost(ResourceType.DarkElixir, darkElixir);
			}
		}
	}
}
