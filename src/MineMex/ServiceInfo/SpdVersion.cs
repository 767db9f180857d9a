/*
 * Holds an SPD major.minor version number as a plain value type.
 */
namespace MineMex.ServiceInfo
{
    public struct SpdVersion
    {
        public int Major;

        public int Minor;

        public SpdVersion(BravaRex.Common.SpdVersion copy)
        {
            Major = copy.Major;
            Minor = copy.Minor;
        }

        public override string ToString()
        {
            // Joins the two numbers with a dot, so Major 1 and Minor 3 give "1.3".
            return string.Format("{0}.{1}", Major, Minor);
        }
    }
}
