/*
 * Slider-based counterpart that shows the gold, elixir and dark elixir of the single selected grid
 * object as label text and slider fill, with plus and minus buttons that step by one. Update shows
 * or hides the panel through its TweenAlpha, and calls UpdateDisplay when the panel appears or the
 * selection changes. UpdateDisplay disables every row, then enables the rows that the object's
 * storage and producer components name, setting each slider to the amount divided by the capacity
 * it caches. The slider callbacks turn the 0 to 1 slider value back into an amount using that
 * cached capacity, and the button handlers write a clamped step and redraw through UpdateDisplay.
 */
using UnityEngine;

public class ResourceSliderWidget : MonoBehaviour
{
    TweenAlpha tween;
    UIWidget widget;

    public UILabel goldLabel;
    public UISlider goldSlider;

    public UILabel elixirLabel;
    public UISlider elixirSlider;

    public UILabel darkElixirLabel;
    public UISlider darkElixirSlider;

    public UIButton goldUpBtn;
    public UIButton goldDownBtn;
    public UIButton elixirUpBtn;
    public UIButton elixirDownBtn;
    public UIButton darkElixirUpBtn;
    public UIButton darkElixirDownBtn;

    bool showing = false;

    /// <summary>
    /// Capacities cached by UpdateDisplay; the slider callbacks and step buttons scale and clamp
    /// against whichever value was stored last.
    /// </summary>
    float maxGold = 10000;
    float maxElixir = 1000;
    float maxDarkElixir = 1000;

    GridObject _prevObject;

    /// <summary>
    /// Non-null only when exactly one grid object is selected.
    /// </summary>
    public GridObject gridObject
    {
        get
        {
            if (GridObject.HasSelection)
            {
                var selection = GridObject.GetSelection();

                if (selection.Length == 1)
                {
                    return selection[0];
                }
            }

            return null;
        }

    }

    void Start()
    {
        tween = gameObject.GetComponent<TweenAlpha>();
        widget = gameObject.GetComponent<UIWidget>();
    }
	
	void Update ()
    {
        if (GridCursor.instance == null)
        {
            return;
        }

        bool containsResources = false;

        if (gridObject != null)
        {
            if (gridObject.GetComponent<ResourceStorage>() != null || gridObject.GetComponent<ResourceProducer>() != null)
            {
                containsResources = true;
            }
        }

        

        // Counts as visible when this widget showed itself, or when the panel is fully opaque with
        // its tween idle.
        if(showing == true || (widget.alpha == 1 && tween.enabled == false))
        {
            if(!containsResources)
            {
                showing = false;
                tween.Toggle();
            }
            else
            {
                // While visible, the display is refreshed only when the selected object changes.
                if(_prevObject != gridObject)
                {
                    UpdateDisplay();
                }
            }
        }
        else
        {
            if(containsResources)
            {
                showing = true;
                tween.Toggle();
                UpdateDisplay();
            }
        }

        _prevObject = gridObject;
	}

