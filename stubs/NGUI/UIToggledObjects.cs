// Stand-in for NGUI's UIToggledObjects: a change of the toggle on its object shows its `activate` objects while the
// toggle is checked and hides them when it is not.
using System.Collections.Generic;
using UnityEngine;

public class UIToggledObjects : MonoBehaviour
{
    public List<GameObject> activate = new List<GameObject>();

    void Awake() => EventDelegate.Add(GetComponent<UIToggle>().onChange, Toggle);

    public void Toggle()
    {
        if (enabled) foreach (var go in activate) if (go != null) go.SetActive(UIToggle.current.value);
    }
}
