/*
 * Import outcomes, covering success and the reasons an import is refused; the default value is
 * ImportCanceled, the first member.
 */
namespace MineMex.Profile
{
    public enum ImportState
    {
        ImportCanceled,
        InvalidFile,
        ProcessorMismatch,
        ImportSucceeded,
        OverclockingLocked,
        EistDisabled,
        TurboDisabled,
        ImportInvalidPlatform,
        ProfileAlreadyExist,
        CorruptFile,
        IncorrectFileFormat,
        InvalidFileType,
        ReservedProfileName
    }
}
