// The leader post a hero holds (secretary or the leader of a building category), None when it holds none.
public enum LeaderType {
	None,
	Secretary,
	Resource,
	Army,
	Defense,
	Walls
}