	void UpdateDisplay()
	{
		// Reads mapObject directly from gridObject, so the caller must ensure that a single object
		// is selected, as Update does.
		MapObject mapObject = gridObject.mapObject;
		
		if (mapObject == null)
		{
			return;
		}
		
		// Levels of zero or below are raised to 1 before the capacity lookup and kept on the map
		// object.
		if (mapObject.level <= 0)
		{
			mapObject.level = 1;
		}

        // Every row starts greyed, with its slider disabled and its buttons unclickable, until a
        // matching component re-enables it.
        goldLabel.alpha = .5f;
        goldSlider.alpha = .5f;
        goldSlider.enabled = false;

        elixirLabel.alpha = .5f;
        elixirSlider.alpha = .5f;
        elixirSlider.enabled = false;

        darkElixirLabel.alpha = .5f;
        darkElixirSlider.alpha = .5f;
        darkElixirSlider.enabled = false;

        goldUpBtn.collider.enabled = false;
        goldDownBtn.collider.enabled = false;

        elixirUpBtn.collider.enabled = false;
        elixirDownBtn.collider.enabled = false;

        darkElixirUpBtn.collider.enabled = false;
        darkElixirDownBtn.collider.enabled = false;

        ResourceStorage[] resourceStorages = gridObject.GetComponents<ResourceStorage>();

        ResourceProducer[] resourceProducers = gridObject.GetComponents<ResourceProducer>();

        foreach (var storage in resourceStorages)
        {
            switch(storage.resourceType)
            {
                case ResourceType.Gold:
                    goldLabel.alpha = 1f;
                    goldSlider.alpha = 1f;
                    goldSlider.enabled = true;


                    float gold = mapObject["gold"];
                    goldLabel.text = "Gold: " + gold;

                    maxGold = mapObject.unit.GetProperty(UnitPropertyType.StorageCapacityGold, mapObject.level);

                    // The slider shows the fraction of capacity; for example, 2500 gold out of
                    // 10000 gives 0.25.
                    goldSlider.value = gold/maxGold;

                    goldUpBtn.collider.enabled = true;
                    goldDownBtn.collider.enabled = true;

                    break;

                case ResourceType.Elixir:

                    elixirLabel.alpha = 1f;
                    elixirSlider.alpha = 1f;
                    elixirSlider.enabled = true;

                    float elixir = mapObject["elixir"];
                    elixirLabel.text = "Elixir: " + elixir;

                    maxElixir = mapObject.unit.GetProperty(UnitPropertyType.StorageCapacityElixir, mapObject.level);

                    elixirSlider.value = elixir / maxElixir;

                    elixirUpBtn.collider.enabled = true;
                    elixirDownBtn.collider.enabled = true;

                    break;

                case ResourceType.DarkElixir:

                    darkElixirLabel.alpha = 1f;
                    darkElixirSlider.alpha = 1f;
                    darkElixirSlider.enabled = true;

                    float darkElixir = mapObject["darkElixir"];
                    darkElixirLabel.text = "DarkElixir: " + darkElixir;

                    maxDarkElixir = mapObject.unit.GetProperty(UnitPropertyType.StorageCapacityDarkElixir, mapObject.level);

                    darkElixirSlider.value = darkElixir / maxDarkElixir;

                    darkElixirUpBtn.collider.enabled = true;
                    darkElixirDownBtn.collider.enabled = true;

                    break;
            }
        }

        // Producer rows run after storage rows, so the producer's Capacity value is the one left
        // cached for a type that both supply; stored amounts are shown as they are, without
        // clamping.
        foreach (var producer in resourceProducers)
        {
            switch (producer.resourceType)
            {
                case ResourceType.Gold:
                    goldLabel.alpha = 1f;
                    goldSlider.alpha = 1f;
                    goldSlider.enabled = true;


                    float gold = mapObject["gold"];
                    goldLabel.text = "Gold: " + gold;

                    maxGold = mapObject.unit.GetProperty(UnitPropertyType.Capacity, mapObject.level);

                    goldSlider.value = gold / maxGold;

                    goldUpBtn.collider.enabled = true;
                    goldDownBtn.collider.enabled = true;

                    break;

                case ResourceType.Elixir:

                    elixirLabel.alpha = 1f;
                    elixirSlider.alpha = 1f;
                    elixirSlider.enabled = true;

                    float elixir = mapObject["elixir"];
                    elixirLabel.text = "Elixir: " + elixir;

                    maxElixir = mapObject.unit.GetProperty(UnitPropertyType.Capacity, mapObject.level);

                    elixirSlider.value = elixir / maxElixir;

                    elixirUpBtn.collider.enabled = true;
                    elixirDownBtn.collider.enabled = true;

                    break;

                case ResourceType.DarkElixir:

                    darkElixirLabel.alpha = 1f;
                    darkElixirSlider.alpha = 1f;
                    darkElixirSlider.enabled = true;

                    float darkElixir = mapObject["darkElixir"];
                    darkElixirLabel.text = "DarkElixir: " + darkElixir;

                    maxDarkElixir = mapObject.unit.GetProperty(UnitPropertyType.Capacity, mapObject.level);

                    darkElixirSlider.value = darkElixir / maxDarkElixir;

                    darkElixirUpBtn.collider.enabled = true;
                    darkElixirDownBtn.collider.enabled = true;

                    break;
            }
        }
    }

