// A list item that shows a unit definition (tray, troop and research items).
namespace OBREZA {
    public interface IUnitDefinitionDisplay {
        UnitDefinition definition { set; }
    }
}
