/*
 * Debug widget that fades in while grid objects are selected and lets the selection's HP be read
 * and edited. Update polls GridObject's selection each frame and refreshes the label and slider
 * from the first selected object. The shared maxHP field is the slider's scale: UpdateDisplay sets
 * it per selection, SliderValueChanged turns the slider value back into HP for every selected
 * object, and Up and Down step each one's health by one.
 */
using UnityEngine;

public class HPSliderWidget : MonoBehaviour {
	TweenAlpha tween;
	
	[SerializeField] UILabel hpLabel;
	[SerializeField] UISlider hpSlider;

	/// <summary>
	/// Tracks the shown state so Toggle is called only once per change between selected and
	/// unselected.
	/// </summary>
	bool showing;
	float maxHP = 100f;
	
	void Start()
	{
		tween = gameObject.GetComponent<TweenAlpha>();		
	}
	
	void Update()
	{
		if (GridObject.HasSelection) 
		{		
			if(!showing)
			{
				showing = true;
				tween.Toggle();
			}
			
			GridObject[] selection = GridObject.GetSelection();
			
			if(selection.Length > 0)
			{
				UpdateDisplay(selection[0], selection.Length == 1);
			}
		}
		else
		{
			if(showing)
			{
				showing = false;
				tween.Toggle();
			}
		}
	}

	void UpdateDisplay(GridObject gridObject, bool setMaxHP)
	{
		MapObject mapObject = gridObject.mapObject;
		if (mapObject) {
			if(mapObject.health < 0)
				mapObject.health = 0;
			
			if(setMaxHP) {
				// A single selection uses that unit's hitpoints at its level as the range, one
				// step per HP: 250 HP gives 250 steps.
				maxHP = gridObject.unitDefinition.GetProperty(UnitPropertyType.Hitpoints, gridObject.mapObject.level);
				hpSlider.numberOfSteps = (int) (maxHP);
			} else {
				maxHP = 100f;
			}
			
			hpLabel.text = "HP: " + mapObject.health;
			// Position is health as a fraction of maxHP: 75 health of 250 gives 0.3.
			hpSlider.value = maxHP < 0f ? 0f : Mathf.Max(0f, mapObject.health) / maxHP;
		} else {
			Debug.Log("Map Object Null!");
		}
	}
	
	public void SliderValueChanged()
	{
		// Converts the fraction back to whole HP: 0.3 × 250 = 75; with several selected, 0.5 × 100
		// = 50, then clamped below to each object's own hitpoints.
		float hp = Mathf.Clamp(Mathf.Round(hpSlider.value * maxHP), 0, maxHP);
		
		hpLabel.text = "HP: " + hp;
		
		GridObject[] gridObjects = GridObject.GetSelection();
		
		foreach(GridObject gridObject in gridObjects) {
			MapObject mapObject = gridObject.mapObject;
			if (mapObject) {
				mapObject.health = Mathf.Clamp(hp, 0, gridObject.unitDefinition.GetProperty(UnitPropertyType.Hitpoints, mapObject.level));
			}
		}
	}
	
	public void Up()
	{
		GridObject[] selection = GridObject.GetSelection();
		
		foreach(GridObject gridObject in selection) {
			MapObject mapObject = gridObject.mapObject;
			if (mapObject) {
				mapObject.health++;
				
				// maxHP is left holding the last selected object's hitpoints, which
				// SliderValueChanged then uses as its scale.
				maxHP = gridObject.unitDefinition.GetProperty(UnitPropertyType.Hitpoints, mapObject.level);
				
				if(mapObject.health > maxHP)
					mapObject.health = maxHP;
			}
		}
	}
	
	public void Down()
	{
		GridObject[] selection = GridObject.GetSelection();
		
		foreach(GridObject gridObject in selection) {
			MapObject mapObject = gridObject.mapObject;
			if (mapObject) {
				mapObject.health--;
				
				maxHP = gridObject.unitDefinition.GetProperty(UnitPropertyType.Hitpoints, mapObject.level);
				
				if(mapObject.health < 0)
					mapObject.health = 0;
			}
		}
	}
}
