/*
 * Shows one skill's name, description and area, or a placeholder object when no skill is set.
 */
using UnityEngine;

using OBREZA;

public class SkillDetailWidget : MonoBehaviour
{
    [SerializeField]
    GameObject skill;

    [SerializeField]
    GameObject noSkill;
    
    [SerializeField]
    UILabel skillName;

    [SerializeField]
    UILabel skillDescription;

    [SerializeField]
    UILabel skillArea;

    SkillDefinition _skillDef;

    /// <summary>
    /// The setter is the only path to UpdateDisplay, so assigning skillDef redraws immediately.
    /// </summary>
    public SkillDefinition skillDef
    {
        set
        {
            _skillDef = value;
            UpdateDisplay();
        }
        get
        {
            return _skillDef;
        }
    }
    
    void UpdateDisplay()
    {
        // A null skill shows the noSkill object instead of the skill panel.
        if (_skillDef == null)
        {
            skill.gameObject.SetActive(false);
            noSkill.gameObject.SetActive(true);
        }
        else
        {
            skill.gameObject.SetActive(true);
            noSkill.gameObject.SetActive(false);
            skillName.text = _skillDef.name;
            skillDescription.text = _skillDef.description;
            
            // The area text is a localized lookup keyed by the skill's idString in the SkillArea
            // table.
            skillArea.text = Language.Get(_skillDef.idString, "SkillArea");
        }
    }
}
