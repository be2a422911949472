// Whether a hero walks or flies.
public enum PositionType {
    Ground_Chijou,
    Air_Kuchu
}
