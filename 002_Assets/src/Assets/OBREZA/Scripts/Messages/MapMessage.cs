/*
 * Posted on the message bus to announce map and map object lifecycle events; type tells which
 * event happened, and map or mapObject carries the subject.
 */
using UnityEngine;

public class MapMessage {

	public enum Type {
		None,
		DidCreateMap,
		DidCreateNewMap,
		DidCreateSerializedMap,
		DidSerializeMap,
		DidDeserializeMap,
		DidCreateMapObject,
		DidCreateNewMapObject,
		DidCreateSerializedMapObject,
		DidSerializeMapObject,
		DidDeserializeMapObject,
		DidAddMapObjectToMap,
		DidRemoveMapObjectFromMap,
        DidStartMapObjectUpgrade,
        DidFinishMapObjectUpgrade,
		DidMoveMapObject,
	}

	public Type type = Type.None;

	public Map map = null;
	public MapObject mapObject = null;
}
