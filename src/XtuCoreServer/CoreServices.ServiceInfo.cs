namespace BravaRex.Core.Server
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using BravaRex.Common;

    /// <summary>
    /// The service information contract over the service information.
    /// </summary>
    public partial class CoreServices : IXtuServiceInfo
    {
        /// <summary>
        /// Looks up one item of the service information.
        /// </summary>
        /// <param name="itemId">The item's key.</param>
        /// <returns>The item's value; an empty string for an unknown key.</returns>
        public string LookupItem(string itemId)
        {
            string value;
            return itemId != null && this.serviceInformation.GetServiceInformation().TryGetValue(itemId, out value) ? value : string.Empty;
        }

        /// <summary>
        /// Connects a client.
        /// </summary>
        /// <returns>Always true.</returns>
        bool IXtuServiceInfo.Connect()
        {
            return true;
        }

        /// <summary>
        /// Asks the service to look at the speed optimizer's registry switch again; this service
        /// version has no speed optimizer, so its answer stays.
        /// </summary>
        public void CheckForIsoSupportWithRegistryKey()
        {
        }

        /// <summary>
        /// Lists the compatibility issues the service reports in its SystemCompatibilityFlags item.
        /// </summary>
        /// <returns>The names of the flags set.</returns>
        public List<string> GenerateFeatureIssueList()
        {
            SystemCompatibility flags;
            if (!Enum.TryParse(this.LookupItem("SystemCompatibilityFlags"), out flags))
            {
                return new List<string>();
            }

            return Enum.GetValues(typeof(SystemCompatibility)).Cast<SystemCompatibility>()
                .Where(f => f != SystemCompatibility.Ok && flags.HasFlag(f)).Select(f => f.ToString()).ToList();
        }

        /// <summary>
        /// Tells whether a reboot option's rule is applied.
        /// </summary>
        /// <param name="rebootOption">The option.</param>
        /// <returns>True when applied.</returns>
        public bool GetXtuRebootOption(XtuRebootOption rebootOption)
        {
            lock (ServiceLock)
            {
                return this.oneWayRunTimeControls.GetRebootOption(rebootOption);
            }
        }

        /// <summary>
        /// Applies or stops applying a reboot option's rule.
        /// </summary>
        /// <param name="rebootOption">The option.</param>
        /// <param name="val">True to apply it.</param>
        public void SetXtuRebootOption(XtuRebootOption rebootOption, bool val)
        {
            lock (ServiceLock)
            {
                this.oneWayRunTimeControls.SetRebootOption(rebootOption, val);
            }
        }

        /// <summary>
        /// Tells whether the watchdog runs.
        /// </summary>
        /// <returns>True when it runs.</returns>
        public bool IsWatchdogRunning()
        {
            return this.serviceInformation.IsWatchdogRunning();
        }
    }
}
