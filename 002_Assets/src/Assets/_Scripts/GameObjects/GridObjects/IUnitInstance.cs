// A unit placed in the world (building or character): its definition, level and hitpoints.
public interface IUnitInstance {
	UnitDefinition unitDefinition { get; }
	int level { get; }
	float maxHitpoints { get; }
}
