/*
 * Draws five stacked buttons with Unity's immediate-mode GUI; each click opens a campaign web page
 * or calls the static plugin wrapper's init, install, action or reset method.
 */
using UnityEngine;

[System.Serializable]
public class mainTestPlugin : MonoBehaviour
{

	/// <summary>
	/// Unity calls OnGUI several times per frame, but GUI.Button returns true only for the click
	/// event itself.
	/// </summary>
	public 	void OnGUI()
	{
			
		if(GUI.Button(new Rect(200, 100, 350, 100), "CLICK")) 
			Application.OpenURL("http://pc.eeaf.jp/qr?guid=ON&c=YOUR_CAMPAIGN_CODE&sid=");
		
		if(GUI.Button(new Rect(200, 250, 350, 100), "ADINIT")) 
			eeafPlugin.ADINIT();
		
		if(GUI.Button(new Rect(200, 400, 350, 100), "CPI")) 
			eeafPlugin.CPI("YOUR_APP_ID","pluginsEEAF",string.Empty,"PLUGIN_CS_USER_01");
		
		if(GUI.Button(new Rect(200, 550, 350, 100), "CPA")) 
		eeafPlugin.CPA("YOUR_APP_ID","1","PLUGIN_JS_USER_01","231");
		
		if(GUI.Button(new Rect(200, 700, 350, 100), "RESET")) 
			eeafPlugin.reset();
	}

}
