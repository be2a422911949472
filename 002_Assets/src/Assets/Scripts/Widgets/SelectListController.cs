/*
 * Steps a UIPopupList to its next or previous item, wrapping around at either end.
 */
using UnityEngine;

public class SelectListController : MonoBehaviour {

    public UIPopupList listOption;


    public void NextOption()
    {
        // Finds the index of the current value. If no item matches, the index stays 0; if several
        // items match, the last match wins.
        int selectedIndex = 0;
        for (int x = 0; x < listOption.items.Count; x++)
        {
            if (listOption.value == listOption.items[x])
            {
                selectedIndex  = x;
            }
        }

        // From the last item, wraps to the first; for example, with 3 items, index 2 goes to index
        // 0.
        if (selectedIndex >= listOption.items.Count - 1)
        {
            listOption.value = listOption.items[0];
        }
        else
        {
            listOption.value = listOption.items[selectedIndex + 1];
        }
    }

    public void PreviousOption()
    {
		int selectedIndex = 0;
		for (int x = 0; x < listOption.items.Count; x++)
		{
			if (listOption.value == listOption.items[x])
			{
				selectedIndex  = x;
			}
		}

		// From index 0, or from a value that matched nothing, wraps to the last item.
		if (selectedIndex <= 0)
		{
            listOption.value = listOption.items[listOption.items.Count - 1];
		}
		else
		{
            listOption.value = listOption.items[selectedIndex - 1];
		}
    }
}
