/*
 * A key and float value pair kept in a map object's properties.
 */
using UnityEngine;

[System.Serializable]
public class MapObjectProperty {
	public string key;
	public float value;
}
