/*
 * Fills one inbox row with a message, an optional sender name, an age label and an avatar. The age
 * comes from subtracting the parsed timestamp from the local clock.
 */
using UnityEngine;
using System;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using SimpleJSON;

public class Widget_InboxEntry : MonoBehaviour {
    public UILabel messageLabel;
    public UILabel displayNameLabel;
    public UILabel timeLabel;
    public UI2DSprite avatar;
    DateTime time = new DateTime();

    public void SetInfo(string message, string secretarySprite, string timeStamp, string displayName = "")
    {
        // If the timestamp cannot be parsed, the time label keeps whatever it showed before. For a
        // stamp two minutes old, FormatDate receives 120 seconds.
        if (DateTime.TryParse(timeStamp, out time))
        {
            TimeSpan diff = DateTime.Now - time;
            timeLabel.text = GameConfig.FormatDate((float)diff.TotalSeconds);
        }
        if (displayNameLabel != null)
        {
            displayNameLabel.text = displayName;
        }
        messageLabel.text = message;
       
        // The literal text "null" marks a message with no character, so the avatar sprite is left
        // unchanged.
        if (secretarySprite != "null")
        {
            CharacterDefinition character = CharacterDatabase.instance.GetCharacter(secretarySprite);
            avatar.sprite2D = character.LoadIconSprite();
        }
    }
}
