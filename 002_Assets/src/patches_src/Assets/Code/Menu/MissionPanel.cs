/*
 * Lists the player's achievements as mission entries and lets the player claim their rewards.
 * Start waits for authentication, hides the template entry and fetches the list; PanelWillShow
 * clears the notice counter and fetches again. GetPlayerAchievementsResponse counts the earned but
 * unclaimed achievements and, while the panel is visible, fills entry widgets, reusing the grid's
 * existing children. GetAchievementReward sends ACHIEVEMENT_ADD and refetches the list when it
 * succeeds.
 */
using UnityEngine;
using System.Collections;
using GameSparks.Api.Responses;
using GameSparks.Core;
using SimpleJSON;

public class MissionPanel : AnimatedPanel
{
		public GameObject widget_MissionEntry;

		public Transform grid;
		public UIPanel scrollView;


	[SerializeField] private GameObject contents;

		public override string placeName {
				get {
						return Language.Get ("Mission", "PageName");
				}
		}

		IEnumerator Start ()
		{
				while (!GameClient.IsAuthenticated)
						yield return null;
				widget_MissionEntry.gameObject.SetActive (false);

				UpdateDisplay ();
		}

		/// <summary>
		/// Makes two requests in a chain: the list is fetched again only after the claim succeeds,
		/// so the refreshed entries reflect it. A failure at either step shows the server error
		/// alert.
		/// </summary>
		public void GetAchievementReward (string shortCode)
		{
				if (string.IsNullOrEmpty (shortCode)) {
						Debug.LogError ("shortcode is null");
						return;
				}
				GSRequestData eventData = new GSRequestData ();
				eventData.AddString ("shortCode", shortCode);
				
				GameClient.SendEventRequest ("ACHIEVEMENT_ADD", "EVENT_DATA", eventData,
			                            delegate(LogEventResponse response)
											{
												GameClient.SendEventRequest ("GET_PLAYER_ACHIEVEMENTS", null, null,
							                            delegate(LogEventResponse response2)
															{ GetPlayerAchievementsResponse(response2.ScriptData); },
							                            delegate(LogEventResponse errorResponse)
															{ AlertPanel.LocalizedShow ("alertServerError", "alertServerErrorText", null); },
							                            true);
											},
			                            delegate(LogEventResponse errorResponse)
											{
												AlertPanel.LocalizedShow ("alertServerError", "alertServerErrorText", null);
											},
			                            true);
		}

		private void GetPlayerAchievementsResponse (GSData data)
		{
				Widget_MissionEntry[] me = grid.GetComponentsInChildren<Widget_MissionEntry> ();
				JSONNode json = SimpleJSON.JSON.Parse (data.JSON);
				// The list is read under the key "archivements", spelled as the server sends it.
				JSONArray archieves = json ["archivements"].AsArray;

				int noticeAchieve = 0;
				int j = 0;
				for (int i = 0; i < archieves.Count; i++) {
						// Entries with display false are skipped entirely: they are neither
						// counted nor drawn.
						if (!archieves [i] ["display"].AsBool) {
								continue;
						}

						// The count text is "current/requirement" and the fill is their ratio; for
						// example, 3 of 10 gives "3/10" and 0.3.
						string missionCount = (string)archieves [i] ["current"] + "/" + (string)archieves [i] ["requirement"];
						float FIllPercent = (float)archieves [i] ["current"].AsFloat / archieves [i] ["requirement"].AsFloat;
						int level = archieves [i] ["level"].AsInt;
						string shortCode = archieves [i] ["shortCode"].Value;

						string missionName = Language.Get (shortCode, "MissionNames");
						string missionText = Language.Get (shortCode, "MissionText");
						bool earned = archieves [i] ["earned"].AsBool;
						bool awarded = archieves [i] ["awarded"].AsBool;
						int exp = archieves [i] ["exp"].AsInt;
						int gems = archieves [i] ["gems"].AsInt;
				
						if (earned && !awarded) {
								noticeAchieve++;
						}
			
			
						// The notice count is updated whether or not the panel is visible, but
						// widgets are only touched while alpha is above 0.
						if (alpha > 0) {
								Widget_MissionEntry e = null;
								// j counts only reused children, in grid order. Newly created
								// entries are not in me, so the cleanup below destroys only
								// existing children that were left unused.
								if (j < me.Length) {
										e = me [j];
										j++;
								}
								if (e == null) {

										GameObject o = Instantiate (widget_MissionEntry) as GameObject;
										o.SetActive (true);
										o.transform.parent = grid;
										o.transform.localPosition = new Vector3 (0f, 0f, 0f);
										o.transform.localScale = Vector3.one;
										e = o.GetComponent<Widget_MissionEntry> ();
										
								}

								if (e.expLabel != null)
										e.expLabel.text = "x" + exp.ToString ();
								if (e.gemsLabel != null)
										e.gemsLabel.text = "x" + gems.ToString ();

								// An earned achievement at level 3 is shown as complete: the text
								// becomes "完了", the bar is full and the level is shown as 4.
								if (archieves [i] ["earned"].AsBool && level == 3) {
										missionCount = "完了";
										FIllPercent = 1;
										level++;
								}
				
								e.shortCode = shortCode;
				
								// The last argument marks the entry as claimable, which is the
								// same condition counted in noticeAchieve.
								e.SetInfo (missionName, missionText, missionCount, FIllPercent, level, earned && !awarded);
						}
				}

				Game.instance.noticeEarnArchivement = noticeAchieve;

				// 埋まらなかったやつを消す
				int idx = j;
				// When the panel is hidden, j stays 0, so every existing entry is destroyed.
				while (idx < me.Length) {
						Destroy (me [idx].gameObject);
						idx++;
				}
				// Sets the flag and also repositions at once, so the new layout applies in this
				// frame.
				grid.GetComponent<UIGrid> ().repositionNow = true;
				grid.GetComponent<UIGrid> ().Reposition ();
		}

		public void UpdateDisplay ()
		{
				// The scroll panel's position and clip offset are reset to fixed values before
				// each fetch, so the list starts at its top.
				contents.SetActive (true);
				scrollView.transform.localPosition = new Vector3 (0, -92, 0);
				scrollView.GetComponent<UIPanel> ().clipOffset = new Vector2 (0, 7);
				GameClient.SendEventRequest ("GET_PLAYER_ACHIEVEMENTS", null, null, 
			                            delegate(LogEventResponse response) 
											{ 
												GetPlayerAchievementsResponse(response.ScriptData); 
											},
											delegate(LogEventResponse errorResponse) 
											{
													AlertPanel.LocalizedShow ("alertServerError", 
						                                         "alertServerErrorText", delegate(bool ok) {});
											},
											false);
		}
	
		protected override void PanelWillShow ()
		{
				// The counter is cleared here, and the fetch that follows sets it again from the
				// server's list.
				Game.instance.noticeEarnArchivement = 0;
				UpdateDisplay ();
		}
		
		protected override void PanelDidShow ()
		{
				if (Game.instance.GetFlag ("missionTutorial") == null) {
						Tutorial.DoTutorialSeries ("mission", 3);
						Game.instance.SetFlag ("missionTutorial");
				}

		}
}
