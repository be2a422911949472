/*
 * Refreshes the linked hero grid each time the panel is about to show.
 */
using UnityEngine;

public class MapEditPlayerHeroPanel : PanelController {
	public MapEditHeroGrid heroGrid;

	protected override void PanelWillShow() {
		if (heroGrid != null) {
			heroGrid.UpdateDisplay();
		}
	}
}
