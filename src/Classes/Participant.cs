/*
 * Participant in a message: a username, a display name and a one-letter ParticipantType.
 */
namespace Z_Notifier.Classes {
	public class Participant {
		public string username;
		public string displayName;
		public ParticipantType type;

		public Participant(string username, string displayName, ParticipantType type) {
			this.username = username;
			this.displayName = displayName;
			this.type = type;
		}

		/// <summary>
		/// Maps the exact lowercase codes "f", "t", "c", "b", "n" and "s" to the enum member of the
		/// same name; any other input, including null, empty or uppercase, yields t.
		/// </summary>
		public static ParticipantType getParticipantTypeByName(string type) {
			switch(type) {
				case "f": return ParticipantType.f;
				case "t": return ParticipantType.t;
				case "c": return ParticipantType.c;
				case "b": return ParticipantType.b;
				case "n": return ParticipantType.n;
				case "s": return ParticipantType.s;
				default: return ParticipantType.t;
			}
		}
	}
}
