/*
 * Base for HUD popups. It follows a target through the required follower component and turns to
 * face the camera when taken from a pool. On Despawn it returns itself to that pool, or destroys
 * itself if it was never spawned from one.
 */
using UnityEngine;
using PathologicalGames;

[RequireComponent(typeof(PopupHudFollower))]
public class PopupHudWidget : MonoBehaviour
{

	private PopupHudFollower _hudFollower;
	public PopupHudFollower hudFollower
	{
		get
		{
			if( _hudFollower == null )			
				_hudFollower = gameObject.GetComponent<PopupHudFollower>();
			return _hudFollower;
		}
	}

	private FaceCamera _faceCamera;
	public FaceCamera faceCamera
	{
		get
		{
			if( _faceCamera == null )			
				_faceCamera = gameObject.GetComponent<FaceCamera>();
			return _faceCamera;
		}
	}

	public virtual void SetFollowTarget(Transform target)
	{
		transform.localScale = Vector3.one;
		transform.position = target.transform.position;
		hudFollower.target = target;
	}

	UIWidget widget;

	protected SpawnPool _pool;
	public virtual void OnSpawned(PathologicalGames.SpawnPool pool)
	{
		_pool = pool;

		faceCamera.LookAtCamera();

		// The first UIWidget under the object is cached on the first spawn and marked changed on
		// every spawn, so it redraws after reuse.
		if( widget == null )
		{
			UIWidget[] widgets = gameObject.GetComponentsInChildren<UIWidget>();
			if( widgets.Length > 0 )
			{
				widget = widgets[0];
			}
		}

		if( widget != null )
		{
			widget.MarkAsChanged();
		}
	}

	public virtual void Despawn()
	{
		if( _pool != null )
		{
			_pool.Despawn(transform);
		}
		else
		{
			Destroy( gameObject );
		}
	}
}
