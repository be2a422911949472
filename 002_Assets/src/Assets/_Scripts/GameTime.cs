/*
 * Gameplay delta time is Unity's frame delta multiplied by a shared scale.
 */
using UnityEngine;

public class GameTime
{
    public static float scale = 1f;

    public static float deltaTime
    {
        get { return Time.deltaTime * scale; }
    }
}
