/*
 * Declares a class with no members.
 */
namespace Zallelia.Utilities
{
    public class SerializationUtils
    {
    }
}
