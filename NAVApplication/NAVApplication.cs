/*
 * Finds the current user's client settings file for the given Windows version, loads its
 * appSettings add entries into a key/value dictionary, and lets callers read values or rewrite the
 * Server, ServerInstance and ServerPort entries back to disk. A separate static helper reads the
 * client's install folder from the registry App Paths entry and starts the executable. The
 * constructor sets filename before calling LoadFile. Errors while finding, loading or saving the
 * file are shown in a message box rather than thrown.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Diagnostics;
namespace NAVApplication
{
    public class ClientUserConfig
    {
        #region members
        /// <summary>
        /// Assigned only through the filename property, so once set it names a file that existed at
        /// that moment; it stays null if no path was accepted.
        /// </summary>
        private string _filename;
        private XmlDocument _originalFileContents;
        /// <summary>
        /// Filled by LoadFile. The first value seen for a key is kept, and later duplicates are
        /// dropped.
        /// </summary>
        private Dictionary<string, string> _keyValuePairs;
        public string filename
        {
            get
            {
                return _filename;
            }
            set
            {
                // Rejects missing paths, so a wrong path fails here in the constructor's try block
                // instead of later.
                if (File.Exists(value))
                {
                    _filename = value;
                }
                else
                {
                    throw new FileNotFoundException(value + " could not be found!");
                }
            }
        }
        public XmlDocument originalFileContents
        {
            get
            {
                return _originalFileContents;
            }
            set
            {
                _originalFileContents = value;
            }
        }
        #endregion

        #region constructor(s)
        /// <summary>
        /// For an unsupported version or a missing file, the error is shown and filename stays
        /// null. LoadFile still runs, shows its own error and leaves the dictionary empty and
        /// originalFileContents null.
        /// </summary>
        public ClientUserConfig(WindowsOS.WindowsVersion windowsVersion)
        {
            _keyValuePairs = new Dictionary<string, string>();

            try
            {
                switch (windowsVersion)
                {
                    case WindowsOS.WindowsVersion.WindowsXP: // user's path for XP
                        {
                            filename = @"C:\Documents and Settings\" + Environment.UserName + @"\Local Settings\Application Data\Microsoft\Microsoft Dynamics NAV\ClientUserSettings.config";
                            break;
                        }
                    case WindowsOS.WindowsVersion.WindowsVista:
                    case WindowsOS.WindowsVersion.Windows7: // user's path for Vista and Windows 7
                        {
                            filename = @"C:\Users\" + Environment.UserName + @"\AppData\Local\Microsoft\Microsoft Dynamics NAV\ClientUserSettings.config";
                            break;
                        }
                    // filename is still null at this point, so the message ends without a path.
                    default:
                        {
                            throw new Exception("Unable to determine path for " + filename);
                        }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "NAV Application", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Called outside the try, so it runs even after a path error, which gives the user a
            // second message box.
            LoadFile();
        }
        #endregion

        #region methods
        public void LoadFile()
        {
            try
            {
                if (File.Exists(filename))
                {
                    originalFileContents = new XmlDocument();
                    originalFileContents.Load(filename);
                }
                else
                {
                    throw new FileNotFoundException(filename + " could not be found!");
                }
                // An add element without a key attribute is stored under an empty-string key,
                // because GetAttribute returns an empty string for a missing attribute.
                XPathNavigator navigator = originalFileContents.CreateNavigator();
                XPathExpression expression = navigator.Compile("/configuration/appSettings/add");
                XPathNodeIterator iterator = navigator.Select(expression);

                string key = string.Empty;
                string value = string.Empty;
                while (iterator.MoveNext()) // walk through each node
                {
                    key = iterator.Current.Clone().GetAttribute("key", "");
                    value = iterator.Current.Clone().GetAttribute("value", "");
                    // The dictionary is never cleared, so calling LoadFile again keeps the earlier
                    // values for keys already present and only adds new keys.
                    if (!_keyValuePairs.ContainsKey(key)) // double check to make sure we don't have a dupe
                    {
                        _keyValuePairs.Add(key, value);
                    }
                } // end while
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "NAV Application", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This needs a successful LoadFile. If the document was never loaded, or one of the three
        /// add elements is missing, the null reference is caught and shown and nothing is saved.
        /// Entries changed before the failure stay changed in memory only.
        /// </summary>
        public void OverwriteConfigFile(string server, string serverInstance, string serverPort)
        {
            try
            {
                XmlElement root = this.originalFileContents.DocumentElement;
                XmlNode node = root.SelectSingleNode("/configuration/appSettings/add[@key='Server']");
                node.Attributes["value"].Value = server;
                node = root.SelectSingleNode("/configuration/appSettings/add[@key='ServerInstance']");
                node.Attributes["value"].Value = serverInstance;
                node = root.SelectSingleNode("/configuration/appSettings/add[@key='ServerPort']");
                node.Attributes["value"].Value = serverPort;
                // The dictionary is not updated, so GetValue keeps returning the values from when
                // the file was loaded.
                this.originalFileContents.Save(filename);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "NAV Application", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Returns null for an unknown key.
        /// </summary>
        public string GetValue(string key)
        {
            string value;
            if (_keyValuePairs.TryGetValue(key, out value))
            {
                return value;
            }
            else
            {
                return null;
            }
        }
        #endregion
    }
    public class NAVExecutables
    {
        /// <summary>
        /// Reads the Path value from the client's App Paths entry under HKEY_LOCAL_MACHINE.
        /// </summary>
        private static string RetrieveInstallationPath()
        {
            string keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Microsoft.Dynamics.Nav.Client.exe";
            return RegistryHelper.RegistryQuery.GetKeyValue(Registry.LocalMachine, keyPath, "Path");
        }
        public static void Run()
        {
            string fullPath = RetrieveInstallationPath();
            // The Path value is treated as a folder, so the executable name is appended with a
            // separator. For example, a Path of C:\NAV\Client becomes
            // C:\NAV\Client\Microsoft.Dynamics.Nav.Client.exe.
            fullPath += @"\Microsoft.Dynamics.Nav.Client.exe";
            // Unlike the config methods, this has no try block, so a failure to start the process
            // reaches the caller.
            Process.Start(fullPath);
        }
    }
}
