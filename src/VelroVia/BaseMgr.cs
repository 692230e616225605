/*
 * Gives any class with a public parameterless constructor one lazily created shared instance. The
 * lock makes concurrent first accesses create only one.
 */
namespace VelroVia
{
    public class BaseMgr<T> where T : class, new()
    {
        private static T instance = null;

        private static readonly object obj = new object();

        public static T Instance
        {
            get
            {
                lock(obj)
                    if (instance == null)
                        instance = new T();
                return instance;
            }
        }
    }
}
