namespace BravaRex.Core.Server
{
    using System.ServiceModel;

    using BravaRex.XtuApplication;
    using BravaRex.XtuApplication.EvritraUtility;

    /// <summary>
    /// The object behind the service's endpoints: one instance serves every contract, so that one
    /// host carries all the endpoints. Each contract's part is in its own file.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public partial class CoreServices
    {
        /// <summary>
        /// The one service lock: the tuning system and the tuning aggregation under it are not
        /// thread-safe, so every call into them is made holding this lock.
        /// </summary>
        private static readonly object ServiceLock = new object();

        private readonly ITuning tuning;

        private readonly IMonitoring monitoring;

        private readonly IServiceInformation serviceInformation;

        private readonly IApplicationPersistence persistence;

        private readonly IOneWayRunTimeControls oneWayRunTimeControls;

        private readonly IGraphicsDriverResetAgent graphicsDriverResetAgent;

        private readonly IEvritraApp evritraApp;

        /// <summary>
        /// Initializes a new instance of the <see cref="CoreServices"/> class.
        /// </summary>
        /// <param name="tuning">The tuning system.</param>
        /// <param name="monitoring">The monitoring system.</param>
        /// <param name="serviceInformation">The service information.</param>
        /// <param name="persistence">The settings persistence.</param>
        /// <param name="oneWayRunTimeControls">The run-time resolvers of the reboot need.</param>
        /// <param name="graphicsDriverResetAgent">The graphics driver reset agent.</param>
        /// <param name="evritraApp">The OC utility.</param>
        public CoreServices(ITuning tuning, IMonitoring monitoring, IServiceInformation serviceInformation, IApplicationPersistence persistence, IOneWayRunTimeControls oneWayRunTimeControls, IGraphicsDriverResetAgent graphicsDriverResetAgent, IEvritraApp evritraApp)
        {
            this.tuning = tuning;
            this.monitoring = monitoring;
            this.serviceInformation = serviceInformation;
            this.persistence = persistence;
            this.oneWayRunTimeControls = oneWayRunTimeControls;
            this.graphicsDriverResetAgent = graphicsDriverResetAgent;
            this.evritraApp = evritraApp;
            this.HookEvents();
        }
    }
}
