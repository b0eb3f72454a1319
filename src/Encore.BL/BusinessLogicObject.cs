/*
 * Base for objects that hold loaded data of type T, which only subclasses can set.
 */
namespace Encore.BL
{
    public abstract class BusinessLogicObject<T>
    {
        public T Data { get; protected set; }
    }
}
