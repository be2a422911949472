/*
 * Measures real elapsed seconds between Start and Stop, then logs the tag followed directly by
 * that count.
 */
using UnityEngine;

public class TimeCheck {
	
	float time;
	
	public void Start () {
		time = Time.realtimeSinceStartup;
	}
	
	public void Stop(string tag) {
		// Without a prior Start call, time is zero, so this logs seconds since launch.
		float t = (Time.realtimeSinceStartup - time);
		Debug.Log (tag+t);
	}
	
}
