/*
 * Single-method contract for types that validate their own data through Valid.
 */
namespace Common.Config
{
    public interface IConfigCheck
    {
        void Valid();
    }
}
