/*
 * Reads profile files into change lists, also returning the processor family and, for full
 * imports, the model and user id.
 */
namespace MineMex.Profile
{
    internal interface IXmlProfileReader
    {
        ImportState ImportProfile(string filename, out XtuTuningChangeList tuningProfile, out string processorFamily, out string processorModel, out string userId);
        bool ImportDefaultProfile(string filename, out XtuTuningChangeList tuningProfile, out string processorFamily);
    }
}
