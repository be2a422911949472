/*
 * A draggable tray item bound to a structure definition. The setter shows the definition's name
 * and level-1 structure sprite. Dropping the item on the surface tagged MainCamera spawns the
 * structure on the grid under the touch and passes it to the map editor.
 */
using UnityEngine;

namespace OBREZA {
    // Controller for an item in the Tray.
    public class TrayItem : UIDragDropItem, IUnitDefinitionDisplay {
        [SerializeField]
        [HideInInspector]
        private UnitDefinition _definition = null;
        [SerializeField]
        private UILabel nameLabel = null;
        [SerializeField]
        private UI2DSprite iconSprite = null;
        
        public UnitDefinition definition {
            set {
                _definition = value;
                if (nameLabel) {
                    nameLabel.text = _definition.name;
                }
                if (iconSprite) {
                    Sprite sprite = _definition.LoadStructureSprite(1, false);
                    // If no level-1 sprite loads, the icon object is hidden instead of showing a
                    // stale sprite.
                    if (sprite != null) {
                        iconSprite.gameObject.SetActive(true);
                        iconSprite.sprite2D = sprite;
                    }
                    else {
                        iconSprite.gameObject.SetActive(false);
                    }
                }
            }
        }

        protected override void OnDragDropRelease(GameObject surface) {
            // A drop counts only over an object tagged MainCamera, and only when the definition
            // has a prefab.
            if (_definition && _definition.prefab && surface && surface.tag == "MainCamera") {
                Ray camRay = Camera.main.ScreenPointToRay(UICamera.lastTouchPosition);
                // RaycastAll returns every hit, so each Grid collider under the touch spawns its
                // own object.
                RaycastHit[] touches = Physics.RaycastAll(camRay);
                foreach(RaycastHit hit in touches) {
                    Grid worldGrid = hit.collider.GetComponent<Grid>();
                    if (worldGrid != null) {                        
                        GridObject gridObject = worldGrid.SpawnGridObjectAt(_definition.prefab, hit.point, true);
                        // CommitBuilding runs while the new object is attached to the cursor, and
                        // the object is attached again after the commit.
                        GridCursor.instance.Attach(gridObject);
                        MapEditorController.instance.CommitBuilding();
                        GridCursor.instance.Attach(gridObject);
                    }
                }
            }
            // The base release runs in every case, after any spawn.
            base.OnDragDropRelease(surface);
        }
    }
}
