namespace XtuTests
{
    using System;
    using System.Linq;
    using System.Threading;
    using IXVEVO.Omen.CommonLib;
    using IXVEVO.Omen.CommonLib.Enums;
    using IXVEVO.Omen.CommonLib.Events;
    using IXVEVO.Omen.UpdatesModule.Models;
    using IXVEVO.Omen.UpdatesModule.ViewModels;
    using Prism.Regions;
    using Xunit;
    using Settings = IXVEVO.Omen.CommonLib.Properties.Settings;

    public class UpdatesModuleTests
    {
        private const string Task = "\"OMEN Command Center Super Installer\"";

        [WpfFact]
        public void InitializeRegistersTheUpdatesViewInTheFeatureRegion()
        {
            var regionManager = new RegionManager();
            new IXVEVO.Omen.UpdatesModule.UpdatesModule(regionManager).Initialize();

            Assert.Equal(new[] { typeof(IXVEVO.Omen.UpdatesModule.Views.UpdatesControl) }, regionManager.GetRegisteredViews("FeatureRegion"));
        }

        [Fact]
        public void FirstRunFlashesCreatesTheLogonTaskAndRebootsThenTheRunAfterTheRebootRemovesTheTask()
        {
            var platform = new PlatformInfo { SWEXEName = @"PackageData\BIOS\Flash.exe", SWEXECmd = "-s" };
            platform.SWList.Add(new SWInfo { Category = SWCategory.Software, SWEXEName = @"PackageData\OmenSoftware\Tools\CheckWUSA.cmd" });
            var parameters = new NavigationParameters();
            parameters.Add("PlatformInfo", platform);
            var flashed = new ManualResetEventSlim();
            MainFlowEvent.Instance.Subscribe(data => { if (data.Stage == InstallerStage.RunFlash) flashed.Set(); });

            // The programs the installer starts (also on Windows) go to the host stand-in: nothing runs.
            Utilities.Host = new SimulatedHost();

            new UpdatesControlViewModel(new UpdatesModel()).OnNavigatedTo(new NavigationContext(parameters));

            Assert.True(flashed.Wait(10000));
            var requests = Utilities.Host.Requests.ToList();
            Assert.Equal(Utilities.GetPhysicalPath(platform.SWList[0].SWEXEName) + " False", requests[0]);
            Assert.StartsWith("schtasks /Create /ru Users /f /sc ONLOGON /TN " + Task, requests[2]);
            Assert.Equal(Utilities.GetPhysicalPath(platform.SWEXEName) + " -s", requests[requests.Count - 2]);
            Assert.Equal("shutdown /r /t 1", requests.Last());
            Assert.Equal(SWInstallStage.Installing, platform.SWInstallStates);
            Assert.True(Settings.Default.IsReboot);

            // After the reboot: the flag is cleared and the logon task removed before the first
            // wait; the install past it publishes progress through WPF's Application, so it is held.
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new HeldContext());
            try
            {
                platform.SWInstallStates = SWInstallStage.Success;
                new UpdatesModel().SetStartInstallApp(platform);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }

            Assert.False(Settings.Default.IsReboot);
            Assert.Equal("schtasks /delete /TN " + Task + " /F", Utilities.Host.Requests.Last());
            Assert.False(Utilities.GetQueryTaskSchedulerResult("OMEN Command Center Super Installer"));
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
        /// Keeps every continuation posted to it, so an async method stops at its first wait.
        /// </summary>
        private sealed class HeldContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
            }
        }
    }
}
