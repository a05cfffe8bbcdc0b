/*
 * Reports a failure to the user, records it on disk, then shuts the application down. Show first
 * displays a modal error box built from ZN.getString texts and the exception message. It then
 * appends a multi-line record to error.log under the local application data folder, and finally
 * calls Application.Exit. ZN.config must be non-null before Show runs, because the username is
 * read from it.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Environment = System.Environment;
using IOFile = System.IO.File;
using Path = System.IO.Path;

namespace Z_Notifier.Lib
{
    public static class ErrorNotificationPopup
    {
        public static void Show(Exception ex)
        {
            // The box is modal, so nothing is written to the log until the user clicks OK.
            DialogResult confirmResult = MessageBox.Show(ZN.getString("errorOccurs") + "\n" + ex.Message + "\n" + ZN.getString("errorSavedInLogFile"),
                ZN.getString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            
            var account = ZN.config.username;
            StringBuilder str = new StringBuilder();
            // Each record starts with a sortable local timestamp and an [ERROR] tag, followed by
            // tab-indented detail lines, so consecutive entries stay distinguishable in the
            // appended file.
            str.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [ERROR] " + ex.Message + "\n");
            str.Append("\tUsername: " + account + "\n");
            str.Append("\tStack: " + ex.StackTrace + "\n");
            str.Append("\tSource: " + ex.Source + "\n");
            str.Append("\tWindows User: " + System.Security.Principal.WindowsIdentity.GetCurrent().Name + "\n");
            str.Append("\tWindows Path: " + Application.StartupPath + "\n");
            str.Append("\tApplication Version: " + Application.ProductVersion + "\n");
            var localAppdata = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            string path = Path.Combine(localAppdata, "Lornenia", "Z-Notifier", "error.log");
            // CreateDirectory creates any missing Lornenia\Z-Notifier folders and does nothing
            // when they already exist, so the append below has a folder to write into on first
            // use.
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(path));
            IOFile.AppendAllText(path, str.ToString());
            str.Clear();
            // Exit comes after the append, so the record is already on disk when the message loops
            // close.
            Application.Exit();
        }
    }
}
