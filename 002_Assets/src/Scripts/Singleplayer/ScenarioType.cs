// The kind of a quest map scenario (battle, fixed-army battle, paid unlock, boss fights).
public enum ScenarioType {
    Battle,
    FixedBattle,
    Money,
    KinokoBoss,
    TakenokoBoss
}
