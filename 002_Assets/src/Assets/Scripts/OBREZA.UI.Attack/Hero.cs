/*
 * Shows one hero on a results screen: its icon, level, experience bar and, optionally, a posed 3D
 * model. The data setter must store the old experience before it assigns heroInstance, because
 * that setter draws the bar from originalExp. When a model root is set, the model is rebuilt and
 * the bar is animated by a coroutine. While that runs, animating is true, and callers can poll it.
 */
using UnityEngine;
using System.Collections;

namespace OBREZA.UI.Attack
{
	public class Hero : MonoBehaviour, PanelController.IItem<HeroValuePair>
	{
		[SerializeField] private UI2DSprite illustrationSprite;
		[SerializeField] private UILabel levelLabel;
		[SerializeField] private UILabel experienceLabel;
		[SerializeField] private UIProgressBar experienceProgressBar;
		[SerializeField] private UISprite expMaxSprite;
		[SerializeField] private UILabel expMaxLabel;
		[SerializeField] private Transform modelRootTransform;
		private float originalExp;
		[HideInInspector] public bool animating = false;
		public HeroValuePair data
		{
			set
			{
				// The order matters: originalExp must be set before the heroInstance setter reads
				// it.
				originalExp = value.exp;
				heroInstance = value.hero;
				Debug.Log ("set original exp: " + originalExp);
			}
		}
		private HeroInstance _heroInstance;
		public HeroInstance heroInstance {
			set {
				_heroInstance = value;
				
				float currentExp = originalExp;
				float expMax = _heroInstance.expForLevelUp;
				// Initial bar state uses the experience before the battle, not the hero's current
				// experience.
				float currentRate = originalExp / expMax;

				if (illustrationSprite)
				{
					illustrationSprite.sprite2D = _heroInstance.definition.LoadIconSprite();
				}
				if (levelLabel) 
				{
					levelLabel.text = "Lv" + _heroInstance.level;
				}
				if (experienceLabel) 
				{
					experienceLabel.gameObject.SetActive(true);
					experienceLabel.text = currentExp + "/" + expMax;
					if (experienceProgressBar) 
					{
						experienceProgressBar.value = currentExp / expMax;
					}
				}
				if (modelRootTransform) 
				{
					foreach (var child in modelRootTransform) 
					{
						Transform t = child as Transform;
						// Destroy takes effect only at the end of the frame, so the old model is
						// hidden at once to avoid showing two models.
						t.gameObject.SetActive(false);
						GameObject.Destroy(t.gameObject);
					}
					
					GameObject g = Instantiate(_heroInstance.definition.prefab) as GameObject;
					
					Transform transform = g.GetComponent<Transform> ();
					transform.parent = modelRootTransform;
					transform.localPosition = Vector3.zero;
					transform.localRotation = Quaternion.identity;
					transform.localScale = Vector3.one;
					
					int modelLayer = modelRootTransform.gameObject.layer;
					// Passing true includes inactive children, so every part of the model renders
					// on the root's layer.
					foreach (Transform tr in transform.GetComponentsInChildren<Transform> (true)) {
						tr.gameObject.layer = modelLayer;
					}
					SetAnimation ();
				}
				else
				{
					if(expMaxSprite)
					{
						expMaxSprite.gameObject.SetActive(_heroInstance.experience >= _heroInstance.expForLevelUp);
					}
					// Turned on, then immediately set by the experience check below.
					if(expMaxLabel) expMaxLabel.gameObject.SetActive(true);
					if(expMaxLabel)
					{
						expMaxLabel.gameObject.SetActive(_heroInstance.experience >= _heroInstance.expForLevelUp);
					}
				}
			}
		}

		void SetAnimation()
		{
			animating = true;
			Animator animator = GetComponentInChildren<Animator>();

			if(animator)
			{
				var battleController = Game.instance.battleController;
				if (battleController != null){
					int starRating = battleController.starRating;
					// A rating of 0 triggers the lose pose. Any star gives the win pose. With no
					// battle controller, no trigger is set.
					if (starRating == 0){
						animator.SetTrigger ("lose");
					}
					else{
						animator.SetTrigger ("win");
					}
				}
			}

			StartCoroutine(AnimateExpBar ());
		}
		
		IEnumerator AnimateExpBar()
		{
			experienceLabel.gameObject.SetActive(true);
			float expMax = _heroInstance.expForLevelUp;
			// Current experience is clamped to the level-up threshold so the bar never passes
			// full.
			float currentExp = Mathf.Clamp(_heroInstance.experience, 0, expMax);

			float duration = 2f;
			float time = 0f;

			Debug.Log ("Comparing original exp: " + originalExp + " to current: " + currentExp);
			if(currentExp > originalExp)
			{
				// Lerps over 2 seconds. For example, from 40 to 100 with a maximum of 100, at 1
				// second the bar shows 70/100 and a rate of 0.7. No tween runs unless experience
				// grew.
				while (time < duration) 
				{
					time += Time.deltaTime;
					var t = Mathf.InverseLerp(0, duration, time);
					var exp = Mathf.Lerp(originalExp, currentExp, t);

					exp = Mathf.Clamp(exp, 0, expMax);
					var rate = Mathf.Clamp01(exp / expMax);

					if (experienceLabel) 
					{
						experienceLabel.text = exp.ToString("0") + "/" + expMax.ToString("0");
						
						if (experienceProgressBar) 
						{
							experienceProgressBar.value = rate;
						}
					}
					if (expMaxSprite)
					{
						expMaxSprite.gameObject.SetActive(exp >= expMax);
					}
					yield return null;
				}
			}

			// When the bar is full, the max marker is shown and held for one more second before
			// animating is cleared.
			if(currentExp == expMax)
			{
				experienceLabel.gameObject.SetActive(true);
				if (expMaxSprite) expMaxSprite.gameObject.SetActive(true);
				yield return new WaitForSeconds(1f);
			}
			animating = false;
		}
	}
}
