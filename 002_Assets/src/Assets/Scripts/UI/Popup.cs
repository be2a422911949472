/*
 * Draws a popup list in immediate-mode GUI. A button-styled label opens a single-column selection
 * grid over itself when the mouse is pressed inside it, and the next mouse release closes the
 * list. The caller owns the open flag and the selected index and passes both by ref on every OnGUI
 * call. The return value is true only on the event where the list closes.
 */
using UnityEngine;

public class Popup
{
    /// <summary>
    /// A fixed hint makes each popup's control ID depend only on its draw order, so IDs stay stable
    /// between events.
    /// </summary>
    private static int popupListHash = "PopupList".GetHashCode();
    
    public static bool List(Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, GUIContent[] listContent, GUIStyle listStyle)
    {
        // The strings name the built-in styles and convert implicitly to GUIStyle.
        return List(position, ref showList, ref listEntry, buttonContent, listContent, "button", "box", listStyle);
    }
    
    public static bool List(Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, GUIContent[] listContent, GUIStyle buttonStyle, GUIStyle boxStyle, GUIStyle listStyle)
    {
        int controlID = GUIUtility.GetControlID(popupListHash, FocusType.Passive);
        bool done = false;
        
        switch (Event.current.GetTypeForControl(controlID))
        {
            case EventType.mouseDown:
                if (position.Contains(Event.current.mousePosition))
                {
                    // Taking hotControl routes the matching mouse release to this control even
                    // when it happens outside the button.
                    GUIUtility.hotControl = controlID;
                    showList = true;
                }
            break;
            
            case EventType.mouseUp:
                if (showList)
                    done = true;
            break;
        }
        
        GUI.Label(position, buttonContent, buttonStyle);
        if (showList)
        {
            // The list starts at the button's top-left and is one entry high per item; for
            // example, 20 pixel entries times 5 items give 100. An empty listContent throws at
            // index 0.
            Rect listRect = new Rect(position.x, position.y, position.width, listStyle.CalcHeight(listContent[0],1.0f)*listContent.Length);
            GUI.Box(listRect, string.Empty, boxStyle);
            listEntry = GUI.SelectionGrid(listRect, listEntry, listContent, 1, listStyle);
        }
        
        if (done)
            showList = false;
            
        return done;
    }
}
