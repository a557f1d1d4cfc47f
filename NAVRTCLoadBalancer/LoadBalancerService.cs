/*
 * Windows service that periodically reports the NAV service instances on a configured server to a
 * web service. The constructor loads the config and reads LogEvents to decide whether to write to
 * the event log. OnStart reads Delay and Period to arm a thread timer and then runs one pass at
 * once. Each tick runs DoWork, which uses _workStartTime as a busy marker and calls
 * LoadNAVServices for the actual pass.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Threading;
using System.Xml.XPath;
using System.Web.Services;

using System.Web.Services.Protocols;
using NAVServiceTier;
using DynamicWebService;

namespace NAVRTCLoadBalancer
{
    public partial class LoadBalancerService : ServiceBase
    {
        /// <summary>
        /// Kept in a field so the timer stays referenced while the service runs; an unreferenced
        /// System.Threading.Timer can be garbage collected and stop firing.
        /// </summary>
        private Timer ServiceTimer;
        /// <summary>
        /// DateTime.MinValue means idle; any other value marks a DoWork pass in progress.
        /// </summary>
        private DateTime _workStartTime;
        private List<NAVServer> NAVServerList;
        private LoadBalancerConfig _configFile;
        private bool _useEventLog;

        public LoadBalancerConfig ConfigFile
        {
            get
            {
                return _configFile;
            }
            set
            {
                _configFile = value;
            }
        }

        public LoadBalancerService()
        {
            _configFile = new LoadBalancerConfig();
            // Matches any casing of "true"; if LogEvents is missing, GetValue returns null and
            // this line throws, so the service cannot be constructed.
            _useEventLog = _configFile.GetValue("LogEvents").ToUpper().Equals("TRUE");
            InitializeComponent();
            ServiceName = "Microsoft Dynamics NAV RTC Load Balancer";
            if (_useEventLog)
            {
                if (!EventLog.SourceExists(ServiceName))
                {
                    EventLog.CreateEventSource(ServiceName, "Microsoft Dynamics NAV RTC Load Balancer Log");
                }
            }
        }

        protected override void OnStart(string[] args)
        {
            TimerCallback tcb = DoWork;
            // Create a timer that signals the delegate to invoke Period milliseconds after Delay milliseconds,
            // and then invokes the delegate every Period milliseconds.
            long delay = Int32.Parse(_configFile.GetValue("Delay"));
            long period = Int32.Parse(_configFile.GetValue("Period"));
            // With Delay 5000 and Period 60000 the first tick comes after 5 seconds and then one
            // every minute; both are parsed as Int32, so non-numeric or out-of-range values throw
            // here.
            ServiceTimer = new Timer(tcb, null, delay, period);
            // Runs the initial pass directly at start instead of waiting for the first timer tick.
            this.LoadNAVServices();
        }

        protected override void OnStop()
        {
        }

        private void LoadNAVServices()
        {
            string webService = _configFile.GetValue("WebService");
            Uri webServiceURI = new Uri(webService);
            DynamicWebService.DynamicWebService dynWebService = new DynamicWebService.DynamicWebService(webServiceURI);
            // Rebuilt on every call, so each pass reloads server data from scratch.
            NAVServerList = new List<NAVServer>();
            NAVService svc;
            string serverList = _configFile.GetValue("ServerList");
            // The whole ServerList setting goes to a single NAVServer, so this list holds exactly
            // one entry.
            NAVServerList.Add(new NAVServer(serverList));
            foreach (NAVServer server in NAVServerList)
            {
                server.LoadNAVServices();
            }
            foreach (NAVServer server in NAVServerList)
            {
                foreach (KeyValuePair<string, NAVService> kvp in server.NAVServices)
                {
                    svc = kvp.Value;
                    if(svc.customSettings != null)
                    {
                        if (svc.customSettings.GetValue("DatabaseName").Equals(ConfigFile.GetValue("DatabaseName")))
                        {
                            // For each matching instance, AddService is sent before
                            // SetServiceStatus, both keyed by server name, ServerInstance and
                            // ServerPort; the status travels as its ToString text.
                            dynWebService.InvokeMethod<string>("NAV_RTC_Load_Balancer_WS", "AddService", server.serverName, svc.customSettings.GetValue("ServerInstance"), svc.customSettings.GetValue("ServerPort"));
                            dynWebService.InvokeMethod<string>("NAV_RTC_Load_Balancer_WS", "SetServiceStatus", server.serverName, svc.customSettings.GetValue("ServerInstance"), svc.customSettings.GetValue("ServerPort"), svc.Status.ToString());
                        }
                    }
                }                
            }
        }

        private void DoWork(object state)
        {
            // A start time other than MinValue means an earlier tick has not yet reached its
            // reset, so this tick only logs warning event 4 and returns.
            if (_workStartTime != DateTime.MinValue)
            {
                if (_useEventLog)
                {
                    EventLog.WriteEntry(ServiceName, "The load balancer has not checked on the status of any services for a while.", EventLogEntryType.Warning, 4);
                }
                return;
            }
            _workStartTime = DateTime.Now;
            // Errors from the pass are caught so they do not escape the timer's thread-pool
            // thread; with logging off they are silently dropped.
            try
            {
                this.LoadNAVServices();
                if(_useEventLog)
                {
                    EventLog.WriteEntry(ServiceName, "Status Check Complete.", EventLogEntryType.Information, 1);
                }
            }
            catch(Exception e)
            {
                if(_useEventLog)
                {
                    EventLog.WriteEntry(ServiceName, "Unable to check status!" + Environment.NewLine + e.Message, EventLogEntryType.Error, 3);
                }
            }
            // Reset after both success and a caught failure so the next tick can run.
            _workStartTime = DateTime.MinValue;
        }
    }
}
