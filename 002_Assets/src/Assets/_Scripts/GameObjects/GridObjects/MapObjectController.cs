// Base of a village building's own behaviour: reaches the building's GridObject and MapObject, its name and its timer popup.
using UnityEngine;

[RequireComponent(typeof(GridObject))]
public class MapObjectController : MonoBehaviour
{
	private GridObject _gridObject;

	public GridObject gridObject
	{
		get
		{
			if (_gridObject == null)
			{
				_gridObject = GetComponent<GridObject>();
			}
			return _gridObject;
		}
	}

	public MapObject mapObject
	{
		get { return gridObject.mapObject; }
	}

	public virtual string displayName
	{
		get { return gridObject.unitDefinition.name; }
	}

	public PopupTimer hudTimer
	{
		get { return gridObject.hudTimer; }
	}

	public void SetupTimerPopup()
	{
		gridObject.SetupTimerPopup();
	}

	public void ReleaseTimerPopup()
	{
		gridObject.ReleaseTimerPopup();
	}
}
