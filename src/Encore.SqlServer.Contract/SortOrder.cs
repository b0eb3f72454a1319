/*
 * Sort direction for queries; Ascending, value 0, is the default.
 */
namespace Encore.SqlServer.Contract
{
    public enum SortOrder
    {
        Ascending,
        Descending
    }
}
