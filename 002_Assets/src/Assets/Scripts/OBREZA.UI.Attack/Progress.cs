/*
 * Shows or hides the attached UIPanel by setting its alpha to 1 or 0. Without a UIPanel, neither
 * method does anything.
 */
using System;
using UnityEngine;

namespace OBREZA.UI.Attack
{
	#region Presenter

	public class Progress : MonoBehaviour
	{
		UIPanel panel;
		void Awake()
		{
			panel = GetComponent<UIPanel> ();
		}
		public void Show()
		{
			if (panel) {
				panel.alpha = 1f;
			}
		}
		
		public void Hide()
		{
			if (panel) {
				panel.alpha = 0f;
			}
		}
	}
	#endregion
}
