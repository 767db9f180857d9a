using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using Interop.IccProxy;
using BravaRex.Common;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// IccProxyService provides methods to get software access to dynamic clock frequencies.
    /// Clock frequencies have the ability to be adaptive depending on application/power situations.
    /// </summary>
    /// <seealso cref="HardwareServices.IIccHardwareService">IIccHardwareService Interface</seealso>
    public class IccProxyService : IIccHardwareService
    {
        /// <summary>
        /// Null when the proxy could not be resolved; every method then falls back to the
        /// ICCLib_v1/ICCLib_v2 native entry points, except the first settings read in
        /// SetRuntimeClockSetting, which goes straight through this field.
        /// </summary>
        private IIccProxyClockManipulations clockManipulations;

        /// <summary>
        /// Static, so every instance reports the same single clock id.
        /// </summary>
        private static uint bclkId = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="IccProxyService"/> class.
        /// </summary>
        public IccProxyService()
        {
            // A failed resolve is swallowed so the service can still be built; the field stays
            // null and the native libraries are used instead.
            try
            {
                clockManipulations = IoC.Resolve<Interop.IccProxy.IccProxyClockManipulationsClass>(); //If ICC_Proxy is not installed this line will throw a TypeLoadException 
                Contract.Assert(clockManipulations != null, "clockManipulations must not be null");
            }
            catch (Exception unexpected)
            {
                Log.LogInformation("ICC Proxy is not installed");
            }
        }

        /// <summary>
        ///This method logs the status of the ICC Lib return function
        /// </summary>
        /// <param name="status">status of the ICC Lib return status</param>
        /// <param name="function_name">Function name invoking this method</param>
        public void Log_icc_status(_ICC_LIB_STATUS status, string function_name)
        {
            // A status value with no named member gives a null name, which the concatenation below
            // logs as an empty string.
            string name = Enum.GetName(status.GetType(), status);
            Log.LogInformation("ICC Lib Return status :" + name +" from Calling function:" + function_name);
        }
        
        /// <summary>
        /// Step between frequencies when no proxy is present; the values are in the same unit as
        /// FrequencyMin/FrequencyMax, so min + 100000 is the next step after min.
        /// </summary>
        private const uint BclkMultiplier = 100000;
        /// <summary>
        /// Step used only with the proxy, to build the list that requested frequencies are snapped
        /// to; it is finer than BclkMultiplier.
        /// </summary>
        private const uint PlatformBclkMultiplier = 20833;

        /// <summary>
        /// Gets the clock's id based on the clock usage requested.
        /// This will be used to call the other functions in this interface since those functions
        /// ask for a clock ID.
        /// </summary>
        /// <param name="usage">Usage such as CPU, GPU, etc</param>
        /// <returns>Enumerable of Clock Ids</returns>
        /// <seealso cref="IccClockUsage"/>
        public IEnumerable<uint> GetClockId(IccClockUsage usage)
        {
            // The usage argument is ignored; the one clock id is always returned.
            return new List<uint> { bclkId };
        }

        /// <summary>
        /// Returns a list of valid frequencies for a clock
        /// </summary>
        /// <param name="clockId">Gets the id based on the clock's usage and the device's platform</param>
        /// <returns>
        /// A list of available frequencies for this Clock in ascending order, represented in mHz.
        /// If the list is empty, it is not supported.
        /// </returns>
        public IEnumerable<ulong> GetClockFrequencies(uint clockId)
        {
            _ICC_CLOCK_RANGES clockRanges = new _ICC_CLOCK_RANGES();
            // Starts as a failure so that a null proxy with no native call reaching OK still ends
            // in the exception at the bottom.
            _ICC_LIB_STATUS result = _ICC_LIB_STATUS.ICC_LIB_STATUS_MEI_CONNECTION_FAILED;

            var frequencies = new List<ulong>();
            if (clockManipulations != null)
            {
                // The byte cast keeps only the low 8 bits of clockId.
                result = clockManipulations.IccLibGetClockRanges((byte)clockId, out clockRanges);
            }
            else
            {
                _ICC_CLOCK_SETTINGSEx clockSettingsEx = new _ICC_CLOCK_SETTINGSEx();
                // ICCLib_v2 is tried only when v1 reports unsupported hardware; any other v1
                // failure is final.
                IccLibGetCurrentClockSettingsEx_ICCLib_v1(clockId, ref clockSettingsEx, ref result);
                if (result == _ICC_LIB_STATUS.ICC_LIB_STATUS_UNSUPPORTED_HW)
                {
                    Log.LogInformation("Unsupported hardware : Calling IccLibGetCurrentClockSettingsEx from ICCLib_v2.dll");
                    IccLibGetCurrentClockSettingsEx_ICCLib_v2(clockId, ref clockSettingsEx, ref result);
                }
                Log_icc_status(result, "GetClockFrequencies");
                Log.LogInformation("Minimum Frequency- {0}; Maximum Frequency- {1}", clockSettingsEx.MinFrequency, clockSettingsEx.MaxFrequency);
                // Only min and max are copied from the native result, so SscChangeAllowed keeps
                // its default and the half-step entry below is never added on this path.
                clockRanges.FrequencyMax = clockSettingsEx.MaxFrequency;
                clockRanges.FrequencyMin = clockSettingsEx.MinFrequency;

            }

            // Any status other than OK, from either the proxy or the native path, ends in the
            // InvalidOperationException below.
            if (result == _ICC_LIB_STATUS.ICC_LIB_STATUS_SUCCESS)
            {
                //First check if max = min.If so we don't allow runtime adjustment.
                if (clockRanges.FrequencyMax == clockRanges.FrequencyMin)
                {
                    frequencies.Add(clockRanges.FrequencyMin);
                }
                else //We have a range and can iterate through the steps
                {
                    uint nextFrequency = 0;

                    if (clockManipulations != null)
                    {
                        // This status replaces the range-query result, so a failure here ends the
                        // loop below at once, leaving only the entries added before it.
                        result = clockManipulations.IccLibGetNextFrequency((byte)clockId, clockRanges.FrequencyMin, out nextFrequency);
                    }
                    else
                    {
                        // Without the proxy the steps are computed: with min 100000000, the next
                        // is 100100000, then 100200000, and so on up to max.
                        nextFrequency = clockRanges.FrequencyMin + BclkMultiplier;
                    }

                    Log_icc_status(result, "ClockManipulations[METADATA].IccLibGetNextFrequency");

                    // FrequencyMin comes first, then the half-step entry when it is present; the
                    // loop adds only steps above the last entry, so the list stays ascending.
                    frequencies.Add(clockRanges.FrequencyMin); // We always use FrequencyMin for 100MHz.

                    if ((clockManipulations != null) && (clockRanges.SscChangeAllowed > 0)) //If MetaData IccProxy and SscChangeAllowed
                    {
                        frequencies.Add(clockRanges.FrequencyMin + 500000); //then 100.5Mhz will be support.
                    }
                    //Iterate finding all frequencies between min and max.
                    while (result == _ICC_LIB_STATUS.ICC_LIB_STATUS_SUCCESS && nextFrequency <= clockRanges.FrequencyMax)
                    {
                        //Starting the loop with the first next frequency other than the min
                        //Because we add the min in advance.
                        if (nextFrequency > frequencies[frequencies.Count - 1])
                        {
                            // When the half-step entry is present, any step not above it is
                            // skipped.
                            frequencies.Add(nextFrequency);
                        }

                        //Check to see if the next frequency is equal to the max
                        //If so, that means we've searched through all frequencies
                        if (nextFrequency == clockRanges.FrequencyMax)
                        {
                            // Stops exactly on max; a step that passes max without equalling it
                            // ends the loop through the while condition instead.
                            break;
                        }

                        if (clockManipulations != null)
                        {
                            // The same variable is both input and output, so each call continues
                            // from the last frequency returned.
                            result = clockManipulations.IccLibGetNextFrequency((byte)clockId, nextFrequency, out nextFrequency);

                            Log_icc_status(result, "ClockManipulations[METADATA].IccLibGetNextFrequency");
                        }
                        else
                        {
                            nextFrequency += BclkMultiplier;
                        }
                    }
                }

                // Method callers will be checking this list when trying to set clock frequencies.
                UpdatePlatformFrequencyList(clockRanges);
                // The platform list is appended to, never cleared, so calling this again adds
                // duplicate entries that UpdateClosestFrequency will search.
                return frequencies;
            }

            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Failed IccLibGetCurrentClockSettingsEx: {0}", result));
        }

        /// <summary>
        /// Returns the clock's runtime setting
        /// </summary>
        /// <param name="clockId">Clock based on usage and device's platform</param>
        /// <returns>Runtime frequency in mHz</returns>
        public ulong ReadRuntimeClockSetting(uint clockId)
        {
            // Reads one setting and returns its frequency, trying the standard call first and then
            // the extended one; the non-proxy path returns 0 instead of throwing when it fails.
            _ICC_CLOCK_SETTINGS clockSettings = new _ICC_CLOCK_SETTINGS();

            if (clockManipulations != null)
            {
                _ICC_LIB_STATUS result = clockManipulations.IccLibGetCurrentClockSettings((byte)clockId, out clockSettings);
                Log_icc_status(result, "ClockManipulations[METADATA].IccLibGetCurrentClockSettings");

                if (result == _ICC_LIB_STATUS.ICC_LIB_STATUS_SUCCESS)
                {
                    return clockSettings.Frequency;
                }
                else if (result == _ICC_LIB_STATUS.ICC_LIB_STATUS_DATA_NOT_AVAILABLE)
                {
                    _ICC_CLOCK_SETTINGSEx clockSettingsEx = new _ICC_CLOCK_SETTINGSEx();
                    result = clockManipulations.IccLibGetCurrentClockSettingsEx((byte)clockId, out clockSettingsEx);
                    Log_icc_status(result, "ClockManipulations[METADATA].IccLibGetCurrentClockSettingsEx");
                    if (result == _ICC_LIB_STATUS.ICC_LIB_STATUS_SUCCESS)
                    {
                        return clockSettingsEx.Frequency;
                    }
                }

                if (result != _ICC_LIB_STATUS.ICC_LIB_STATUS_SUCCESS)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Failed ClockManipulations[METADATA].IccLibGetCurrentClockSettings: {0}", result));
                }
            }
            else
            {
                _ICC_CLOCK_SETTINGSEx clockSettingsEx = new _ICC_CLOCK_SETTINGSEx();
                _ICC_LIB_STATUS result = _ICC_LIB_STATUS.ICC_LIB_STATUS_MEI_CONNECTION_FAILED;
                IccLibGetCurrentClockSettingsEx_ICCLib_v1(clockId, ref clockSettingsEx, ref result);
                Log_icc_status(result, "IccLibGetCurrentClockSettingsEx_ICCLib_v1");
                if (result == _ICC_LIB_STATUS.ICC_LIB_STATUS_UNSUPPORTED_HW)
                {
                    IccLibGetCurrentClockSettingsEx_ICCLib_v2(clockId, ref clockSettingsEx, ref result);
                    Log_icc_status(result, "IccLibGetCurrentClockSettingsEx_ICCLib_v2");
                }
                if (result == _ICC_LIB_STATUS.ICC_LIB_STATUS_SUCCESS)
                {
                    return clockSettingsEx.Frequency;
                }
            }

            // Reached only on the native path when neither library returns OK.
            return 0;
        }

        /// <summary>
        /// Sets the clock frequency to the clock's class
        /// </summary>
        /// <param name="clockId">Clock based on usage and device's platform</param>
        /// <param name="frequency">frequency to set the clok to.</param>
        public void SetRuntimeClockSetting(uint clockId, ulong frequency)
        {
            // Reads the current settings, snaps the request to a supported frequency and writes
            // them back, first through the standard call and then through the extended call.
            _ICC_CLOCK_SETTINGS clockSettings = new _ICC_CLOCK_SETTINGS();
            if (platformfrequencyList.Count == 0)
            {
                // The requested frequency is snapped to the list that GetClockFrequencies fills.
                GetClockFrequencies(clockId);
            }

            // Starts as data-not-available so that, if the proxy call throws, control falls into the
            // extended branch below.
            _ICC_LIB_STATUS result = _ICC_LIB_STATUS.ICC_LIB_STATUS_DATA_NOT_AVAILABLE;

            try
            {
                // With a null proxy this throws, and the catch turns that into the native
                // fallback.
                result = clockManipulations.IccLibGetCurrentClockSettings((byte)clockId, out clockSettings);

                Log_icc_status(result, "ClockManipulations[METADATA].IccLibGetCurrentClockSettings");

            }
            catch (Exception unexpected)
            {
                Log.LogInformation("ICC Proxy is not installed");
            }


            if (result == _ICC_LIB_STATUS.ICC_LIB_STATUS_SUCCESS)
            {

                clockSettings.Frequency = (uint)UpdateClosestFrequency(frequency);

                try
                {
                    result = clockManipulations.IccLibSetCurrentClockSettings((byte)clockId, clockSettings);

                    Log_icc_status(result, "ClockManipulations[METADATA].IccLibSetCurrentClockSettings");
                }
                catch (Exception exception)
                {

                    Log.LogError("Exception caught on ClockManipulations[METADATA].IccLibSetCurrentClockSettings({0}, (Freq = {1}, Mode = {2}, SscPct = {3}, DmiPegRatio = {4}))",
                            clockId, clockSettings.Frequency, clockSettings.SscMode, clockSettings.SscPercent, clockSettings.DmiPegRatio);
                    Log.LogError(exception.ToString());
                    // Rethrows after logging, so the settings being written are recorded before
                    // the caller sees the original exception.
                    throw;
                }
            }
            else if (result == _ICC_LIB_STATUS.ICC_LIB_STATUS_DATA_NOT_AVAILABLE)
            {


                _ICC_CLOCK_SETTINGSEx clockSettingsEx = new _ICC_CLOCK_SETTINGSEx();

                // The proxy field is checked again here because the branch is also reached when
                // the first read threw.
                if (clockManipulations != null)
                {
                    result = clockManipulations.IccLibGetCurrentClockSettingsEx((byte)clockId, out clockSettingsEx);

                    Log_icc_status(result, "ClockManipulations[METADATA].IccLibGetCurrentClockSettingsEx");
                }
                else
                {
                    IccLibGetCurrentClockSettingsEx_ICCLib_v1(clockId, ref clockSettingsEx, ref result);
                    Log_icc_status(result, "IccLibGetCurrentClockSettingsEx_ICCLib_v1");
                    if (result == _ICC_LIB_STATUS.ICC_LIB_STATUS_UNSUPPORTED_HW)
                    {
                        IccLibGetCurrentClockSettingsEx_ICCLib_v2(clockId, ref clockSettingsEx, ref result);
                        Log_icc_status(result, "IccLibGetCurrentClockSettingsEx_ICCLib_v2");
                    }
                }

                if (result == _ICC_LIB_STATUS.ICC_LIB_STATUS_SUCCESS)
                {
                    // This is a HACK for now.  Just OR the flag that we newly need to set the user freq.
                    // In the future, we really shouldn't have to worry about setting things like SSC,
                    // but because ICCLIB doesn't manage user/current flags well, it's on the UI to be 
                    // sure the SSC is the same as the current in order to set the user freq.
                    //
                    // Instead of the other hacks we tried to use, let's just leave the flags as they are
                    // and just add the one that's missing.  Everything else we thought we needed to change
                    // was getting overwritten getting changed anyway.

                    clockSettingsEx.CurrentFlags |= 16;
                    // The snapped value goes into UserFrequency while the other fields keep what
                    // was just read; the cast keeps the low 32 bits.
                    clockSettingsEx.UserFrequency = (uint)UpdateClosestFrequency(frequency);

                    try
                    {
                        if (clockManipulations != null)
                        {
                            result = clockManipulations.IccLibSetCurrentClockSettingsEx((byte)clockId, clockSettingsEx);
                            Log_icc_status(result, "ClockManipulations[METADATA].IccLibSetCurrentClockSettingsEx");
                        }
                        else
                        {
                            IccLibSetCurrentClockSettingsEx_ICCLib_v1(clockId, ref clockSettingsEx, ref result);
                            Log_icc_status(result, "IccLibSetCurrentClockSettingsEx_ICCLib_v1");
                            if (result == _ICC_LIB_STATUS.ICC_LIB_STATUS_UNSUPPORTED_HW)
                            {
                                IccLibSetCurrentClockSettingsEx_ICCLib_v2(clockId, ref clockSettingsEx, ref result);
                                Log_icc_status(result, "IccLibSetCurrentClockSettingsEx_ICCLib_v2");
                            }
                            Log.LogInformation("API SetRuntimeClockSetting: IccLibSetCurrentClockSettingsEx inside try block Result-> " + result);
                        }
                    }
                    catch (Exception exception)
                    {
                        Log.LogError("Exception caught on IccLibSetCurrentClockSettingsEx({0}, (Freq = {1}, Mode = {2}, SscPct = {3}))",
                                clockId, clockSettingsEx.Frequency, clockSettingsEx.SscMode, clockSettingsEx.SscPercent);
                        Log.LogError(exception.ToString());
                        throw;
                    }
                }
            }
            // Covers both a failed write and a first read that failed with a status other than
            // data-not-available.
            if (result != _ICC_LIB_STATUS.ICC_LIB_STATUS_SUCCESS)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Failed at SetRuntimeClockSetting: {0}", result));
            }
        }

        /// <summary>
        /// The v1 and v2 entry points share a name and signature and differ only in the library
        /// they load from; they report results through the status argument instead of a return
        /// value.
        /// </summary>
        [DllImport("ICCLib_v1.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "IccLibGetCurrentClockSettingsEx")]
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Justification = "Trying to keep this closed up")]
        static extern void IccLibGetCurrentClockSettingsEx_ICCLib_v1([In]uint clockId, ref _ICC_CLOCK_SETTINGSEx clockSettings, ref _ICC_LIB_STATUS status);

        [DllImport("ICCLib_v2.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "IccLibGetCurrentClockSettingsEx")]
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Justification = "Trying to keep this closed up")]
        static extern void IccLibGetCurrentClockSettingsEx_ICCLib_v2([In]uint clockId, ref _ICC_CLOCK_SETTINGSEx clockSettings, ref _ICC_LIB_STATUS status);

        [DllImport("ICCLib_v1.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "IccLibSetCurrentClockSettingsEx")]
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Justification = "Trying to keep this closed up")]
        static extern void IccLibSetCurrentClockSettingsEx_ICCLib_v1([In]uint clockId, ref _ICC_CLOCK_SETTINGSEx clockSettings, ref _ICC_LIB_STATUS status);

        [DllImport("ICCLib_v2.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "IccLibSetCurrentClockSettingsEx")]
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Justification = "Trying to keep this closed up")]
        static extern void IccLibSetCurrentClockSettingsEx_ICCLib_v2([In]uint clockId, ref _ICC_CLOCK_SETTINGSEx clockSettings, ref _ICC_LIB_STATUS status);

        /// <summary>
        /// Built by GetClockFrequencies and used for snapping; it is grown by appending and never
        /// reset.
        /// </summary>
        private List<ulong> platformfrequencyList = new List<ulong>();

        // Find the supported platform frequency closest to the input frequency.
        // For example, if users set 510Mhz, we will change the frequency to the closest one, 500Mhz.

        private ulong UpdateClosestFrequency(ulong frequency)
        {
            // Picks the last entry not above the request, so a 510 request with entries 500 and
            // 600 gives 500; a request below every entry gives the first, lowest, entry.
            int closestFrequencyIndex = platformfrequencyList.FindLastIndex(item => item <= frequency);
            return platformfrequencyList[Math.Max(closestFrequencyIndex, 0)];
        }

        private void UpdatePlatformFrequencyList(_ICC_CLOCK_RANGES range)
        {
            //First check if max = min. If so, we don't allow runtime adjustment.
            if (range.FrequencyMax == range.FrequencyMin)
            {
                // Min equals max: a single fixed frequency and nothing else.
                platformfrequencyList.Add(range.FrequencyMin);
                return;
            }
            uint nextFrequency = 0;

            platformfrequencyList.Add(range.FrequencyMin); // We always use FrequencyMin for 100MhZ.
            if ((clockManipulations != null) && (range.SscChangeAllowed > 0)) //If MetaData IccProxy and SscChangeAllowed
            {
                // The half-step entry follows FrequencyMin, as in the list GetClockFrequencies
                // returns.
                platformfrequencyList.Add(range.FrequencyMin + 500000); //then 100.5Mhz will be support.
            }
            // The first step is BclkMultiplier; without the proxy every step is BclkMultiplier, as
            // in the list GetClockFrequencies returns, and with it every later step is
            // PlatformBclkMultiplier.
            nextFrequency = range.FrequencyMin + BclkMultiplier; // 200MHz = 100MHz + 100MHz

            while (nextFrequency <= range.FrequencyMax)
            {
                if (nextFrequency > platformfrequencyList[platformfrequencyList.Count - 1])
                {
                    platformfrequencyList.Add(nextFrequency);
                }

                //Check to see if the next frequency is equal to the max
                //If so, that means we've searched through all frequencies
                if (nextFrequency == range.FrequencyMax)
                {
                    break;
                }

                // Unless max lands exactly on a step, the loop ends through the while condition
                // with max itself left out.
                nextFrequency += clockManipulations == null ? BclkMultiplier : PlatformBclkMultiplier;
            }
        }
    }
}
