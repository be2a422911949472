/*
 * Start dismisses the loading panels, Agree opens the TutorialIntro scene, and Disagree only shows
 * a localized alert.
 */
using UnityEngine;
using System.Collections;

public class UseAgreementController : MonoBehaviour
{		
	IEnumerator Start()
	{
		LevelLoader.instance.DismissLoadingPanels();

        yield break;
	}
	
	public void Agree()
	{
		LevelLoader.LoadLevel("TutorialIntro");
	}
	
	public void Disagree()
	{
		AlertPanel.LocalizedShow("dontAgree", "dontAgreeText", null, false);
	}
}
