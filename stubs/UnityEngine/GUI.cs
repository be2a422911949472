// Stand-in for Unity's immediate-mode GUI (GUI, GUIStyle, GUIContent, GUIUtility, Event): draws nothing.
// Host hooks: GUI.Drawn lists what the current OnGUI pass drew, one "Kind: text" string per control (the host clears it
// before each pass); GUI.PendingClick names a caption to press: the next Button (or SelectionGrid item) drawn with that
// caption reports the click, once, and PendingClick goes back to null.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public static readonly List<string> Drawn = new List<string>();
		public static string PendingClick;

		static bool Press(string caption)
		{
			if (PendingClick == null || PendingClick != caption) return false;
			PendingClick = null;
			return true;
		}

		public static bool Button(Rect position, string text)
		{
			Drawn.Add("Button: " + text);
			return Press(text);
		}

		public static void Label(Rect position, GUIContent content, GUIStyle style) { Drawn.Add("Label: " + content?.text); }

		public static void Box(Rect position, string text, GUIStyle style) { Drawn.Add("Box: " + text); }

		public static int SelectionGrid(Rect position, int selected, GUIContent[] contents, int xCount, GUIStyle style)
		{
			for (int i = 0; i < contents.Length; i++)
			{
				Drawn.Add("SelectionGrid: " + contents[i]?.text);
				if (Press(contents[i]?.text)) selected = i;
			}
			return selected;
		}
	}

	public class GUIContent
	{
		public string text;
	}

	public class GUIStyle
	{
		const float lineHeight = 16f;

		public string name;

		public float CalcHeight(GUIContent content, float width)
		{
			return lineHeight * (content?.text == null ? 1 : content.text.Split('\n').Length);
		}

		public static implicit operator GUIStyle(string styleName) { return new GUIStyle { name = styleName }; }
	}

	public enum FocusType { Passive }

	public static class GUIUtility
	{
		static int lastControlID;

		public static int hotControl;

		public static int GetControlID(int hint, FocusType focus) { return ++lastControlID; }
	}

	public enum EventType { mouseDown, mouseUp, repaint }

	// The GUI event of the current pass, read from Input: a press or release of the left button this frame, else a repaint.
	public class Event
	{
		static readonly Event currentEvent = new Event();

		public static Event current { get { return currentEvent; } }

		public Vector2 mousePosition
		{
			get { Vector3 mouse = Input.mousePosition; return new Vector2(mouse.x, Screen.height - mouse.y); }
		}

		public EventType GetTypeForControl(int controlID)
		{
			if (Input.GetMouseButtonDown(0)) return EventType.mouseDown;
			if (Input.GetMouseButtonUp(0)) return EventType.mouseUp;
			return EventType.repaint;
		}
	}
}
