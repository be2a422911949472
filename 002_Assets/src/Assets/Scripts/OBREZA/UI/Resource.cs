/*
 * A single resource entry that a PanelController list fills with a type and an amount; assigning
 * data passes both to the CostView if one is attached.
 */
using UnityEngine;

namespace OBREZA.UI {
	public class Resource : MonoBehaviour, PanelController.IItem<Resource.Data> {
		
		public class Data {
			public ResourceType type;
			public float amount;
		}
		
		[SerializeField] private CostView costView;
		
		private Data _data;
		public Data data {
			set {
				_data = value;
				if (costView) {
					costView.SetCost(_data.type, _data.amount);
				}
			}
		}
	}
	
}
