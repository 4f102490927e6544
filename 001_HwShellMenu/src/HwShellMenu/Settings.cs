/*
 * Holds the shared names: INI files with their sections and keys, the pipe, the process, and the
 * default menu texts used when no translation is found.
 */
namespace HwShellMenu
{
    public class Settings
    {
        public const string SYNERGY_APPDATA_APP_NAME = "HwSynergy";
        public const string SYNERGY_APPDATA_INI_NAME = "SynergyRunning.ini";
        public const string SYNERGY_NEARBY_INI_NAME = "syncservicecfg.ini";
        public const string SYNERGY_NEARBY_SECTION_CONFIG = "config";
        public const string SYNERGY_NEARBY_KEY_DEVICE = "strDevName";
        public const string SYNERGY_NEARBY_KEY_CONNECTION = "currentStatus";

        public const string SYNERGY_INI_SECTION_RUNNING = "RunningData";
        public const string SYNERGY_INI_KEY_PHONE_CONNECTION = "PHONE_CONNECTION";
        public const string SYNERGY_PROCESS_NAME = "MBAMessageCenter";

        /// <summary>
        /// Both pipe names are "PIPE_HW_MENU", so share messages and MTP messages go to the same
        /// pipe.
        /// </summary>
        public const string SYSNERGY_HWSHARE_PIPENAME = "PIPE_HW_MENU";
        public const string SYSNERGY_MTP_PIPENAME = "PIPE_HW_MENU";

        public const string SYNERGY_INI_SECTION_LOCALIZATION = "Localization";
        public const string SYNERGY_INI_KEY_CURRENT_LANGUAGE = "CURRENT_LANGUAGE";
        /// <summary>
        /// These INI key names are the same strings MenuHelper passes as localization keys, for
        /// example HW_SHELL_MENU_HWSHARE.
        /// </summary>
        public const string SYNERGY_INI_KEY_HWSHARE_MENU = "HW_SHELL_MENU_HWSHARE";
        public const string SYNERGY_INI_KEY_HWSHARE_PHONE_MENU = "HW_SHELL_MENU_MYPHONE";
        public const string SYNERGY_INI_KEY_MTP_MENU = "HW_SHELL_MENU_MTP";
        public const string SYNERGY_INI_KEY_FIRST_TAG = "HW_SHELL_FIRST_TAG";
        public const string DEFAULT_VALUE_LAN = "en-US";
        public const string DEFAULT_VALUE_HWSHARE = "Send to nearby devices";
        /// <summary>
        /// The MYPHONE and MTP defaults keep their {0} placeholder. MenuHelper returns them as they
        /// are when no translation is found.
        /// </summary>
        public const string DEFAULT_VALUE_HWSHARE_MYPHONE = "Send to \"{0}\"";
        public const string DEFAULT_VALUE_MTP = "Send to {0}";
    }
}
