/*
 * Imports or exports a profile between a file and a profile id.
 */
namespace MineMex.Profile
{
    internal interface IXmlProfileLibrary
    {
        bool ImportProfile( string filename, string profileId);
        bool ExportConfiguration(string profileFilename, string profileId);
    }
}
