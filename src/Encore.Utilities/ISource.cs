/*
 * Gives a value on demand through Load; Lazy computes it once.
 */
namespace Encore.Utilities
{
    public interface ISource<T>
    {
        T Load();
    }
}
