using System;
using System.Collections.Generic;

using SpordiaPlugin;

namespace SpordiaConfiguration
{
    public interface ISpordiaConfigurationManager
    {
        /// <summary>
        /// The plug-ins by PluginName.
        /// </summary>
        Dictionary<string, ISpordiaPlugin> Plugins { get; }

        /// <summary>
        /// Settings of all plug-ins, one shared dictionary of invariant-culture strings.
        /// </summary>
        Dictionary<string, string> PluginConfig { get; }

        /// <summary>
        /// Recorded fields of the edit part per sport ("Running", "RoadCycling",
        /// "MountainBikeCycling").
        /// </summary>
        Dictionary<string, List<string>> MainPluginEditConfig { get; }

        void SaveMainPluginEditConfiguration();

        /// <summary>
        /// The current data file.
        /// </summary>
        string DBPath { get; set; }

        /// <summary>
        /// 0 en-US, 1 en-GB, 2 sk-SK.
        /// </summary>
        byte Language { get; set; }
        event EventHandler LanguageChanged;

        /// <summary>
        /// 0 km, 1 miles.
        /// </summary>
        int DistanceUnit { get; set; }
        event EventHandler DistanceUnitChanged;

        /// <summary>
        /// 0 Celsius, 1 Fahrenheit.
        /// </summary>
        int TemperatureUnit { get; set; }
        event EventHandler TemperatureUnitChanged;

        string DateFormat { get; set; }
        event EventHandler DateFormatChanged;

        /// <summary>
        /// Raised by BeforeGoingDown, before the configuration is written on exit.
        /// </summary>
        event EventHandler GoingDown;

        bool UseNormalWindow { get; }

        double WindowPositionLeft { get; }
        double WindowPositionTop { get; }
        double WindowPositionWidth { get; }
        double WindowPositionHeight { get; }

        /// <summary>
        /// The layout tree of the main window.
        /// </summary>
        System.Xml.XmlNode TopXmlGrid { get; }

        /// <summary>
        /// Days between automatic update checks, 255 never.
        /// </summary>
        byte UpdateCheckPeriod { get; }
        DateTime LastUpdateCheck { get; set; }

        string ConfigFileDirectory { get; }
        string ConfigFileName { get; }
        string DirectoryFullPath { get; }
        string ExecutableFullPath { get; }
    }
}
