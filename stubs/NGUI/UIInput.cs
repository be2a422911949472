// Stand-in for NGUI's UIInput: keeps its text value; a change runs onChange, Submit() runs onSubmit, each with UIInput.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public static UIInput current;
    public string defaultText = "";
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    string mValue = "";

    public string value
    {
        get => mValue;
        set { value = value ?? ""; if (mValue == value) return; mValue = value; Run(onChange); }
    }

    public void Submit() => Run(onSubmit);

    void Run(List<EventDelegate> list)
    {
        var prev = current;
        current = this;
        try { EventDelegate.Execute(list); }
        finally { current = prev; }
    }
}
