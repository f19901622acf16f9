/*
 * Keeps two string-to-string settings dictionaries, one for the application and one for the
 * current user. Each is loaded lazily from its file through AsynFileHelper, and the whole
 * dictionary is written back after every set. The user dictionary is tied to the path from
 * Define.getUserPath and is reloaded whenever that path changes. A missing or unreadable file
 * gives an empty dictionary, never null.
 */
using System.Collections.Generic;

namespace sellario
{
    class Config
    {
        private const string appConfigFileName = "\\config.dat";
        private const string userConfigFileName = "config.dat";

        private static Dictionary<string, string> appConfig = null;
        private static Dictionary<string, string> userConfig = null;
        /// <summary>
        /// Holds the user path that the cached userConfig was read for; every access compares
        /// against it to detect a change of user.
        /// </summary>
        private static string userConfigPath = null;

        private static Dictionary<string, string> getAppConfig()
        {
            if (appConfig == null)
            {
                appConfig = AsynFileHelper.readObjectWithFileName(appConfigFileName) as Dictionary<string, string>;
                if (appConfig == null)
                {
                    appConfig = new Dictionary<string, string>();
                }
            }
            return appConfig;
        }

        private static Dictionary<string, string> getUserConfig()
        {
            string userPath = Define.getUserPath();
            // Reloads when nothing is cached or when the path differs, for example after logging
            // in as another user. Without this, the previous user's values would be returned.
            if (userConfig == null || userConfigPath != userPath)
            {
                userConfigPath = userPath;
                userConfig = AsynFileHelper.readObjectWithUserFileName(userConfigFileName) as Dictionary<string, string>;
                if (userConfig == null)
                {
                    userConfig = new Dictionary<string, string>();
                }
            }
            return userConfig;
        }

        public static string getConfigString(string key)
        {
            string value = null;
            getAppConfig().TryGetValue(key, out value);
            return value;
        }

        public static void setConfigString(string key, string value)
        {
            getAppConfig()[key] = value;
            // The field is saved directly; the getAppConfig call above guarantees it is no longer
            // null.
            AsynFileHelper.saveObjectWithFileName(appConfig, true, appConfigFileName);
        }

        public static string getUserConfigString(string key)
        {
            string value = null;
            getUserConfig().TryGetValue(key, out value);
            return value;
        }

        public static void setUserConfigString(string key, string value)
        {
            getUserConfig()[key] = value;
            AsynFileHelper.saveObjectWithUserFileName(userConfig, true, userConfigFileName);
        }
    }
}
