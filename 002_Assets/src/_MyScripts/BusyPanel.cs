// The "waiting for the server" panel: shown while at least one Block() is not matched by an Unblock().
using UnityEngine;

public class BusyPanel : PanelController
{
	private static BusyPanel _instance;

	private int count = 0;

	public static void Block()
	{
		if (_instance == null)
			return;

		_instance.count++;
		_instance.Show();
	}

	public static void Unblock()
	{
		if (_instance == null)
			return;

		_instance.count--;
		if (_instance.count <= 0)
			_instance.Hide();
	}

	void Awake()
	{
		_instance = this;
	}
}
