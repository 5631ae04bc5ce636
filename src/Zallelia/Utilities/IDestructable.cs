/*
 * Declares one parameterless Destroy operation that each implementer must provide.
 */
namespace Zallelia.Utilities
{
    public interface IDestructable
    {
        void Destroy();
    }
}
