/*
 * Finds the service-tier services on a machine and reads each one's CustomSettings.config file
 * over the machine's admin share. NAVServer.LoadNAVServices lists every service on serverName and
 * wraps each in a NAVService. It keeps those whose ServiceName has the fixed prefix, loads their
 * configuration, then stores them keyed by DisplayName. LoadConfiguration reads the service's
 * ImagePath from the remote registry, turns the executable's folder into a UNC path, and builds a
 * CustomSettings only if that file exists. CustomSettings loads the key and value attributes of
 * appSettings add elements into a lookup.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Xml;
using System.IO;
using System.Xml.XPath;
using RegistryHelper;

namespace NAVApplication
{
    public class NAVServer
    {
        private string _serverName;
        private Dictionary<string,NAVService> _NAVServices;

        public string serverName
        {
            get
            {
                return _serverName;
            }
            set
            {
                _serverName = value;
            }
        }

        public Dictionary<string, NAVService> NAVServices
        {
            get
            {
                return _NAVServices;
            }
            set
            {
                _NAVServices = value;
            }
        }

        public NAVServer()
        {
            NAVServices = new Dictionary<string, NAVService>();
        }

        public NAVServer(string name) : this()
        {
            serverName = name;    
        }

        /// <summary>
        /// Entries are keyed by DisplayName, so a later service with the same display name is
        /// silently dropped and the first one stays.
        /// </summary>
        public void AddService(NAVService service)
        {
            if(!NAVServices.ContainsKey(service.DisplayName))
            {
                NAVServices.Add(service.DisplayName, service);
            }
        }

        /// <summary>
        /// A failure to list services is rethrown as a plain Exception carrying the original
        /// message. An exception from LoadConfiguration stops the loop, but services already added
        /// stay in the dictionary.
        /// </summary>
        public void LoadNAVServices()
        {
            ServiceController[] services;

            try
            {
                services = ServiceController.GetServices(serverName);
            }

            catch (System.Exception ex)
            {
                throw new Exception("Unable to retrieve a list of NAV Service Tier Services!"
                    + Environment.NewLine + ex.Message);
            }

            foreach (ServiceController service in services)
            {
                NAVService navService = new NAVService(service.ServiceName, service.MachineName);

                if (navService.IsNAVService())
                {
                    navService.LoadConfiguration();
                    AddService(navService);
                }
            }
        }

        /// <summary>
        /// The lookup takes the display name, not ServiceName, and returns null instead of throwing
        /// when nothing matches.
        /// </summary>
        public NAVService GetService(string name)
        {
            NAVService value;
            if (NAVServices.TryGetValue(name, out value))
            {
                return value;
            }

            else
            {
                return null;
            }
        }
    }

    public class CustomSettings
    {
        private string _filename;
        private Dictionary<string, string> _keyValuePairs;

        public string filename
        {
            get
            {
                return _filename;
            }
            set
            {
                // The file must exist when the name is set, so a path to a file not yet created is
                // rejected here.
                if (System.IO.File.Exists(value))
                {
                    _filename = value;
                }

                else
                {
                    throw new System.IO.FileNotFoundException(value + " could not be found!");
                }
            }
        }

        public CustomSettings()
        {
            _keyValuePairs = new Dictionary<string, string>();
        }

        public CustomSettings(string newFilename) : this()
        {
            filename = newFilename;
            ReadFile();
        }

        /// <summary>
        /// A missing key and a key stored with an empty value both return string.Empty, so callers
        /// cannot tell them apart.
        /// </summary>
        public string GetValue (string key)
        {
            string value;
            if(_keyValuePairs.TryGetValue(key, out value))
            {
                return value;
            }

            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Only add elements directly under a root appSettings element are read. When keys repeat,
        /// the first value wins.
        /// </summary>
        private void ReadFile()
        {
            if(!File.Exists(filename))
            {
                throw new FileNotFoundException(filename + " could not be found!");
            }

            XmlDocument xmlDoc = new XmlDocument();

            xmlDoc.Load(filename);

            XPathNavigator nav = xmlDoc.CreateNavigator();

            XPathExpression expr;

            expr = nav.Compile("/appSettings/add");

            XPathNodeIterator iterator = nav.Select(expr);

            string nodeKey = string.Empty;

            string nodeValue = string.Empty;

            while (iterator.MoveNext())
            {
                // GetAttribute returns an empty string when the attribute is absent, so an entry
                // with no key attribute is stored under the empty key.
                nodeKey = iterator.Current.Clone().GetAttribute("key", "");
                nodeValue = iterator.Current.Clone().GetAttribute("value", "");  

                if(!_keyValuePairs.ContainsKey(nodeKey))
                {
                    _keyValuePairs.Add(nodeKey, nodeValue);
                }
            }
        }
    }

    public class NAVService : ServiceController
    {
        private string _pathToExecutable;
        private CustomSettings _customSettings;

        public string pathToExecutable
        {
            get
            {
                return _pathToExecutable;
            }
            set
            {
                _pathToExecutable = value;
            }
        }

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

        public NAVService() : base()
        {

        }

        public NAVService(string name, string machine) : base(name, machine)
        {
            
        }

        public bool IsNAVService()
        {
            // The match uses the service name only and is case-sensitive.
            return ServiceName.StartsWith("MicrosoftDynamicsNavServer");
        }

        public bool IsAcceptingConnections()
        {
            // Every state other than Running, including StartPending, counts as not accepting
            // connections.
            return Status.ToString().Equals("Running");
        }

        /// <summary>
        /// Reads ImagePath from ControlSet001 in the remote machine's LocalMachine hive. For
        /// example, "C:\Svc\Server.exe" with its quotes loses them and yields the folder C:\Svc.
        /// </summary>
        public string FindPathToExecutable()
        {
            string keyPath = @"System\ControlSet001\Services\" 
                + ServiceName;

            string path = RegistryQuery.GetRemoteKeyValue(MachineName, 
                Microsoft.Win32.RegistryHive.LocalMachine, 
                keyPath, "ImagePath");

            path = path.Replace("\"", string.Empty);

            return Path.GetDirectoryName(path);
        }

        public void LoadConfiguration()
        {
            pathToExecutable = FindPathToExecutable();

            // For example, machine SRV and folder C:\Svc give \\SRV\C:\Svc\CustomSettings.config.
            // Replacing ":\" then turns this into \\SRV\C$\Svc\CustomSettings.config, the admin
            // share path.
            string pathToConfiguration = "\\\\" + MachineName + @"\" + pathToExecutable 
                + @"\CustomSettings.config";

            pathToConfiguration = pathToConfiguration.Replace(@":\", @"$\");

            // When the file is absent, customSettings stays null, so callers must check for null
            // before reading settings.
            if (!File.Exists(pathToConfiguration))
            {
                customSettings = null;
            }
            else
            {
                customSettings = new CustomSettings(pathToConfiguration);
            }
        }
    }
}
