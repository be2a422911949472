/*
 * Holds game-wide settings: page links, icon sprite names, starting resources and gem exchange
 * rates, mutable static tuning values, event selection state and map progress saved in
 * PlayerPrefs. FormatDate and FormatTime split a count of seconds into days, hours, minutes and
 * seconds. They fill in localized "UIStrings" templates to build the display text.
 */
using UnityEngine;

public class GameConfig
{
    #region string constant
    public const string privacyPolicyUrl = "http://game-site.example/kinokore/Privacy.html";
    public const string useAgreementUrl = "http://game-site.example/kinokore/Agree.html";
    public const string contactUrl = "http://game-site.example/kinokore/contact.php";
    #endregion

    /// <summary>
    /// C# constants may refer to ones declared later; the values resolve to minute 60, hour 3600
    /// and day 86400.
    /// </summary>
    private const float SECONDS_IN_A_DAY = SECONDS_IN_A_HOUR * 24f;
    private const float SECONDS_IN_A_HOUR = SECONDS_IN_A_MINUTE * 60f;
    private const float SECONDS_IN_A_MINUTE = 60f;

    public static Color GoldColor = Color.yellow;
    public static Color ElixirColor = new Color(1.0f, 0.0f, 1.0f);
    public static Color DarkElixirColor = new Color(0.0f, 0.0f, 1.0f);
    
    public static int ContinueCost = 100;
    
    public static Color akaMojiTint = Color.red;

    public static int PremiumGachaCost = 500;
    public static int MaxHeroes = 100;
    public static int MaxSynth = 4;
    public const int BARRACKS_BOOST_COST = 10;
    public static int MaxPresentCount = 1000;

    public static int PlayerUnitLayer
    {
        // The layer is looked up on every access; Unity returns -1 if no layer has that name.
        get { return LayerMask.NameToLayer("PlayerUnit"); }
    }

    public static int EnemyUnitLayer
    {
        get { return LayerMask.NameToLayer("EnemyUnit"); }
    }

    public static bool IsHiDef
    {
        get
        {
            // High definition needs both a maximum texture size of at least 4096 and at least 900
            // of system memory, which Unity reports in megabytes.
            if (SystemInfo.maxTextureSize < 4096 || SystemInfo.systemMemorySize < 900)
                return false;
            return true;
        }
    }

    public const string VERSION = "1.1.14";

#region icon and cost properties
    public const string GoldIconName = "mark_kinka_32";
    public const string ElixirIconName = "mark_kinokosui_32";
    public const string DarkElixirIconName = "mark_nectar_32";
    public const string GemIconName = "mark_jem_32";
    
    public const string GoldOutlineIconName = "mark_kinka_32_s";
    public const string ElixirOutlineIconName = "mark_kinokosui_32_s";
    public const string DarkElixirOutlineIconName = "mark_nectar_32_s";
    public const string GemOutlineIconName = "mark_jem_32_s";

    public const float StartGold = 100f;
    public const float StartElixir = 100f;
    public const float StartDarkElixir = 0f;
    public const float StartGems = 500f;

    public const float TimePerGem = 246f;
    public const float GoldPerGem = 1280f;
    public const float ElixirPerGem = 1000f;
    public const float NectarPerGem = 25f;
    public static float GetGemsToBuyNectar(float nectar)
    {
        // Rounds up to whole gems: 60 nectar gives 60/25 = 2.4, which becomes 3 gems; 0 gives 0.
        return Mathf.Ceil(nectar/NectarPerGem);
    }
    #endregion
    
    public static int singleplayerMap
    {
        // Persists across sessions; defaults to 0 when never set.
        get { return PlayerPrefs.GetInt("singleplayerMap", 0); }
        set { PlayerPrefs.SetInt("singleplayerMap", value); }
    }
    
    public static string eventMap = string.Empty;
    public static string eventName = string.Empty;
    public static string eventType = string.Empty;
    public static int eventMapIndex = 0;

