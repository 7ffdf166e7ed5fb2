/*
 * Builds a small picker window with three 32 by 32 graph-type icons arranged in a triangle over a
 * PNG background: distance at the top, time at the bottom left and speed at the bottom right. Each
 * icon gets an Image showing its enabled PNG, a transparent Path on top of it to catch clicks, and
 * a SelnodexButtonHandler. The handler is given the enabled, pressed and over images and a number
 * 1, 2 or 3. A click on any icon goes to OnGraphTypeHandlerClicked, which stores that number as
 * the selected type, sets SimulatedDialogResult to true and closes the window. The three tooltip
 * properties pass their text through to the handlers.
 */
using System;

using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows;

namespace FenviNix
{ 
    /// <summary>
    /// The background Image, the main canvas and SimulatedDialogResult are inherited from
    /// SelnodexBaseWindowEdit. This class fills the canvas and sets the result.
    /// </summary>
    public sealed class SelnodexTriangleGraphTypeEdit: SelnodexBaseWindowEdit
    {
        // ***************
        // members !!

        private int                  mySelectedGraphType;

        /// <summary>
        /// These handlers are kept in fields so the tooltip properties can reach them after
        /// construction. mySelectedGraphType holds the raw number from a click: 1 for distance, 2
        /// for time, 3 for speed, and 0 before any click.
        /// </summary>
        private SelnodexButtonHandler myDistanceHandler;
        private SelnodexButtonHandler myTimeHandler;
        private SelnodexButtonHandler mySpeedHandler;
        
        // ***************
        // methods !!

