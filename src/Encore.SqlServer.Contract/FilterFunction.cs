/*
 * Comparisons a filter can apply to a value; Equal, value 0, is the default.
 */
namespace Encore.SqlServer.Contract
{
    public enum FilterFunction
    {
        Equal,
        LessThan,
        GreaterThan
    }
}
