/*
 * Resolves an imported profile against this system, reporting an ImportState and a revised change
 * list; ChangesProposed tells whether any change was proposed.
 */
namespace MineMex.Profile
{
    internal interface IXmlImportResolutionModel
    {
        string UserId { get; set; }
        bool ChangesProposed { get; }
        ImportState ResolveProfile(XtuTuningProfile profile, out XtuTuningChangeList revisedProfile);
        ImportResolutionControlsList GetImportResolutionControlsLists();
        ImportState ProcessorCheckAndProposeMinRequirements(string processorFamily, XtuTuningChangeList importedTuningProfile);
    }
}
