/*
 * Creates one shared instance of the type argument on the first Instance read, then returns it.
 */
namespace Zallelia.Utilities
{
    public class LazySingleton<TYPE> where TYPE : new()
    {
        public static TYPE Instance
        {
            get
            {
                if (instance == null)
                    instance = new TYPE();
                return instance;
            }
        }
        /// <summary>
        /// Stays null until Instance is first read, and each closed generic type has its own field.
        /// </summary>
        private static TYPE instance;
    }
}
