/*
 * Registers the hardware services in the IoC container at startup, choosing for most of them
 * between a simulator, a driver-backed implementation, or a null or stub fallback. Initialize
 * first turns the optional simulator file into per-service flags. It then opens the BIOS and ACPI
 * drivers only when some service that needs them is not simulated, and registers each service in a
 * fixed order. The Connect helpers return a driver wrapper or null, so every driver-backed
 * implementation is guarded by a null check. When recording is enabled, the SMI and ACPI services
 * are wrapped in recorders that are registered under both the service interface and a recording
 * interface.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using BravaRex.Common;
using BravaRex.HardwareServices.SystemSimulator;
using Interop.IccProxy;
using PlatformDetection;

namespace BravaRex.HardwareServices
{
    [InitializationFixture]
    public static class ServicesUnityInitializer
    {
        /// <summary>
        /// The simulatorFile may be null, empty or a path that does not exist; in each case every
        /// flag stays false and only driver-backed or fallback services are registered.
        /// </summary>
        [InitializationMethod]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Initialization method")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Complex conditional")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Should not be calling dispose on mailboxService at this time.")]
        public static void Initialize(bool enableHardwareRecording, string simulatorFile)
        {
            Log.LogImportant("Initializing ServicesUnityInitializer");
            // Every flag stays false unless the simulator file loads and yields non-null options,
            // so systemSimulator is only registered once it has been built and loaded.
            bool simulateMsr = false;
            bool simulateSmi = false;
            bool simulateAcpiTables = false;
            bool simulateWatchdog = false;
            bool simulateAcpiMonitoring = false;
            bool simulateMchBarOffsetData = false;
            bool simulatePciData = false;
            bool simulatePlatformDetect = false;
            bool simulateIcc = false;
            bool simulateRestart = false;
            bool simulateOcMailbox = false;

            if (string.IsNullOrEmpty(simulatorFile))
            {
                Log.LogInformation("No simulation file discovered");
            }

            BasicSystemSimulator systemSimulator = null;

            // A path that is set but does not exist gets no log line of its own and falls through
            // with all flags false.
            if (!string.IsNullOrEmpty(simulatorFile) && File.Exists(simulatorFile))
            {
                Log.LogInformation("Simulation file discovered: " + simulatorFile);
                systemSimulator = new BasicSystemSimulator();
                string simulatorData = File.ReadAllText(simulatorFile);
                // If Load fails the simulator object still exists, but no flag is set, so nothing
                // from it is registered.
                if (!systemSimulator.Load(simulatorData))
                {
                    Log.LogError("Simulator file found but failed to load");
                }
                else
                {
                    SimulationOptions simulatorOptions = systemSimulator.GetSimulationOptions();
                    if (simulatorOptions != null)
                    {
                        simulateMsr = simulatorOptions.SimulateMsr;
                        simulateSmi = simulatorOptions.SimulateSmi;
                        simulateAcpiTables = simulatorOptions.SimulateAcpiTables;
                        simulateWatchdog = simulatorOptions.SimulateWatchdog;
                        simulateAcpiMonitoring = simulatorOptions.SimulateAcpiMonitoring;
                        simulateMchBarOffsetData = simulatorOptions.SimulateMchBarOffsetData;
                        simulatePciData = simulatorOptions.SimulatePciData;
                        simulatePlatformDetect = simulatorOptions.SimulatePlatformDetect;
                        simulateIcc = simulatorOptions.SimulateIcc;
                        simulateRestart = simulatorOptions.SimulateRestart;
                        simulateOcMailbox = simulatorOptions.SimulateOcMailbox;
                    }
                }
                Log.LogImportant("ServicesUnityInitializer Initialized");
            }

            // Registry access, native methods and the graphics driver service always get their
            // real implementations, whatever the simulation flags say.
            IoC.RegisterSingleton(typeof(IRegistryAbstraction), typeof(RegistryAbstraction));

            if (simulateRestart)
            {
                IoC.RegisterSingleton<ISystemMethods, SimulatedSystemMethods>();
            }
            else
            {
                IoC.RegisterSingleton<ISystemMethods, SystemMethods>();
            }

            // For ICC the simulator instance itself is registered; otherwise the clock
            // manipulation proxy and IccProxyService are registered together as singletons.
            if (simulateIcc)
            {
                IoC.RegisterInstance<IIccHardwareService>(systemSimulator);
            }
            else
            {
                IoC.RegisterSingleton<IIccProxyClockManipulations, IccProxyClockManipulationsClass>();
                IoC.RegisterSingleton<IIccHardwareService, IccProxyService>();
            }

            if (simulatePlatformDetect)
            {
                IoC.RegisterInstance<IPlatformDetect>(systemSimulator);
            }
            else
            {
                IoC.RegisterSingleton<IPlatformDetect, PlatformDetect>();
            }

            IDriverWrapper bios = null;
            IDriverWrapper acpi = null;

            IoC.RegisterSingleton<INativeMethodsWrapper, NativeMethodsWrapper>();

            // The BIOS driver is opened when either MSR or SMI is not simulated. If both are
            // simulated it stays null, so MCH BAR, PCI, OC mailbox and the Evritra SMI service
            // fall back to their null versions unless each is simulated itself.
            if (!simulateMsr || !simulateSmi)
            {
                bios = ConnectIocBiosDriver();
            }

            // The ACPI driver backs both ACPI monitoring and ACPI tables but is opened only when
            // tables are not simulated. With tables simulated and monitoring not, monitoring falls
            // back to XmlAcpiStub.
            if (!simulateAcpiTables)
            {
                acpi = ConnectAcpiDriver();
            }

            // Each service below follows the same steps: start from a null or stub object, swap in
            // the simulator if flagged, otherwise swap in the driver-backed class if its driver
            // opened, then register the instance.
            var msrService = new NullMsrService() as IMsrService;
            if (simulateMsr)
            {
                msrService = systemSimulator;
            }
            else if (bios != null)
            {
                msrService = new MsrService(bios);
            }

            IoC.RegisterInstance(msrService);

            var ocmailboxService = new NullOcMailboxService() as IOcMailboxService;
            if (simulateOcMailbox)
            {
                ocmailboxService = systemSimulator;
            }
            else if (bios != null)
            {
                // This receives the msrService chosen above, so a simulated or null MSR service is
                // what gets passed to the driver-backed mailbox.
                ocmailboxService = new OcMailboxService(bios, msrService);
            }

            IoC.RegisterInstance(ocmailboxService);

            IoC.RegisterSingleton<IGraphicsDriverService, GraphicsDriverService>();
            // No simulation flag applies here; the choice depends only on whether the BIOS driver
            // opened.
            IoC.RegisterInstance<IEvritraSmiService>(bios != null ? new EvritraSmiService(bios) : new NullEvritraSmiService());

            //Ordinarily, null SMI driver should throw, but we want a stub that returns
            //some default values + can be overridden by schema
            var smiService = new XmlSmiStub(null) as ISmiHardwareService;
            if (simulateSmi)
            {
                smiService = systemSimulator;
            }
            else if (bios != null)
            {
                smiService = new SmiHardwareService(bios);
            }

            // The recorder must wrap the service already chosen. It then replaces smiService, so
            // the ISmiHardwareService registration below resolves to the recorder while
            // ISmiHardwareRecording exposes its call log.
            if (enableHardwareRecording)
            {
                var recorder = new SmiHardwareServiceRecorder(smiService);
                IoC.RegisterInstance<ISmiHardwareRecording>(recorder);
                smiService = recorder;
            }

            IoC.RegisterInstance(smiService);

            var monitoringService = new XmlAcpiStub() as IAcpiMonitoringService;
            if (simulateAcpiMonitoring)
            {
                monitoringService = systemSimulator;
            }
            else if (acpi != null)
            {
                monitoringService = new AcpiMonitoringService(acpi);
            }

            IoC.RegisterInstance(monitoringService);

            Log.LogImportant("Starting ACPI Initialization");
            var acpiService = new XmlAcpiStub(null) as IAcpiHardwareService;

            if (simulateAcpiTables)
            {
                acpiService = systemSimulator;
            }
            else if (acpi != null)
            {
                acpiService = new AcpiHardwareService(acpi);
            }

            // Same wrapping as for SMI: the recorder sits in front of the chosen ACPI service and
            // is registered under both interfaces.
            if (enableHardwareRecording)
            {
                var recorder = new AcpiHardwareSvcRecorder(acpiService);
                IoC.RegisterInstance<IAcpiHardwareRecording>(recorder);
                acpiService = recorder;
            }

            IoC.RegisterInstance(acpiService);

            Log.LogImportant("Starting watchdog initialization");
            // The watchdog driver is opened only here and only when the watchdog is not simulated;
            // a failed connect leaves NullWatchdogService registered.
            var watchdogService = new NullWatchdogService() as IWatchdogService;
            if (simulateWatchdog)
            {
                Log.LogInformation("Simulating the watchdog");
                watchdogService = systemSimulator;
            }
            else
            {
                Log.LogInformation("Attempting to connect to true watchdog");
                var watchdogDriver = ConnectWatchdogDriver();
                if (watchdogDriver != null)
                {
                    Log.LogInformation("Attempting to create PCH Watchdog service");
                    watchdogService = new PchWatchdogService(watchdogDriver);
                }
                else
                {
                    Log.LogInformation("Driver was null, using Null watchdog driver");
                }
            }

            IoC.RegisterInstance(watchdogService);

            var mchBarService = new NullMchbarService() as IMchBarService;
            if (simulateMchBarOffsetData)
            {
                //simulation found
                mchBarService = systemSimulator;
            }
            else if (bios != null)
            {
                mchBarService = new MchBarHardwareService(bios);
            }
            IoC.RegisterInstance(mchBarService);

            var pciService = new NullPciService() as IPciHardwareService;
            if (simulatePciData)
            {
                //simulation found
                pciService = systemSimulator;
            }
            else if (bios != null)
            {
                pciService = new PciHardwareService(bios);
            }
            IoC.RegisterInstance(pciService);
        }

        /// <summary>
        /// Returns null in two cases: the wrapper reports it is not valid, in which case it is
        /// disposed first, or construction throws. Both cases are logged, so the caller only needs
        /// a null check.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Not Needed")]
        private static IDriverWrapper ConnectWatchdogDriver()
        {
            WatchdogDriverWrapper wrapper = null;
            try
            {
                wrapper = new WatchdogDriverWrapper();
                if (null == wrapper || !wrapper.IsValid)
                {
                    if (null != wrapper)
                    {
                        // The invalid wrapper is disposed here because the caller never receives
                        // it and so cannot release it.
                        wrapper.Dispose();
                        wrapper = null;
                    }

                    Log.LogWarning("Could not connect to the Watchdog driver");
                }
            }
            catch (Exception e)
            {
                Log.LogError(e + "Failed to connect to the watchdog driver");
            }
            return wrapper;
        }

        /// <summary>
        /// Same pattern for the driver whose wrapper feeds the MSR, OC mailbox, SMI, Evritra SMI,
        /// MCH BAR and PCI services; Initialize stores the result as an IDriverWrapper.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Not Needed")]
        private static IMsrDriverWrapper ConnectIocBiosDriver()
        {
            MsrDriverWrapper wrapper = null;
            try
            {
                wrapper = new MsrDriverWrapper();
                if (null == wrapper || !wrapper.IsValid)
                {
                    if (null != wrapper)
                    {
                        wrapper.Dispose();
                        wrapper = null;
                    }

                    Log.LogWarning("Could not connect to the IOC BIOS driver");
                }
            }
            catch (Exception e)
            {
                Log.LogError(e + "Failed to connect to the IOC BIOS driver");
            }
            return wrapper;
        }

        /// <summary>
        /// Same pattern again for the driver used by the ACPI monitoring and ACPI hardware
        /// services.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Not Needed")]
        private static IAcpiDriverWrapper ConnectAcpiDriver()
        {
            AcpiDriverWrapper wrapper = null;
            try
            {
                wrapper = new AcpiDriverWrapper();
                if (null == wrapper || !wrapper.IsValid)
                {
                    if (null != wrapper)
                    {
                        wrapper.Dispose();
                        wrapper = null;
                    }

                    Log.LogWarning("Could not connect to the ACPI driver");
                }
            }
            catch (Exception e)
            {
                Log.LogError(e + "Failed to connect to the ACPI driver");
            }
            return wrapper;
        }
    }
}
