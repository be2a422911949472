/*
 * Lays out one node per map of the active event chosen by GameConfig.eventType, and makes sure
 * each map's JSON is cached on disk, downloading it through GameSparks when missing. A coroutine
 * started in Awake keeps the UI blocked while it works. For each map it reuses an existing child
 * node or clones firstNode, fills in the node's code, index, name and description, and chains it
 * to the node before it. Maps are handled one after another, so a slow download delays the rest.
 * At the end it hides the last node's path, wires the map's node delegates, unblocks the UI and
 * selects the first node.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UObject = UnityEngine.Object;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using GameSparks.Core;
using OBREZA.UI.Quest;

public class LoadEventMap : MonoBehaviour {
	[SerializeField] private OBREZA.UI.Quest.Map map;
	[SerializeField] private EventMapNode firstNode;
    void Awake() {
        StartCoroutine(DownloadMap());
    }

    void Update() {
        // Pins the object to its parent's origin every frame.
        transform.localPosition = Vector3.zero;
    }

    IEnumerator DownloadMap() {
		BusyPanel.Block();
		int index = 0;
        EventMapNode[] currentEntries = transform.GetComponentsInChildren<EventMapNode>();
        List<EventMapNode> listNode = new List<EventMapNode>();
        var currentEvent = Game.instance.GetActiveEvent(GameConfig.eventType);
        var mapIDs = currentEvent["mapIDs"];
        // mapNames and mapDescriptions are read with the same index as mapIDs, so they must be at
        // least as long as mapIDs.
        var mapNames = currentEvent["mapNames"];
        var mapDescriptions = currentEvent["mapDescriptions"];

        for (int i = 0; i < mapIDs.Count; i++) {
            EventMapNode newNode = null;
            if (currentEntries.Length > index) {
                newNode = currentEntries[index];
            } else {
                newNode = Instantiate(firstNode) as EventMapNode;
            }

            newNode.transform.parent = transform;
            newNode.transform.localScale = Vector3.one;
            // Nodes step 320 units leftward from x = 460, so indices 0, 1 and 2 sit at 460, 140
            // and -180.
            newNode.transform.localPosition = new Vector3(460 - index * 320, 0, 0);
            
            newNode.mapShortCode = mapIDs[i].Value;
            newNode.mapIndex = i;
            newNode.mapName = mapNames[i].Value;
            newNode.mapDescription = mapDescriptions[i].Value;
            
            listNode.Add(newNode);
		// The first node gets an empty previous code; each later node takes the code of the node
		// added just before it.
		if (index == 0) {
			newNode.previousMapShortCode = string.Empty;
		}
		else {
			newNode.previousMapShortCode = listNode[index - 1].mapShortCode;
		}

			index++;

			bool waitingForUrl = true;

			string url = string.Empty;
			int bundleVersion = 0;
			string filePath = string.Empty;

			filePath = Application.persistentDataPath + "/" + mapIDs[i].Value + ".json";
			// An existing file serves as the cache, and no request is sent for it.
			if (!System.IO.File.Exists(filePath)) {
				GetDownloadableRequest request = new GetDownloadableRequest();
				request.SetShortCode(mapIDs[i].Value);

				request.Send(
				(GetDownloadableResponse response) => {
                    waitingForUrl = false;
					url = response.BaseData.GetString("url");
                    Debug.Log("Got URL: " + url);
                        
					GSData scriptData = response.ScriptData;
					if (scriptData != null && scriptData.ContainsKey("bundleVersion")) {
						bundleVersion = (int)scriptData.GetInt("bundleVersion");
					}
				},
				(GetDownloadableResponse errorResponse) => {
					waitingForUrl = false;
				});
				
				// Either callback clears the flag, so this waits one frame at a time until the
				// request has answered.
				while (waitingForUrl) {
					yield return new WaitForEndOfFrame();
				}


				// After an error the url stays empty and nothing is written, so the map is
				// requested again on a later load because its file is still missing.
				if (url != string.Empty ) {
					using (var www = new WWW(url)) {
						yield return www;
						byte[] data = www.bytes;
							// Bytes are written only when WWW reports no error.
							if (string.IsNullOrEmpty(www.error)) System.IO.File.WriteAllBytes(filePath, data);
					}
				}
			}
        }
        listNode[listNode.Count - 1].GetComponentInChildren<BreadcrumbTrail>().HidePath();  
        map.AddDelegateForEventNodes();
        BusyPanel.Unblock();
        gameObject.GetComponent<EventMap>().UpdateScroll();
        firstNode.gameObject.GetComponent<UIToggle>().value = true;
    }
}
