/*
 * Shows editable gold, elixir and dark elixir amounts for the single selected grid object when it
 * carries a ResourceStorage or ResourceProducer, and fades the panel in and out through its
 * TweenAlpha. Update decides each frame whether the panel should be visible, and calls
 * UpdateDisplay when the panel appears or the selection changes. UpdateDisplay greys out all three
 * inputs, then enables and fills only those that the object's components name, clamping amounts to
 * the capacity for the object's level. The three input handlers parse the typed text, clamp it to
 * the capacity cached by the last UpdateDisplay, write it to the map object and refresh the
 * building's sprite.
 */
using UnityEngine;

public class ResourceInputWidget : MonoBehaviour {

	[SerializeField]
	UISprite setGold;

	[SerializeField]
	UISprite setElixir;

	[SerializeField]
	UISprite setDarkElixir;

	[SerializeField]
	UIInput goldInput;

	[SerializeField]
	UIInput elixirInput;

	[SerializeField]
	UIInput darkElixirInput;

    /// <summary>
    /// True while this widget has toggled itself visible; together with the alpha check in Update
    /// it decides whether the next toggle hides or shows the panel.
    /// </summary>
    bool showing = false;

    TweenAlpha tween;
    UIWidget widget;

    /// <summary>
    /// Capacities cached by UpdateDisplay and used as upper bounds by the input handlers; these
    /// initial values apply only until UpdateDisplay first sets them.
    /// </summary>
    float maxGold = 10000;
    float maxElixir = 1000;
    float maxDarkElixir = 1000;

    /// <summary>
    /// Selection seen on the previous frame, which Update compares against to spot a change of
    /// selected object.
    /// </summary>
    GridObject _prevObject;

    /// <summary>
    /// Returns the selected grid object only when exactly one is selected; no selection or several
    /// give null, which Update treats as nothing to show.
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

