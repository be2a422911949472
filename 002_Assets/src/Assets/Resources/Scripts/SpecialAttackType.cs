// Bit flags of what a unit is (Health.specialAttackFlags) and what an attack deals extra damage to (BaseAbility.specialAttackFlags).
[System.Flags]
public enum SpecialAttackType {
	None = 0,
	GroundHero = 1,
	AirHero = 2,
	Wall = 4,
	DefenseStructure = 8
}
