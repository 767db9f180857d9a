/*
 * Backs the updates screen: each navigation resets the text and step statuses, hands the check
 * script to the model, then starts either the firmware step or, when firmware already succeeded,
 * the item install pass. Progress events from the model update bound text and percentage and move
 * the step statuses. Completion and failure events become main-flow stage requests after a short
 * delay. The item pass returns at its first await, so the screen learns everything after that from
 * these events.
 */
using IXVEVO.Omen.CommonLib;
using IXVEVO.Omen.CommonLib.Enums;
using IXVEVO.Omen.CommonLib.Events;
using IXVEVO.Omen.UpdatesModule.Models;
using IXVEVO.Omen.UpdatesModule.Properties;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Threading.Tasks;

namespace IXVEVO.Omen.UpdatesModule.ViewModels
{
    public class UpdatesControlViewModel : BindableBase, INavigationAware
    {
        #region Private Field
        private IUpdatesModel _updatesModel;
        private PlatformInfo platformInfo;
        private UpdatesMenuItem _biosUpdateItem = new UpdatesMenuItem();
        private UpdatesMenuItem _driversUpdateItem = new UpdatesMenuItem();
        private UpdatesMenuItem _omenUpdateItem = new UpdatesMenuItem();
        private string _updatesDescription;
        private int _updateProgress;
        /// <summary>
        /// Full display text, a number plus a localized suffix, not a bare number.
        /// </summary>
        private string _remainSeconds;
        #endregion
        
        #region Public Property
        public UpdatesMenuItem BIOSUpdateItem
        {
            get { return _biosUpdateItem; }
            set { SetProperty(ref _biosUpdateItem, value); }
        }
        public UpdatesMenuItem DriversUpdateItem
        {
            get { return _driversUpdateItem; }
            set { SetProperty(ref _driversUpdateItem, value); }
        }
        public UpdatesMenuItem OmenUpdateItem
        {
            get { return _omenUpdateItem; }
            set { SetProperty(ref _omenUpdateItem, value); }
        }
        public string UpdatesDescription
        {
            get { return _updatesDescription; }
            set { SetProperty(ref _updatesDescription, value); }
        }
        public int UpdateProgress
        {
            get { return _updateProgress; }
            set { SetProperty(ref _updateProgress, value); }
        }
        public string RemainSeconds
        {
            get { return _remainSeconds; }
            set { SetProperty(ref _remainSeconds, value); }
        }
        #endregion

        #region Public Method
        public UpdatesControlViewModel(IUpdatesModel updatesModel)
        {
            _updatesModel = updatesModel;

            // Subscribed once in the constructor; since IsNavigationTarget returns true the same
            // instance is reused, so repeated navigations add no handlers.
            CommonPubSubEvent<InstallProgressObject>.Instance.Subscribe(OnInstallProgressing);
        }
        /// <summary>
        /// Runs on the UI thread because the model publishes through the dispatcher; each event
        /// first overwrites percentage, label and time left.
        /// </summary>
        private async void OnInstallProgressing(InstallProgressObject obj)
        {
            UpdateProgress = obj.Progress;
            UpdatesDescription = obj.Description;
            RemainSeconds = $"{obj.RemainingSeconds} {Resources.Text_SecondsRemaining}";

            // Only Software events move step statuses: Updating sets drivers to 2 and the app step
            // to 1, Done sets the app step to 2; Driver Updating events change the text alone.
            if (obj.Category == SWCategory.Software && obj.Status == CategoryUpdatesStatus.Updating)
            {
                DriversUpdateItem.MenuStatus = 2;
                OmenUpdateItem.MenuStatus = 1;
            }
            else if (obj.Category == SWCategory.Software && obj.Status == CategoryUpdatesStatus.Done)
            {
                OmenUpdateItem.MenuStatus = 2;
                // The pause lets the final state show before the main flow moves on to running the
                // app.
                await Task.Delay(1000);
                MainFlowEvent.Instance.Publish(new MainFlowEventData() { Stage = InstallerStage.RunSingleApp});
            }
            else if (obj.Status == CategoryUpdatesStatus.Fail)
            {
                // A Fail of either category requests the failure stage after 1.5 seconds.
                await Task.Delay(1500);
                MainFlowEvent.Instance.Publish(new MainFlowEventData() { Stage = InstallerStage.Fail});
            }


        }
        /// <summary>
        /// Async void; Prism calls it on each navigation here and gets control back at the first
        /// await.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A missing parameter keeps the platform data from an earlier navigation.
            PlatformInfo platformInfoTemp = (PlatformInfo)navigationContext.Parameters["PlatformInfo"];
            if (platformInfoTemp != null)
            {
                platformInfo = platformInfoTemp;
            }
            UpdatesDescription = Resources.Text_InstallUpdates;
            UpdateProgress = 0;
            // The 80 second estimate shows until the first progress event replaces it.
            RemainSeconds = $"80 {Resources.Text_SecondsRemaining}";

            BIOSUpdateItem.MenuStatus = 2;
            DriversUpdateItem.MenuStatus = 1;
            OmenUpdateItem.MenuStatus = 0;

            // The check-script lookup runs on a worker thread and finishes before either branch
            // starts.
            await Task.Run(() =>
            {
                _updatesModel.SetStartCheckWUSA(platformInfo);
            });
            if (platformInfo.SWInstallStates == SWInstallStage.Success)//reboot安裝
            {
                BIOSUpdateItem.MenuStatus = 2;
                DriversUpdateItem.MenuStatus = 1;
                OmenUpdateItem.MenuStatus = 0;
                // Returns at its first await; progress and the final stage arrive through
                // OnInstallProgressing.
                _updatesModel.SetStartInstallApp(platformInfo);
            }
            else
            {
                UpdatesDescription = Properties.Resources.Text_PreparingBIOS;
                // The firmware step runs on a worker thread and itself triggers the restart;
                // RunFlash is published once it returns.
                await Task.Run(() =>
                {
                    _updatesModel.SetBIOSStartInstall(platformInfo);
                });

                MainFlowEvent.Instance.Publish(new MainFlowEventData() { Stage = InstallerStage.RunFlash });
            }


        }


        /// <summary>
        /// Always true, so Prism reuses this instance for every navigation to the view instead of
        /// creating a new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
        #endregion
    }
}
