// A view that shows a map object (a building's info item).
namespace OBREZA {
	public interface IMapObjectDisplay {
		MapObject mapObject { set; }
	}
}
