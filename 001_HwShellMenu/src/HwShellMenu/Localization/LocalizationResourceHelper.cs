/*
 * Finds the user's display language and serves translated strings for it. GetCurrentLanguage reads
 * LocaleName from HKCU Control Panel\International and maps it through
 * LocalLanguageMappingSettings.xml, found in the Localization folder beside the assembly.
 * GetLocalizationList loads Lan\<code>.xml for that language. All results are kept in static
 * fields shared by every caller. GetLocalizationValue only reads the list cached by the last
 * successful GetLocalizationList, so that method must run first for lookups to return anything
 * other than the default.
 */
using System;
using System.Xml.Serialization;
using System.Reflection;
using System.IO;
using HwShellMenu.Common;
using JALLATIX.Lib.Localization.Model;
using System.Windows.Forms;

namespace HwShellMenu.Localization
{
    public class LocalizationResourceHelper
    {
        private static LocalLanguageMappingList lanMapping;
        private static string currentLan;
        private static LocalizationList localizationList;

        /// <summary>
        /// Returns defaultValue when no list is loaded, when the key is missing, or when its value
        /// is null or empty. For example, ("HW_SHELL_MENU_MTP", "Send to {0}") returns "Send to
        /// {0}" until a list containing that key has been loaded.
        /// </summary>
        public static string GetLocalizationValue(string key, string defaultValue)
        {
            if (localizationList == null || localizationList.DictLocalization == null || !localizationList.DictLocalization.ContainsKey(key))
            {
                return defaultValue;
            }

            if (string.IsNullOrEmpty(localizationList.DictLocalization[key]))
            {
                return defaultValue;
            }

            return localizationList.DictLocalization[key];
        }

        public static LocalizationList GetLocalizationList()
        {
            // The language is resolved here only if nothing has set it yet. GetCurrentLanguage
            // also overwrites it every time it is called.
            if (string.IsNullOrEmpty(currentLan))
            {
                currentLan = GetCurrentLanguage();
            }
            // For example, the language "fr" reads Lan\fr.xml beside the executing assembly. A
            // missing file or a deserialization error returns null and leaves the previously
            // cached list in place.
            string xmlPath = string.Format("{0}\\Lan\\{1}.xml", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), currentLan);
            LocalizationList localizationConfig = null;

            try
            {
                if (File.Exists(xmlPath))
                {
                    localizationConfig = SerializerHelper.DeSerializeXML<LocalizationList>(xmlPath);
                }
                else
                {
                    return null;
                }

                localizationConfig.BuildDictLocalization();
                localizationList = localizationConfig;

                return localizationConfig;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string GetRegistryKeyValue(string registry, string valueName)
        {
            string strValue = string.Empty;
            Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser; 
            // The key is opened with write access requested. If the key is missing, the result
            // stays empty.
            Microsoft.Win32.RegistryKey software = currentUser.OpenSubKey(registry, true); 
            if (software != null)
            {
                strValue = software.GetValue(valueName).ToString();
                software.Close();
            }

            currentUser.Close();

            return strValue;
        }

        //Get the current system language.
        public static string GetCurrentLanguage()
        {
            string registryLan = GetRegistryKeyValue("Control Panel\\International", "LocaleName");

            if (lanMapping == null)
            {
                lanMapping = GetLocalLanguageMappingList();
            }

            // A locale that cannot be mapped falls back to Settings.DEFAULT_VALUE_LAN, which is
            // "en-US".
            if (lanMapping == null || lanMapping.DictLanguageMapping == null || !lanMapping.DictLanguageMapping.ContainsKey(registryLan))
            {
                currentLan = Settings.DEFAULT_VALUE_LAN;
            }
            else
            {
                currentLan = lanMapping.DictLanguageMapping[registryLan];
            }

            return currentLan;
        }

        public static LocalLanguageMappingList GetLocalLanguageMappingList()
        {
            // Only a successfully loaded mapping is cached. A missing file is therefore looked for
            // again on every call.
            if (lanMapping != null)
            {
                return lanMapping;
            }

            string xmlPath = string.Format("{0}\\Localization\\{1}", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "LocalLanguageMappingSettings.xml");
            LocalLanguageMappingList localizationConfig = null;

            try
            {
                if (File.Exists(xmlPath))
                {
                    localizationConfig = SerializerHelper.DeSerializeXML<LocalLanguageMappingList>(xmlPath);
                }
                else
                {
                    return null;
                }

                if (localizationConfig == null)
                {
                    return null;
                }

                localizationConfig.BuildMappingDict();
                lanMapping = localizationConfig;

                return localizationConfig;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
