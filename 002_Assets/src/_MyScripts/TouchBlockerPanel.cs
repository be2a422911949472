/*
 * Static Block and Unblock count nested requests on the last-awakened panel, showing it while the
 * count is positive and hiding it once the calls balance.
 */
using UnityEngine;

public class TouchBlockerPanel : PanelController
{
	private static TouchBlockerPanel _instance;
	
	public static void Block()
	{
		if (_instance == null)
			return;
		
		_instance._Block();
	}
	
	public static void Unblock()
	{
		if (_instance == null)
			return;
		
		_instance._Unblock();
	}
	
	void Awake()
	{
		_instance = this;
	}

	void Start()
	{
	}

	private int count = 0;
	
	private void _Block()
	{
		count++;
		
		if (count > 0)
			Show();
	}
	
	private void _Unblock()
	{
		count--;
		
		if (count <= 0)
			Hide();
	}
}
