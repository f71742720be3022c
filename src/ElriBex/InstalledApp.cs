/*
 * Describes one installed program and builds it from a shortcut file: GetInstalledAppFromShortcut
 * strips the extension, rejects names matching any filter word, resolves the target through
 * SquirrelsWindowsEnvironment and keeps it only if it is an existing executable, while Close asks
 * running processes named ProcessName to shut down.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Windows.Media;
namespace ElriBex
{
    /// <summary>
    /// A class for storing data about an installed app
    /// </summary>
    public class InstalledApp
    {
        public String ID;
        public String Name;
        /// <summary>
        /// Defaults to true, and the shortcut factory leaves it unchanged.
        /// </summary>
        public bool IDisGUID = true;
        public bool AutoClose;
        public String ProcessName;
        public String InstallLocation;
        public ImageSource Icon;
        public InstalledApp()
        {

        }
        public InstalledApp(String id, String name, String processName)
        {
            this.ID = id;
            this.Name = name;
            this.ProcessName = processName;
        }
        /// <summary>
        /// Asks each running process named ProcessName to close its main window; false when none
        /// runs.
        /// </summary>
        public bool Close()
        {
            bool asked = false;
            foreach (Process process in Process.GetProcessesByName(this.ProcessName))
            {
                // CloseMainWindow only posts a close request, so a true result does not mean any
                // process has exited.
                process.CloseMainWindow();
                asked = true;
            }
            return asked;
        }
        public override string ToString()
        {
            // Gives e.g. "InstalledApp, NOTEPAD, Notepad, C:\WINDOWS\NOTEPAD.EXE"; a null field
            // adds nothing after its comma.
            string output = "InstalledApp";
            output += ", " + this.ID;
            output += ", " + this.Name;
            output += ", " + this.InstallLocation;
            return output;
        }
        #region internal
        internal static InstalledApp GetInstalledAppFromShortcut(FileInfo fileInfo, List<string> filters)
        {
            if (fileInfo == null)
                return null;
            string name = fileInfo.Name;
            if (string.IsNullOrEmpty(name))
                return null;
            // remove extension
            if (name.EndsWith(fileInfo.Extension))
                name = name.Substring(0, name.Length - fileInfo.Extension.Length);
            
            // Filtering is a case-insensitive substring test: for "Foo Uninstall.lnk" and filter
            // "uninstall", "FOO UNINSTALL" contains "UNINSTALL", so no app is made.
            string nameup = name.ToUpper();
            // check filter
            if (filters != null)
            {
                foreach (string s in filters)
                {
                    if (nameup.Contains(s.ToUpper()))
                        return null;
                }
            }

            string target = SquirrelsWindowsEnvironment.GetShortcutTarget(fileInfo.FullName);
            // The target only has to contain ".EXE" somewhere, in any case, and must exist on
            // disk; a missing file is logged at Verbose level.
            if (string.IsNullOrEmpty(target) || target.ToUpper().Contains(".EXE") == false)
                return null;
            if (File.Exists(target) == false)
            {
                SquirrelsCommonLogger.WriteLine("[SQWPF] [InstalledApp] ERROR: Could not find/access " + target + " read from " + fileInfo.FullName, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);
                return null; // unable to find the exe
            }
            // Upper-casing comes after the existence check, so InstallLocation holds the path in
            // upper case while Name keeps the file's casing and ID is the upper-cased name.
            target = target.ToUpper();

            InstalledApp app = new InstalledApp() { ID = nameup, Name = name, InstallLocation = target };
            return app;
        }
        #endregion
    }
}
