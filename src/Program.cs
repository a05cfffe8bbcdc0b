/*
 * Starts the program. It migrates settings after an upgrade, sets up TLS and certificate checks,
 * and picks credentials: a directory user with a preauth key, or a stored username and password.
 * It then polls the license service until it stops answering 'waiting', fetches the server config
 * and signs in, handling two-factor codes. When credentials, a license or a token are missing, it
 * opens the settings form instead. With arguments it shows a popup for them. Otherwise it applies
 * a per-session instance limit, registers the shortcut, autostart and mail-client entries, may run
 * an update, and runs the main popup form.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Z_Notifier.Lib;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using Z_Notifier.Properties;
using Z_Notifier.Classes;

namespace Z_Notifier {
    internal class Program {
        [STAThread]
        private static void Main(string[] args) {
            try {
                // When the upgrade flag is set, settings from the previous install are pulled in
                // with Upgrade and a new Config(false) replaces the current one. The flag is then
                // cleared and the default sounds are assigned before saving, so this block runs
                // once per upgrade.
                if (ZN.config.upgradeRequired) {
                    Settings.Default.Upgrade();
                    ZN.config = new Classes.Config(false);
                    ZN.config.upgradeRequired = false;
                    ZN.config.appointmentSound = "impressed.wav";
                    ZN.config.messageSound = "light.wav";
                    ZN.config.Save();
                }

                // Forces TLS 1.2 for connections made through the .NET web stack, which includes
                // the license, config and server calls below.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                // Accepts a server certificate only when the platform reports no chain or name
                // error of any kind.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(
                        delegate (object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                        { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; }
                    );

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                string adUsername = ZN.getActiveDirectoryUsername();
                string username = "";
                string password = "";
                string preauthKey = "";
                string proxyHost = ZN.config.proxyHost;

                // Directory sign-in takes priority when both a directory username and a preauth
                // key exist, and it needs no password. The preferred culture is set as the thread
                // default before any form opens, so later forms load their strings in that
                // language.
                if (adUsername != "" && ZN.config.preauthKey != "") {
                    System.Globalization.CultureInfo preferedCulture = ZN.config.currentCulture;
                    System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = preferedCulture;
                    System.Globalization.CultureInfo.DefaultThreadCurrentCulture = preferedCulture;

                    username = adUsername;
                    preauthKey = ZN.config.preauthKey;
                } else if (ZN.config.username != "" && ZN.config.password != "") {
                    System.Globalization.CultureInfo preferedCulture = ZN.config.currentCulture;
                    System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = preferedCulture;
                    System.Globalization.CultureInfo.DefaultThreadCurrentCulture = preferedCulture;

                    username = ZN.config.username;
                    // With askPassword set, the stored password is ignored and a modal dialog asks
                    // for it on every start.
                    if (ZN.config.askPassword) {
                        frmPassword passForm = new frmPassword();
                        passForm.ShowDialog();
                        password = passForm.password;
                    } else {
                        password = ZN.config.password;
                    }
                } else {
                    // No usable credentials. The OS culture is adopted only when it is a key of
                    // the supported language table. Settings then open under a bare message loop:
                    // Application.Run without a form keeps running until something calls
                    // Application.Exit.
                    if (Constants.languages.ContainsKey(System.Threading.Thread.CurrentThread.CurrentCulture.Name)) {
                        ZN.config.currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                    }

                    FrmSettings frm = new FrmSettings();
                    frm.Show();
                    Application.Run();
                    return;
                }

                // t counts attempts starting at 1. While the status is 'waiting', the first four
                // waits grow as t*t*250 ms: 250, 1000, 2250 and 4000 ms. From the fifth try on the
                // wait is a flat 60 s, and the fifth try also shows the server's message once. The
                // loop only ends when the server answers something other than 'waiting'.
                int t = 1;

                dynamic rm;
                do {
                    rm = Lib.ZConfig.checkLicense(username, proxyHost);

                    if (rm["status"] == "waiting") {
                        if (t == 5) {
                            MessageBox.Show(ZN.getString(rm["message"]), ZN.getString("error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        if (t <= 4) {
                            System.Threading.Thread.Sleep(t * t * 250); //quadratic delay increase
                        } else {
                            System.Threading.Thread.Sleep(60000);
                        }
                    }
                    t++;
                } while (rm["status"] == "waiting");

                // An 'error' status shows the server message and falls back to the settings form.
                // Any other non-waiting status continues as a valid license.
                if (rm["status"] == "error") {
                    MessageBox.Show(ZN.getString(rm["message"]), ZN.getString("error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    FrmSettings frm = new FrmSettings();
                    frm.Show();
                    Application.Run();
                    return;
                }

                // Days left and the trial flag are kept for the license label that the settings
                // form builds.
                ZN.licenseDaysLeft = (int)rm["days"];
                ZN.licenseTrial = (rm["trial"] == "1");

                // The license answer supplies the URL of the server config. The logos and update
                // flag read from that config are kept for later forms.
                dynamic serverConfig = Lib.ZConfig.getConfig(username, rm["data_url"], proxyHost);
                ZN.serverMessageLogo = (string)serverConfig["message_logo"];
                ZN.serverAlertLogo = (string)serverConfig["alert_logo"];
                ZN.checkUpdate = (serverConfig["check_update"] == "1");

                // A locally configured host overrides all three connection values. Otherwise they
                // come from the server config, and the port falls back to 443 when its value is
                // not an integer. Example: local host empty and server port 'abc' gives 443.
                bool ssl = (ZN.config.host != "" ? ZN.config.ssl : serverConfig["ssl"] == "1");
                string host = (ZN.config.host != "" ? ZN.config.host : serverConfig["host"]);
                int port = ZN.config.host != "" ? ZN.config.port : (int.TryParse(serverConfig["port"], out port) ? port : 443);

                // Same branch test as the credential choice above. Any case matching neither
                // branch has already returned, so ZN.zimbra is assigned before it is read below.
                if (adUsername != "" && ZN.config.preauthKey != "") {
                    ZN.zimbra = new Zimbra(ssl, host, port, adUsername, "", preauthKey, proxyHost);
                } else if (ZN.config.username != "" && ZN.config.password != "") {
                    ZN.zimbra = new Zimbra(ssl, host, port, username, password, "", proxyHost);
                }

                // A saved trusted token and device id are tried first, so a trusted device can
                // skip the code prompt. The next check sees whether that refresh cleared the
                // requirement.
                if (ZN.zimbra.requireTwoFactorAutentication) {
                    if (ZN.config.trustedToken != "" && ZN.config.deviceId != "") {
                        ZN.zimbra.refreshAuthToken("", ZN.config.trustedToken, ZN.config.deviceId);
                    }
                }

                // If two-factor is still required, the user enters a code. The new trusted token
                // and device id are saved only when the code is accepted and the user chose to
                // trust the device.
                if (ZN.zimbra.requireTwoFactorAutentication) {
                    frmTwoFactorCode frm = new frmTwoFactorCode();
                    frm.ShowDialog();
                    if (ZN.zimbra.refreshAuthToken(frm.code, "", "") && frm.trustDevice) {
                        ZN.config.trustedToken = ZN.zimbra.trustedToken;
                        ZN.config.deviceId = ZN.zimbra.deviceId;
                        ZN.config.Save();
                    }
                }

                // An empty token or a still-pending second factor leaves no usable session, so
                // settings open instead of the main window.
                if (ZN.zimbra.zmAuthToken == "" || ZN.zimbra.requireTwoFactorAutentication) {
                    MessageBox.Show(ZN.getString("invalid_token"), ZN.getString("error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    FrmSettings frm = new FrmSettings();
                    frm.Show();
                    Application.Run();
                    return;
                }

                string processName = Process.GetCurrentProcess().ProcessName;
                int currentSessionID = Process.GetCurrentProcess().SessionId;
                // Counts copies of this program in the current session only, so other users on the
                // same machine do not affect the limits below. The count includes this process.
                Process[] processes = Process.GetProcessesByName(processName).Where(p => p.SessionId == currentSessionID).ToArray();  //for remote desktop application closing separation...

                // Arguments, such as the mailto URL that the shell command registered below
                // passes, open a popup for them and skip the instance limits and registration.
                if (args.Length > 0) {
                    ZN.mainForm = new frmPopup(args);
                    ZN.mainForm.Show();
                    Application.Run();
                } else {
                    // With no arguments: three or more copies in this session means this one just
                    // exits. Exactly two means another copy is running, so this one only opens
                    // webmail and exits.
                    if (processes.Count() > 2) {
                        return;
                    } else if (processes.Count() > 1) {
                        ZN.openWebmail("");
                        return;
                    }

                    // The Send To shortcut is deleted and recreated on each start, so it always
                    // points at the current executable location.
                    string sendToDir = Environment.GetFolderPath(Environment.SpecialFolder.SendTo);
                    if (File.Exists(sendToDir + "\\Z-Notifier.lnk")) {
                        System.IO.File.Delete(sendToDir + "\\Z-Notifier.lnk");
                    }

                    IShellLink shellLink = (IShellLink)new ShellLink();
                    shellLink.SetDescription("Z-Notifier");
                    shellLink.SetPath(Assembly.GetExecutingAssembly().Location);
                    System.Runtime.InteropServices.ComTypes.IPersistFile persistFile = (System.Runtime.InteropServices.ComTypes.IPersistFile)shellLink;
                    persistFile.Save(Path.Combine(sendToDir, "Z-Notifier.lnk"), false);

                    // The per-user Run entry is rewritten when it is missing, empty or points
                    // elsewhere, so logon starts the program from its current path.
                    RegistryKey runKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                    if (runKey.GetValue("Z-Notifier") == null || (string)runKey.GetValue("Z-Notifier") == "") {
                        runKey.SetValue("Z-Notifier", Application.ExecutablePath);
                    } else if ((string)runKey.GetValue("Z-Notifier") != Application.ExecutablePath) {
                        runKey.SetValue("Z-Notifier", Application.ExecutablePath);
                    }
                    runKey.Close();

                    // Claims the default mail client slot unless preventSetDefaultMapi is set. The
                    // entries that follow register the MAPI DLL next to the executable, the
                    // capabilities and the mailto handler under the current user hive, and they
                    // are rewritten on every start.
                    string defaultMailClient = (string)Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\Clients\\Mail", "", "");
                    if (defaultMailClient != "Z-Notifier" && !ZN.config.preventSetDefaultMapi) {
                        Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Clients\Mail", "",
                                                                                        "Z-Notifier");
                    }

                    string mapiPath = Path.GetDirectoryName(Application.ExecutablePath) + "\\mapi32znotifier.dll";

                    Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Clients\Mail\Z-Notifier", "DllPath",
                                                                mapiPath);

                    Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Clients\Mail\Z-Notifier", "DllPathEx",
                                                                mapiPath);

                    // CurrentMapiDll receives the quoted executable path, not the DLL path stored
                    // in DllPath and DllPathEx.
                    string currentMapi = "\"" + Application.ExecutablePath + "\"";

                    Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Clients\Mail\Z-Notifier", "CurrentMapiDll",
                                                                currentMapi);

                    Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\RegisteredApplications", "Z-Notifier",
                                                                @"Software\Clients\Mail\Z-Notifier\Capabilities");

                    Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Clients\Mail\Z-Notifier", "",
                                                                "Z-Notifier");

                    Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Clients\Mail\Z-Notifier\Capabilities", "ApplicationDescription",
                                                                "Z-Notifier client for Zimbra");

                    Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Clients\Mail\Z-Notifier\Capabilities\StartMenu", "Mail",
                                                                "Z-Notifier");

                    Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Clients\Mail\Z-Notifier\Capabilities\UrlAssociations", "mailto",
                                                                @"Z-Notifier.mailto");

                    Registry.SetValue(@"HKEY_CURRENT_USER\Software\Classes\Z-Notifier.mailto", "",
                                                                "Z-Notifier");

                    // The open command passes the clicked URL as one quoted argument. It reaches
                    // Main as args and takes the popup path above.
                    Registry.SetValue(@"HKEY_CURRENT_USER\Software\Classes\Z-Notifier.mailto\shell\open\command", "",
                                                                "\"" + Application.ExecutablePath + "\" \"%1\"");

                    Registry.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\Shell\Associations\UrlAssociations\mailto\UserChoice", "Progid",
                                                                "Z-Notifier.mailto");

                    // Creates the local data folder. The settings form later writes the folders
                    // and apptFolders files into it with FileMode.Create.
                    String appFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Lornenia\\Z-Notifier";
                    if (!Directory.Exists(appFolder)) {
                        Directory.CreateDirectory(appFolder);
                    }

                    // When the server config enables updates, the updater held by an About form
                    // checks for an update and applies it before the main window opens.
                    if (ZN.checkUpdate) {
                        frmAbout frm = new frmAbout();
                        if (frm.updater.CheckUpdate()) {
                            frm.updater.DoUpdate();
                        }
                    }

                    // Runs the main popup form. The formless Application.Run returns only when the
                    // program exits.
                    ZN.mainForm = new frmPopup(null);
                    ZN.mainForm.Show();
                    Application.Run();
                }
            } catch (Exception ex) {
                // Any exception during startup, including network or registry failures, is shown
                // in an error popup, after which Main returns and the program ends.
                Lib.ErrorNotificationPopup.Show(ex);
            }
        }
    }
}
