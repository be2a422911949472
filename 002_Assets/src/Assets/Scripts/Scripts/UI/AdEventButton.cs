/*
 * Button for one entry of Game.instance.activeEvents, chosen by eventIndex, with rankingMapIndex
 * picking which map and sprite URL of that event it stands for. Each property reads the event JSON
 * afresh on every access. On click it turns away ended events, downloads the map when Game lacks
 * it, then stores the event in GameConfig and loads the battle scene for its type.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// イベント情報のボタンを管理するクラス。
/// </summary>
public class AdEventButton : MonoBehaviour
{
	/// <summary>
	/// どのイベントのボタンか。
	/// </summary>
	public int eventIndex;

	/// <summary>
	/// ランキングイベントの場合、どのマップのボタンか。
	/// </summary>
	public int rankingMapIndex;

	/// <summary>
	/// 画像を取得するコンポーネント。
	/// </summary>
	[SerializeField]
	DownloadTexture downloadTexture;

	/// <summary>
	/// イベントデータ。
	/// </summary>
	public JSONNode eventData {
		get {
			return Game.instance.activeEvents [eventIndex];
		}
	}

	/// <summary>
	/// ランキングイベントのかどうか。
	/// </summary>
	public bool isRankingEventButton {
		get {
			return eventData ["type"].Value == "Ranking";
		}
	}

	/// <summary>
	/// マップIDリスト。
	/// </summary>
	public JSONArray mapList {
		get {
			return eventData ["mapIDs"].AsArray;
		}
	}

	/// <summary>
	/// スプライトのURLリスト。
	/// </summary>
	public JSONArray listSpriteUrl {
		get {
			return eventData ["spriteUrl"].AsArray;
		}
	}

	void Start()
	{
	}

	/// <summary>
	/// 表示を更新する。
	/// </summary>
	public void UpdateDisplay()
	{
		// rankingMapIndex indexes spriteUrl as well as mapIDs, so the two arrays must line up
		// entry for entry.
		downloadTexture.url = listSpriteUrl [rankingMapIndex].Value;
	}

	void OnClick()
	{
		DateTime eventEndDate;

		// If endDate does not parse, TryParse leaves DateTime.MinValue, so the event counts as
		// ended.
		DateTime.TryParse (eventData ["endDate"].Value, out eventEndDate);

		if (DateTime.Now.CompareTo (eventEndDate) > 0) {
			// Confirming the alert restarts the level rather than entering the battle.
			AlertPanel.LocalizedShow ("eventEnded", "eventEndedText", ok => {
				LevelLoader.instance.Restart ();
			}, false);
			return;
		}

		// Both paths end in LoadDefaultBattle; the download path waits for the coroutine first.
		if (Game.instance.HasMap (mapList [rankingMapIndex].Value)) {
			LoadDefaultBattle ();
		} else {
			StartCoroutine (DownloadMap ());
		}
	}

	IEnumerator DownloadMap()
	{
		yield return StartCoroutine (Game.instance.DownloadMap (mapList [rankingMapIndex].Value));
		LoadDefaultBattle ();
	}

	void LoadDefaultBattle() 
	{
		// ゲームを設定する。
		GameConfig.eventMap = mapList [rankingMapIndex].Value;
		GameConfig.eventType = eventData ["type"].Value;
		GameConfig.eventName = eventData ["name"].Value;

		// シーンを読込む。
		switch (GameConfig.eventType) {
		// Only these three types load a scene; any other type leaves GameConfig set and loads
		// nothing.
		case "Rescue":
			LevelLoader.LoadLevel ("RescueEventBattle", true);
			break;
		case "Ranking":
			LevelLoader.LoadLevel ("RankingEventBattle", true);
			break;
		case "Weekly":
			LevelLoader.LoadLevel ("WeeklyEventBattle", true);
			break;
		}
	}
}
