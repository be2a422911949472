/*
 * Sets the UISprite on this object to the icon for a ResourceType, both at Start and whenever
 * resourceType is assigned.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class ResourceTypeIcon : MonoBehaviour {
    private ResourceType _resourceType;
	public ResourceType resourceType {
		get { return _resourceType; }
		set {
            _resourceType = value;
            UpdateIcon();
        }
	}

    private UISprite _sprite;
    private UISprite sprite {
        // The lazy lookup lets the resourceType setter work even before Start runs.
        get {
            if (_sprite == null) {
                _sprite = gameObject.GetComponent<UISprite>();
            }
            return _sprite;
        }
    }

	// Use this for initialization
	void Start () {
        UpdateIcon();
	}

    void UpdateIcon() {
        // An unlisted type keeps the previous sprite name, but SetDirty still runs so the widget
        // redraws.
        switch (_resourceType) {
        case ResourceType.Gold:
            sprite.spriteName = "mark_kinka_32";
            break;
        case ResourceType.Elixir:
            sprite.spriteName = "mark_kinokosui_32";
            break;
        case ResourceType.DarkElixir:
            sprite.spriteName = "mark_nectar_32";
            break;
        case ResourceType.Gems:
            sprite.spriteName = "mark_jem_32";
            break;
        }

        sprite.SetDirty();
    }
}
