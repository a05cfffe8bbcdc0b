// Stand-in for System.DirectoryServices.AccountManagement, which Mono lacks: the Windows domain
// directory seen from this machine. As on Windows, a user is known only inside a domain, here
// when USERDNSDOMAIN is set; the address is the user name (USERNAME, as Windows sets it, else
// the login name) at that domain, in lower case.
// Outside a domain it throws, as the real directory does.
using System;

namespace System.DirectoryServices.AccountManagement {
	public enum ContextType {
		Machine = 0,
		Domain = 1,
		ApplicationDirectory = 2
	}

	public class PrincipalContext : IDisposable {
		public void Dispose() {
		}

		public PrincipalContext(ContextType contextType) {
			if (contextType == ContextType.Domain && UserPrincipal.domain() == "") {
				throw new InvalidOperationException("The server could not be contacted.");
			}
		}
	}

	public class UserPrincipal : IDisposable {
		public string EmailAddress { get; private set; }

		public void Dispose() {
		}

		internal static string domain() {
			return Environment.GetEnvironmentVariable("USERDNSDOMAIN") ?? "";
		}

		public static UserPrincipal Current {
			get {
				new PrincipalContext(ContextType.Domain);
				return new UserPrincipal { EmailAddress = ((Environment.GetEnvironmentVariable("USERNAME") ?? Environment.UserName) + "@" + domain()).ToLower() };
			}
		}
	}
}