        // Subscribed so that a level change recomputes capacities and re-clamps the shown values.
        LevelSliderWidget.onLevelChange += UpdateDisplay;
    }

    void OnDisable()
    {
        LevelSliderWidget.onLevelChange -= UpdateDisplay;
    }

    void Update ()
    {
        // Nothing is shown or changed until a grid cursor exists.
        if (GridCursor.instance == null)
        {
            return;
        }

        bool containsResources = false;

        if(gridObject != null)
        {
            if(gridObject.GetComponent<ResourceStorage>() != null || gridObject.GetComponent<ResourceProducer>() != null)
            {
                containsResources = true;
            }
        }


        // Counts as visible when this widget showed itself, or when the panel is already fully
        // opaque and not tweening; for example, alpha 1 with the tween disabled counts as shown
        // even if showing is false.
        if (showing == true || (widget.alpha == 1 && tween.enabled == false))
        {
            if(!containsResources)
            {
                showing = false;
                // Toggle reverses the alpha tween, which fades the panel out here.
                tween.Toggle();
            }
            else
            {
                // While visible, the display is refreshed only when the selection has switched to
                // another object, not on every frame.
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

        // Recorded after the checks so that the next frame can detect a change.
        _prevObject = gridObject;
    }

    public void UpdateDisplay()
    {
        MapObject mapObject = null;
        if (gridObject != null)
        {
            mapObject = gridObject.mapObject;
        }

        if (mapObject == null)
        {
            return;
        }
        
        // Levels of zero or below are raised to 1 before any capacity lookup, and the map object
        // keeps the corrected level.
        if (mapObject.level <= 0)
        {
            mapObject.level = 1;
        }

        // All three inputs start greyed at half alpha with their colliders off, so only the types
        // matched by a component below become clickable.
        setGold.alpha = .5f;
        goldInput.collider.enabled = false;

        setElixir.alpha = .5f;
        elixirInput.collider.enabled = false;

        setDarkElixir.alpha = .5f;
        darkElixirInput.collider.enabled = false;

        ResourceStorage[] resourceStorages = gridObject.GetComponents<ResourceStorage>();

        ResourceProducer[] resourceProducers = gridObject.GetComponents<ResourceProducer>();

        // Storage components take the type-specific storage capacity property.
        foreach (var storage in resourceStorages)
        {
            switch(storage.resourceType)
            {
                case ResourceType.Gold:
                    setGold.alpha = 1f;

                    goldInput.collider.enabled = true;

                    float gold = mapObject["gold"];

                    maxGold = mapObject.unit.GetProperty(UnitPropertyType.StorageCapacityGold, mapObject.level);

                    // Amounts above capacity are clamped and written back; for example, 12000 gold
                    // with a capacity of 10000 becomes 10000 in both the map object and the input.
                    if(gold > maxGold)
                    {
                        gold = maxGold;
                        mapObject["gold"] = maxGold;
                    }

                    goldInput.value = gold.ToString();

                    break;

                case ResourceType.Elixir:

                    setElixir.alpha = 1f;

                    elixirInput.collider.enabled = true;

                    float elixir = mapObject["elixir"];

                    maxElixir = mapObject.unit.GetProperty(UnitPropertyType.StorageCapacityElixir, mapObject.level);

                    if (elixir > maxElixir)
                    {
                        elixir = maxElixir;
                        mapObject["elixir"] = maxElixir;
                    }

                    elixirInput.value = elixir.ToString();

                    break;

                case ResourceType.DarkElixir:

                    setDarkElixir.alpha = 1f;

                    darkElixirInput.collider.enabled = true;

                    float darkElixir = mapObject["darkElixir"];

                    maxDarkElixir = mapObject.unit.GetProperty(UnitPropertyType.StorageCapacityDarkElixir, mapObject.level);

                    if (darkElixir > maxDarkElixir)
                    {
                        darkElixir = maxDarkElixir;
                        mapObject["darkElixir"] = maxDarkElixir;
                    }

                    darkElixirInput.value = darkElixir.ToString();

                    break;
            }
        }

        // Producers run after storages, so for a type that both supply, the producer's Capacity
        // property overwrites the cached maximum; each producer also receives that value as its
        // resourceCapacity.
        foreach (var producer in resourceProducers)
        {
            switch (producer.resourceType)
            {
                case ResourceType.Gold:
                    setGold.alpha = 1f;

                    goldInput.collider.enabled = true;

                    float gold = mapObject["gold"];

                    maxGold = mapObject.unit.GetProperty(UnitPropertyType.Capacity, mapObject.level);
                    producer.resourceCapacity = maxGold;

                    if (gold > maxGold)
                    {
                        gold = maxGold;
                        mapObject["gold"] = maxGold;
                    }

                    goldInput.value = gold.ToString();

                    break;

                case ResourceType.Elixir:

                    setElixir.alpha = 1f;

                    elixirInput.collider.enabled = true;

                    float elixir = mapObject["elixir"];

                    maxElixir = mapObject.unit.GetProperty(UnitPropertyType.Capacity, mapObject.level);
                    producer.resourceCapacity = maxElixir;

                    if (elixir > maxElixir)
                    {
                        elixir = maxElixir;
                        mapObject["elixir"] = maxElixir;
                    }

                    elixirInput.value = elixir.ToString();

                    break;

                case ResourceType.DarkElixir:

                    setDarkElixir.alpha = 1f;

                    darkElixirInput.collider.enabled = true;

                    float darkElixir = mapObject["darkElixir"];

                    maxDarkElixir = mapObject.unit.GetProperty(UnitPropertyType.Capacity, mapObject.level);
                    producer.resourceCapacity = maxDarkElixir;

                    if (darkElixir > maxDarkElixir)
                    {
                        darkElixir = maxDarkElixir;
                        mapObject["darkElixir"] = maxDarkElixir;
                    }

                    darkElixirInput.value = darkElixir.ToString();

                    break;
            }
        }
    }

    /// <summary>
    /// Hooked to the gold input. Text that is not an integer is ignored; otherwise the value is
    /// clamped to maxGold, stored, and passed on to the building's sprite.
    /// </summary>
    public void GoldInputChange()
    {
        if (GridCursor.instance == null)
        {
            return;
        }

        if (gridObject == null || gridObject.mapObject == null)
        {
            return;
        }

        int newValue;
        if (!int.TryParse(goldInput.value, out newValue))
        {
            return;
        }
		// Over-capacity text is rewritten; for example, typing 15000 with a maxGold of 10000
		// stores and shows 10000.
		if (newValue > maxGold)
		{
			newValue = (int)maxGold;
			goldInput.value = maxGold.ToString();
		}
		gridObject.mapObject["gold"] = newValue;
        UpdateSprite(newValue);
    }

    /// <summary>
    /// Same flow as GoldInputChange, applied to elixir and maxElixir.
    /// </summary>
    public void ElixirInputChange()
    {
        if (GridCursor.instance == null)
        {
            return;
        }
        if (gridObject == null || gridObject.mapObject == null)
        {
            return;
        }
        int newValue;
        if (!int.TryParse(elixirInput.value, out newValue))
        {
            return;
        }
		if (newValue > maxElixir)
		{
			newValue = (int)maxElixir;
			elixirInput.value = maxElixir.ToString();
		}
        gridObject.mapObject["elixir"] = newValue;
        UpdateSprite(newValue);
    }

    /// <summary>
    /// Same flow as GoldInputChange, applied to dark elixir and maxDarkElixir.
    /// </summary>
    public void DarkElixirInputChange()
    {
        if (GridCursor.instance == null)
        {
            return;
        }
        if (gridObject == null || gridObject.mapObject == null)
        {
            return;
        }
        int newValue;
        if (!int.TryParse(darkElixirInput.value, out newValue))
        {
            return;
        }
		if (newValue > maxDarkElixir)
		{
			newValue = (int)maxDarkElixir;
			darkElixirInput.value = maxDarkElixir.ToString();
		}
        gridObject.mapObject["darkElixir"] = newValue;
        UpdateSprite(newValue);
    }

    /// <summary>
    /// Pushes the amount to the producer if there is one, and otherwise to the storage, then has
    /// that component redraw. When both are attached, only the producer is updated.
    /// </summary>
    void UpdateSprite(int inputAmount)
    {
        var resourceProducer = gridObject.GetComponent<ResourceProducer>();
        var resourceStorage = gridObject.GetComponent<ResourceStorage>();

        if(resourceProducer != null)
        {
            resourceProducer.resource = inputAmount;
            resourceProducer.UpdateSprite();
        }
        else if (resourceStorage != null)
        {
            resourceStorage.resourceAmount = inputAmount;
            resourceStorage.UpdateSprite();
        }
    }
}
