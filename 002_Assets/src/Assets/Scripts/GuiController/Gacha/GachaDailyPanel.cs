/*
 * Switches between the daily gacha button and a countdown label that runs until the next free
 * draw. Initialize picks which one to show and seeds the remaining seconds. It runs on Start, on
 * each enable, and 0.1 s after a "dailyGacha" server event. Update then counts down by frame time
 * and switches back to the button at zero.
 */
using System;
using UnityEngine;
using GameSparks.Core;

public class GachaDailyPanel : MonoBehaviour
{
    public UIButton gachaButton;
    public UILabel gachaTimer;

    double timeDiff;
    bool startCountdown = false;

    void Awake()
    {
        GameClient.SubscribeEvent(DailyGachaUpdate, "dailyGacha");
    }

    void Start()
    {
        Initialize();
    }

    void OnDestroy()
    {
        GameClient.UnsubscribeEvent(DailyGachaUpdate, "dailyGacha");
    }

    void DailyGachaUpdate(GSData data)
    {
        if (this.gameObject.activeInHierarchy)
        {
            this.Invoke("Initialize", 0.1f);
        }
    }

    void OnEnable()
    {       
        Initialize();
    }

    void Initialize()
    {
        if (Game.instance.CanDailyGacharu)
        {
            gachaButton.gameObject.SetActive(true);
            gachaTimer.gameObject.SetActive(false);
        }
        else
        {
            gachaButton.gameObject.SetActive(false);
            gachaTimer.gameObject.SetActive(true);
            // Seconds left in a 24-hour window from the last draw. For example, a draw 20 hours
            // ago gives 86400 - 72000 = 14400.
            timeDiff = (float)(86400d - (DateTime.Now- Game.instance.gachaDailyTime).TotalSeconds);
            if (timeDiff > 0)
            {
                startCountdown = true;
            }
            else
            {
				// If more than 24 hours have passed, the button shows even though CanDailyGacharu
				// returned false.
				gachaButton.gameObject.SetActive(true);
				gachaTimer.gameObject.SetActive(false);
            }
        }
    }

    void Update()
    {
        if (startCountdown)
        {
            timeDiff -= Time.deltaTime;
            if (timeDiff > 0)
            {
                gachaTimer.text = GameConfig.FormatTime((float)timeDiff, true, "timeNone");
            }
            else
            {
                startCountdown = false;
                gachaButton.gameObject.SetActive(true);
                gachaTimer.gameObject.SetActive(false);
            }
        }
    }
}
