/*
 * Runs the intro sequence: it dismisses the loading panels, shows start steps 1–7, runs player
 * registration, sets the tutorialIntro flag, shows steps 8–9, then loads Main.
 */
using UnityEngine;
using System.Collections;

public class TutorialIntroController : MonoBehaviour
{
	public SetPlayerInfoPanel playerInfoPanel;

	IEnumerator Start()
	{
		LevelLoader.instance.DismissLoadingPanels();

		yield return Tutorial.DoTutorialSeries("start", 1, 7);

		while(Tutorial.instance.alpha != 0)
		{
			yield return null;
		}

		yield return StartCoroutine(playerInfoPanel.DoRegistration());

		Game.instance.SetFlag("tutorialIntro");

		yield return Tutorial.DoTutorialSeries("start", 8, 9);

		while(Tutorial.instance.alpha != 0)
		{
			yield return null;
		}
        
		LevelLoader.LoadLevel("Main", true);
	}
}
