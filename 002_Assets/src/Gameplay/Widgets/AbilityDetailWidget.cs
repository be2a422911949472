/*
 * Shows a skill definition's name, description and icon. When abilityDef is null it shows a
 * no-ability placeholder instead. The display updates each time abilityDef is assigned.
 */
using UnityEngine;

public class AbilityDetailWidget : MonoBehaviour {
	[SerializeField]
	private GameObject ability = null;

	[SerializeField]
	private GameObject noAbility = null;

	[SerializeField]
	private UILabel abilityName = null;

	[SerializeField]
	private UILabel abilityDescription = null;
    
	[SerializeField]
    private UISprite abilityIcon = null;

	private OBREZA.SkillDefinition _abilityDef = null;
	public OBREZA.SkillDefinition abilityDef {
		get { return _abilityDef; }
		set {
			_abilityDef = value;
			UpdateDisplay();
		}
	}
	
	private void UpdateDisplay() {
		if (_abilityDef == null) {
			// No ability.
	        ability.gameObject.SetActive(false);
	        noAbility.gameObject.SetActive(true);
		}
		else {
			// There is an ability.
	        ability.gameObject.SetActive(true);
	        noAbility.gameObject.SetActive(false);
	
	        abilityName.text = _abilityDef.name;
	        abilityDescription.text = _abilityDef.description;
	
	        // Init the Skill.
	        BasePassiveSkill skill = gameObject.AddComponent(_abilityDef.script) as BasePassiveSkill;
	        // The icon is read from a disabled instance of the definition's script. If that script
	        // is not a BasePassiveSkill, the icon keeps its previous sprite.
	        if (skill != null) {
				skill.enabled = false;
	            if (skill != null) {
	                abilityIcon.spriteName = skill.icon;
	            }
	        }
		}
	}
}
