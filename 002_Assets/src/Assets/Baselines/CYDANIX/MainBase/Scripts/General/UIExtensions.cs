/*
 * Copies the alpha of the nearest parent NGUI UIPanel onto this object's SpriteRenderer. It checks
 * every frame but only writes when the panel alpha has changed and is exactly 0 or 1.
 */
using UnityEngine;

[RequireComponent (typeof (SpriteRenderer))]
public class UISpriteRenderer : MonoBehaviour {
    private SpriteRenderer spriteRenderer;
    private UIPanel parentPanel;
    private float prevAlpha = -1f;

    void Start() {
        spriteRenderer = GetComponent<SpriteRenderer>();
        parentPanel = NGUITools.FindInParents<UIPanel>(transform);
    }
    
    void Update() {
        if (parentPanel != null) {
            if (prevAlpha != parentPanel.alpha) {
                // Fade values in between are recorded but not applied, so the sprite snaps when a
                // fade ends.
                if (parentPanel.alpha == 0 || parentPanel.alpha == 1) {
                    Color color = spriteRenderer.color;
                    color.a = parentPanel.alpha;
                    spriteRenderer.color = color;
                }
                prevAlpha = parentPanel.alpha;
            }
        }
    }
}
