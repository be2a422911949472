// One skill of the SkillDatabase: the ability component (script: its class name) a hero gets, its parameters, potency and sound.
using System;

namespace OBREZA {
	[Serializable]
	public class SkillDefinition {
		public string idString;
		public string script;
		public string parameter1;
		public string parameter2;
		public float potency;
		public string sfx;

		public string name {
			get {
				return Language.Get(idString, "SkillName");
			}
		}

		public string description {
			get {
				return Language.Get(idString, "SkillDescription");
			}
		}
	}
}
