/*
 * Diagnostic kinds with Unknown first, so a default-initialised value reads as Unknown.
 */
namespace RenleRio.WebService.DB
{
    public enum DiagnosticType
    {
        Unknown,
        Pathology,
        Imaging
    }
}
