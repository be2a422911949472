/*
 * Shows the battle controller's remaining time in a label every frame, as minutes and seconds.
 */
using UnityEngine;
using PathologicalGames;
using OBREZA.UI;
using OBREZA.UI.Attack;

namespace OBREZA.UI.Attack
{
	public class Timer : MonoBehaviour 
	{
		[SerializeField]
		private UILabel timeLabel;
		
		private IBattleController battleController;

		// Use this for initialization
		void Start () 
		{
			// The controller is read once here, so if none exists when Start runs, the label never
			// updates.
			battleController = Game.instance.battleController;
		}
		
		// Update is called once per frame
		void Update () 
		{
			if (timeLabel && battleController != null) {
				// Truncates to whole seconds before splitting, e.g. 125.7 becomes 125, giving
				// seconds 5, minutes 2 and the text "2分5秒"; seconds are not zero-padded.
				int timeTotal = Mathf.FloorToInt(battleController.timeLeft);
				int time = timeTotal % 60;
				timeTotal = timeTotal / 60;
				int min = timeTotal % 60;
				timeTotal = timeTotal / 60;
				timeLabel.text = min + "分" + time + "秒";
			}
		}
    }
}
