/*
 * Creates a borderless white window at half opacity, placed and sized to cover a given main
 * window. The main window owns it, and it is shown without taking activation. MC_Opacity exposes
 * the window's Opacity, so callers can change how strongly it dims the main window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Windows.Media.Effects;
using System.Windows.Threading;

using Telerik.Windows.Controls;

namespace FenviNix
{ 
    public sealed class SelnodexModalCover: Window
    {
        public SelnodexModalCover(Window mainWindow_in): base()
        {
            
            WindowStyle             = WindowStyle.None;
            ShowInTaskbar           = false;
            // WPF requires WindowStyle.None when AllowsTransparency is true. With the 0.5 opacity
            // and the white background, the result is a half see-through white layer.
            AllowsTransparency      = true;
            Opacity                 = 0.5;

            ShowActivated           = false;

            // Because the main window owns it, the cover stays above that window, and
            // ShowInTaskbar keeps it off the taskbar.
            Owner                   = mainWindow_in;

            // **********
            // Set location and size of modal cover control

            if(mainWindow_in.WindowState == WindowState.Maximized)
            {
                // For a maximized main window, the cover is pinned to the screen origin instead of
                // taking the owner's Left and Top. Both branches take the size from ActualWidth
                // and ActualHeight.
                Left    = 0.0;
                Top     = 0.0;

                Width   = mainWindow_in.ActualWidth  ;
                Height  = mainWindow_in.ActualHeight ;
            }
            else
            {
                Left    = mainWindow_in.Left    ;
                Top     = mainWindow_in.Top     ;

                Width   = mainWindow_in.ActualWidth  ;
                Height  = mainWindow_in.ActualHeight  ;
            }
            

            Background                  = Brushes.White;

            return;
        }


        // *************
        // temporary properties !!
        public double MC_Opacity
        {
            get
            {
                // The 0.5 set in the constructor is only the starting value.
                return Opacity;
            }
            set
            {
                Opacity = value;
            }
        }

    }

}
