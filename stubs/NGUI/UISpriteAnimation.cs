// Stand-in for NGUI's UISpriteAnimation: keeps its play state and settings; with no atlas there are no frame names to cycle.
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
    public int framesPerSecond = 30;
    public bool loop = true;
    bool mActive = true;

    public bool isPlaying => enabled && mActive;

    public void ResetToBeginning() => mActive = true;
}
