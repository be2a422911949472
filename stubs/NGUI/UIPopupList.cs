// Stand-in for NGUI's UIPopupList: keeps its items and the chosen value; a change runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    string mValue;

    void Start() { if (string.IsNullOrEmpty(mValue) && items.Count > 0) value = items[0]; }

    public string value
    {
        get => mValue;
        set { if (mValue == value) return; mValue = value; EventDelegate.Execute(onChange); }
    }
}
