namespace BravaRex.HardwareAccess
{
    using BravaRex.Common;
    using BravaRex.HardwareAccessInterfaces;
    using BravaRex.HardwareServices;

    /// <summary>
    /// Builds the hardware access layer over the services the services initializer registered, and
    /// registers it for the application: the access objects by interface, the tuning devices and the
    /// monitors each under its name.
    /// </summary>
    [InitializationFixture]
    public static class HardwareAccessUnityInitializer
    {
        /// <summary>
        /// Registers the hardware access layer. The services must be registered first.
        /// </summary>
        [InitializationMethod]
        public static void Initialize()
        {
            Log.LogImportant("Initializing HardwareAccessUnityInitializer");

            var msrAccess = new MsrAccess(IoC.Resolve<IMsrService>());
            IoC.RegisterInstance<IMsrAccess>(msrAccess);

            // Read before anything reads it.
            var platformInformation = new PlatformInformation(msrAccess);
            platformInformation.Initialize();
            IoC.RegisterInstance<IPlatformInformation>(platformInformation);

            var mailboxAccess = new OcMailboxAccess(IoC.Resolve<IOcMailboxService>());
            IoC.RegisterInstance<IOcMailboxAccess>(mailboxAccess);
            IoC.RegisterInstance<IWatchdogAccess>(new WatchdogAccess(IoC.Resolve<IWatchdogService>()));

            var acpiHwInit = new AcpiHwInit(IoC.Resolve<IAcpiHardwareService>(), IoC.Resolve<ISmiHardwareService>());
            IoC.RegisterInstance<IAcpiHwInit>(acpiHwInit);
            IoC.RegisterInstance<IXmpDataAccess>(new XmpDataAccess(IoC.Resolve<IAcpiHardwareService>()));
            IoC.RegisterInstance<IEvritraControlAccess>(new EvritraControlAccess(IoC.Resolve<IEvritraSmiService>(), acpiHwInit));

            // Aggregation merges the devices in this order: the firmware's defaults first, then the
            // real-time devices' current values.
            IoC.RegisterInstance<IHardwareAccessDevice>("SmiTuning", new SmiTuning(acpiHwInit, IoC.Resolve<ISmiHardwareService>()));
            IoC.RegisterInstance<IHardwareAccessDevice>("MsrTuning", new MsrTuning(msrAccess));
            IoC.RegisterInstance<IHardwareAccessDevice>("OcMailboxTuning", new OcMailboxTuning(mailboxAccess, IoC.Resolve<IOcMailboxService>()));

            // The core frequency is read against the reference clock.
            var referenceClockMonitor = new ReferenceClockMonitor(IoC.Resolve<IIccHardwareService>());
            IoC.RegisterInstance<IHardwareMonitorAccess>("ReferenceClockMonitor", referenceClockMonitor);
            IoC.RegisterInstance<IHardwareMonitorAccess>("MsrMonitor", new MsrMonitor(msrAccess, platformInformation, referenceClockMonitor));
        }
    }
}
