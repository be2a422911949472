/*
 * Parent for pooled HUD popups, found lazily as a scene singleton and also set in Awake. Each
 * factory spawns a named prefab from the "gui" pool, reparents it under the root with unit scale,
 * and returns its popup component. The health bar factory picks the enemy prefab when isEnemy is
 * true.
 */
using UnityEngine;

public class PopupHudRoot : MonoBehaviour
{
	
	private static PopupHudRoot _instance;
	
	public static PopupHudRoot instance
	{
		get
		{
			if( !_instance )
			{
				_instance = FindObjectOfType(typeof(PopupHudRoot)) as PopupHudRoot;
			}
			return _instance;
		}
	}
	
	public static PopupHudButton GetNewButton()
	{
		Transform newButton = PathologicalGames.PoolManager.Pools["gui"].Spawn("PopupButton_Resource");
		if( newButton != null )
		{			
			// Scale is reset after reparenting because setting parent keeps the world scale, which
			// can change the local scale.
			newButton.parent = instance.transform;
			newButton.localScale = Vector3.one;
		}
		PopupHudButton hudButton = newButton.GetComponent<PopupHudButton>();
		
		return hudButton;
	}
	
	public static PopupStatus GetNewStatusPopup()
	{
		Transform newPopup = PathologicalGames.PoolManager.Pools["gui"].Spawn("Popup_Status");
		if( newPopup != null )
		{
			newPopup.parent = instance.transform;
			newPopup.localScale = Vector3.one;
		}
		PopupStatus hudPopup = newPopup.GetComponent<PopupStatus>();
		
		return hudPopup;
	}

	public static PopupTimer GetNewTimerPopup()
	{
		Transform newPopup = PathologicalGames.PoolManager.Pools["gui"].Spawn("Popup_Timer");
		if( newPopup != null )
		{
			newPopup.parent = instance.transform;
			newPopup.localScale = Vector3.one;
		}
		PopupTimer hudPopup = newPopup.GetComponent<PopupTimer>();
		
		return hudPopup;
	}
	
	public static PopupHealthBar GetNewHealthBar(bool isEnemy=false)
	{
		var barType = "Popup_HealthBar";
		if (isEnemy)
		{
			barType = "Popup_EnemyHealthBar";
		}
		Transform newPopup = PathologicalGames.PoolManager.Pools["gui"].Spawn(barType);
		if( newPopup != null )
		{
			newPopup.parent = instance.transform;
			newPopup.localScale = Vector3.one;
		}
		PopupHealthBar hudPopup = newPopup.GetComponent<PopupHealthBar>();
		
		return hudPopup;
	}
	
	void Awake()
	{
		_instance = this;
	}
}
