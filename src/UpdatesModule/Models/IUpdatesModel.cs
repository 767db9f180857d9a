/*
 * Contract the view model calls to start the firmware step, the item install pass, and the
 * check-script setup.
 */
using IXVEVO.Omen.CommonLib;

namespace IXVEVO.Omen.UpdatesModule.Models
{
    public interface IUpdatesModel
    {
        void SetStartInstallApp(PlatformInfo _platformInfo);
        void SetBIOSStartInstall(PlatformInfo _platformInfo);

        void SetStartCheckWUSA(PlatformInfo _platformInfo);
    }
}
