/*
 * Shows a name and a preformatted value string in two labels, skipping either label when it is
 * unassigned.
 */
using UnityEngine;

namespace OBREZA.UI.Main.Training
{
	public class Parameter : MonoBehaviour, PanelController.IItem<Parameter.Data> 
	{
		public class Data 
		{
			public string name;
			public string value;
		}
	
		[SerializeField]
		private UILabel nameLabel;
		
		[SerializeField]
		private UILabel valueLabel;

		private Data _data;

		public Data data
		{
			set {
				// The value string is shown exactly as given, with no formatting.
				_data = value;
				if (nameLabel) {
					nameLabel.text = _data.name;
				}
				if (valueLabel) {
					valueLabel.text = _data.value;
				}
			}
		}
	}
}
