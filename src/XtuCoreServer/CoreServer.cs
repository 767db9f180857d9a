namespace BravaRex.Core.Server
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    using BravaRex.Common;
    using BravaRex.Common.Privileges;
    using BravaRex.XtuApplication;
    using BravaRex.XtuApplication.EvritraUtility;
    using Microsoft.Win32;

    /// <summary>
    /// Starts the service's parts, serves them on the service's endpoints and stops them.
    /// </summary>
    public class CoreServer : ICoreServer
    {
        /// <summary>
        /// The setting naming the TCP port of the endpoints where named pipes are not served (Mono).
        /// </summary>
        public const string TcpPortSetting = "XtuTcpPort";

        /// <summary>
        /// The TCP port used when the setting is not given.
        /// </summary>
        public const int DefaultTcpPort = 52800;

        /// <summary>
        /// The endpoint names, each with its contract.
        /// </summary>
        private static readonly Dictionary<string, Type> Endpoints = new Dictionary<string, Type>
        {
            { "ServiceInfo", typeof(IXtuServiceInfo) },
            { "Tuning", typeof(IXtuTuning) },
            { "Monitoring", typeof(IXtuMonitoring) },
            { "Events", typeof(IXtuEvents) },
            { "Core", typeof(IXtuCore) },
            { "EvritraUtilConfig", typeof(IEvritraUtilConfig) },
        };

        private readonly ServiceStateNotification stateNotification = new ServiceStateNotification();

        private CoreServices services;

        private IMonitoring monitoring;

        private ServiceHost host;

        private int tcpPort = DefaultTcpPort;

        private bool stopped;

        /// <summary>
        /// Raised when the server can no longer serve and the service should stop.
        /// </summary>
        public event Action ServiceStopRequested;

        /// <summary>
        /// Gets the tuning contract.
        /// </summary>
        public IXtuTuning Tuning
        {
            get { return this.services; }
        }

        /// <summary>
        /// Gets the monitoring contract.
        /// </summary>
        public IXtuMonitoring Monitoring
        {
            get { return this.services; }
        }

        /// <summary>
        /// Gets the service information contract.
        /// </summary>
        public IXtuServiceInfo ServiceInformation
        {
            get { return this.services; }
        }

        /// <summary>
        /// Gets the OC utility contract.
        /// </summary>
        public IEvritraUtilConfig EvritraUtilConfig
        {
            get { return this.services; }
        }

        /// <summary>
        /// Runs the start-up chain with the given configuration; a parameter it lacks is read from
        /// the host's settings.
        /// </summary>
        /// <param name="configList">The configuration parameters.</param>
        public void Initialize(List<ConfigurationParameter> configList)
        {
            this.InitializeParts(configList ?? new List<ConfigurationParameter>(), null);
        }

        /// <summary>
        /// Runs the start-up chain in this process on a simulator file.
        /// </summary>
        /// <param name="libraryName">The library the configuration is for.</param>
        /// <param name="simulatorFile">The simulator file.</param>
        /// <param name="simulationFilePath">The directory of the simulator file.</param>
        public void DirectInitialize(string libraryName, string simulatorFile, string simulationFilePath)
        {
            var configList = new List<ConfigurationParameter>
            {
                new ConfigurationParameter { LibraryName = libraryName, ParameterName = "simulatorFile", ParameterValue = Path.Combine(simulationFilePath ?? string.Empty, simulatorFile) },
            };
            this.InitializeParts(configList, libraryName);
        }

        /// <summary>
        /// Opens the endpoints: named pipes on Windows, TCP on this machine elsewhere.
        /// </summary>
        public void Start()
        {
            bool unix = Environment.OSVersion.Platform == PlatformID.Unix;
            Binding binding = unix
                ? (Binding)new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue }
                : new NetNamedPipeBinding { MaxReceivedMessageSize = int.MaxValue };
            var baseAddress = new Uri(unix ? "net.tcp://localhost:" + this.tcpPort + "/ExtremeTuningUtility/" : "net.pipe://localhost/ExtremeTuningUtility/");

            this.host = new ServiceHost(this.services, baseAddress);
            foreach (var endpoint in Endpoints)
            {
                this.host.AddServiceEndpoint(endpoint.Value, binding, endpoint.Key);
            }

            this.host.Faulted += (sender, e) => this.ServiceStopRequested?.Invoke();
            this.host.Open();
            Log.LogImportant("Serving at {0}", baseAddress);
        }

        /// <summary>
        /// Tells the parts that the service shuts down, stops monitoring and closes the endpoints;
        /// a second call does nothing.
        /// </summary>
        public void Stop()
        {
            if (this.stopped)
            {
                return;
            }

            this.stopped = true;
            SystemEvents.PowerModeChanged -= this.OnPowerModeChanged;
            this.stateNotification.RaiseShutDown();
            this.monitoring?.Stop();
            if (this.host != null)
            {
                try
                {
                    this.host.Close();
                }
                catch (Exception e)
                {
                    Log.LogError(e, "Closing the endpoints failed");
                    this.host.Abort();
                }

                this.host = null;
            }
        }

        /// <summary>
        /// Stops the server; it may be called more than once.
        /// </summary>
        public void Dispose()
        {
            this.Stop();
        }

        /// <summary>
        /// Reads a setting from the configuration list, else from the host's settings.
        /// </summary>
        private static string Setting(IEnumerable<ConfigurationParameter> configList, string name)
        {
            ConfigurationParameter given = configList.LastOrDefault(c => c.ParameterName == name);
            return given != null ? Convert.ToString(given.ParameterValue) : ConfigurationManager.AppSettings[name];
        }

        /// <summary>
        /// Runs the initialization methods, registers what they leave out and builds the parts.
        /// </summary>
        private void InitializeParts(List<ConfigurationParameter> configList, string libraryName)
        {
            Log.LogImportant("Initializing the core server");
            Directory.CreateDirectory(FileSystemCommon.XtuDataDirectory);
            InitializationRunner.Run(configList, libraryName, ConfigurationManager.AppSettings);

            IoC.RegisterInstance<IServiceStateNotification>(this.stateNotification);
            IoC.RegisterInstance<IPrivilege>(new Privilege());
            IoC.RegisterSingleton<IEvritraControl, EvritraControl>();
            IoC.RegisterSingleton<IEvritraProfiles, EvritraProfiles>();
            IoC.RegisterSingleton<IOcButton, OcButton>();
            IoC.RegisterSingleton<IEvritraApp, EvritraApp>();

            ITuning tuning = IoC.Resolve<ITuning>();
            IServiceInformation serviceInformation = IoC.Resolve<IServiceInformation>();
            IApplicationPersistence persistence = IoC.Resolve<IApplicationPersistence>();
            this.monitoring = IoC.Resolve<IMonitoring>();
            IGraphicsDriverResetAgent graphicsDriverResetAgent = IoC.Resolve<IGraphicsDriverResetAgent>();
            IEvritraApp evritraApp = IoC.Resolve<IEvritraApp>();
            this.services = new CoreServices(tuning, this.monitoring, serviceInformation, persistence, IoC.Resolve<IOneWayRunTimeControls>(), graphicsDriverResetAgent, evritraApp);

            string port = Setting(configList, TcpPortSetting);
            this.tcpPort = string.IsNullOrEmpty(port) ? DefaultTcpPort : int.Parse(port);
            this.stopped = false;
            SystemEvents.PowerModeChanged += this.OnPowerModeChanged;
        }

        /// <summary>
        /// Tells the parts when the system suspends or resumes.
        /// </summary>
        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode != PowerModes.StatusChange)
            {
                this.stateNotification.RaisePowerChange(e.Mode == PowerModes.Suspend);
            }
        }
    }
}
