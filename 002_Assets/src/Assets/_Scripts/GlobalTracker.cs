/*
 * Gives scene-wide access to one TargetTracker: the static instance is found lazily by searching
 * the scene, the tracker is cached from the same GameObject, and targets exposes its list.
 */
using UnityEngine;

using PathologicalGames;

public class GlobalTracker : MonoBehaviour
{
    private static GlobalTracker _instance;
    
    public static GlobalTracker instance {
        get { 
            if (_instance == null) _instance = FindObjectOfType<GlobalTracker>();
            return _instance; 
        }
    }
    
    private TargetTracker _tracker;
    public TargetTracker tracker {
        get { 
            if (_tracker == null) _tracker = gameObject.GetComponent<TargetTracker>(); 
            return _tracker; 
        }
    }
    
    public TargetList targets {
        get { return tracker.targets; }
    }

    void Awake()
    {
        // Clearing the cached instance makes the next instance access search the scene again.
        _instance = null;
    }
}
