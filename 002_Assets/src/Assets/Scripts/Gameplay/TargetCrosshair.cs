/*
 * Single-instance crosshair that follows a target through UIFollowTarget. After Target is called
 * it shows its sprite for displayTime seconds, then clears the target and hides.
 */
using UnityEngine;

public class TargetCrosshair : UIFollowTarget {
    private static TargetCrosshair _instance;

    public UISprite sprite;
    public TweenScale tweenScale;

	private float time = 0;
	public float displayTime = 2.0f;

    protected override void Awake () {
        base.Awake();
        _instance = this;
        
        sprite.alpha = 0.0f;
    }

	// Use this for initialization
	protected override void Start () {
        base.Start();
	}
	
    protected override void OnUpdate(bool isVisible) {
        base.OnUpdate(isVisible);

        // While the target is off screen the sprite is hidden and the countdown pauses, because
        // time only decreases in the visible branch.
        if (!isVisible) {
            sprite.alpha = 0.0f;
        }
        else if (time > 0.0f) {
            time -= Time.deltaTime;
            if (time <= 0.0f) {
                sprite.alpha = 0.0f;
                target = null;
				time = 0;
            }
            else {
                sprite.alpha = 1.0f;
            }
        }
	}

    private void _Target(Transform target) {
        // Gotta do this in case we target before Awake executes.
        this.enabled = true;

        this.target = target;
        time = displayTime;
    }
    
    public static void Target(Transform target) {
        // Calls made before any crosshair has run Awake are dropped.
        if (_instance == null) {
            return;
        }
        _instance._Target(target);
	}
}
