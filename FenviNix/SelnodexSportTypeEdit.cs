/*
 * Builds a small picker window that lays out sport-type icons on a 3-by-3 grid of 31 by 28 cells
 * over a PNG background. Three icons react to the mouse, and four are only disabled pictures. Each
 * active icon gets an Image showing its enabled PNG, a transparent Path laid over it to catch
 * clicks, and a SelnodexButtonHandler. The handler is given the enabled, pressed and over images
 * plus a number 1, 2 or 3. All three handlers report to OnSportTypeHandlerClicked, which turns
 * that number into a SelnodexSportType, sets SimulatedDialogResult and closes the window, after
 * which callers read SelectedSportType.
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
    /// myBackgroundImage, myMainCanvas and SimulatedDialogResult are not declared here; this class
    /// fills the inherited canvas and sets the inherited result.
    /// </summary>
    public sealed class SelnodexSportTypeEdit: SelnodexBaseWindowEdit
    {

        /// <summary>
        /// Only these three icons get handlers. The four disabled icons further down have none, so
        /// they never raise a click.
        /// </summary>
        private SelnodexButtonHandler                    myRunningHandler;
        private SelnodexButtonHandler                    myRoadCyclingHandler;
        private SelnodexButtonHandler                    myMountainBikeHandler;
        /// <summary>
        /// This stays Unknown until a recognised click sets it, so a window closed without such a
        /// click reports Unknown.
        /// </summary>
        private SelnodexSportType                        mySelectedSportType = SelnodexSportType.Unknown;

        // *********
        // Constructor      
        // *********

        public SelnodexSportTypeEdit()
        {

            // *************
            // general control properties
            // *************

            Width               = 103.0;
            // The icon grid below fits inside this size. Columns start at x 5, 36 and 67, and rows
            // at y 5, 33 and 61, with each cell 31 by 28, so the last column ends at 98 of 103 and
            // the last row at 89 of 94.
            Height              = 94.0;

           
            // **************
            // background image(s)
            // **************

            ImageSource     l_imagesource   = null;
            // The PNG is read from the resources of the eFenviNix assembly. A missing or renamed
            // resource makes the constructor throw rather than showing an empty picker.
            string          l_stringarg     = "pack://application:,,,/eFenviNix;Component/SelnodexSportTypeEditResources/SelnodexSportTypeEditBackground.png";
            Uri             l_urylocal      = new Uri(l_stringarg, UriKind.Absolute);
            PngBitmapDecoder l_decoderlocal = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            // Frames[0] is the one frame a PNG holds.
            l_imagesource                   = l_decoderlocal.Frames[0];


            // **************
            // set the canvas background
            // **************

            myBackgroundImage.Width         = Width;
            // The background image is stretched to the full 103 by 94, so the artwork lines up
            // with the icon coordinates used below.
            myBackgroundImage.Height        = Height;
            myBackgroundImage.Source        = l_imagesource;


            // **************
            // create image and give it background
            // **************

            Image l_selnodexsporttypeeditrunning = new Image();  

            l_selnodexsporttypeeditrunning.Width     = 31d;
            l_selnodexsporttypeeditrunning.Height    = 28d;
            Canvas.SetLeft(l_selnodexsporttypeeditrunning,   5d);
            // Running occupies the top-left cell at 5,5.
            Canvas.SetTop(l_selnodexsporttypeeditrunning,    5d);
            

            // The image is added before its click path. The path, added later, is drawn on top and
            // receives the mouse instead of the image.
            myMainCanvas.Children.Add(l_selnodexsporttypeeditrunning);
           
            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexSportTypeEditResources/SelnodexSportTypeEditRunningEnabled.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            // The three state pictures load in the order enabled, pressed, over, and they are
            // passed to the handler in that same order.
            ImageSource   l_img1= l_decoderlocal.Frames[0];

            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexSportTypeEditResources/SelnodexSportTypeEditRunningPressed.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img2= l_decoderlocal.Frames[0];
            
            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexSportTypeEditResources/SelnodexSportTypeEditRunningOver.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img3= l_decoderlocal.Frames[0];

            // The icon starts out showing its enabled picture. The pressed and over pictures are
            // only handed to the handler below.
            l_selnodexsporttypeeditrunning.Source    = l_img1;


            // ******************
            // Path (for clicking) with transparent background
            // ******************

            Path    l_clickpath = new Path();

            l_clickpath.Stroke      = null;
            // A Transparent fill keeps the whole rectangle hit-testable while drawing nothing. A
            // null fill would let clicks inside the rectangle fall through.
            l_clickpath.Fill        = Brushes.Transparent;
            // The rectangle matches the icon's own 31 by 28 size and is placed at the same 5,5
            // offset, so the clickable area matches the picture exactly.
            l_clickpath.Data        = new RectangleGeometry(new Rect(0d,0d, 31d, 28d));
            Canvas.SetTop(l_clickpath, 5d);
            Canvas.SetLeft(l_clickpath, 5d);

            myMainCanvas.Children.Add(l_clickpath);

            
            // ***********
            // Button Handler (especially for the pressed image)
            // ***********

            myRunningHandler        = new SelnodexButtonHandler(l_selnodexsporttypeeditrunning, l_img1, l_img2, l_img3, null,                  l_clickpath, 1.0);
            // The 1.0 passed above is the value that OnSportTypeHandlerClicked maps to Running in
            // case 1, so change the two together.
            myRunningHandler.Clicked += OnSportTypeHandlerClicked;

            
            // **************
            // create image and give it background
            // **************

            Image l_selnodexsporttypeeditroadcycling = new Image(); 

            l_selnodexsporttypeeditroadcycling.Width     = 31d;
            l_selnodexsporttypeeditroadcycling.Height    = 28d;
            // Road cycling takes the middle column of the top row, at x 36 = 5 + 31, so it sits
            // flush against the running icon.
            Canvas.SetLeft(l_selnodexsporttypeeditroadcycling,   36d);
            Canvas.SetTop(l_selnodexsporttypeeditroadcycling,    5d);
           
            // As with running, the image goes in before its click path, so the path ends up above
            // it.
            myMainCanvas.Children.Add(l_selnodexsporttypeeditroadcycling);
           
            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexSportTypeEditResources/SelnodexSportTypeEditRoadCyclingEnabled.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img4= l_decoderlocal.Frames[0];

            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexSportTypeEditResources/SelnodexSportTypeEditRoadCyclingPressed.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img5= l_decoderlocal.Frames[0];
          
            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexSportTypeEditResources/SelnodexSportTypeEditRoadCyclingOver.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img6= l_decoderlocal.Frames[0];

            // These use the same enabled, pressed, over order as running, and the icon again
            // starts on its enabled picture.
            l_selnodexsporttypeeditroadcycling.Source    = l_img4;
          

            // ******************
            // Path (for clicking) with transparent background
            // ******************

            Path    l_clickpath2 = new Path();

            l_clickpath2.Stroke      = null;
            l_clickpath2.Fill        = Brushes.Transparent;
            l_clickpath2.Data        = new RectangleGeometry(new Rect(0d,0d, 31d, 28d));
            Canvas.SetLeft(l_clickpath2, 36d);
            // This is the same 31 by 28 hit rectangle, moved to the road cycling cell at 36,5.
            Canvas.SetTop(l_clickpath2, 5d);

            myMainCanvas.Children.Add(l_clickpath2);

            
            // ***********
            // Button Handler (especially for the pressed image)
            // ***********

            myRoadCyclingHandler        = new SelnodexButtonHandler(l_selnodexsporttypeeditroadcycling, l_img4, l_img5, l_img6, null,                  l_clickpath2, 2.0);
            // The 2.0 above is what case 2 maps to RoadCycling.
            myRoadCyclingHandler.Clicked += OnSportTypeHandlerClicked;

            
            // **************
            // create image and give it background
            // **************

            Image l_selnodexsporttypeeditmountainbike = new Image();  

            l_selnodexsporttypeeditmountainbike.Width     = 31d;
            l_selnodexsporttypeeditmountainbike.Height    = 28d;
            // Mountain bike fills the right column of the top row, at x 67 = 36 + 31, and ends at
            // 98 inside the 103-wide window.
            Canvas.SetLeft(l_selnodexsporttypeeditmountainbike,   67d);
            Canvas.SetTop(l_selnodexsporttypeeditmountainbike,    5d);
          
            myMainCanvas.Children.Add(l_selnodexsporttypeeditmountainbike);
           
            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexSportTypeEditResources/SelnodexSportTypeEditMountainBikeEnabled.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img7= l_decoderlocal.Frames[0];

            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexSportTypeEditResources/SelnodexSportTypeEditMountainBikePressed.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img8= l_decoderlocal.Frames[0];
        
            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexSportTypeEditResources/SelnodexSportTypeEditMountainBikeOver.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img9= l_decoderlocal.Frames[0];

            // It uses the same three-state order, starting on the enabled picture.
            l_selnodexsporttypeeditmountainbike.Source    = l_img7;
        
            // ******************
            // Path (for clicking) with transparent background
            // ******************

            Path    l_clickpath3 = new Path();

            l_clickpath3.Stroke      = null;
            l_clickpath3.Fill        = Brushes.Transparent;
            l_clickpath3.Data        = new RectangleGeometry(new Rect(0d,0d, 31d, 28d));
            Canvas.SetLeft(l_clickpath3, 67d);
            // The hit rectangle covers the mountain bike cell at 67,5.
            Canvas.SetTop(l_clickpath3, 5d);

            myMainCanvas.Children.Add(l_clickpath3);

            
            // ***********
            // Button Handler (especially for the pressed image)
            // ***********

            myMountainBikeHandler   = new SelnodexButtonHandler(l_selnodexsporttypeeditmountainbike, l_img7, l_img8, l_img9, null,                  l_clickpath3, 3.0);
            // The 3.0 above is what case 3 maps to MountainBikeCycling.
            myMountainBikeHandler.Clicked += OnSportTypeHandlerClicked;

            
            // **************
            // create image and give it background
            // **************

            Image l_selnodexsporttypeeditrotopedisabled = new Image(); 

            // From here on the icons are pictures only: each has one PNG, no pressed or over
            // state, no click path and no handler, so clicking them does nothing.
            l_selnodexsporttypeeditrotopedisabled.Width     = 31d;
            l_selnodexsporttypeeditrotopedisabled.Height    = 28d;
            Canvas.SetLeft(l_selnodexsporttypeeditrotopedisabled,   5d);
            // This one sits in the second row, left column, at 5,33 = 5 + 28.
            Canvas.SetTop(l_selnodexsporttypeeditrotopedisabled,    33d);
            
            myMainCanvas.Children.Add(l_selnodexsporttypeeditrotopedisabled);
           
            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexSportTypeEditResources/SelnodexSportTypeEditRotopedDisabled.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img10= l_decoderlocal.Frames[0];

            // It keeps this single picture for the life of the window.
            l_selnodexsporttypeeditrotopedisabled.Source    = l_img10;
            

            // **************
            // create image and give it background
            // **************

            Image l_selnodexsporttypeeditswimmingdisabled = new Image();  

            l_selnodexsporttypeeditswimmingdisabled.Width     = 31d;
            l_selnodexsporttypeeditswimmingdisabled.Height    = 28d;
            // This one sits in the second row, right column, at 67,33. The middle cell of this
            // row, 36,33, stays empty.
            Canvas.SetLeft(l_selnodexsporttypeeditswimmingdisabled,   67d);
            Canvas.SetTop(l_selnodexsporttypeeditswimmingdisabled,    33d);
            
            myMainCanvas.Children.Add(l_selnodexsporttypeeditswimmingdisabled);
           
            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexSportTypeEditResources/SelnodexSportTypeEditSwimmingDisabled.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img11= l_decoderlocal.Frames[0];

            // Like the other disabled icons, it keeps its single picture and has nothing laid over
            // it.
            l_selnodexsporttypeeditswimmingdisabled.Source    = l_img11;
            
      
            // **************
            // create image and give it background
            // **************

            Image l_selnodexsporttypeeditskiingdisabled = new Image();  

            l_selnodexsporttypeeditskiingdisabled.Width     = 31d;
            l_selnodexsporttypeeditskiingdisabled.Height    = 28d;
            // This one sits in the third row, left column, at 5,61 = 33 + 28.
            Canvas.SetLeft(l_selnodexsporttypeeditskiingdisabled,   5d);
            Canvas.SetTop(l_selnodexsporttypeeditskiingdisabled,    61d);
            
            myMainCanvas.Children.Add(l_selnodexsporttypeeditskiingdisabled);
           
            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexSportTypeEditResources/SelnodexSportTypeEditSkiingDisabled.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img12= l_decoderlocal.Frames[0];

            l_selnodexsporttypeeditskiingdisabled.Source    = l_img12;
            
      
            // **************
            // create image and give it background
            // **************

            Image l_selnodexsporttypeeditwalkingdisabled = new Image();  

            l_selnodexsporttypeeditwalkingdisabled.Width     = 31d;
            l_selnodexsporttypeeditwalkingdisabled.Height    = 28d;
            // This one sits in the third row, middle column, at 36,61. The right cell of this row
            // stays empty, and the grid ends at y 89.
            Canvas.SetLeft(l_selnodexsporttypeeditwalkingdisabled,   36d);
            Canvas.SetTop(l_selnodexsporttypeeditwalkingdisabled,    61d);
        
            myMainCanvas.Children.Add(l_selnodexsporttypeeditwalkingdisabled);
           
            l_stringarg         = "pack://application:,,,/eFenviNix;Component/SelnodexSportTypeEditResources/SelnodexSportTypeEditWalkingDisabled.png";
            l_urylocal          = new Uri(l_stringarg, UriKind.Absolute);
            l_decoderlocal      = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            ImageSource   l_img13= l_decoderlocal.Frames[0];

            // This is the last child added, so the three click paths lie below it in the drawing
            // order, but they do not overlap it.
            l_selnodexsporttypeeditwalkingdisabled.Source    = l_img13;
         
        }


        // **********
        // Handlers !!

        private void OnSportTypeHandlerClicked(object sender_in, SelnodexButtonEventArgs e_in)
        {
            // The result is set to true up front and cleared only in the default branch, so a
            // recognised value ends as true and any other value as false.
            SimulatedDialogResult = true;

            // The value is cast to int. The three values given to the handlers in the constructor,
            // 1.0, 2.0 and 3.0, match cases 1 to 3.
            int l_uservalue = (int)e_in.UserValue;

            switch(l_uservalue)
            {
                case 1:
                // For example, a click on the top-left icon, built with 1.0, lands here.
                mySelectedSportType = SelnodexSportType.Running;
                break;

                case 2:
                mySelectedSportType = SelnodexSportType.RoadCycling;
                break;

                case 3:
                mySelectedSportType = SelnodexSportType.MountainBikeCycling;
                break;

                default:
                // An unexpected value leaves mySelectedSportType as it was, which is Unknown
                // unless an earlier click set it, and reports false.
                SimulatedDialogResult = false;
                break;
            }

            // The window closes on every click, whether the value matched or not. The result
            // fields are already set at that point, so they are ready when the window closes.
            this.Close();
        }


        // **********
        // Properties !!

        public SelnodexSportType SelectedSportType
        {
            get
            {
                // This is meant to be read after the window has closed, together with
                // SimulatedDialogResult.
                return mySelectedSportType;
            }
        }
 
    }

}
