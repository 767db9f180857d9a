using BravaRex.Common;

namespace MineMex.Common
{
    /// <summary>
    /// Extension functions to support aligning IsoType common enumeration to MineMex.Common enumerations
    /// </summary>
    public static class IsoTypeExtensions
    {
        /// <summary>
        /// Get a string corresponding to the key in the service information dictionary for the ISO status of a given service information type
        /// </summary>
        /// <param name="type">type of optimizer to get status about</param>
        /// <returns>string key to use in a Dictionary Key-Value pair look up</returns>
        public static string ToServiceInformationKey(this IsoType type)
        {
            // Must stay the exact inverse of IsoTypeFromServiceInformationKey; any key
            // added here must be added there too.
            switch (type)
            {
                case IsoType.Manual:
                case IsoType.Linear:
                    return "IsIsoSupported";
                case IsoType.Extreme:
                    return "IsIsoSupportedExtreme";
                case IsoType.AiOptimizer:
                    return "IsIsoSupportedAiOptimizer";
                default:
                    // Any IsoType without a service key throws instead of returning a default key.
                    throw new System.ArgumentException(string.Format("Nothing defined for {0}", type));
            }
        }

        public static IsoType IsoTypeFromServiceInformationKey(string key)
        {
            // Matching is exact and case sensitive. Null or unknown keys throw ArgumentException.
            switch (key)
            {
                case "IsIsoSupported":
                    return IsoType.Manual;
                case "IsIsoSupportedExtreme":
                    return IsoType.Extreme;
                case "IsIsoSupportedAiOptimizer":
                    return IsoType.AiOptimizer;
                default:
                    throw new System.ArgumentException("Nothing defined for " + key);
            }
        }

        /// <summary>
        /// AiOptimizer has no already-activated result, so it throws here.
        /// </summary>
        public static Constants.SPEED_OPTIMIZER_RESULT ToAlreadyActivatedResult(this IsoType type)
        {
            switch (type)
            {
                case IsoType.Manual:
                    return Constants.SPEED_OPTIMIZER_RESULT.ISO_ALREADY_OPTIMIZED;
                case IsoType.Extreme:
                    return Constants.SPEED_OPTIMIZER_RESULT.ISO_ALREADY_OPTIMIZED_EXTREME;
                default:
                    throw new System.ArgumentException(string.Format("Nothing defined for {0}", type));
            }
        }

        /// <summary>
        /// Only the two ALREADY_OPTIMIZED results map back. Any other result returns false with
        /// Manual as a placeholder that callers should ignore.
        /// </summary>
        public static bool FromAlreadyActivatedResult(Constants.SPEED_OPTIMIZER_RESULT result, out IsoType IsoType)
        {
            switch (result)
            {
                case Constants.SPEED_OPTIMIZER_RESULT.ISO_ALREADY_OPTIMIZED:
                    IsoType = IsoType.Manual;
                    return true;
                case Constants.SPEED_OPTIMIZER_RESULT.ISO_ALREADY_OPTIMIZED_EXTREME:
                    IsoType = IsoType.Extreme;
                    return true;
                default:
                    IsoType = IsoType.Manual;
                    return false;
            }
        }

        /// <summary>
        /// An enum cast never throws, so this returns true for any int, including values that are
        /// not defined IsoType members.
        /// </summary>
        public static bool TryParse(int value, out IsoType IsoType)
        {
            IsoType = IsoType.Manual;

            try
            {
                IsoType = (IsoType)value;
                return true;
            }
            catch { return false; }
        }
    }
}
