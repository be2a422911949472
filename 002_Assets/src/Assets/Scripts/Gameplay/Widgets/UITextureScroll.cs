/*
 * Scrolls a UITexture's UV rect by scrollSpeed per second, so a speed of (0.5, 0) moves x by half
 * the texture each second. If there is no texture, it warns once and disables itself.
 */
using UnityEngine;

[RequireComponent (typeof (UITexture))]
public class UITextureScroll : MonoBehaviour {
    public Vector2 scrollSpeed;
    
    UITexture texture;
    
    void Awake() {
        texture = gameObject.GetComponent<UITexture>();
    }
    
    void Update() {
        if (texture) {
            Rect rect = texture.uvRect;

            rect.x += scrollSpeed.x * Time.deltaTime;
            rect.y += scrollSpeed.y * Time.deltaTime;

            texture.uvRect = rect;
        }
        else {
            Debug.LogWarning("No UI texture found on " + name + ".");
            enabled = false;
        }
    }
}
