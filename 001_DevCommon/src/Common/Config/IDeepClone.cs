/*
 * Contract for reference types that produce a copy of themselves as T.
 */
namespace Common.Config
{
    public interface IDeepClone<T>
        where T : class
    {
        T DeepClone();
    }
}
