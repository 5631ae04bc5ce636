/*
 * Builds the single shared instance of the type argument before Instance can be read.
 */
namespace Zallelia.Utilities
{
    public class Singleton<TYPE> where TYPE : new()
    {
        /// <summary>
        /// Runs once per closed generic type, before its first static member access.
        /// </summary>
        static Singleton()
        {
            instance = new TYPE();
        }
        public static TYPE Instance { get { return instance; } }
        private static TYPE instance;
    }
}
