/*
 * Enumerations for contact source, email format, priority, participant type and personality type;
 * explicit values fix each member's integer.
 */
namespace Z_Notifier.Classes {
	public enum ContactType {
		PersonalContact = 0,
		EmailedContact = 1,
		SharedContact = 2,
		GALContact = 3
	}

	public enum EmailFormat {
		text = 0,
		HTML = 1
	}

	public enum EmailPriority {
		high = 0,
		normal = 1,
		low = 2
	}

	public enum ParticipantType {
		f = 0,
		t = 1,
		c = 2,
		b = 3,
		n = 4,
		s = 5
	}

	public enum PersonalityType {
		Account = 0,
		Identity = 1,
		Pop3 = 2,
		Imap = 3,
		DelegatedAccount = 4,
		DList = 5,
		DelegatedDList = 6,
		Default = 7
	}
}
