/*
 * Runs the SDK libraries against a CoreServer started in the test process on a simulator file.
 * SdkServer picks a free loopback port, writes a temporary config file holding it, and creates a
 * second application domain that reads that file. Tests pass lambdas to SdkDomain.Call, which runs
 * them in that domain and rethrows any failure as a plain exception carrying its text. The server
 * normally starts before the domain is created, except in the connection test, which starts it a
 * second after the SDK's first attempt. Dispose unloads the domain, then disposes the server and
 * deletes the config.
 */
namespace XtuTests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Xml.Linq;
    using BravaRex.Common;
    using BravaRex.Core.Server;
    using MineMex.Monitoring;
    using MineMex.Profile;
    using MineMex.ServiceInfo;
    using MineMex.Tuning;
    using Xunit;

    /// <summary>
    /// Runs SDK calls in an application domain whose settings carry the test server's port under
    /// XtuTcpPort, the setting the SDK's ConnectionHelper reads.
    /// </summary>
    public class SdkDomain : MarshalByRefObject
    {
        /// <summary>
        /// Because SdkDomain is marshalled by reference, job runs in the SDK domain. The tests
        /// return only strings, numbers and arrays of them, which can travel back across the domain
        /// boundary.
        /// </summary>
        public T Call<T>(Func<T> job)
        {
            try
            {
                return job();
            }
            catch (Exception e)
            {
                // WCF faults do not cross domains.
                throw new InvalidOperationException(e.ToString());
            }
        }
    }

    /// <summary>
    /// A CoreServer on the sample simulator file, serving its endpoints on a free port, and an SDK
    /// domain set to that port.
    /// </summary>
    public sealed class SdkServer : IDisposable
    {
        private readonly CoreServer server = new CoreServer();
        private readonly AppDomain domain;
        private readonly string config;
        private readonly string port;

        public SdkServer()
            : this(true)
        {
        }

        internal SdkServer(bool start)
        {
            // Port 0 makes the system choose an unused port. The listener stops at once, and only
            // the number is kept for the server and the config.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();

            // Passing false leaves the server down, so a test can start it after the SDK has begun
            // connecting.
            if (start)
            {
                this.Start();
            }

            // Putting the port in the file name keeps each SdkServer's config file apart.
            this.config = Path.Combine(Path.GetTempPath(), "SdkTests" + this.port + ".config");
            File.WriteAllText(this.config, "<configuration><appSettings><add key=\"XtuTcpPort\" value=\"" + this.port + "\" /></appSettings></configuration>");
            // The new domain shares the test binaries' directory, so it loads the same SDK
            // assemblies. It reads the written config file rather than the test host's.
            this.domain = AppDomain.CreateDomain("Sdk", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = this.config });
            // CreateInstanceAndUnwrap returns a proxy, so calls on Sdk execute inside the new
            // domain.
            this.Sdk = (SdkDomain)this.domain.CreateInstanceAndUnwrap(typeof(SdkDomain).Assembly.FullName, typeof(SdkDomain).FullName);
        }

        public SdkDomain Sdk { get; }

        internal void Start()
        {
            // The simulator file is resolved against the base directory, and the port is the one
            // chosen in the constructor, so the domain's XtuTcpPort and the server agree.
            this.server.Initialize(new List<ConfigurationParameter>
            {
                new ConfigurationParameter { ParameterName = "simulatorFile", ParameterValue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SmackoverBloomfield.txt") },
                new ConfigurationParameter { ParameterName = CoreServer.TcpPortSetting, ParameterValue = this.port },
            });
            this.server.Start();
        }

        public void Dispose()
        {
            // Unloading the domain first ends the SDK side before the server it connects to is
            // disposed.
            AppDomain.Unload(this.domain);
            this.server.Dispose();
            File.Delete(this.config);
        }
    }

    /// <summary>
    /// Tests in the IoC collection do not run in parallel with one another.
    /// </summary>
    [Collection("IoC")]
    public class SdkConnectionTests
    {
        [Fact]
        public void TheSdkConnectsToAServiceThatStartsListeningAfterItsFirstAttempt()
        {
            using (var server = new SdkServer(false))
            {
                // Initialize runs on a pool thread while nothing is listening. The sleep lets its
                // first attempt fail before Start, and Result blocks until the call returns true
                // once the server is up.
                var initialize = System.Threading.Tasks.Task.Run(() => server.Sdk.Call(() => ServiceInfoLibrary.Instance.Initialize()));
                Thread.Sleep(1000);
                server.Start();
                Assert.True(initialize.Result);
            }
        }
    }

    [Collection("IoC")]
    public class SdkTests : IClassFixture<SdkServer>
    {
        private readonly SdkDomain sdk;

        public SdkTests(SdkServer server)
        {
            this.sdk = server.Sdk;
        }

        [Fact]
        public void ServiceInfoLibraryInitializesAndReadsTheProcessorFacts()
        {
            object[] facts = this.sdk.Call(() =>
            {
                bool initialized = ServiceInfoLibrary.Instance.Initialize();
                IProcessorInfo processor = ServiceInfoLibrary.Instance.Processor;
                // The facts come back as one object array, so the whole set crosses the domain
                // boundary together and is compared in one assertion.
                return new object[] { initialized, processor.GetBrandString().Trim(), processor.ProcessorFamily(), processor.GetPhysicalCpuCoreCount(), processor.GetLogicalCpuCoreCount(), processor.Cores.Count(), processor.GetMemoryFrequencyPointCount() };
            });

            // The service has no memory frequency points: the SDK's default, 1.
            Assert.Equal(new object[] { true, "Bloomfield Quad-Core Processor @ 2.67GHz", "Processor", 4u, 8u, 4, 1u }, facts);
        }

        [Fact]
        public void ProfileHelperMethodsListsNamedControlsProposesAndApplies()
        {
            object[] result = this.sdk.Call(() =>
            {
                ServiceInfoLibrary.Instance.Initialize();
                ProfileHelperMethods profiles = ProfileHelperMethods.Instance;
                List<TuningControlItem> controls = profiles.GetTuningControls();
                // Single throws unless exactly one listed control has id 19.
                TuningControlItem memoryRatio = controls.Single(c => c.Id == "19");
                var changes = new XtuTuningChangeList();
                changes.ProposedValues.Add(new TuningItem("19", new TuningValue { Value = 12 }, true, false));
                // resolved lists every value the service settled on, and the next line joins them
                // as id=value pairs separated by semicolons.
                bool proposed = profiles.ProposeChange(changes, out XtuTuningChangeList resolved, out bool invalid);
                string resolvedValues = string.Join(";", resolved.ProposedValues.Select(v => v.ControlId + "=" + v.ProposedValue.Value));
                bool applied = profiles.Apply(false, out XtuTuningChangeList active);
                // The value is read through TuningLibrary rather than the profile helper, so it
                // shows the applied value as the service reports it.
                decimal activeAfter = TuningLibrary.Instance.GetAvailableControls().Single(c => c.Id == 19).ActiveValue;

                // Puts the ratio back, so the settings saved at shutdown are the sample's.
                changes.ProposedValues[0].ProposedValue.Value = 10;
                profiles.ProposeChange(changes, out resolved, out invalid);
                profiles.Apply(false, out active);
                return new object[]
                {
                    controls.Count == TuningLibrary.Instance.GetAvailableControls().Count, memoryRatio.Name, memoryRatio.Units,
                    proposed, resolvedValues,
                    applied, activeAfter, profiles.CheckMinimumRequirements(),
                };
            });

            // Every served control has metadata; the memory frequency follows the memory ratio;
            // the sample is a locked part, so the minimum requirements are not met.
            Assert.Equal(new object[] { true, "Memory Multiplier", "x", true, "19=12;3489660929=1599.96", true, 12m, false }, result);
        }

        [Fact]
        public void TheDefaultProfileExportsTheCurrentControlsAsSchemaXml()
        {
            string[] export = this.sdk.Call(() =>
            {
                ServiceInfoLibrary.Instance.Initialize();
                // A GUID-named temp file keeps exports from colliding, and the file is read and
                // deleted inside the SDK domain.
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xtu");
                ExportState state = ProfileLibrary.Instance.ExportProfile("Default", file);
                string text = File.ReadAllText(file);
                File.Delete(file);
                return new[] { state.ToString(), text };
            });

            Assert.Equal(ExportState.ExportSucceeded.ToString(), export[0]);
            XDocument xml = XDocument.Parse(export[1]);
            XNamespace ns = ProfileLibrary.ProfileSchemaNamespace;
            Assert.Equal("Default", xml.Root.Element(ns + "ProfileName").Value);
            // Take(7) checks only the first seven control ids in document order, so further items
            // after them do not affect the result.
            Assert.Equal(new[] { "1", "19", "20", "47", "48", "58", "100" }, xml.Descendants(ns + "TuningItem").Select(i => i.Element(ns + "ControlId").Value).Take(7));
        }

        [Fact]
        public void MonitoringLibraryReadsNamedMonitorValues()
        {
            string[] monitors = this.sdk.Call(() =>
            {
                MonitoringLibrary monitoring = MonitoringLibrary.Instance;
                monitoring.Initialize();
                // The wait gives monitoring time to collect values before GetValues. Stop then
                // ends the sampling inside the same call.
                Thread.Sleep(2500);
                string[] values = monitoring.GetValues().Select(m => m.Name + "=" + m.Value + m.Units).ToArray();
                monitoring.Stop();
                return values;
            });

            Assert.Contains("Reference Clock=133.33MHz", monitors);
            Assert.Contains("Processor Core Frequency=2666.60MHz", monitors);
            // The temperature reading varies, so only the monitor's name is matched.
            Assert.Contains(monitors, m => m.StartsWith("Core 3 Temperature="));
        }
    }
}
