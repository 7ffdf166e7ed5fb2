/*
 * Holds an image, an id string and a button handler, fixed at construction and read-only
 * afterwards, plus one boolean state that callers can read and change.
 */
using System.Windows.Controls;

using FenviNix;

namespace Selnodex
{
    public class BottomPluginElement
    {
        Image myPluginImage;
        public Image PluginImage
        {
            get { return myPluginImage; }
        }
        string myPluginId;
        public string PluginId
        {
            get { return myPluginId; }
        }
        SelnodexButtonHandler myButtonHandler;
        public SelnodexButtonHandler ButtonHandler
        {
            get { return myButtonHandler; }
        }
        //state
        bool myPluginState;
        /// <summary>
        /// This is the only mutable member, and it starts false because the constructor never sets
        /// it.
        /// </summary>
        public bool PluginState
        {
            get { return myPluginState; }
            set { myPluginState = value; }
        }


        //constructor
        public  BottomPluginElement(string pluginId_in,Image pluginImage_in,SelnodexButtonHandler buttonHandler_in)
        {
            // Arguments are stored as given, so a null argument comes back from its getter.
            myPluginId = pluginId_in;
            myPluginImage = pluginImage_in;
            myButtonHandler = buttonHandler_in;
        }
    }
}
