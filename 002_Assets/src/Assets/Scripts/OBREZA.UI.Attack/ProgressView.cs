/*
 * Displays attack progress as a percentage and a star count, and keeps both for isVictory.
 */
using UnityEngine;

namespace OBREZA.UI.Attack
{
	public class ProgressView : MonoBehaviour
	{
		[SerializeField] private UILabel percentLabel;
		[SerializeField] private UISprite[] ratingSprites;
		[SerializeField] private string suffix = "%";

		public bool isVictory
		{
			get
			{
				// A victory needs progress above 0.99 and exactly 3 stars.
				return this._progressRate > 0.99 && this._rating == 3;
			}
		}

		private float _progressRate;
		private int _rating;

		private Animator animator;

		void Start()
		{
			animator = GetComponent<Animator>();
			UpdateProgress(0, 0);
		}

		public void UpdateProgress(float progressRate, int rating)
		{
			_progressRate = progressRate;
			_rating = rating;

			// An Animator takes the stars as an integer parameter. Otherwise, the first rating
			// sprites up to the star count are shown.
			if(animator != null)
			{
				animator.SetInteger("stars", rating);
			}
			else
			{
				for (var i = 0; i < ratingSprites.Length; i++) {
					ratingSprites [i].gameObject.SetActive (i < this._rating);
				}
			}

			if (percentLabel) {
				// The percentage is floored, so 0.876 shows "87%". Values approximately equal to 1
				// show "100" directly.
				if (!Mathf.Approximately(progressRate, 1f)) {
					percentLabel.text = Mathf.FloorToInt (progressRate * 100f) + suffix;
				} else {
					percentLabel.text = "100" + suffix;
				}
			}
		}
	}
}
