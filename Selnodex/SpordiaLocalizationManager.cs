/*
 * Resolves a text key to localized text for the configured language through one shared instance,
 * reading the resource set named "Spordia.Properties.Resources" from the executing assembly and
 * falling back to the key itself.
 */
using System;
using System.Resources;
using System.Reflection;

using SpordiaConfiguration;


namespace Selnodex
{

    public sealed class SpordiaLocalizationManager
    {

        public static SpordiaLocalizationManager Instance
        {
            get { return myInstance; }
        }

        static SpordiaLocalizationManager()
        {
            myInstance = new SpordiaLocalizationManager();
        }

        private SpordiaLocalizationManager()
        {
            myResourceManager = new ResourceManager("Spordia.Properties.Resources", Assembly.GetExecutingAssembly());
            myConfigManager = SpordiaConfigurationManager.Instance;
        }

        public string GetLocalizedString(string id_in)
        {
            string resource_id = id_in;

            // Languages 0 and 1 both add "_EN", 2 adds "_SK", and any other value looks up the
            // bare key, so with language 1 "Save" reads "Save_EN".
            switch (myConfigManager.Language)
            {
                case 0:
                case 1:
                    resource_id += "_EN";
                    break;
                case 2:
                    resource_id += "_SK";
                    break;
            }

            string resource = myResourceManager.GetString(resource_id);
            // A missing resource returns the caller's key unchanged, without the "~~" to line
            // break conversion below.
            if (resource == null)
                return id_in;

            resource = resource.Replace("~~", "\n");
            
            return resource;
        }



        private static readonly SpordiaLocalizationManager myInstance;

        private ISpordiaConfigurationManager myConfigManager;
        private ResourceManager myResourceManager;
    }
}
