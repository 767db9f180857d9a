namespace XtuTests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using IXVEVO.Omen.CommonLib;
    using IXVEVO.Omen.CommonLib.Enums;
    using IXVEVO.Omen.UpdatesModule.Models;
    using IXVEVO.Omen.UpdatesModule.ViewModels;
    using Prism.Regions;
    using Xunit;
    using Settings = IXVEVO.Omen.CommonLib.Properties.Settings;

    public class UpdatesModuleTests
    {
        [WpfFact]
        public void InitializeRegistersTheUpdatesViewInTheFeatureRegion()
        {
            var regionManager = new RegionManager();
            new IXVEVO.Omen.UpdatesModule.UpdatesModule(regionManager).Initialize();

            Assert.Equal(new[] { typeof(IXVEVO.Omen.UpdatesModule.Views.UpdatesControl) }, regionManager.GetRegisteredViews("FeatureRegion"));
        }

        [Fact]
        public void AfterTheRebootTheDriverIsCleanedAndMarkedInstallingAndAMissingInstallerIsNot()
        {
            var folder = Utilities.GetPhysicalPath("PackageData");
            var log = Path.Combine(folder, "ran.log");
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }

            // Each installer script stands in for a package and only notes that it ran.
            foreach (var script in new[] { @"Drivers\Clean_DRV.cmd", @"Drivers\OMENCap\Install.cmd", @"OmenSoftware\SDK\Install.cmd" })
            {
                var path = Path.Combine(new[] { folder }.Concat(script.Split('\\')).ToArray());
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, "#!/bin/sh\necho \"" + script.Replace('\\', '/') + " $@\" >> \"" + log + "\"\n");
                Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            }

            Settings.Default.IsReboot = true;
            var installs = new[] { @"PackageData\Drivers\OMENCap\Install.cmd", @"PackageData\OmenSoftware\Missing\Install.cmd" }.Select(name =>
            {
                var platform = new PlatformInfo { SWInstallStates = SWInstallStage.Success };
                platform.SWList.Add(new SWInfo { SWEXEName = name });
                platform.SWList.Add(new SWInfo { SWEXEName = @"PackageData\OmenSoftware\SDK\Install.cmd" });
                var parameters = new NavigationParameters();
                parameters.Add("PlatformInfo", platform);
                var error = new ReportingContext().Run(() => new UpdatesControlViewModel(new UpdatesModel()).OnNavigatedTo(new NavigationContext(parameters)));
                Assert.True(error.Wait(60000));
                return Tuple.Create(platform, error.Result);
            }).ToList();

            // The first progress report goes through WPF's Application, which Mono lacks: each run
            // stops there, after the reboot flag is cleared.
            Assert.All(installs, install => Assert.Contains("PresentationFramework", install.Item2.Message));
            Assert.False(Settings.Default.IsReboot);
            Assert.Equal(new[] { "Drivers/Clean_DRV.cmd OMEN" }, File.ReadAllLines(log));
            Assert.Equal(new[] { SWInstallStage.Installing, SWInstallStage.False }, installs.Select(install => install.Item1.SWList[0].SWInstallStates).ToArray());
        }

        /// <summary>
        /// Runs a test only where WPF is present: the view type cannot be loaded under Mono.
        /// </summary>
        private sealed class WpfFactAttribute : FactAttribute
        {
            public WpfFactAttribute()
            {
                if (Type.GetType("System.Windows.Controls.UserControl, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
                {
                    this.Skip = "WPF (PresentationFramework) is not available";
                }
            }
        }

        /// <summary>
        /// Runs each continuation posted to it at once and gives the first exception that an
        /// async void method raises through it.
        /// </summary>
        private sealed class ReportingContext : SynchronizationContext
        {
            private readonly TaskCompletionSource<Exception> error = new TaskCompletionSource<Exception>();

            public Task<Exception> Run(Action action)
            {
                this.Post(state => action(), null);
                return this.error.Task;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                var previous = Current;
                SetSynchronizationContext(this);
                try
                {
                    d(state);
                }
                catch (Exception e)
                {
                    this.error.TrySetResult(e);
                }
                finally
                {
                    SetSynchronizationContext(previous);
                }
            }
        }
    }
}
