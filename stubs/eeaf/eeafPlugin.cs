// Stand-in for the eeaf ad-tracking plugin's native side (the eeafPlugin class the game calls): records each call
// in eeafPlugin.calls and logs it; sends nothing.
using System.Collections.Generic;
using UnityEngine;

public static class eeafPlugin
{
	public static readonly List<string> calls = new List<string>();

	static void Record(string call)
	{
		calls.Add(call);
		Debug.Log("eeafPlugin." + call);
	}

	public static void ADINIT() { Record("ADINIT()"); }

	public static void CPI(string csid, string appName, string option, string userId) { Record("CPI(" + string.Join(", ", csid, appName, option, userId) + ")"); }

	public static void CPA(string csid, string cpaId, string userId, string amount) { Record("CPA(" + string.Join(", ", csid, cpaId, userId, amount) + ")"); }

	public static void DAU(string csid) { Record("DAU(" + csid + ")"); }

	public static void reset() { Record("reset()"); }
}
