/*
 * Tests the updates module in two ways. The first test checks that initializing the module
 * registers the updates view in the "FeatureRegion" region. The second test builds small shell
 * scripts under PackageData that stand in for installers and append their path and arguments to a
 * log. It then navigates the updates view model as if after a reboot, and checks the order in
 * which the scripts ran, the progress reports, the saved install data and the reset reboot flag. A
 * second navigation with an installer path that does not exist must end in the Fail stage and
 * leave a log entry.
 */
namespace XtuTests
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using IXVEVO.Omen.CommonLib;
    using IXVEVO.Omen.CommonLib.Enums;
    using IXVEVO.Omen.CommonLib.Events;
    using IXVEVO.Omen.UpdatesModule.Models;
    using IXVEVO.Omen.UpdatesModule.ViewModels;
    using Newtonsoft.Json;
    using Prism.Regions;
    using Xunit;
    using Settings = IXVEVO.Omen.CommonLib.Properties.Settings;

    public class UpdatesModuleTests
    {
        /// <summary>
        /// Skipped when WPF cannot be loaded.
        /// </summary>
        [WpfFact]
        public void InitializeRegistersTheUpdatesViewInTheFeatureRegion()
        {
            var regionManager = new RegionManager();
            new IXVEVO.Omen.UpdatesModule.UpdatesModule(regionManager).Initialize();

            // Exactly one view type must be registered under that region name.
            Assert.Equal(new[] { typeof(IXVEVO.Omen.UpdatesModule.Views.UpdatesControl) }, regionManager.GetRegisteredViews("FeatureRegion"));
        }

        [Fact]
        public void AfterTheRebootTheItemsAreCleanedAndInstalledInOrderWithProgressAndAMissingInstallerIsReported()
        {
            var folder = Utilities.GetPhysicalPath("PackageData");
            var log = Path.Combine(folder, "ran.log");
            // Removing the old folder keeps log lines from an earlier run out of the exact
            // comparison of ran.log below.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }

            // Each installer script stands in for a package and only notes that it ran.
            foreach (var script in new[] { @"Drivers\Clean_DRV.cmd", @"Drivers\OMENCap\Install.cmd", @"OmenSoftware\SDK\Install.cmd" })
            {
                // Splitting on backslashes and joining with Path.Combine builds the path with the
                // host's own separator.
                var path = Path.Combine(new[] { folder }.Concat(script.Split('\\')).ToArray());
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Each script echoes its path with forward slashes plus its arguments. The first
                // expected log line, "Drivers/Clean_DRV.cmd OMEN", therefore shows that the clean
                // script received the argument OMEN.
                File.WriteAllText(path, "#!/bin/sh\necho " + script.Replace('\\', '/') + " \"$@\" >> \"" + log + "\"\n");
                // The scripts must be executable before the model can start them.
                Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            }

            // Deleting the saved data means the file read after the first navigation can only come
            // from this run.
            File.Delete(Utilities.GetPhysicalPath("PlatformInstall.data"));
            if (Application.Current == null)
            {
                // The host's WPF application, through which the model reports.
                new Application();
            }

            var progress = new List<InstallProgressObject>();
            // The lock guards the list, since reports may arrive on another thread.
            CommonPubSubEvent<InstallProgressObject>.Instance.Subscribe(report => { lock (progress) progress.Add(report); });
            // A blocking collection lets the helper wait for the stage that the model publishes
            // asynchronously.
            var stages = new BlockingCollection<InstallerStage>();
            MainFlowEvent.Instance.Subscribe(data => stages.Add(data.Stage));
            // Marks the run as after a reboot, navigates a new view model with the given installer
            // names, and waits up to 60 seconds for the next stage. It also requires that the
            // reboot flag has been cleared.
            PlatformInfo NavigateAfterTheReboot(InstallerStage next, params string[] names)
            {
                var platform = new PlatformInfo { SWInstallStates = SWInstallStage.Success };
                platform.SWList.AddRange(names.Select(name => new SWInfo { SWEXEName = name }));
                var parameters = new NavigationParameters();
                parameters.Add("PlatformInfo", platform);
                Settings.Default.IsReboot = true;
                new UpdatesControlViewModel(new UpdatesModel()).OnNavigatedTo(new NavigationContext(parameters));
                Assert.True(stages.TryTake(out var stage, 60000));
                Assert.Equal(next, stage);
                Assert.False(Settings.Default.IsReboot);
                return platform;
            }

            // The clean script is not in the list passed in, yet the log must show it ran first.
            var installed = NavigateAfterTheReboot(InstallerStage.RunSingleApp, @"PackageData\Drivers\OMENCap\Install.cmd", @"PackageData\OmenSoftware\SDK\Install.cmd");
            Assert.Equal(new[] { "Drivers/Clean_DRV.cmd OMEN", "Drivers/OMENCap/Install.cmd", "OmenSoftware/SDK/Install.cmd" }, File.ReadAllLines(log));
            Assert.Equal(new[] { 20, 50, 50, 65, 100 }, progress.Select(report => report.Progress).ToArray());
            Assert.Equal(CategoryUpdatesStatus.Done, progress.Last().Status);
            var saved = JsonConvert.DeserializeObject<PlatformInfo>(File.ReadAllText(Utilities.GetPhysicalPath("PlatformInstall.data")));
            Assert.Equal(SWInstallStage.Success, saved.SuperInstallStates);
            // Items in both the saved list and the passed-in list must end as Success.
            Assert.All(saved.SWList.Concat(installed.SWList), item => Assert.Equal(SWInstallStage.Success, item.SWInstallStates));

            // Clearing the list lets the next check see only the second run's single report.
            progress.Clear();
            var missing = NavigateAfterTheReboot(InstallerStage.Fail, @"PackageData\OmenSoftware\Missing\Install.cmd");
            Assert.Equal(CategoryUpdatesStatus.Fail, progress.Single().Status);
            Assert.Equal(SWInstallStage.False, missing.SWList[0].SWInstallStates);
            // The last line of the installer log must name the missing path.
            Assert.EndsWith(@"Missing\Install.cmd not exist", File.ReadLines(@"C:\SYSTEM.SAV\Logs\OCCSuperInstaller\OCCSuperInstaller.log").Last());
        }

        /// <summary>
        /// Runs a test only where WPF is present: the view type cannot be loaded under Mono.
        /// </summary>
        private sealed class WpfFactAttribute : FactAttribute
        {
            /// <summary>
            /// With an assembly-qualified name, Type.GetType returns null when
            /// PresentationFramework cannot be loaded. Setting Skip then makes xUnit report the
            /// test as skipped.
            /// </summary>
            public WpfFactAttribute()
            {
                if (Type.GetType("System.Windows.Controls.UserControl, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
                {
                    this.Skip = "WPF (PresentationFramework) is not available";
                }
            }
        }
    }
}
