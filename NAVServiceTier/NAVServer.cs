/*
 * Builds a collection of the services on one machine that pass NAVService.IsNAVService, keyed by
 * display name. LoadNAVServices lists every service on serverName and wraps each one in a
 * NAVService. For each match it loads the install path from the registry and an optional
 * CustomSettings.config, then adds the service. Set serverName before calling LoadNAVServices.
 * AddService drops duplicates, and GetService returns null for names it does not know.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;

namespace NAVServiceTier
{
    public class NAVServer
    {
        private string _serverName;
        /// <summary>
        /// The keys are DisplayName values, not ServiceName values, so lookups must use display
        /// names.
        /// </summary>
        private Dictionary<string, NAVService> _NAVServices;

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

        public NAVServer(string name)
            : this()
        {
            this.serverName = name;
        }

        public void AddService(NAVService service)
        {
            // When two services share a display name, the first one added stays and later ones are
            // ignored.
            if (!this.NAVServices.ContainsKey(service.DisplayName))
            {
                this.NAVServices.Add(service.DisplayName, service);
            }
        }

        public void LoadNAVServices()
        {
            ServiceController[] Services;
            try
            {
                Services = ServiceController.GetServices(this.serverName);
            }
            catch (Exception e)
            {
                // Any failure is rethrown as a plain Exception whose message adds the original
                // message on a new line.
                throw new Exception("Unable to retrieve a list of NAV Service Tier Services!" + Environment.NewLine + e.Message);
            }

            foreach (ServiceController newService in Services)
            {
                NAVService service = new NAVService(newService.ServiceName, newService.MachineName);

                if (service.IsNAVService())
                {
                    // Exceptions from LoadConfiguration are not caught here. One stops the loop,
                    // and the services already added stay in the dictionary.
                    service.LoadConfiguration();
                    this.AddService(service);
                }
            }
        }

        public NAVService GetService(string name)
        {
            NAVService value;
            if (NAVServices.TryGetValue(name, out value))
            {
                return value;
            }
            else
            {
                // Callers get null, not an exception, for an unknown display name.
                return null;
            }
        }
    }
}