        public SelnodexTriangleGraphTypeEdit():base()
        {
            // **************
            // Control Properties !!
            // **************

            Width   = 98;
            // The triangle fits inside this size. Distance spans x 32 to 64 and y 7 to 39, and
            // time (x 8 to 40) and speed (x 56 to 88) share the row from y 43 to 75.
            Height  = 79;

            // **************
            // background image //
            // **************

            ImageSource     l_imagesource   = null;
            // Read from the resources of the eFenviNix assembly. A missing or renamed resource
            // makes the constructor throw.
            string          l_stringarg     = "pack://application:,,,/eFenviNix;Component/SelnodexGraphTypeResources/SelnodexTriangleBackground.png";
            Uri             l_urylocal      = new Uri(l_stringarg, UriKind.Absolute);
            PngBitmapDecoder l_decoderlocal = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            // Frames[0] is the single frame of the PNG.
            l_imagesource                   = l_decoderlocal.Frames[0];


            // **************
            // set the background image
            // **************

            myBackgroundImage.Width         = Width ;
            // The background image is stretched to the whole 98 by 79, so the artwork lines up
            // with the icon coordinates below.
            myBackgroundImage.Height        = Height;
            myBackgroundImage.Source        = l_imagesource;

            // *************
            // create image for distance and give it background
            // *************

            Image l_selnodexgraphdistance = new Image();  

            l_selnodexgraphdistance.Width     = 32d;
            l_selnodexgraphdistance.Height    = 32d;
            Canvas.SetLeft(l_selnodexgraphdistance,   32d);
            // Distance sits at the apex. Its centre, at x 32 + 16 = 48, is about the middle of the
            // 98-wide window.
            Canvas.SetTop(l_selnodexgraphdistance,    7d);
            
            // The image is added before its click path, so the path, added later, lies above it
            // and gets the mouse.
            myMainCanvas.Children.Add(l_selnodexgraphdistance);
           
            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexGraphTypeResources/SelnodexGraphDistanceEnabled.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            // The states load in the order enabled, pressed, over, and they are passed to the
            // handler in that order.
            ImageSource   l_img1= l_decoderlocal.Frames[0];

            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexGraphTypeResources/SelnodexGraphDistancePressed.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img2= l_decoderlocal.Frames[0];
            
            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexGraphTypeResources/SelnodexGraphDistanceOver.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img3= l_decoderlocal.Frames[0];

            // The icon starts on its enabled picture. The pressed and over pictures are only
            // handed to the handler.
            l_selnodexgraphdistance.Source    = l_img1;

            // ******************
            // Path (for clicking) with transparent background
            // ******************

            Path    l_clickpath = new Path();

            l_clickpath.Stroke      = null;
            // A Transparent fill makes the whole rectangle hit-testable while drawing nothing. A
            // null fill would not catch clicks inside it.
            l_clickpath.Fill        = Brushes.Transparent;
            l_clickpath.Data        = new RectangleGeometry(new Rect(0d,0d, 32d, 32d));
            Canvas.SetLeft(l_clickpath, 32d);
            // The rectangle has the same 32 by 32 size and 32,7 offset as the image, so the
            // clickable area covers the icon exactly.
            Canvas.SetTop(l_clickpath, 7d);

            myMainCanvas.Children.Add(l_clickpath);

            // ***********
            // Button Handler (especially for the pressed image)
            // ***********

            myDistanceHandler       = new SelnodexButtonHandler(l_selnodexgraphdistance, l_img1, l_img2, l_img3, null,                   l_clickpath, 1.0);
            // The 1.0 above is stored unchanged as the selected graph type, so a click on distance
            // reports 1.
            myDistanceHandler.Clicked += OnGraphTypeHandlerClicked;

            // *************
            // create image for time and give it background
            // *************

            Image l_selnodexgraphtime = new Image();  

            l_selnodexgraphtime.Width     = 32d;
            l_selnodexgraphtime.Height    = 32d;
            Canvas.SetLeft(l_selnodexgraphtime,   8d);
            // This is the bottom-left corner of the triangle, 8 in from the left edge and 4 below
            // the distance icon, whose bottom is at 39.
            Canvas.SetTop(l_selnodexgraphtime,    43d);
            
            // As above, the image goes in first so that its click path lies on top of it.
            myMainCanvas.Children.Add(l_selnodexgraphtime);
           
            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexGraphTypeResources/SelnodexGraphTimeEnabled.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img4= l_decoderlocal.Frames[0];

            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexGraphTypeResources/SelnodexGraphTimePressed.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img5= l_decoderlocal.Frames[0];
          
            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexGraphTypeResources/SelnodexGraphTimeOver.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img6= l_decoderlocal.Frames[0];

            // The time icon also starts on its enabled picture.
            l_selnodexgraphtime.Source    = l_img4;
          

            // ******************
            // Path (for clicking) with transparent background
            // ******************

            Path    l_clickpath2 = new Path();

            l_clickpath2.Stroke      = null;
            l_clickpath2.Fill        = Brushes.Transparent;
            l_clickpath2.Data        = new RectangleGeometry(new Rect(0d,0d, 32d, 32d));
            Canvas.SetLeft(l_clickpath2, 8d);
            // The hit rectangle matches the time icon at 8,43.
            Canvas.SetTop(l_clickpath2, 43d);

            myMainCanvas.Children.Add(l_clickpath2);

            // ***********
            // Button Handler (especially for the pressed image)
            // ***********

            myTimeHandler           = new SelnodexButtonHandler(l_selnodexgraphtime, l_img4, l_img5, l_img6, null,                   l_clickpath2, 2.0);
            // A click on time reports 2.
            myTimeHandler.Clicked += OnGraphTypeHandlerClicked;

            // *************
            // create image for speed and give it background
            // *************

            Image l_selnodexgraphspeed = new Image();  

            l_selnodexgraphspeed.Width     = 32d;
            l_selnodexgraphspeed.Height    = 32d;
            Canvas.SetLeft(l_selnodexgraphspeed,   56d);
            // This is the bottom-right corner. It ends at 56 + 32 = 88, which leaves 10 to the
            // right edge against the 8 to the left of the time icon.
            Canvas.SetTop(l_selnodexgraphspeed,    43d);
           
            myMainCanvas.Children.Add(l_selnodexgraphspeed);
           
            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexGraphTypeResources/SelnodexGraphSpeedEnabled.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img7= l_decoderlocal.Frames[0];

            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexGraphTypeResources/SelnodexGraphSpeedPressed.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img8= l_decoderlocal.Frames[0];
        
            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexGraphTypeResources/SelnodexGraphSpeedOver.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img9= l_decoderlocal.Frames[0];

            // The speed icon also starts on its enabled picture.
            l_selnodexgraphspeed.Source    = l_img7;
        
            // ******************
            // Path (for clicking) with transparent background
            // ******************

            Path    l_clickpath3 = new Path();

            l_clickpath3.Stroke      = null;
            l_clickpath3.Fill        = Brushes.Transparent;
            l_clickpath3.Data        = new RectangleGeometry(new Rect(0d,0d, 32d, 32d));
            Canvas.SetLeft(l_clickpath3, 56d);
            // The hit rectangle matches the speed icon at 56,43.
            Canvas.SetTop(l_clickpath3, 43d);

            myMainCanvas.Children.Add(l_clickpath3);

            // ***********
            // Button Handler (especially for the pressed image)
            // ***********

            mySpeedHandler          = new SelnodexButtonHandler(l_selnodexgraphspeed, l_img7, l_img8, l_img9, null,                   l_clickpath3, 3.0);
            // A click on speed reports 3.
            mySpeedHandler.Clicked += OnGraphTypeHandlerClicked;
            
            return;
        }

        
        // *******
        // Handlers !!
        // *******

        private void OnGraphTypeHandlerClicked(object sender_in, SelnodexButtonEventArgs e_in)
        {
            // The value is stored without a range check, so whatever number the clicked handler
            // reports is exactly what SelectedGraphType returns.
            mySelectedGraphType     = (int)e_in.UserValue; 

            // Every click counts as a confirmed choice. The result is set before Close, so it is
            // already in place when the window closes.
            SimulatedDialogResult   = true;

            Close();
        }


        // ********
        // Properties !!
        // ********

        public int SelectedGraphType
        {
            get
            {
                // This returns 0, the int default, if the window closed without any click.
                return mySelectedGraphType;
            }
        }



        public string DistanceToolTip
        {
            get
            {
                // The tooltip text lives in the handlers, which the constructor creates, so these
                // properties work as soon as the window object exists.
                return myDistanceHandler.ToolTipString;
            }
            set
            {
                myDistanceHandler.ToolTipString = value;
            }
        }

        public string TimeToolTip
        {
            get
            {
                // Like DistanceToolTip, this only forwards to the time icon's handler.
                return myTimeHandler.ToolTipString;
            }
            set
            {
                myTimeHandler.ToolTipString = value;
            }
        }

        public string SpeedToolTip
        {
            get
            {
                // This forwards to the speed icon's handler in the same way.
                return mySpeedHandler.ToolTipString;
            }
            set
            {
                mySpeedHandler.ToolTipString = value;
            }
        }
    }
 
}
