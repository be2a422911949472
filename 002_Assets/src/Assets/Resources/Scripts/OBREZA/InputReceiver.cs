/*
 * Turns left-mouse input into unit selection each frame. Holding control, command or shift while
 * pressing starts a selection rectangle that is previewed while the button is held and committed
 * on release, as a range when the rectangle is large enough or as a single pick otherwise, with
 * the shift state passed on to the controller. A plain click released within 3 pixels of its press
 * and not over a UI widget clears the selection. The last instance to wake is reachable through
 * the static instance.
 */
using UnityEngine;

using PathologicalGames;
using Apex.Input;
using Apex.Steering;


namespace OBREZA
{
	[Apex.Input.InputReceiver()]
	public class InputReceiver : MonoBehaviour
	{
		Apex.Input.InputController _inputController;
		
		Apex.Input.SelectionRectangleComponent _selectRectangle;

		Vector3 _lastSelectDownPos;
		
		static InputReceiver _instance;
		
		public static InputReceiver instance
		{
			get { return _instance; }
		}
		
		void Awake()
		{
			_instance = this;
			
			_inputController = new Apex.Input.InputController();
			_selectRectangle = GetComponentInChildren<Apex.Input.SelectionRectangleComponent>();
			
			if (_selectRectangle == null)
			{
				Debug.LogWarning("Missing SelectionRectangleComponent, this is required by the input receiver to handle unit selection.");
			}
		}
		
		void Update()
		{
			Selection();
		}
		
		bool isSelecting = false;
		bool isDragging = false;
		
		void Selection()
		{
			if (_selectRectangle != null)
			{
				bool controlKey = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.LeftCommand);
				bool shiftKey = Input.GetKey(KeyCode.LeftShift);

				if ((controlKey || shiftKey) && Input.GetMouseButtonDown(0))
				{
					isSelecting = true;
					_lastSelectDownPos = Input.mousePosition;
					_selectRectangle.StartSelect();

					if (GridCursor.instance != null)
					{
						GridCursor.instance.Detach();
					}
				}
				else if (isSelecting && Input.GetMouseButton(0))
				{
					// Tentative selection previews the rectangle while the button is still held.
					if (_selectRectangle.HasSelection(_lastSelectDownPos, Input.mousePosition))
						_inputController.SelectUnitRangeTentative(_lastSelectDownPos, Input.mousePosition, shiftKey);
				}
				else if (isSelecting && Input.GetMouseButtonUp(0))
				{
					if (_selectRectangle.HasSelection(_lastSelectDownPos, Input.mousePosition))
						_inputController.SelectUnitRange(_lastSelectDownPos, Input.mousePosition, shiftKey);
					else
						_inputController.SelectUnit(_lastSelectDownPos, shiftKey);

					_selectRectangle.EndSelect();
					isSelecting = false;
				}
				else if (Input.GetMouseButtonUp(0))
				{
					// Releases more than 3 pixels from the press are ignored.
					if (Vector3.Distance(Input.mousePosition, _lastSelectDownPos) > 3)
						return;

					if (UICamera.hoveredObject != null)
					{
						var uiWidget = UICamera.hoveredObject.GetComponent<UIWidget>();
						if (uiWidget != null)
							return;
					}
					
					// An empty rectangle at the origin selects nothing, which clears the
					// selection; ClearSelection does the same.
					_inputController.SelectUnitRange(Vector3.zero, Vector3.zero, false);
				}
				else if (Input.GetMouseButtonDown(0))
				{
					// Records the press of an unmodified click for the distance test on release.
					_lastSelectDownPos = Input.mousePosition;
				}
			}
		}
		
		public void ClearSelection()
		{
			_inputController.SelectUnitRange(Vector3.zero, Vector3.zero, false);
		}
	}
}
