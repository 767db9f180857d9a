/*
 * Contract that links tuning controls, system info and hardware with profiles. A change list is
 * proposed, which yields a revised list and a flag for invalid items, and is then applied, which
 * returns the resulting active list. GetTuningProfile and GetDatabaseProfile convert between the
 * stored DatabaseProfile and the in-memory XtuTuningProfile.
 */
using MineMex.Common.Database;
using MineMex.ServiceInfo;
using System.Collections.Generic;

namespace MineMex.Profile
{
    public interface IProfileHelperMethods
    {
        List<TuningControlItem> RefreshControlCacheFromTuningLibrary();
        List<TuningControlItem> GetTuningControls();
        List<ClientSystemInfoItem> GetAvailableSystemInfo();
        List<SystemHardwareItem> GetHardware();
        XtuTuningChangeList GetActiveProfileChangeList();
        bool ProposeChange(XtuTuningChangeList profile, out XtuTuningChangeList newProfile, out bool containsInvalidItems);
        bool Apply(bool forceRestart, out XtuTuningChangeList activeProfile);
        bool CheckMinimumRequirements();
        XtuTuningProfile GetTuningProfile(DatabaseProfile profile);
        DatabaseProfile GetDatabaseProfile(XtuTuningProfile profile, bool isRename = false);
    }
}
