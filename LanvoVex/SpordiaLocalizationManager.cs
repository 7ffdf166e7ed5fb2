/*
 * Turns a text id into text in the configured language: the single shared instance reads Language
 * from the configuration manager on every call, adds a language suffix to the id, and looks that
 * name up in this assembly's resource table.
 */
using System;
using System.Text;
using SpordiaConfiguration;

namespace LanvoVex
{
    public sealed class SpordiaLocalizationManager
    {
#region Singleton object initialization

        private static readonly SpordiaLocalizationManager myInstance;

        static SpordiaLocalizationManager()
        {
            myInstance = new SpordiaLocalizationManager();
        }

        private SpordiaLocalizationManager()
        {
            myResourceManager = new System.Resources.ResourceManager("LanvoVex.Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly());
            myConfigManager = SpordiaConfigurationManager.Instance;
        }

        public static SpordiaLocalizationManager Instance
        {
            get
            {
                return myInstance;
            }
        }
#endregion
        private ISpordiaConfigurationManager myConfigManager;
        private System.Resources.ResourceManager myResourceManager;

        public string GetLocalizedString(string id_in)
        {
            string stringname = id_in;
            // Languages 0 and 1 both use the "_EN" entries and 2 uses "_SK"; any other value looks
            // up the bare id, so language 3 asks for "SS_PLUGIN_TOOL_TIP" itself.
            switch (myConfigManager.Language)
            {
                case 0:
                case 1: stringname = stringname + "_EN"; break;
                case 2: stringname = stringname + "_SK"; break;
                default: break;
            }
            string returnVal = myResourceManager.GetString(stringname);
            // A name missing from the table gives back the id unchanged, and each "~~" in the text
            // becomes a line break.
            returnVal = (returnVal ?? id_in).Replace("~~", "\n");
            return returnVal;
        }
    }


}
