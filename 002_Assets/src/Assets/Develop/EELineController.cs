/*
 * Forwards game lifecycle and progress events to eeafPlugin. Start calls ADINIT and sets init. CPI
 * sets cpi and sends eeafPlugin.CPI only on the first call on the device. DAU runs on focus,
 * pause, enable, level load and after CPI, but reaches the plugin only once both static flags are
 * set. So the first OnEnable call, which Unity makes before Start, logs a failure.
 */
using UnityEngine;
using System;

public class EELineController : MonoBehaviour
{

  private static bool init = false;
  private static bool cpi = false;
  private static string csid = "YOUR_CSID";

  private void Start()
  {
    eeafPlugin.ADINIT();
    init = true;
  }

  void OnApplicationFocus(bool paused)
  {
    DAU();
  }

  void OnApplicationPause(bool paused){
    DAU();
  }

  void OnEnable()
  {
    DAU();
  }

  void OnLevelWasLoaded(int level)
  {
    DAU();
  }

  public static void CPI()
  {
    Debug.Log("CPI: " + PlayerPrefs.GetString("CPI_Finished","false"));
    cpi = true;
    // The flag is saved before the plugin call, so later CPI calls, even in new sessions, skip
    // eeafPlugin.CPI but still set cpi and report DAU.
    if (PlayerPrefs.GetString("CPI_Finished","false").Equals("false"))
    {
      PlayerPrefs.SetString("CPI_Finished","true");
      PlayerPrefs.Save(); 
      eeafPlugin.CPI(csid, "kinokore", "", Game.instance.playerId);
    }
    DAU();
  }

  public static void CPA_TamaderuClear()
  {
    Debug.Log("CPA_TamaderuClear");
    eeafPlugin.CPA(csid, "1", Game.instance.playerId, "");
  }

  public static void CPA_IppikiTakenokoClear()
  {
    Debug.Log("CPA_IppikiTakenokoClear");
    eeafPlugin.CPA(csid, "2", Game.instance.playerId, "");
  }

  public static void CPA_KinokabeClear()
  {
    Debug.Log("CPA_KinokabeClear");
    eeafPlugin.CPA(csid, "3", Game.instance.playerId, "");
  }

  public static void CPA_Purchase(string amount)
  {
    if (amount == null) amount = "1";
    Debug.Log("CPA_Purchase: "+amount);
    eeafPlugin.CPA(csid, "4", Game.instance.playerId, amount);
  }

  private static void DAU()
  {
    if (init && cpi){
      Debug.Log("DAU");
      eeafPlugin.DAU(csid);
    } else {
      Debug.Log("DAU FAILED! init: "+init+" && cpi:"+cpi);
    }
  }
}
