// Marks a display of one troop count (TroopDisplay).
namespace OBREZA {
    public interface ITroopResourceDisplay {
    }
}
