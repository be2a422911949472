/*
 * Shows an averaged frame rate on a UILabel on the same object, recomputed every updateInterval
 * seconds, and sets the application's target frame rate once at Start.
 */
using UnityEngine;

public class FramesPerSecondLabel : MonoBehaviour 
{
	public	float	updateInterval		= 0.5f;
	public	int		targetFrameRate		= 30;
	
	float		accum				= 0.0f;
	float		frames				= 0.0f;
	float		timeleft;
	
	UILabel		label;
	
	void Start()
	{
		Application.targetFrameRate =	targetFrameRate;
		timeleft		=	updateInterval;
		label			=	gameObject.GetComponent<UILabel>();
	}
	
	void Update()
	{
		timeleft	-=	Time.deltaTime;
		// Adds the time-scaled per-frame rate, so a deltaTime of 0.02 at timeScale 1 adds 50.
		accum		+=	Time.timeScale / Time.deltaTime;
		++frames;
		
		if(timeleft <= 0)
		{
			if(label != null)
			{
				label.text	=	"fps " + ( accum / frames ).ToString("f2");
			}
			
			timeleft	=	updateInterval;
			accum		=	0.0f;
			frames		=	0;
		}
	}
}
