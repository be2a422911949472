/*
 * Shows a ring for a mortar's minimum distance while the parent's layer is in showLayer, and
 * replays its scale tween each time it appears.
 */
using UnityEngine;

using Apex;
using Apex.Units;
using PathologicalGames;


public class MinRange : MonoBehaviour {
	public TargetTracker targetTracker;

	public Transform minIndicator;
	
	public LayerMask showLayer;

	public OBREZA.Mortar mortar;

	TweenScale tween;

	void Start () {
		tween = GetComponent<TweenScale>();
	}

	void Update () {
		if (transform.parent == null)
			return;

		// Layer n passes when bit n of showLayer is set.
		if (((1 << transform.parent.gameObject.layer) & showLayer) != 0) {
			UpdateRange();
			
			if (!minIndicator.gameObject.activeSelf) {
				minIndicator.gameObject.SetActive(true);
				tween.ResetToBeginning();
				tween.PlayForward();
			}
		} else if (minIndicator.gameObject.activeSelf) {
			minIndicator.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Can also be run from the inspector context menu; the indicator's scale is a little over
	/// twice minDistance, so a minDistance of 2 gives 4.1.
	/// </summary>
	[ContextMenu("Update Range")]
	public void UpdateRange () {
		if (targetTracker == null) {
			return;
		}

		// Adjust the size of the min-indicator and its shadow.
		minIndicator.localScale = Vector3.one * mortar.minDistance * 2.05f;
	}
}
