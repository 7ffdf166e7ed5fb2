/*
 * Shows a 104 x 104 picker window with four icons on a round background and gives each icon its
 * own button handler. A click stores that handler's value, sets SimulatedDialogResult to true and
 * closes the window. The tooltip properties pass straight through to the four handlers. Every
 * picture is the first frame of a PNG decoded from the eFenviNix assembly's
 * SelnodexGraphTypeResources folder.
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
    /// Picker for the measure a chart shows: four 32 x 32 icons in a circle, with distance on top,
    /// time on the left, speed on the right and the number of trainings at the bottom.
    /// SelectedGraphType returns the raw handler value: 1 distance, 2 time, 3 speed, 4 count.
    /// </summary>
    public sealed class SpordiaCircleGraphTypeEdit: SelnodexBaseWindowEdit
    {
        // ***************
        // members !!

        private int                  mySelectedGraphType;

        /// <summary>
        /// The handlers are kept only so the tooltip properties can reach them.
        /// </summary>
        private SelnodexButtonHandler myDistanceHandler;
        private SelnodexButtonHandler myTimeHandler;
        private SelnodexButtonHandler mySpeedHandler;
        private SelnodexButtonHandler myAmountHandler;
        
        // ***************
        // methods !!

        public SpordiaCircleGraphTypeEdit():base()
        {
            // **************
            // Control Properties !!
            // **************

            // The icons sit at (36, 4), (4, 36), (68, 36) and (36, 68), so 4 + 32 + 32 + 32 + 4
            // = 104 in both directions.
            Width   = 104;
            Height  = 104;

            // **************
            // set the background image
            // **************

            myBackgroundImage.Width         = Width ;
            // The background image covers the whole window.
            myBackgroundImage.Height        = Height;
            myBackgroundImage.Source        = LoadPng("SelnodexCircleBackground");

            // The arguments are the image name prefix, left, top and the value reported for this
            // icon.
            myDistanceHandler       = CreateGraphTypeHandler("SelnodexGraphDistance", 36d, 4d,  1.0);
            myTimeHandler           = CreateGraphTypeHandler("SelnodexGraphTime",     4d,  36d, 2.0);
            mySpeedHandler          = CreateGraphTypeHandler("SelnodexGraphSpeed",    68d, 36d, 3.0);
            myAmountHandler         = CreateGraphTypeHandler("SelnodexGraphAmount",   36d, 68d, 4.0);

            return;
        }

        private static ImageSource LoadPng(string name_in)
        {
            // A name_in of "SelnodexGraphTimeOver" loads SelnodexGraphTimeOver.png.
            string          l_stringarg     = "pack://application:,,,/eFenviNix;Component/SelnodexGraphTypeResources/" + name_in + ".png";
            Uri             l_urylocal      = new Uri(l_stringarg, UriKind.Absolute);
            PngBitmapDecoder l_decoderlocal = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            return l_decoderlocal.Frames[0];
        }

        /// <summary>
        /// One icon with its enabled, pressed and over images, and a transparent click path on top
        /// of it at the same place.
        /// </summary>
        private SelnodexButtonHandler CreateGraphTypeHandler(string name_in, double left_in, double top_in, double value_in)
        {
            Image l_image = new Image();  

            l_image.Width     = 32d;
            l_image.Height    = 32d;
            Canvas.SetLeft(l_image,   left_in);
            Canvas.SetTop(l_image,    top_in);
            
            // The image is added before the click path, so the path lies above it and gets the
            // mouse input.
            myMainCanvas.Children.Add(l_image);

            ImageSource   l_img1= LoadPng(name_in + "Enabled");
            ImageSource   l_img2= LoadPng(name_in + "Pressed");
            ImageSource   l_img3= LoadPng(name_in + "Over");

            l_image.Source    = l_img1;

            Path    l_clickpath = new Path();

            l_clickpath.Stroke      = null;
            // A Transparent fill keeps the path hit-testable, whereas a null fill would let clicks
            // pass through.
            l_clickpath.Fill        = Brushes.Transparent;
            // The geometry starts at 0,0 and is moved by the same Canvas offsets as the image, so
            // both cover the same 32 x 32 square.
            l_clickpath.Data        = new RectangleGeometry(new Rect(0d,0d, 32d, 32d));
            Canvas.SetLeft(l_clickpath, left_in);
            Canvas.SetTop(l_clickpath, top_in);

            myMainCanvas.Children.Add(l_clickpath);

            SelnodexButtonHandler l_handler = new SelnodexButtonHandler(l_image, l_img1, l_img2, l_img3, null, l_clickpath, value_in);
            l_handler.Clicked += OnGraphTypeHandlerClicked;

            return l_handler;
        }

        
        // *******
        // Handlers !!
        // *******

        private void OnGraphTypeHandlerClicked(object sender_in, SelnodexButtonEventArgs e_in)
        {
            // The cast truncates the double, so 1.0 to 4.0 give 1 to 4.
            mySelectedGraphType     = (int)e_in.UserValue; 

            // Set before Close so the caller can read the result once the window closes.
            SimulatedDialogResult   = true;

            Close();
        }


        // ********
        // Properties !!
        // ********

        public int SelectedGraphType
        {
            // Stays 0 if the window closes without an icon being clicked.
            get
            {
                return mySelectedGraphType;
            }
        }

        /// <summary>
        /// Works at any time after construction, because the constructor creates all four handlers.
        /// </summary>
        public string DistanceToolTip
        {
            get
            {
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
                return mySpeedHandler.ToolTipString;
            }
            set
            {
                mySpeedHandler.ToolTipString = value;
            }
        }

        public string AmountToolTip
        {
            get
            {
                return myAmountHandler.ToolTipString;
            }
            set
            {
                myAmountHandler.ToolTipString = value;
            }
        }
    }
 
}
