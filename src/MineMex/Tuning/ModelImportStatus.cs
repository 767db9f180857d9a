/*
 * Result of a model import; the default value, as the first member, is AI_OPTIMIZER_IMPORT_FAILED.
 */
namespace MineMex.Tuning
{
    public enum ModelImportStatus
    {
        AI_OPTIMIZER_IMPORT_FAILED,
        AI_OPTIMIZER_IMPORT_FILE_NOT_FOUND,
        AI_OPTIMIZER_IMPORT_SUCCESS
    }
}
