/*
 * Builds a small fixed-size picker window with three picture buttons arranged in a triangle on a
 * background picture, each choosing a graph time period. Every button is an Image paired with a
 * transparent rectangular Path of the same size and position. A SelnodexButtonHandler ties each
 * pair together, so the Image shows the enabled, over and pressed pictures while the Path takes
 * the mouse. The three handlers carry user values 1, 2 and 3 and all report to one click handler,
 * which stores that value as SelectedGraphTimePeriod, sets the simulated dialog result to true and
 * closes the window. The tooltip properties forward to the matching handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;

using System.Windows.Media.Effects;


using System;

namespace FenviNix
{
    public sealed class SelnodexTriangleGraphTimePeriodEdit : SelnodexBaseWindowEdit
    {
        #region Initialization

        /// <summary>
        /// Everything is built in code. Within each tab, the order matters: the Image is added to
        /// the canvas before its Path, so the Path lies above it and receives the mouse.
        /// </summary>
        public SelnodexTriangleGraphTimePeriodEdit()
        {
            #region Initialize SelnodexTriangleGraphTimePeriodEdit
            //
            // Setup size of SelnodexTriangleGraphTimePeriodEdit window
            //
            this.Width = 128;
            this.Height = 101;
            #endregion // Initialize SelnodexTriangleGraphTimePeriodEdit

            #region Initialize myBackgroundImage
            //
            // Get the background image
            //
            ImageSource tempSource = null;
            // A pack URI loads the picture from the resources of the eFenviNix assembly. If the
            // resource is missing, the constructor throws here.
            Uri aUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexGraphTimePeriodResources/SelnodexLargeTriangleBackground.png");

            // PreservePixelFormat keeps the PNG's own pixel format, and Frames[0] takes the
            // decoded image; the same pattern loads every picture below.
            PngBitmapDecoder pngBitmapDecoder = new PngBitmapDecoder(aUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

            tempSource = pngBitmapDecoder.Frames[0];

            //
            // Assign it to our background image
            //
            myBackgroundImage.Width = this.Width;
            myBackgroundImage.Height = this.Height;
            myBackgroundImage.Source = tempSource;
            #endregion // Initialize myBackgroundImage

            #region Initialize Days Tab Handling
            //
            // Setup the images for the button
            //
            Image daysImage = new Image();
            daysImage.Width = 38;
            daysImage.Height = 38;
            // Buttons are 38 by 38. Days sits at (45, 9), top centre, since 45 + 19 = 64 is half
            // of 128; weeks sits lower right at (78, 58) and months lower left at (12, 58),
            // forming a triangle.
            Canvas.SetLeft(daysImage, 45);
            Canvas.SetTop(daysImage, 9);
            myMainCanvas.Children.Add(daysImage);

            //
            // Handle the icon images
            //
            ImageSource daysEnabledSource = null;
            // Three pictures are loaded per tab: enabled, pressed and over. No disabled picture is
            // loaded, so a disabled tab would keep its enabled look.
            Uri daysEnabledUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexGraphTimePeriodResources/SelnodexGraphDaysEnabled.png");

            PngBitmapDecoder daysEnabledPngBitmapDecoder = new PngBitmapDecoder(daysEnabledUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

            daysEnabledSource = daysEnabledPngBitmapDecoder.Frames[0];

            ImageSource daysPressedSource = null;
            Uri daysPressedUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexGraphTimePeriodResources/SelnodexGraphDaysPressed.png");

            PngBitmapDecoder daysPressedPngBitmapDecoder = new PngBitmapDecoder(daysPressedUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

            daysPressedSource = daysPressedPngBitmapDecoder.Frames[0];

            ImageSource daysOverSource = null;
            Uri daysOverUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexGraphTimePeriodResources/SelnodexGraphDaysOver.png");

            PngBitmapDecoder daysOverPngBitmapDecoder = new PngBitmapDecoder(daysOverUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

            daysOverSource = daysOverPngBitmapDecoder.Frames[0];

            //
            // Assign initial source to the button image
            //
            daysImage.Source = daysEnabledSource;

            //
            // Create the selection path
            //
            Path daysPath = new Path();
            daysPath.Stroke = null;
            // A Transparent fill, unlike a null one, makes the whole rectangle hit-testable while
            // drawing nothing; with Stroke null there is no outline.
            daysPath.Fill = Brushes.Transparent;
            daysPath.Data = new RectangleGeometry(new Rect(0, 0, 38, 38));
            Canvas.SetLeft(daysPath, 45);
            Canvas.SetTop(daysPath, 9);
            // The geometry and Canvas position match the Image exactly, so the clickable area
            // coincides with the picture.
            myMainCanvas.Children.Add(daysPath);

            //
            // Create the handler for the days tab
            //
            myDaysHandler = new SelnodexButtonHandler(daysImage, daysEnabledSource, daysPressedSource, daysOverSource, null, daysPath, 1);
            // User value 1 stands for days. Passing daysPath makes the Path, not the Image, the
            // element whose mouse events drive this handler.
            myDaysHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnGraphTimePeriodHandlerClicked);
            #endregion // Initialize Days Tab Handling

            #region Initialize Weeks Tab Handling
            //
            // Setup the images for the button
            //
            Image weeksImage = new Image();
            weeksImage.Width = 38;
            weeksImage.Height = 38;
            // Weeks occupies the lower-right corner of the triangle; its Path below uses the same
            // coordinates.
            Canvas.SetLeft(weeksImage, 78);
            Canvas.SetTop(weeksImage, 58);
            myMainCanvas.Children.Add(weeksImage);

            //
            // Handle the icon image
            //
            ImageSource weeksEnabledSource = null;
            Uri weeksEnabledUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexGraphTimePeriodResources/SelnodexGraphWeeksEnabled.png");

            PngBitmapDecoder weeksEnabledPngBitmapDecoder = new PngBitmapDecoder(weeksEnabledUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

            weeksEnabledSource = weeksEnabledPngBitmapDecoder.Frames[0];

            ImageSource weeksPressedSource = null;
            Uri weeksPressedUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexGraphTimePeriodResources/SelnodexGraphWeeksPressed.png");

            PngBitmapDecoder weeksPressedPngBitmapDecoder = new PngBitmapDecoder(weeksPressedUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

            weeksPressedSource = weeksPressedPngBitmapDecoder.Frames[0];

            ImageSource weeksOverSource = null;
            Uri weeksOverUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexGraphTimePeriodResources/SelnodexGraphWeeksOver.png");

            PngBitmapDecoder weeksOverPngBitmapDecoder = new PngBitmapDecoder(weeksOverUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

            weeksOverSource = weeksOverPngBitmapDecoder.Frames[0];

            //
            // Assign initial source to the button image
            //
            weeksImage.Source = weeksEnabledSource;

            //
            // Create the selection path
            //
            Path weeksPath = new Path();
            weeksPath.Stroke = null;
            weeksPath.Fill = Brushes.Transparent;
            weeksPath.Data = new RectangleGeometry(new Rect(0, 0, 38, 38));
            Canvas.SetLeft(weeksPath, 78);
            Canvas.SetTop(weeksPath, 58);
            myMainCanvas.Children.Add(weeksPath);

            //
            // Create the handler for the weeks tab
            //
            myWeeksHandler = new SelnodexButtonHandler(weeksImage, weeksEnabledSource, weeksPressedSource, weeksOverSource, null, weeksPath, 2);
            // Weeks reports 2 to the shared click handler.
            myWeeksHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnGraphTimePeriodHandlerClicked);
            #endregion // Initialize Weeks Tab Handling
            #region Initialize Months Tab Handling
            //
            // Setup the images for the button
            //
            Image monthsImage = new Image();
            monthsImage.Width = 38;
            monthsImage.Height = 38;
            // Months occupies the lower-left corner of the triangle.
            Canvas.SetLeft(monthsImage, 12);
            Canvas.SetTop(monthsImage, 58);
            myMainCanvas.Children.Add(monthsImage);

            //
            // Handle the icon image
            //
            ImageSource monthsEnabledSource = null;
            Uri monthsEnabledUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexGraphTimePeriodResources/SelnodexGraphMonthsEnabled.png");

            PngBitmapDecoder monthsEnabledPngBitmapDecoder = new PngBitmapDecoder(monthsEnabledUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

            monthsEnabledSource = monthsEnabledPngBitmapDecoder.Frames[0];

            ImageSource monthsPressedSource = null;
            Uri monthsPressedUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexGraphTimePeriodResources/SelnodexGraphMonthsPressed.png");

            PngBitmapDecoder monthsPressedPngBitmapDecoder = new PngBitmapDecoder(monthsPressedUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

            monthsPressedSource = monthsPressedPngBitmapDecoder.Frames[0];

            ImageSource monthsOverSource = null;
            Uri monthsOverUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexGraphTimePeriodResources/SelnodexGraphMonthsOver.png");

            PngBitmapDecoder monthsOverPngBitmapDecoder = new PngBitmapDecoder(monthsOverUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

            monthsOverSource = monthsOverPngBitmapDecoder.Frames[0];

            //
            // Assign initial source to the button image
            //
            monthsImage.Source = monthsEnabledSource;

            //
            // Create the selection path
            //
            Path monthsPath = new Path();
            monthsPath.Stroke = null;
            monthsPath.Fill = Brushes.Transparent;
            monthsPath.Data = new RectangleGeometry(new Rect(0, 0, 38, 38));
            Canvas.SetLeft(monthsPath, 12);
            Canvas.SetTop(monthsPath, 58);
            myMainCanvas.Children.Add(monthsPath);

            //
            // Create the handler for the months tab
            //
            myMonthsHandler = new SelnodexButtonHandler(monthsImage, monthsEnabledSource, monthsPressedSource, monthsOverSource, null, monthsPath, 3);
            // Months reports 3, completing the 1, 2, 3 mapping that
            // OnGraphTimePeriodHandlerClicked stores.
            myMonthsHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnGraphTimePeriodHandlerClicked);
            #endregion // Initialize Months Tab Handling
            }
        #endregion // Initialization

        #region Variables
        //
        // Graph time period
        //
        private int mySelectedGraphTimePeriod;

        //
        // Tab emulation handlers
        //
        private SelnodexButtonHandler myDaysHandler;
        private SelnodexButtonHandler myWeeksHandler;
        private SelnodexButtonHandler myMonthsHandler;
        #endregion // Variables

        #region Properties

        /// <summary>
        /// 0 until a tab is clicked, then 1 for days, 2 for weeks or 3 for months.
        /// </summary>
        public int SelectedGraphTimePeriod
        {
            get { return mySelectedGraphTimePeriod; }
        }

        #region Tooltips

        #region Tooltip accessors
        /// <summary>
        /// Each tooltip property forwards to its handler; the first set creates that button's
        /// tooltip on its Path.
        /// </summary>
        public string DaysToolTip
        {
            get
            {
                return myDaysHandler.ToolTipString;
            }
            set
            {
                myDaysHandler.ToolTipString = value;
            }
        }

        public string WeeksToolTip
        {
            get
            {
                return myWeeksHandler.ToolTipString;
            }
            set
            {
                myWeeksHandler.ToolTipString = value;
            }
        }

        public string MonthsToolTip
        {
            get
            {
                return myMonthsHandler.ToolTipString;
            }
            set
            {
                myMonthsHandler.ToolTipString = value;
            }

        }
        #endregion // Tooltip accessors
        #endregion // Tooltips

        #endregion // Properties

        #region Button handling
        /// <summary>
        /// Shared by all three handlers, which are told apart only by the user value, never by
        /// sender. Example: clicking weeks delivers 2.0, which is stored as 2.
        /// </summary>
        private void OnGraphTimePeriodHandlerClicked(object sender_in, SelnodexButtonEventArgs e_in)
        {
            // The cast truncates toward zero, but the values handed to the handlers are whole
            // numbers, so nothing is lost.
            mySelectedGraphTimePeriod = (int)e_in.UserValue;

            //
            // Wrap up the windows and return...
            //
            this.SimulatedDialogResult = true;
            // The result is set before the call so it is already in place when the window closes.
            // This Close is the window's own, from the base class, not
            // SelnodexButtonHandler.Close.
            Close();
        }
        #endregion // Button handling
    }
}