	/// <summary>
	/// Converts the slider fraction back into a whole amount: a value of 0.25 with a maxGold of
	/// 10000 stores 2500, and the label shows the floor of the stored amount.
	/// </summary>
	public void GoldSliderValueChanged()
	{
        if (GridCursor.instance == null)
        {
            return;
        }

        if (gridObject == null || gridObject.mapObject == null)
		{
			return;
		}

		gridObject.mapObject["gold"] = Mathf.Round(goldSlider.value * maxGold);

		goldLabel.text = "Gold: " + Mathf.FloorToInt(gridObject.mapObject["gold"]);
	}
	
	/// <summary>
	/// Same conversion as the gold handler, using maxElixir.
	/// </summary>
	public void ElixirSliderValueChanged()
	{
		if (gridObject == null || gridObject.mapObject == null)
		{
			return;
		}


		gridObject.mapObject["elixir"] = Mathf.Round(elixirSlider.value * maxElixir);


		elixirLabel.text = "Elixir: " + Mathf.FloorToInt(gridObject.mapObject["elixir"]);
	}
	
	/// <summary>
	/// Same conversion as the gold handler, using maxDarkElixir.
	/// </summary>
	public void DarkElixirSliderValueChanged()
	{
		if (gridObject == null || gridObject.mapObject == null)
		{
			return;
		}


		gridObject.mapObject["darkElixir"] = Mathf.Round(darkElixirSlider.value * maxDarkElixir);

		darkElixirLabel.text = "DarkElixir: " + Mathf.FloorToInt(gridObject.mapObject["darkElixir"]);
	}

	/// <summary>
	/// Steps gold up by one within 0 to maxGold, so 10000 at a capacity of 10000 stays 10000, then
	/// redraws the labels and sliders. This expects a single selected object.
	/// </summary>
	public void GoldUp()
	{
		float gold = gridObject.mapObject["gold"];
		gold = Mathf.Clamp(gold + 1, 0, maxGold);
		gridObject.mapObject["gold"] = gold;
		UpdateDisplay();
	}
	
	/// <summary>
	/// Steps gold down by one and never goes below 0.
	/// </summary>
	public void GoldDown()
	{
		float gold = gridObject.mapObject["gold"];
		gold = Mathf.Clamp(gold - 1, 0, maxGold);
		gridObject.mapObject["gold"] = gold;
		UpdateDisplay();
	}
	
	/// <summary>
	/// Elixir step up, clamped to maxElixir.
	/// </summary>
	public void ElixirUp()
	{
		float elixir = gridObject.mapObject["elixir"];
		elixir = Mathf.Clamp(elixir + 1, 0, maxElixir);
		gridObject.mapObject["elixir"] = elixir;
		UpdateDisplay();
	}
	
	/// <summary>
	/// Elixir step down, floored at 0.
	/// </summary>
	public void ElixirDown()
	{
		float elixir = gridObject.mapObject["elixir"];
		elixir = Mathf.Clamp(elixir - 1, 0, maxElixir);
		gridObject.mapObject["elixir"] = elixir;
		UpdateDisplay();
	}
	
	/// <summary>
	/// Dark elixir step up, clamped to maxDarkElixir.
	/// </summary>
	public void DarkElixirUp()
	{
		float darkElixir = gridObject.mapObject["darkElixir"];
		darkElixir = Mathf.Clamp(darkElixir + 1, 0, maxDarkElixir);
		gridObject.mapObject["darkElixir"] = darkElixir;
		UpdateDisplay();
	}

	/// <summary>
	/// Dark elixir step down, floored at 0.
	/// </summary>
	public void DarkElixirDown()
	{
		float darkElixir = gridObject.mapObject["darkElixir"];
		darkElixir = Mathf.Clamp(darkElixir - 1, 0, maxDarkElixir);
		gridObject.mapObject["darkElixir"] = darkElixir;
		UpdateDisplay();
	}
}
