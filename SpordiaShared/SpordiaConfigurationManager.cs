/*
 * Keeps the program's settings as one process-wide instance, loaded from an XML configuration file
 * and written back to it. Init parses the file into fields and collections, and InitPlugins then
 * turns the listed assembly and class names into plug-in objects. The window and the plug-ins read
 * and change settings through the properties; the setters for language, units and date format
 * raise change events. On exit, BeforeGoingDown lets subscribers store their settings in
 * PluginConfig, PrepareSaveLayout clears the layout, TopXmlGrid receives the new layout, and
 * FinishSaveLayout rebuilds the whole document in the same XmlDocument and saves it to the path
 * Init resolved. Failures in Init and InitPlugins set ErrorStatus and ErrorDescription instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

using SpordiaPlugin;

namespace SpordiaConfiguration
{
    /// <summary>
    /// Holds the settings of one configuration file (config.xml). Errors are reported through
    /// ErrorStatus and ErrorDescription, not by exceptions.
    /// </summary>
    public class SpordiaConfigurationManager : ISpordiaConfigurationManager
    {
        /// <summary>
        /// Created when the type is first used. The private constructor leaves every setting at its
        /// default until Init runs, so callers reach the settings only through Instance and must
        /// call Init first.
        /// </summary>
        private static SpordiaConfigurationManager myInstance = new SpordiaConfigurationManager();

        /// <summary>
        /// Set by Init or InitPlugins on failure. Init clears it at its start and InitPlugins does
        /// not, so a plug-in failure stays visible until the next Init.
        /// </summary>
        private bool myErrorStatus;
        private string myErrorDescription = "";

        /// <summary>
        /// Absolute path resolved by Init. SaveConfiguration writes back to it, and
        /// ConfigFileDirectory and ConfigFileName are derived from it.
        /// </summary>
        private string myConfigFilePath;
        /// <summary>
        /// The document read by Init and reused by every save, so nodes handed to TopXmlGrid must
        /// be created with this document.
        /// </summary>
        private XmlDocument myConfigXml;
        /// <summary>
        /// The Layout element of myConfigXml, which holds the TopXmlGrid node.
        /// </summary>
        private XmlElement myLayoutElement;
        /// <summary>
        /// The Grid node inside myLayoutElement; it is null after PrepareSaveLayout until
        /// TopXmlGrid is set.
        /// </summary>
        private XmlNode myTopXmlGrid;

        /// <summary>
        /// Filled only by InitPlugins and keyed by each plug-in's PluginName; SaveConfiguration
        /// does not write it.
        /// </summary>
        private Dictionary<string, ISpordiaPlugin> myPlugins = new Dictionary<string, ISpordiaPlugin>();
        /// <summary>
        /// Assembly name and class name of each plug-in the file lists, in file order.
        /// </summary>
        private List<KeyValuePair<string, string>> myPluginClasses = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Free-form key and value pairs that the plug-ins store and read back.
        /// </summary>
        private Dictionary<string, string> myPluginConfig = new Dictionary<string, string>();
        /// <summary>
        /// Per sport name, the field texts listed under that sport, in file order.
        /// </summary>
        private Dictionary<string, List<string>> myMainPluginEditConfig = new Dictionary<string, List<string>>();

        private string myDBPath;
        private byte myLanguage;
        private int myDistanceUnit;
        private int myTemperatureUnit;
        private string myDateFormat;
        private bool myUseNormalWindow;
        private double myWindowPositionLeft;
        private double myWindowPositionTop;
        private double myWindowPositionWidth;
        private double myWindowPositionHeight;
        private byte myUpdateCheckPeriod;
        private DateTime myLastUpdateCheck;

        /// <summary>
        /// Each of the four setting events is raised on every set of its property, even when the
        /// value does not change.
        /// </summary>
        public event EventHandler LanguageChanged;
        public event EventHandler DistanceUnitChanged;
        public event EventHandler TemperatureUnitChanged;
        public event EventHandler DateFormatChanged;
        public event EventHandler GoingDown;

        private SpordiaConfigurationManager()
        {
        }

        public static SpordiaConfigurationManager Instance
        {
            get { return myInstance; }
        }

        public bool ErrorStatus
        {
            get { return myErrorStatus; }
        }

        public string ErrorDescription
        {
            get { return myErrorDescription; }
        }

        /// <summary>
        /// Reads the configuration file configPath_in. A missing or broken file sets ErrorStatus.
        /// </summary>
        public void Init(string configPath_in)
        {
            // The error state is reset first, so a successful Init after a failed one reports no
            // error.
            myErrorStatus = false;
            myErrorDescription = "";
            try
            {
                // The path is resolved once here, so later saves and the file name properties no
                // longer depend on the current directory.
                myConfigFilePath = Path.GetFullPath(configPath_in);
                XmlDocument configXml = new XmlDocument();
                configXml.Load(myConfigFilePath);
                XmlElement root = configXml.DocumentElement;

                // A missing element makes root[...] null, and the InnerText access then throws,
                // which the catch turns into ErrorStatus. XmlConvert reads numbers, booleans and
                // dates in the culture-independent XML form, matching how SaveConfiguration writes
                // them.
                myLanguage = XmlConvert.ToByte(root["Language"].InnerText);
                myDistanceUnit = XmlConvert.ToInt32(root["DistanceUnit"].InnerText);
                myTemperatureUnit = XmlConvert.ToInt32(root["TemperatureUnit"].InnerText);
                myDateFormat = root["DateFormat"].InnerText;
                myDBPath = root["DBPath"].InnerText;
                myUseNormalWindow = XmlConvert.ToBoolean(root["UseNormalWindow"].InnerText);
                myUpdateCheckPeriod = XmlConvert.ToByte(root["UpdateCheckPeriod"].InnerText);
                // The text must be exactly in yyyy-MM-dd form, which is how SaveConfiguration
                // writes it.
                myLastUpdateCheck = XmlConvert.ToDateTime(root["LastUpdateCheck"].InnerText, "yyyy-MM-dd");

                XmlElement position = root["WindowPosition"];
                myWindowPositionLeft = XmlConvert.ToDouble(position.GetAttribute("Left"));
                myWindowPositionTop = XmlConvert.ToDouble(position.GetAttribute("Top"));
                myWindowPositionWidth = XmlConvert.ToDouble(position.GetAttribute("Width"));
                myWindowPositionHeight = XmlConvert.ToDouble(position.GetAttribute("Height"));

                XmlElement layout = root["Layout"];
                // Only the first child element named Grid is taken. Other children of Layout stay
                // in the element and are written back until the layout is replaced.
                XmlNode topXmlGrid = layout["Grid"];
                if (topXmlGrid == null)
                {
                    throw new XmlException("The Layout element holds no Grid.");
                }

                // The plug-in and config collections are built in locals and assigned to their
                // fields only after the whole file has been read, so a broken file leaves the
                // previous document, layout and collections in place.
                List<KeyValuePair<string, string>> pluginClasses = new List<KeyValuePair<string, string>>();
                // GetElementsByTagName searches all descendants, so Plugin elements are found at
                // any depth under Plugins. A missing Plugins element throws and sets ErrorStatus.
                foreach (XmlElement plugin in root["Plugins"].GetElementsByTagName("Plugin"))
                {
                    pluginClasses.Add(new KeyValuePair<string, string>(plugin.GetAttribute("Assembly"), plugin.GetAttribute("Class")));
                }

                Dictionary<string, string> pluginConfig = new Dictionary<string, string>();
                foreach (XmlElement item in root["PluginConfig"].GetElementsByTagName("Item"))
                {
                    // The indexer overwrites, so a key that is repeated in the file keeps the
                    // value of its last Item.
                    pluginConfig[item.GetAttribute("Key")] = item.GetAttribute("Value");
                }

                Dictionary<string, List<string>> mainPluginEditConfig = new Dictionary<string, List<string>>();
                foreach (XmlElement sport in root["MainPluginEditConfig"].GetElementsByTagName("Sport"))
                {
                    List<string> fields = new List<string>();
                    foreach (XmlElement field in sport.GetElementsByTagName("Field"))
                    {
                        fields.Add(field.InnerText);
                    }
                    // As with PluginConfig, a repeated sport Name keeps only the fields of its
                    // last Sport element.
                    mainPluginEditConfig[sport.GetAttribute("Name")] = fields;
                }

                myConfigXml = configXml;
                myLayoutElement = layout;
                myTopXmlGrid = topXmlGrid;
                myPluginClasses = pluginClasses;
                myPluginConfig = pluginConfig;
                myMainPluginEditConfig = mainPluginEditConfig;
            }
            catch (Exception excp_in)
            {
                myErrorStatus = true;
                // The message keeps the path as it was passed in, not the resolved full path.
                myErrorDescription = "The configuration file " + configPath_in + " could not be read: " + excp_in.Message;
            }
        }

        /// <summary>
        /// Creates the plug-ins the configuration file lists, from the assemblies in the program's
        /// folder, and adds them to Plugins by PluginName. A plug-in that cannot be created sets
        /// ErrorStatus.
        /// </summary>
        public void InitPlugins()
        {
            // myPluginClasses comes from Init, so Init must have succeeded first. With no listed
            // plug-ins, nothing is created and no error is set.
            foreach (KeyValuePair<string, string> pluginClass in myPluginClasses)
            {
                try
                {
                    // The assembly name from the file gets .dll appended and is loaded from the
                    // program's folder, not from the configuration file's folder.
                    Assembly pluginAssembly = Assembly.LoadFrom(Path.Combine(DirectoryFullPath, pluginClass.Key + ".dll"));
                    // GetType with true throws when the class is missing, and the cast throws when
                    // the created object does not implement ISpordiaPlugin; both end in the catch.
                    ISpordiaPlugin plugin = (ISpordiaPlugin)Activator.CreateInstance(pluginAssembly.GetType(pluginClass.Value, true));
                    // Add throws for a PluginName that is already present, so two plug-ins with
                    // the same name end creation with an error.
                    myPlugins.Add(plugin.PluginName, plugin);
                }
                catch (Exception excp_in)
                {
                    // The constructor's own exception comes wrapped in a TargetInvocationException.
                    Exception cause = excp_in.InnerException ?? excp_in;
                    myErrorStatus = true;
                    myErrorDescription = "The plugin " + pluginClass.Value + " from " + pluginClass.Key + " could not be created: " + cause.Message;
                    // Creation stops at the first failure. Plug-ins created before it stay in
                    // Plugins, and the rest of the list is not tried.
                    return;
                }
            }
        }

        /// <summary>
        /// First call on exit: the plug-ins store their settings in PluginConfig.
        /// </summary>
        public void BeforeGoingDown()
        {
            if (GoingDown != null)
            {
                GoingDown(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Removes the stored layout tree. The window's layout is then set through TopXmlGrid, in
        /// nodes created in ConfigXml, and FinishSaveLayout writes the file.
        /// </summary>
        public void PrepareSaveLayout()
        {
            // RemoveAll also drops any attributes of the Layout element, not only its children. If
            // the file were saved before TopXmlGrid is set again, it would hold an empty Layout,
            // which Init rejects for lacking a Grid.
            myLayoutElement.RemoveAll();
            myTopXmlGrid = null;
        }

        public void FinishSaveLayout()
        {
            // Rewrites the whole file, not only the layout, so every current setting is saved too.
            SaveConfiguration();
        }

        public void SaveMainPluginEditConfiguration()
        {
            SaveConfiguration();
        }

        /// <summary>
        /// Writes every setting into ConfigXml and ConfigXml into the configuration file.
        /// </summary>
        private void SaveConfiguration()
        {
            // The new root is built in the same document, because nodes of one XmlDocument cannot
            // be appended into another. The existing Layout element is reused rather than copied.
            XmlElement root = myConfigXml.CreateElement("Configuration");
            AppendElement(root, "Language", XmlConvert.ToString(myLanguage));
            AppendElement(root, "DistanceUnit", XmlConvert.ToString(myDistanceUnit));
            AppendElement(root, "TemperatureUnit", XmlConvert.ToString(myTemperatureUnit));
            AppendElement(root, "DateFormat", myDateFormat);
            AppendElement(root, "DBPath", myDBPath);
            AppendElement(root, "UseNormalWindow", XmlConvert.ToString(myUseNormalWindow));
            AppendElement(root, "UpdateCheckPeriod", XmlConvert.ToString(myUpdateCheckPeriod));
            AppendElement(root, "LastUpdateCheck", myLastUpdateCheck.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));

            XmlElement position = AppendElement(root, "WindowPosition", null);
            position.SetAttribute("Left", XmlConvert.ToString(myWindowPositionLeft));
            position.SetAttribute("Top", XmlConvert.ToString(myWindowPositionTop));
            position.SetAttribute("Width", XmlConvert.ToString(myWindowPositionWidth));
            position.SetAttribute("Height", XmlConvert.ToString(myWindowPositionHeight));

            // The Layout element moves with the grid it holds.
            root.AppendChild(myLayoutElement);

            // Plug-ins are written from the list read by Init, not from Plugins, so a plug-in that
            // failed to load stays listed.
            XmlElement plugins = AppendElement(root, "Plugins", null);
            foreach (KeyValuePair<string, string> pluginClass in myPluginClasses)
            {
                XmlElement plugin = AppendElement(plugins, "Plugin", null);
                plugin.SetAttribute("Assembly", pluginClass.Key);
                plugin.SetAttribute("Class", pluginClass.Value);
            }

            XmlElement pluginConfig = AppendElement(root, "PluginConfig", null);
            // The order of Item elements follows the dictionary's enumeration; Init reads them by
            // key and does not depend on it.
            foreach (KeyValuePair<string, string> pair in myPluginConfig)
            {
                XmlElement item = AppendElement(pluginConfig, "Item", null);
                item.SetAttribute("Key", pair.Key);
                item.SetAttribute("Value", pair.Value);
            }

            XmlElement mainPluginEditConfig = AppendElement(root, "MainPluginEditConfig", null);
            foreach (KeyValuePair<string, List<string>> pair in myMainPluginEditConfig)
            {
                XmlElement sport = AppendElement(mainPluginEditConfig, "Sport", null);
                sport.SetAttribute("Name", pair.Key);
                foreach (string field in pair.Value)
                {
                    AppendElement(sport, "Field", field);
                }
            }

            // Removing the old tree only now is safe because the Layout element has already moved
            // into the new root. The declaration is removed with it and added again.
            myConfigXml.RemoveAll();
            myConfigXml.AppendChild(myConfigXml.CreateXmlDeclaration("1.0", "utf-8", null));
            myConfigXml.AppendChild(root);
            // An exception from Save is not caught here, so it reaches the caller of
            // FinishSaveLayout or SaveMainPluginEditConfiguration instead of setting ErrorStatus.
            myConfigXml.Save(myConfigFilePath);
        }

        /// <summary>
        /// Creates name_in in myConfigXml, gives it text_in unless that is null, and appends it to
        /// parent_in. A null text leaves an empty element to receive attributes or children.
        /// </summary>
        private XmlElement AppendElement(XmlElement parent_in, string name_in, string text_in)
        {
            XmlElement element = myConfigXml.CreateElement(name_in);
            if (text_in != null)
            {
                element.InnerText = text_in;
            }
            parent_in.AppendChild(element);
            return element;
        }

        public XmlDocument ConfigXml
        {
            get { return myConfigXml; }
        }

        /// <summary>
        /// The layout tree: a Grid element with Orientation and Division attributes holding one
        /// Modul element, or two children each a Grid or a Modul. Set nodes are created in
        /// ConfigXml.
        /// </summary>
        public XmlNode TopXmlGrid
        {
            get { return myTopXmlGrid; }
            set
            {
                // Only the given node is kept under Layout. The value must belong to ConfigXml or
                // AppendChild throws; a node that already has a parent is moved out of it.
                myLayoutElement.RemoveAll();
                myLayoutElement.AppendChild(value);
                myTopXmlGrid = value;
            }
        }

        public Dictionary<string, ISpordiaPlugin> Plugins
        {
            get { return myPlugins; }
        }

        public Dictionary<string, string> PluginConfig
        {
            get { return myPluginConfig; }
        }

        public Dictionary<string, List<string>> MainPluginEditConfig
        {
            get { return myMainPluginEditConfig; }
        }

        public string DBPath
        {
            get { return myDBPath; }
            set { myDBPath = value; }
        }

        public byte Language
        {
            get { return myLanguage; }
            set
            {
                myLanguage = value;
                if (LanguageChanged != null)
                {
                    LanguageChanged(this, EventArgs.Empty);
                }
            }
        }

        public int DistanceUnit
        {
            get { return myDistanceUnit; }
            set
            {
                myDistanceUnit = value;
                if (DistanceUnitChanged != null)
                {
                    DistanceUnitChanged(this, EventArgs.Empty);
                }
            }
        }

        public int TemperatureUnit
        {
            get { return myTemperatureUnit; }
            set
            {
                myTemperatureUnit = value;
                if (TemperatureUnitChanged != null)
                {
                    TemperatureUnitChanged(this, EventArgs.Empty);
                }
            }
        }

        public string DateFormat
        {
            get { return myDateFormat; }
            set
            {
                myDateFormat = value;
                if (DateFormatChanged != null)
                {
                    DateFormatChanged(this, EventArgs.Empty);
                }
            }
        }

        public bool UseNormalWindow
        {
            // Read from the file and written back unchanged; nothing here sets it.
            get { return myUseNormalWindow; }
        }

        public double WindowPositionLeft
        {
            get { return myWindowPositionLeft; }
            set { myWindowPositionLeft = value; }
        }

        public double WindowPositionTop
        {
            get { return myWindowPositionTop; }
            set { myWindowPositionTop = value; }
        }

        public double WindowPositionWidth
        {
            get { return myWindowPositionWidth; }
            set { myWindowPositionWidth = value; }
        }

        public double WindowPositionHeight
        {
            get { return myWindowPositionHeight; }
            set { myWindowPositionHeight = value; }
        }

        public byte UpdateCheckPeriod
        {
            // Like UseNormalWindow, it is only read and written back.
            get { return myUpdateCheckPeriod; }
        }

        public DateTime LastUpdateCheck
        {
            get { return myLastUpdateCheck; }
            set { myLastUpdateCheck = value; }
        }

        /// <summary>
        /// The folder of the configuration file.
        /// </summary>
        public string ConfigFileDirectory
        {
            get { return Path.GetDirectoryName(myConfigFilePath); }
        }

        /// <summary>
        /// The name of the configuration file.
        /// </summary>
        public string ConfigFileName
        {
            get { return Path.GetFileName(myConfigFilePath); }
        }

        /// <summary>
        /// The program's folder.
        /// </summary>
        public string DirectoryFullPath
        {
            // The trailing separator of BaseDirectory is trimmed so the result has the same form
            // as ConfigFileDirectory; InitPlugins combines it with assembly file names.
            get { return Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory); }
        }

        /// <summary>
        /// The running executable.
        /// </summary>
        public string ExecutableFullPath
        {
            get { return Environment.ProcessPath; }
        }
    }
}
