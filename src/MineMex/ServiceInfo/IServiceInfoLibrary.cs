/*
 * Entry point to system information. Properties expose the watchdog timer, the processor, service
 * info and the SPD data of the memory slots. Methods cover initialization, reset, compatibility
 * checks, version queries and per-option reboot settings. Initialize is the call to use, since
 * InitializeCheck is marked obsolete in its favor.
 */
using BravaRex.Common;
using System;
using System.Collections.Generic;

namespace MineMex.ServiceInfo
{
    public interface IServiceInfoLibrary
    {
        IWatchdogTimerInfo WatchdogTimer { get; }
        IProcessorInfo Processor { get; }
        IOverclockingServiceInfo ServiceInfo { get; }
        IEnumerable<IDIMMSlot> SpdInfo { get; }

        bool Initialize();

        [Obsolete("InitializeCheck will be removed in future releases. Please use Initialize instead.")]
        bool InitializeCheck();

        void Reset();
        List<string> ListPlatformCompatibilityIssues();
        SystemCompatibility GetSystemCompatibilityFlags();

        string GetInstalledIpfVersion();
        string GetMinSupportedIpfVersion();
        string GetProviderVersion();
        bool GetXtuRebootOption(XtuRebootOption rebootOption);
        void SetXtuRebootOption(XtuRebootOption rebootOption, bool val);
    }
}
