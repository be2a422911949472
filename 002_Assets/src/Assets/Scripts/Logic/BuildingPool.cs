/*
 * Hands out pre-built, inactive copies of unit prefabs by unit id, and instantiates a fresh copy
 * when there is no pool for that id or the pool is used up. Build is run from the editor context
 * menu. It clears all children, then fills each entry's list with count inactive instances under
 * this object. Start then indexes the entries by idString. The static Spawn goes through the
 * instance set in Awake, or instantiates directly if no instance exists. Nothing here moves
 * spawnIndex back, so each pooled copy is handed out at most once.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingPool : MonoBehaviour 
{
	private static BuildingPool _instance = null;
	
	[System.Serializable]
	public class BuildingPoolObject
	{
		public string idString = "walls";
		public int count = 250;
		
		/// <summary>
		/// Index of the next unused copy in list; once it reaches list.Length, _Spawn falls back to
		/// Instantiate.
		/// </summary>
		public int spawnIndex = 0;
		public GameObject[] list;
	}
	
	public BuildingPoolObject[] objects;
	private Dictionary<string, BuildingPoolObject> dict = new Dictionary<string, BuildingPoolObject>();
	
	void Awake()
	{
		_instance = this;	
	}
	void Start () 
	{
		for (int i = 0; i < objects.Length; ++i)
		{
			BuildingPoolObject poolObject = objects[i];
			// If two entries share an idString, the later one replaces the earlier.
			dict[poolObject.idString] = poolObject;		
		}
	}
	
	public static GameObject Spawn(UnitDefinition unitDef, Vector3 pt, Quaternion rot)
	{
		if (_instance != null)
		{
            return _instance._Spawn( unitDef, pt, rot );
		}
		
		return Instantiate( unitDef.prefab, pt, rot ) as GameObject;
	}
	
	private GameObject _Spawn(UnitDefinition unitDef, Vector3 pt, Quaternion rot)
	{
		if (!dict.ContainsKey(unitDef.idString))
		{
			return Instantiate(unitDef.prefab, pt, rot) as GameObject;
		}
		
		BuildingPoolObject obj = dict[unitDef.idString];
		if (obj.spawnIndex >= obj.list.Length)
		{
			return Instantiate(unitDef.prefab, pt, rot) as GameObject;
		}
		
		GameObject xform = obj.list[obj.spawnIndex];
		++obj.spawnIndex;
		xform.SetActive(true);
		// The copy is detached from the pool object first, so the local position and rotation set
		// below act as world values.
		xform.transform.parent = null;
		xform.transform.localPosition = pt;
		xform.transform.localRotation = rot;
		return xform;
	}
	
	[ContextMenu ("Build")]
	public void Build()
	{
		// Children are walked from the end because destroying one shifts the indices of those
		// after it.
		for (int i = transform.childCount - 1; i >= 0; --i)
		{
			Transform child = transform.GetChild(i);
			DestroyImmediate(child.gameObject);
		}
		
		foreach (BuildingPoolObject poolObject in objects)
		{
			poolObject.list = new GameObject[poolObject.count];
			UnitDefinition unitDef = UnitDatabase.instance.GetUnitById(poolObject.idString);
			for (int i = 0; i < poolObject.count; ++i)
			{
				poolObject.list[i] = Instantiate(unitDef.prefab, Vector3.zero, Quaternion.identity) as GameObject;
				poolObject.list[i].transform.parent = transform;
				poolObject.list[i].SetActive(false);
			}
		}
	}
}
