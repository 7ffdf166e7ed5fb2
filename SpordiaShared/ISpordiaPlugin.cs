using System;
using System.Windows.Media;

namespace SpordiaPlugin
{
    /// <summary>
    /// A plug-in shown in a frame of the main window. Every plug-in is also a Panel, which the
    /// main window places in the frame.
    /// </summary>
    public interface ISpordiaPlugin
    {
        /// <summary>
        /// Fixed, not localized: the key in Plugins and the Id of a Modul in the layout.
        /// </summary>
        string PluginName { get; }

        /// <summary>
        /// Localized tool tip of the plug-in's button in the bottom bar.
        /// </summary>
        string PluginToolTip { get; }

        /// <summary>
        /// 16x16 icon of the plug-in's button in the bottom bar.
        /// </summary>
        ImageSource PluginImageSource { get; }
    }
}
