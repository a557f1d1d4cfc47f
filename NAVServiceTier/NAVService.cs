using Microsoft.Win32;
using RegistryHelper;
using System;
using System.IO;
using System.ServiceProcess;
using System.Xml.XPath;

namespace NAVServiceTier
{
    // Stores the name of a NAV Service Tier service along with its path, custom settings file, and other properties
    public class NAVService : ServiceController
    {
        private string _pathToExecutable;
        private CustomSettings _customSettings;    
    
        public CustomSettings customSettings
        {
            get
            {
                return _customSettings;
            }
            set
            {
                _customSettings = value;
            }
        }

        public NAVService()       
        {
        }

        public NAVService(string name, string machine)
            : base(name, machine)
        {
        }     
        
        public bool IsNAVService()
        {
            // NAV Services *always* start with the name "MicrosoftDynamicsNavServer"
            return this.ServiceName.StartsWith("MicrosoftDynamicsNavServer");
        }

        public bool IsAcceptingConnections()
        {
            // Status is the value cached by ServiceController, so it shows the state at the last
            // read or Refresh, not necessarily the current one.
            return this.Status.ToString().Equals("Running");
        }

        public string FindPathToExecutable()
        {
            // The path to the executable is stored in the registry at HKLM\System\ControlSet001\Services\[ServiceName]\ImagePath
            string key = @"System\ControlSet001\Services\" + this.ServiceName;
            string value = RegistryQuery.GetRemoteKeyValue(this.MachineName, RegistryHive.LocalMachine, key, "ImagePath");

            // Remove quotes from the key value, then remove the trailing executable name
            value = value.Replace("\"", String.Empty);
            // For example, "C:\Svc\Server.exe" becomes C:\Svc once the quotes are gone.
            value = Path.GetDirectoryName(value);

            return value;
        }

        public void LoadConfiguration()
        {
            _pathToExecutable = FindPathToExecutable();         

            // If a custom settings file exists, load its settings
            string filename = @"\\" + this.MachineName + @"\" + _pathToExecutable + @"\CustomSettings.config";
            // Turns the local drive path into an administrative share so it can be read remotely,
            // e.g. \\host\C:\Svc becomes \\host\C$\Svc.
            filename = filename.Replace(@":\", @"$\");

            if (!File.Exists(filename))
            {
                // Null means the service has no custom settings file, so callers must check for it
                // before use.
                customSettings = null;
            }
            else
            {
                customSettings = new CustomSettings(filename);
            }
        }
    }
}
