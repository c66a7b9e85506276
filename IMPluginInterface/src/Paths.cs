/*
 * Builds fixed folder paths under the current user's application data folder, each inside an
 * InputMapper directory.
 */
using System;

namespace IMPluginInterface
{
    //This class just defines the paths according to the current user ApplicationData dir
    public class Paths
    {
        /// <summary>
        /// Each field is computed once, when the class is first used. Path.Combine only joins
        /// strings, so none of these directories is created or checked here.
        /// </summary>
        public static readonly string APP_DATA_DIR = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "InputMapper");
        /// <summary>
        /// Each subfolder path equals APP_DATA_DIR joined with one more name, such as Profiles.
        /// </summary>
        public static readonly string PROFILES_DIR = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "InputMapper", "Profiles");
        public static readonly string LIGHTBAR_DIR = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "InputMapper", "Lightbar");
        public static readonly string DEVICE_CONFIG_DIR = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "InputMapper", "Devices");
        public static readonly string LOGS_DIR = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "InputMapper", "Logs");
        public static readonly string MACROS_DIR = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "InputMapper", "Macros");
        public static readonly string PLUGINS_DIR = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "InputMapper", "Plugins");
    }
}
