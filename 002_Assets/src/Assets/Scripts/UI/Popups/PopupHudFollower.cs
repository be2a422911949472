/*
 * Keeps a HUD widget over its target every frame by copying the target's x and z while keeping its
 * own height. It refetches the target's cursor and grid object components whenever target changes.
 */
using UnityEngine;

[RequireComponent(typeof(PopupHudWidget))]
public class PopupHudFollower : MonoBehaviour
{
	public Transform target;
	
	private GridCursor cursor;
	private GridObject gridObject;
	private Transform cachedTarget;
	
	void Start()
	{
		if( target != null )
		{
			cursor = target.GetComponent<GridCursor>();
			gridObject = target.GetComponent<GridObject>();
		}
	}
	
	void Update()
	{
		Follow();
	}
	
	[ContextMenu("Follow")]
	public void Follow()
	{
		if( target != null )
		{
			if( target != cachedTarget )
			{
				cachedTarget = target;
				cursor = target.GetComponent<GridCursor>();
				gridObject = target.GetComponent<GridObject>();
			}
			
			Vector3 newPos = target.position;
			newPos.y = transform.position.y;
			
			// Moves to the footprint centre: half of size.x is added to x and half of size.y is
			// subtracted from z, so a 2 by 3 object gives +1 in x and -1.5 in z.
			if( cursor != null && cursor.gridObject != null )
			{
				newPos.x += cursor.gridObject.size.x * 0.5f;
				newPos.z -= cursor.gridObject.size.y * 0.5f;
			}
			
			if( gridObject != null )
			{
				newPos.x += gridObject.size.x * 0.5f;
				newPos.z -= gridObject.size.y * 0.5f;
			}
			
			transform.position = newPos;
		}
	}
}
