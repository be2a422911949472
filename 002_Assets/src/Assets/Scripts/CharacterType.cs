// A hero's fighting kind (melee, tank, bow, magic, air magic, healer).
public enum CharacterType {
    /// <summary>
    /// Values number from 0 in this order, so reordering renumbers them.
    /// </summary>
    Melee_Kinsetsu,
    Tank_Tate,
    Range_Yumi,
    Magic_Mahou,
    AirMagic_KuchuMahou,
    Healer_Kaifuku
}
