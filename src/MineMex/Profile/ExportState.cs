/*
 * Outcomes of a profile export; an unset value defaults to ExportCanceled, the first member.
 */
namespace MineMex.Profile
{
    public enum ExportState
    {
        ExportCanceled,
        InvalidFile,
        InvalidFilePath,
        ExportSucceeded,
        ExportPrevented,
        InvalidProfileId,
    }
}
