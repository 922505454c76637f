/*
 * Reads two settings from an executable's configuration file and falls back to a built-in default
 * whenever the file can't be opened or the key is missing or empty.
 */
using System;
using System.Configuration;

namespace FenneDex
{
    public class ConfigReader
    {
        private static string GetAppKeyValue(Configuration config, string key)
        {
            KeyValueConfigurationElement keyValuePair = config.AppSettings.Settings[key];

            if (keyValuePair != null)
            {
                string keyValue = keyValuePair.Value;
                if (!string.IsNullOrEmpty(keyValue))
                {
                    return keyValue;
                }
            }
            // A missing key and a key with an empty value both come back as an empty string, which
            // GetAppSetting takes as the signal to use its default.
            return string.Empty;
        }
        public static String GetCloudUrl(string exeConfigPath)
        {
            return GetAppSetting(exeConfigPath, "DefaultCloudUrl", "https://cloud.example");
        }

        public static String GetStunServer(string exeConfigPath)
        {
            return GetAppSetting(exeConfigPath, "DefaultStunServer", "stun.example");
        }

        private static String GetAppSetting(string exeConfigPath, String key, String defaultValue)
        {
            Configuration config;
            // Any exception from opening the configuration, such as a bad path, yields the default
            // instead of propagating.
            try
            {
                config = ConfigurationManager.OpenExeConfiguration(exeConfigPath);
            }
            catch (Exception) { return defaultValue; }

            string value = GetAppKeyValue(config, key);

            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            return value;

        }

    }

}
