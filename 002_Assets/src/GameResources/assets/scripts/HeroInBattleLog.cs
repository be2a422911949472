/*
 * Fills a battle-log portrait: SetInfo looks up the character by id to get its icon sprite and
 * writes the level as "Lv." text. Either widget may be left unassigned.
 */
using UnityEngine;

/// <summary>
/// 战报上出现的人物
/// </summary>
public class HeroInBattleLog : MonoBehaviour
{
    [SerializeField]
    private UI2DSprite illustration;
    [SerializeField]
    private UILabel levelLabel;
    
    /// <summary>
    /// 设置人物显示信息  id level
    /// </summary>
    public void SetInfo(string characterId, int level)
    {
        if (illustration)
        {
            var character = CharacterDatabase.instance.GetCharacter(characterId);
            illustration.sprite2D = character.LoadIconSprite();
        }
        if (levelLabel)
        {
            levelLabel.text = "Lv." + level;
        }

    }
}
