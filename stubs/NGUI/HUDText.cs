// Stand-in for NGUI's HUDText: each Add shows the text as a child UILabel in the given colour, which fades out after
// its stay time and is then removed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
    readonly List<(UILabel label, float end)> mEntries = new List<(UILabel, float)>();

    public void Add(object obj, Color color, float stayDuration)
    {
        string text = obj is int || obj is float || obj is long || obj is double
            ? (Convert.ToDouble(obj) > 0 ? "+" : "") + obj : obj?.ToString();
        var go = new GameObject("HUDText");
        go.layer = gameObject.layer;
        go.transform.SetParent(transform, false);
        var label = go.AddComponent<UILabel>();
        label.text = text;
        label.color = color;
        mEntries.Add((label, Time.time + stayDuration + 1f));
    }

    void Update()
    {
        for (int i = mEntries.Count - 1; i >= 0; --i)
        {
            var (label, end) = mEntries[i];
            if (label == null) mEntries.RemoveAt(i);
            else if (Time.time >= end) { Destroy(label.gameObject); mEntries.RemoveAt(i); }
            else label.alpha = Mathf.Clamp01(end - Time.time);
        }
    }
}
