/*
 * In the editor only, pushes the troop counts set on the inspector sliders into the running game
 * at startup. For each nonzero slider it looks up one unit definition by a fixed id and hands it
 * with that count to Game.instance.SetTroops.
 */
using UnityEngine;

namespace OBREZA
{
	/// <summary>
	/// Assigns troop counts for testing in the editor.
	/// </summary>
	public class Cheater : MonoBehaviour {

		/// <summary>
		/// The 0–50 limit is applied by the inspector slider only; values assigned from code are
		/// not clamped.
		/// </summary>
		[Range(0, 50)] public int barbarians;
		[Range(0, 50)] public int archers;
		[Range(0, 50)] public int goblins;
		[Range(0, 50)] public int giants;
		[Range(0, 50)] public int wallBreakers;
		[Range(0, 50)] public int balloons;
		[Range(0, 50)] public int wizards;
		[Range(0, 50)] public int healers;
		[Range(0, 50)] public int dragons;
		[Range(0, 50)] public int pekkas;

		// Use this for initialization
		void Start () {
			// In a built player this check fails and Start does nothing, so counts left on the
			// component have no effect there.
			if (Application.isEditor)
			{
				// A count of zero skips the call entirely, so this script leaves that unit's troop
				// count as the game already has it.
				if (barbarians > 0) {
					Game.instance.SetTroops(UnitDatabase.instance.GetUnitById("buna"), barbarians);
				}
				if (archers > 0) {
					Game.instance.SetTroops(UnitDatabase.instance.GetUnitById("eno"), archers);
				}
				if (goblins > 0) {
					Game.instance.SetTroops(UnitDatabase.instance.GetUnitById("nameko"), goblins);
				}
				if (giants > 0) {
					Game.instance.SetTroops(UnitDatabase.instance.GetUnitById("eri"), giants);
				}
				if (wallBreakers > 0) {
					Game.instance.SetTroops(UnitDatabase.instance.GetUnitById("hukuro"), wallBreakers);
				}
				if (balloons > 0) {
					Game.instance.SetTroops(UnitDatabase.instance.GetUnitById("maitake"), balloons);
				}
				if (wizards > 0) {
					Game.instance.SetTroops(UnitDatabase.instance.GetUnitById("kikurage"), wizards);
				}
				if (healers > 0) {
					Game.instance.SetTroops(UnitDatabase.instance.GetUnitById("masyu"), healers);
				}
				if (dragons > 0) {
					Game.instance.SetTroops(UnitDatabase.instance.GetUnitById("truffle"), dragons);
				}
				if (pekkas > 0) {
					Game.instance.SetTroops(UnitDatabase.instance.GetUnitById("matutake"), pekkas);
				}
			}
		}
	}
}
