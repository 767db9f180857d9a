/*
 * Writes a tuning profile to a file under a given profile name and returns success.
 */
namespace MineMex.Profile
{
    internal interface IXmlProfileBuilder
    {
        bool ExportConfiguration(XtuTuningProfile currenTuningProfile, string filename, string profileName);
    }
}