    // format a potentially long number of seconds into a string we can use in a TextMesh
    // e.g. 5 seconds, 1 minute, 45 minutes, 10 hours, 1 day, 5 days
    public static string FormatDate(float seconds) 
    {
        string formatted = string.Empty;

        // Negative input is clamped to 0, and 0 returns an empty string.
        if (seconds < 0f) seconds = 0f;

        if (seconds > 0f)
        {
            int daysPart = Mathf.FloorToInt(seconds / SECONDS_IN_A_DAY);
            seconds -= daysPart * SECONDS_IN_A_DAY;

            int hoursPart = Mathf.FloorToInt(seconds / SECONDS_IN_A_HOUR);
            seconds -= hoursPart * SECONDS_IN_A_HOUR;

            int minutesPart = Mathf.FloorToInt(seconds / SECONDS_IN_A_MINUTE);
            seconds -= minutesPart * SECONDS_IN_A_MINUTE;

            // Only the largest non-zero unit is shown. For 3700 s: days 0, hours 1, minutes 1, 40
            // s remain, so only the hours text is used. Seconds appear only below one minute.
            if (daysPart > 0) formatted += string.Format(Language.Get("timeDays", "UIStrings"), daysPart);

            if (hoursPart > 0 && (string.IsNullOrEmpty(formatted)))
                formatted += string.Format(Language.Get("timeHours", "UIStrings"), hoursPart);

            if (minutesPart > 0 && (string.IsNullOrEmpty(formatted)))
                formatted += string.Format(Language.Get("timeMinutes", "UIStrings"), minutesPart);

            if (string.IsNullOrEmpty(formatted))
                formatted += string.Format(Language.Get("timeSeconds", "UIStrings"), (int)seconds);

            // A fixed suffix is appended to every non-empty result.
            formatted += "前";
        }

        return formatted;
    }

    // format a potentially long number of seconds into a string we can use in a TextMesh
    // e.g. 5 seconds, 1 minute, 45 minutes, 10 hours, 1 day, 5 days
    public static string FormatTime(float seconds, bool alwaysShowSeconds = true, string zeroString = "timeNone") 
    {
        string formatted = string.Empty;
        
        if (seconds < 0f) seconds = 0f; 
        
        // Zero or negative input returns the localized zeroString text. An empty zeroString forces
        // the parts path instead, which for 0 produces an empty string.
        if (seconds > 0f || string.IsNullOrEmpty(zeroString))
        {
            int daysPart = Mathf.FloorToInt(seconds / SECONDS_IN_A_DAY);
            seconds -= daysPart * SECONDS_IN_A_DAY;
            
            int hoursPart = Mathf.FloorToInt(seconds / SECONDS_IN_A_HOUR);
            seconds -= hoursPart * SECONDS_IN_A_HOUR;
            
            int minutesPart = Mathf.FloorToInt(seconds / SECONDS_IN_A_MINUTE);
            seconds -= minutesPart * SECONDS_IN_A_MINUTE;
            
            if (daysPart > 0) 
                formatted += string.Format(Language.Get("timeDays", "UIStrings"), daysPart);
            if (hoursPart > 0) 
                formatted += string.Format(Language.Get("timeHours", "UIStrings"), hoursPart);
            if (minutesPart > 0) 
                formatted += string.Format(Language.Get("timeMinutes", "UIStrings"), minutesPart);
            
            // For 3725 s the parts are 1 h, 2 min and 5 s. With alwaysShowSeconds, all three are
            // shown; without it, hours > 0 so the seconds are dropped. A 0.5 s remainder passes
            // the check but prints as 0.
            if (alwaysShowSeconds || (hoursPart <= 0 && daysPart <= 0))
            {
                if (seconds > 0f)
                    formatted += string.Format(Language.Get("timeSeconds", "UIStrings"), (int)seconds);
            }
        }
        else
        {
            formatted = Language.Get(zeroString, "UIStrings");
        }
        
        return formatted;
    }
}
