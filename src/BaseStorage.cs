/*
 * Holds the application name that AppData and LanguageEngine use as their folder under
 * ApplicationData. Only the first call to UpdateApplicationName with a non-null name takes effect,
 * so the name must be set before either of those singletons is created.
 */
using System;

namespace garnolor.Src
{
    class BaseStorage
    {
        private static object lock_obj = new object();
        private static BaseStorage baseStorage = null;
        private String name;
        private BaseStorage()
        {

        }
        public static BaseStorage GetInstance()
        {
            if (baseStorage == null)
            {
                lock (lock_obj)
                {
                    if (baseStorage == null)
                    {
                        baseStorage = new BaseStorage();
                    }
                }
            }
            return baseStorage;
        }

        public void UpdateApplicationName(string name)
        {
            if(this.name == null)
            {
                this.name = name;
            }
        }

        public string GetApplicationName()
        {
            return name;
        }
    }
}
