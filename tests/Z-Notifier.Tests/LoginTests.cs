/*
 * Signs in through the password and two-factor dialogs against the local test server. Each dialog
 * is filled and closed with a chosen result, and what it returns is fed into a sign-in. The tests
 * cover four rules: a cancelled dialog gives empty values, a trusted code lets a later session
 * skip the code by reusing the first session's token and device id, a wrong code leaves the
 * sign-in pending, and a directory user from environment variables signs in only with the matching
 * preauth key.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace Z_Notifier.Tests {
	/// <summary>
	/// The sign-in steps Main takes behind the licence check: the password and two-factor
	/// dialogs feeding the sign-in, the trusted-device rule and the directory user.
	/// </summary>
	public class LoginTests {
		/// <summary>
		/// Shows a dialog as Main does, lets fill type into it and closes it with result.
		/// </summary>
		private static T answer<T>(Action<T> fill, DialogResult result) where T : Form, new() {
			// The dialog is captured in the closure so it can still be read after ShowDialog
			// returns. Setting DialogResult in the callback is what closes the modal dialog.
			T dialog = null;
			TestEnv.Ui(() => { dialog = new T(); dialog.ShowDialog(); }, form => { fill((T)form); form.DialogResult = result; });
			return dialog;
		}

		private static frmTwoFactorCode askCode(string code, bool trust, DialogResult result = DialogResult.OK) {
			return answer<frmTwoFactorCode>(f => {
				// Single makes the test fail if a dialog ever has a second text box or check box,
				// since the fill depends on there being one of each.
				f.Controls.OfType<TextBox>().Single().Text = code;
				f.Controls.OfType<CheckBox>().Single().Checked = trust;
			}, result);
		}

		[Fact]
		public void theAskedPasswordSignsInAndACancelGivesNone() {
			frmPassword asked = answer<frmPassword>(f => f.Controls.OfType<TextBox>().Single().Text = "secret", DialogResult.OK);
			Assert.NotEqual("", TestEnv.SignIn("user@example.test", asked.password).zmAuthToken);
			Assert.Equal("", answer<frmPassword>(f => f.Controls.OfType<TextBox>().Single().Text = "secret", DialogResult.Cancel).password);
		}

		[Fact]
		public void aTrustedCodeSignsInAndTheDeviceSkipsTheNextCode() {
			Zimbra zimbra = TestEnv.SignIn("twofa@example.test");
			Assert.True(zimbra.requireTwoFactorAutentication);
			frmTwoFactorCode dialog = askCode("111111", true);
			Assert.True(zimbra.refreshAuthToken(dialog.code, "", "") && dialog.trustDevice);
			Assert.False(zimbra.requireTwoFactorAutentication);
			Assert.NotEqual("", zimbra.trustedToken);

			Zimbra next = TestEnv.SignIn("twofa@example.test");
			// The second session sends no code, only the token and device id the first one earned.
			// Succeeding with them clears the two-factor flag.
			Assert.True(next.refreshAuthToken("", zimbra.trustedToken, zimbra.deviceId));
			Assert.False(next.requireTwoFactorAutentication);
			Assert.NotEmpty(next.getFolder());
		}

		[Fact]
		public void aWrongOrCancelledCodeLeavesTheSignInPending() {
			Zimbra zimbra = TestEnv.SignIn("twofa@example.test");
			Assert.False(zimbra.refreshAuthToken(askCode("000000", true).code, "", ""));
			Assert.True(zimbra.requireTwoFactorAutentication);
			frmTwoFactorCode cancelled = askCode("222222", true, DialogResult.Cancel);
			Assert.Equal("", cancelled.code);
			Assert.False(cancelled.trustDevice);
			// The cancelled dialog's empty code is still sent. It must fail, and while the state
			// stays pending, getFolder returns nothing.
			Assert.False(zimbra.refreshAuthToken(cancelled.code, "", ""));
			Assert.True(zimbra.requireTwoFactorAutentication);
			Assert.Empty(zimbra.getFolder());
		}

		[Fact]
		public void aDirectoryUserSignsInWithThePreauthKey() {
			string key = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mailbox.xml")).Root.Element("domain").Attribute("preauthKey").Value;
			Environment.SetEnvironmentVariable("USERDNSDOMAIN", null);
			// With USERDNSDOMAIN unset there is no directory domain, so the name comes back empty.
			Assert.Equal("", ZN.getActiveDirectoryUsername());
			Environment.SetEnvironmentVariable("USERNAME", "User");
			Environment.SetEnvironmentVariable("USERDNSDOMAIN", "EXAMPLE.TEST");
			try {
				string user = ZN.getActiveDirectoryUsername();
				// USERNAME and USERDNSDOMAIN are joined with an @ and both come out lowercased.
				Assert.Equal("user@example.test", user);
				Assert.NotEqual("", new Zimbra(false, "127.0.0.1", TestEnv.Port, user, "", key).zmAuthToken);
				// Any change to the preauth key, here a prefix, must leave the token empty.
				Assert.Equal("", new Zimbra(false, "127.0.0.1", TestEnv.Port, user, "", "wrong" + key).zmAuthToken);
			} finally {
				// USERDNSDOMAIN is cleared in finally so later tests never see a directory domain.
				Environment.SetEnvironmentVariable("USERDNSDOMAIN", null);
			}
		}
	}
}
