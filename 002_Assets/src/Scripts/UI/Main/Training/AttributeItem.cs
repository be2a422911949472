/*
 * Displays a named attribute with its raw value and a bar showing the value as a fraction of
 * valueMax.
 */
using UnityEngine;

namespace OBREZA.UI.Main.Training
{
	public class Attribute : MonoBehaviour, PanelController.IItem<Attribute.Data> 
	{
		public class Data 
		{
			public string name;
			public float value;
			public float valueMax;
		}
	
		[SerializeField]
		private UILabel nameLabel;

		[SerializeField]
		private UIProgressBar valueProgressBar;
		
		[SerializeField]
		private UILabel valueLabel;

		private Data _data;

		public Data data
		{
			set {
				_data = value;
				if (nameLabel) {
					nameLabel.text = _data.name;
				}
				if (valueProgressBar) {
					// A non-positive maximum gives an empty bar instead of dividing; 30 of 120
					// gives 0.25.
					valueProgressBar.value = (_data.valueMax > 0f) ? _data.value / _data.valueMax : 0f;
				}
                if (valueLabel)
                {
                    valueLabel.text = _data.value.ToString();
                }
			}
		}
	}
}
