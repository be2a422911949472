/*
 * Keeps a UILabel showing Game.instance.revivePotion and exchangedPotions as "a / b". It refreshes
 * on start, on enable and whenever GameClient raises the "item" or "medalExchangeData" event. The
 * subscriptions last from Awake to OnDestroy.
 */
using UnityEngine;
using GameSparks.Core;

public class HeroKaifukuLabel : MonoBehaviour {

    private UILabel _label;
    public UILabel label {
        get {
            if (_label == null) {
                _label = GetComponent<UILabel>();
            }
            return _label;
        }
    }

    void Awake() {
        GameClient.SubscribeEvent(ItemUpdate, "item");
        GameClient.SubscribeEvent(ItemUpdate, "medalExchangeData");
    }
	
	// Use this for initialization
	void Start () {
        Init();
	}

    void OnEnable() {
        Init();
    }
	
    void OnDestroy() {
        GameClient.UnsubscribeEvent(ItemUpdate, "item");
        GameClient.UnsubscribeEvent(ItemUpdate, "medalExchangeData");
    }
    
    public void ItemUpdate(GSData data) {
        if (this.gameObject.activeSelf && this.enabled) {
            // The refresh is delayed by 0.1 seconds and skipped while disabled; OnEnable catches
            // up later.
            this.Invoke("Init", 0.1f);
        }
    }

    private void Init() {
        if (label != null) {
        	label.text = Game.instance.revivePotion.ToString() + " / " + Game.instance.exchangedPotions.ToString();
        }
    }
}
