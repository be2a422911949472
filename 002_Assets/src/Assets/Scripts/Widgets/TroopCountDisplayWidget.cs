/*
 * Holds a reference to a UIGrid; its Start does nothing.
 */
using UnityEngine;

public class TroopCountDisplayWidget : MonoBehaviour {
    [SerializeField]
    UIGrid grid;

    void Start()
    {

    }
}
