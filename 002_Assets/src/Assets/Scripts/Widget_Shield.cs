/*
 * Counts down the remaining time of the player's shield on a label, starting from the expiry time
 * stored on Game.instance.
 */
using UnityEngine;
using System;

public class Widget_Shield : MonoBehaviour {
    public UILabel shieldLabel;
    /// <summary>
    /// Static, so every shield widget shares this flag. Disabling any one of them stops the
    /// countdown for all.
    /// </summary>
    public static bool startCountdown = false;
    float diffInSeconds;
    /// <summary>
    /// Setting this from anywhere makes the next Update reread the expiry and then clear the flag.
    /// </summary>
    public static bool refresh;
    DateTime shieldExpiry;

    void OnEnable()
    {
        // A failed parse leaves the minimum date, so the difference is negative and no countdown
        // starts. An expiry 90 seconds away starts the count at 90.
        DateTime.TryParse(Game.instance.shieldExpiry, out shieldExpiry);
        diffInSeconds = (float)(shieldExpiry - DateTime.Now).TotalSeconds;
        if (diffInSeconds > 0)
        {
            startCountdown = true;
        }
        shieldLabel.text = Language.Get("timeNone", "UIStrings");
    }

    void OnDisable()
    {
        startCountdown = false;
    }

    void Update()
    {
        if (refresh)
        {
            OnEnable();
            refresh = false;
        }

        if (startCountdown)
        {
            diffInSeconds -= Time.deltaTime;

            // The count is clamped at zero and stops, and FormatTime is given "timeNone" as its
            // fallback key.
            if (diffInSeconds < 0)
            {
                diffInSeconds = 0;
                startCountdown = false;
            }
            shieldLabel.text = GameConfig.FormatTime(diffInSeconds,false,"timeNone");
        }
    }
}
