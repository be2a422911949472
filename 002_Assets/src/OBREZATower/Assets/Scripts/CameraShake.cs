/*
 * Jitters this object's position randomly around where it stood when the shake began, then puts it
 * back when the duration runs out. The static Shake does nothing unless Awake has set the
 * instance.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
	private static CameraShake _instance = null;
	
	Vector3 originPosition;
	float shakeDuration = 0f;
	float shakeIntensity = 0f;

	bool isOnShakeFinished = false;
	
	void Awake()
	{
		_instance = this;
	}
	
	public static CameraShake instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new CameraShake();
			}
			return _instance;
		}
	}
	
	void Start ()
	{
		originPosition = transform.position;
	}
	
	void Update ()
	{
		if (shakeDuration > 0)
		{
			// Each frame picks a fresh offset within a sphere of radius shakeIntensity.
			transform.position = originPosition + Random.insideUnitSphere * shakeIntensity;
			// The countdown uses GameTime.deltaTime rather than Time.deltaTime.
			shakeDuration -= GameTime.deltaTime;

			if (shakeDuration <= 0) 
			{
				isOnShakeFinished = true;
			}
			
		}

		if (isOnShakeFinished) 
		{
			transform.localPosition = originPosition;
			isOnShakeFinished = false;
		}
	}
	
	void _Shake (float size, float duration)
	{
		originPosition = transform.position;
		shakeIntensity = size;
		shakeDuration = duration;
	}
	
	public static void Shake (float size, float duration)
	{
		if (_instance != null)
		{
			_instance._Shake(size, duration);
		}
	}
}
