// Named hero voice lines; the value is the voice number given to CharacterDefinition.PlayVoice.
public enum HeroVoiceType {
    Loading = 1,
    BattleWin = 3,
    BattleLose = 4,
    Set_Leader = 14
}
