/*
 * Document model kinds with explicit codes; zero, the default value, means Unknown.
 */
namespace RenleRio.WebService.DB
{
    public enum ModelType
    {
        Unknown = 0,
        EReferral = 1,
        EventSummary = 2
    }
}
