// Message posted on the Apex bus when a game-wide state changes (notifications, battle start/finish).
public class GameMessage {

	public enum Type {
		None,
		HeroCanLevelUp,
		CanHarvestResource,
		DidReceiveMail,
		DidTrainTroop,
		DidReceiveEngunRequest,
		DidReceiveRaidRequest,
		RequestStartBattle,
		DidStartBattle,
		DidDamage,
		DidFinishBattle,
	}

	public Type type = Type.None;
}
