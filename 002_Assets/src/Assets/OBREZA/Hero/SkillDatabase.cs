// The heroes' attacks, active skills and passive abilities; a ScriptableObject loaded from Resources like UnitDatabase.
using System.Collections.Generic;
using UnityEngine;

namespace OBREZA {
	public class SkillDatabase : ScriptableObject {
		static SkillDatabase _instance;
		public List<SkillDefinition> skills;

		public static SkillDatabase instance {
			get {
				if (_instance == null) {
					_instance = Resources.Load("SkillDatabase") as SkillDatabase;
				}
				return _instance;
			}
		}

		public SkillDefinition GetSkill(string idString) {
			foreach (SkillDefinition skill in skills) {
				if (skill.idString == idString) {
					return skill;
				}
			}
			return null;
		}
	}
}
