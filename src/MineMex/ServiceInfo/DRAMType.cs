/*
 * Memory type of a module; Unknown is the default and covers anything other than DDR4 or DDR5.
 */
namespace MineMex.ServiceInfo
{
    public enum DRAMType
    {
        Unknown,
        DDR4,
        DDR5
    }
}
