using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using Z_Notifier.Classes;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Z_Notifier.Tests {
	/// <summary>
	/// What the tests share: a clean registry and app folder, the stand-in server on a free port
	/// with the licence setting pointed at it, and UI runs whose message boxes are answered.
	/// </summary>
	public static class TestEnv {
		public static readonly string AppFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lornenia", "Z-Notifier");
		private static StandInServer.Server server;

		public static StandInServer.Server Server {
			get {
				if (server == null) {
					TcpListener free = new TcpListener(IPAddress.Loopback, 0);
					free.Start();
					int port = ((IPEndPoint)free.LocalEndpoint).Port;
					free.Stop();
					server = new StandInServer.Server(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mailbox.xml"));
					server.Start(port);
				}
				// Again on each use: Main's Settings.Upgrade() reloads the setting.
				Properties.Settings.Default["licenseServer"] = server.BaseUrl;
				return server;
			}
		}

		public static int Port { get { return new Uri(Server.BaseUrl).Port; } }

		/// <summary>
		/// Empties the program's registry key and app folder, then reloads ZN's config and
		/// session as a fresh start would.
		/// </summary>
		public static void Reset(Action<Config> configure = null) {
			Server.ToString();
			// Main sets these for the whole process, and a real process runs it once.
			System.Globalization.CultureInfo.DefaultThreadCurrentCulture = null;
			System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = null;
			Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Lornenia", false);
			if (Directory.Exists(AppFolder)) Directory.Delete(AppFolder, true);
			Directory.CreateDirectory(AppFolder);
			ZN.config = new Config(false);
			configure?.Invoke(ZN.config);
			ZN.config.Save();
			ZN.zimbra = new Zimbra();
		}

		/// <summary>
		/// A session signed in against the stand-in.
		/// </summary>
		public static Zimbra SignIn(string user = "user@example.test", string password = "secret") {
			return new Zimbra(false, "127.0.0.1", Port, user, password);
		}

		public static void RunMain(params string[] args) {
			typeof(ZN).Assembly.GetType("Z_Notifier.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
		}

		private static readonly BlockingCollection<Action> uiJobs = new BlockingCollection<Action>();
		private static Thread uiThread;

		/// <summary>
		/// Runs action on the UI thread (one for the whole run: Mono's timers tick on the first
		/// UI thread only). While it runs, each message box is answered with reply and its text
		/// recorded, and each other form, once shown, is handed to onForm. Returns the message box
		/// texts. Whatever closes the program (Application.Exit) must do so inside the action's
		/// message loop: a run such as Application.Run(form) whose form onForm closes.
		/// </summary>
		public static List<string> Ui(Action action, Action<Form> onForm = null, DialogResult reply = DialogResult.OK) {
			if (uiThread == null) {
				uiThread = new Thread(() => { foreach (Action job in uiJobs.GetConsumingEnumerable()) job(); }) { IsBackground = true };
				uiThread.SetApartmentState(ApartmentState.STA);
				uiThread.Start();
			}
			List<string> texts = new List<string>();
			Exception error = null;
			ManualResetEvent done = new ManualResetEvent(false);
			uiJobs.Add(() => {
				HashSet<Form> seen = new HashSet<Form>();
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
				timer.Tick += (s, e) => {
					foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList()) {
						FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
						if (message != null) {
							texts.Add((string)message.GetValue(form));
							form.DialogResult = reply;
							form.Close();
						} else if (seen.Add(form) && onForm != null) {
							// Run outside the tick: Mono does not tick a timer again while its
							// handler runs, and onForm may open message boxes.
							form.BeginInvoke((Action)(() => {
								try { onForm(form); } catch (Exception ex) { error = ex; form.Close(); }
							}));
						}
					}
				};
				timer.Start();
				try { action(); } catch (Exception ex) { error = ex; }
				timer.Dispose();
				done.Set();
			});
			Assert.True(done.WaitOne(60000), "the UI run did not end");
			if (error != null) throw new Exception("UI run failed", error);
			return texts;
		}

		public static T Find<T>(Control parent, string name) where T : Control {
			return (T)parent.Controls.Find(name, true).First();
		}

		public static T Field<T>(object owner, string name) {
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
		}
	}
}
