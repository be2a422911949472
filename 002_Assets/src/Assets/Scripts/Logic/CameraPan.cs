/*
 * Drags the camera over the ground plane with the mouse, then lets it coast along the last drag
 * direction at a speed taken from momentum, clamped to the box from minPosition to maxPosition.
 * Update does nothing until CanStartPanning allows it. CanStartPanning refuses while modifier keys
 * or E are held, while an IMGUI control is hot, or while the hovered object is on a blocking layer
 * or is the grid cursor's object. Start makes this object UICamera.fallThrough, which those hover
 * checks exclude. CheckMouse tracks the press, and Move turns two screen points into a world
 * offset at y = 0.
 */
using UnityEngine;

public class CameraPan : MonoBehaviour 
{	
	public Momentum momentum;
	public Vector3 maxPosition;
	public Vector3 minPosition;
	public LayerMask blockingLayerMask;
	
	private bool panning;
	private Vector3 previousPosition = Vector3.zero;
	private Vector3 direction = Vector3.zero;
	
	void Start()
	{
		panning = false;
        UICamera.fallThrough = gameObject;
	}
	
	void Update()
	{
		if (!panning && !CanStartPanning()) 
		{
			return;
		}
		
		CheckMouse();
		if (!panning) 
		{
			// Coasting uses the direction and the distance last fed to momentum by Move; Cancel
			// feeds 0.
			transform.position += direction * momentum.GetValue(0, Time.deltaTime);
		}
		
		Vector3 cameraPosition = transform.position;
		// The clamp runs after both dragging and coasting, so neither can leave the box.
		cameraPosition.x = Mathf.Clamp(cameraPosition.x, minPosition.x, maxPosition.x);
		cameraPosition.y = Mathf.Clamp(cameraPosition.y, minPosition.y, maxPosition.y);
		cameraPosition.z = Mathf.Clamp(cameraPosition.z, minPosition.z, maxPosition.z);
		transform.position = cameraPosition;
	}
	
	void CheckMouse()
	{
		// Always allow for zooming to cancel.
		if (Input.touchCount > 1)
		{
			return;
		}
		
		if (Input.GetMouseButtonDown(0))
		{
			previousPosition = Input.mousePosition;
			panning = true;
		}
		else if (panning && Input.GetMouseButton(0))
		{
			Move(previousPosition, Input.mousePosition);
			previousPosition = Input.mousePosition;
		}
		else if (panning)
		{
			panning = false;	
		}
	}
	
	bool CanStartPanning()
	{
		bool validFlag = true;
		bool isDown = Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.LeftApple) || Input.GetKey (KeyCode.LeftShift);
		
		if (isDown)
		{
			validFlag = false;
		}
		
		bool instantBuilding = Input.GetKey(KeyCode.E);
		if (instantBuilding)
		{
			validFlag = false;
		}

		if (UICamera.hoveredObject != null)
		{
            if ( UICamera.fallThrough == null || UICamera.fallThrough != UICamera.hoveredObject ) {
                int curLayerMask = 1 << UICamera.hoveredObject.layer;

                // Example: a hovered object on layer 5 gives mask 1 << 5 = 32, and panning is
                // blocked if bit 5 is set in blockingLayerMask.
                if ( (curLayerMask & blockingLayerMask.value ) != 0 ) {
                    validFlag = false;
                    // Cancel also resets momentum to 0, so the camera neither starts a drag nor
                    // keeps coasting.
                    Cancel ();
                }

                if ( GridCursor.instance.gridObject != null && UICamera.hoveredObject == GridCursor.instance.gridObject.gameObject ) {
                    validFlag = false;
                    Cancel ();
                }
            }
        }

		if (GUIUtility.hotControl != 0)
		{
			validFlag = false;
		}
		
		return validFlag;
	}
	
	void Move(Vector3 pt1, Vector3 pt2)
	{
		pt1 = RayToGridPoint(camera.ScreenPointToRay(pt1));
		pt2 = RayToGridPoint(camera.ScreenPointToRay(pt2));
		
		// Previous minus current: if the ground point under the pointer moves from (2,0,0) to
		// (3,0,0), the camera moves by (-1,0,0) and the ground follows the pointer.
		Vector3 newPosition = pt1 - pt2;
		newPosition.y = 0;
		transform.position += newPosition;

		direction = newPosition.normalized;
		momentum.UpdateValue(newPosition.magnitude);
	}
	
	public void Cancel()
	{
		panning = false;
		momentum.UpdateValue(0);
	}
	
	public void OnClick()
	{
		GridCursor.instance.DetachIfNotBuilding ();
	}

    Vector3 RayToGridPoint( Ray ray )
    {
        // Solves origin.y + t * direction.y = 0, giving the point where the ray meets the ground
        // plane y = 0.
        float t = -ray.origin.y / ray.direction.y;
        Vector3 pt = ray.GetPoint( t );
        return pt;
    }
}
