/*
 * Defines a sport-type enum, a small window for picking one of eight feelings, and the contract
 * for image-based buttons. SelnodexFeelingEdit builds everything in its constructor: a background
 * image sized to a 118 by 118 window, then eight 36-pixel cells in a 3 by 3 grid whose center cell
 * is left empty. Each cell pairs an Image with a transparent hit rectangle. Both go to a
 * SelnodexButtonHandler together with three decoded PNG state images and a number from 1 to 8. A
 * click on any handler lands in OnFeelingHandlerClicked, which stores the carried value, sets the
 * simulated dialog result to true and closes the window, after which SelectedFeeling holds the
 * choice.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;


using Telerik.Windows.Controls;

namespace FenviNix
{
    /// <summary>
    /// Members take values from 0 in declaration order, so RoadCycling is 0 and IndoorRotoped is 5;
    /// inserting or reordering members shifts the numeric value of every member after the change.
    /// </summary>
    public enum SelnodexSportType
    {
        RoadCycling,
        MountainBikeCycling,
        Running,
        Swimming,
        CrossCountrySkiing,
        IndoorRotoped,
        /// <summary>
        /// Unknown is last, so it has the highest value and is not the default.
        /// default(SelnodexSportType) is RoadCycling.
        /// </summary>
        Unknown
    }

    /// <summary>
    /// Relies on its base class for myBackgroundImage, myMainCanvas, SimulatedDialogResult and
    /// Close; the constructor sizes the window and fills the canvas, and a single button click ends
    /// the instance's work.
    /// </summary>
    public sealed class SelnodexFeelingEdit : SelnodexBaseWindowEdit
    {
        /// <summary>
        /// Stays 0 until a button is clicked, so a window closed any other way reports
        /// SelectedFeeling 0, outside the 1 to 8 range handed to the handlers.
        /// </summary>
        private int mySelectedFeeling;

        /// <summary>
        /// The eight handlers are held in fields for the window's lifetime; each is subscribed to
        /// OnFeelingHandlerClicked, so all eight share one outcome path and differ only in the
        /// number they carry.
        /// </summary>
        private SelnodexButtonHandler myFeeling1Handler;
        private SelnodexButtonHandler myFeeling2Handler;
        private SelnodexButtonHandler myFeeling3Handler;
        private SelnodexButtonHandler myFeeling4Handler;
        private SelnodexButtonHandler myFeeling5Handler;
        private SelnodexButtonHandler myFeeling6Handler;
        private SelnodexButtonHandler myFeeling7Handler;
        private SelnodexButtonHandler myFeeling8Handler;

        /* Constructor */
        public SelnodexFeelingEdit()
        {
            // Three 36-pixel cells plus a 5-pixel margin on each side: 5 + 108 + 5 = 118 in both
            // directions, so the grid is square.
            this.Width = 5.0 + 36.0 + 36.0 + 36.0 + 5.0;
            this.Height = 5.0 + 36.0 + 36.0 + 36.0 + 5.0;

            // The background covers the whole window, so it is sized from Width and Height only
            // after those are set above.
            this.myBackgroundImage.Width = this.Width;
            this.myBackgroundImage.Height = this.Height;
            // These pack URIs resolve into the eFenviNix assembly. A missing or renamed resource
            // throws here, and the window cannot be built.
            this.myBackgroundImage.Source = SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeelingEditBackground.png"));

            /* Create the feeling 1 button and add it to the canvas */
            System.Windows.Controls.Image theButtonImage1 = new System.Windows.Controls.Image();
            // Every cell is 36 by 36, the same step used in all the Canvas offsets below.
            theButtonImage1.Width = 36.0;
            theButtonImage1.Height = 36.0;
            // Cell positions are 5 plus a multiple of 36; this first button sits at (5, 5), the
            // top-left cell.
            System.Windows.Controls.Canvas.SetLeft(theButtonImage1, 5.0);
            System.Windows.Controls.Canvas.SetTop(theButtonImage1, 5.0);
            // The image is added before its hit rectangle, so the rectangle, added later, is drawn
            // above it and receives the mouse first.
            this.myMainCanvas.Children.Add(theButtonImage1);

            // Invisible overlay with the same bounds as the image; it is handed to the handler as
            // the button's active area.
            System.Windows.Shapes.Path theButtonActivePath1 = new System.Windows.Shapes.Path();
            theButtonActivePath1.Stroke = null;
            // A Transparent brush, unlike a null fill, keeps the rectangle hit-testable in WPF, so
            // it takes mouse input while showing nothing.
            theButtonActivePath1.Fill = System.Windows.Media.Brushes.Transparent;
            // The geometry is local to the path and starts at 0,0; Canvas.SetLeft and SetTop below
            // move it onto the same cell as the image.
            theButtonActivePath1.Data = new RectangleGeometry(new Rect(0.0, 0.0, 36.0, 36.0));
            System.Windows.Controls.Canvas.SetLeft(theButtonActivePath1, 5.0);
            System.Windows.Controls.Canvas.SetTop(theButtonActivePath1, 5.0);
            this.myMainCanvas.Children.Add(theButtonActivePath1);

            // Arguments are the image, its enabled, pressed and over PNGs, null for the fourth
            // image argument, the overlay path and the number 1.0 that identifies this feeling.
            this.myFeeling1Handler = new SelnodexButtonHandler(theButtonImage1, SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling1Enabled.png")),
                                                                               SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling1Pressed.png")),
                                                                               SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling1Over.png")),
                                                                               null,
                                                                               theButtonActivePath1, 1.0);
            // Subscribed inside the constructor, before the window can be shown, so the first
            // click already routes to OnFeelingHandlerClicked.
            this.myFeeling1Handler.Clicked += new EventHandler<SelnodexButtonEventArgs>(this.OnFeelingHandlerClicked);
            // The image has no source until this line gives it the enabled picture, read back from
            // the handler that decoded it.
            theButtonImage1.Source = this.myFeeling1Handler.EnabledSource;

            /* Create the feeling 2 button and add it to the canvas */
            System.Windows.Controls.Image theButtonImage2 = new System.Windows.Controls.Image();
            theButtonImage2.Width = 36.0;
            theButtonImage2.Height = 36.0;
            // Second cell of the top row: left 5 + 36 = 41, top 5.
            System.Windows.Controls.Canvas.SetLeft(theButtonImage2, 5.0 + 36.0);
            System.Windows.Controls.Canvas.SetTop(theButtonImage2, 5.0);
            this.myMainCanvas.Children.Add(theButtonImage2);

            System.Windows.Shapes.Path theButtonActivePath2 = new System.Windows.Shapes.Path();
            theButtonActivePath2.Stroke = null;
            theButtonActivePath2.Fill = System.Windows.Media.Brushes.Transparent;
            theButtonActivePath2.Data = new RectangleGeometry(new Rect(0.0, 0.0, 36.0, 36.0));
            System.Windows.Controls.Canvas.SetLeft(theButtonActivePath2, 5.0 + 36.0);
            System.Windows.Controls.Canvas.SetTop(theButtonActivePath2, 5.0);
            this.myMainCanvas.Children.Add(theButtonActivePath2);

            // Same pattern as feeling 1, carrying 2.0.
            this.myFeeling2Handler = new SelnodexButtonHandler(theButtonImage2, SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling2Enabled.png")),
                                                                               SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling2Pressed.png")),
                                                                               SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling2Over.png")),
                                                                               null,
                                                                               theButtonActivePath2, 2.0);
            this.myFeeling2Handler.Clicked += new EventHandler<SelnodexButtonEventArgs>(this.OnFeelingHandlerClicked);
            theButtonImage2.Source = this.myFeeling2Handler.EnabledSource;

            /* Create the feeling 3 button and add it to the canvas */
            System.Windows.Controls.Image theButtonImage3 = new System.Windows.Controls.Image();
            theButtonImage3.Width = 36.0;
            theButtonImage3.Height = 36.0;
            // Top-right cell: left 5 + 36 + 36 = 77, top 5.
            System.Windows.Controls.Canvas.SetLeft(theButtonImage3, 5.0 + 36.0 + 36.0);
            System.Windows.Controls.Canvas.SetTop(theButtonImage3, 5.0);
            this.myMainCanvas.Children.Add(theButtonImage3);

            System.Windows.Shapes.Path theButtonActivePath3 = new System.Windows.Shapes.Path();
            theButtonActivePath3.Stroke = null;
            theButtonActivePath3.Fill = System.Windows.Media.Brushes.Transparent;
            theButtonActivePath3.Data = new RectangleGeometry(new Rect(0.0, 0.0, 36.0, 36.0));
            System.Windows.Controls.Canvas.SetLeft(theButtonActivePath3, 5.0 + 36.0 + 36.0);
            System.Windows.Controls.Canvas.SetTop(theButtonActivePath3, 5.0);
            this.myMainCanvas.Children.Add(theButtonActivePath3);

            this.myFeeling3Handler = new SelnodexButtonHandler(theButtonImage3, SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling3Enabled.png")),
                                                                               SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling3Pressed.png")),
                                                                               SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling3Over.png")),
                                                                               null,
                                                                               theButtonActivePath3, 3.0);
            this.myFeeling3Handler.Clicked += new EventHandler<SelnodexButtonEventArgs>(this.OnFeelingHandlerClicked);
            theButtonImage3.Source = this.myFeeling3Handler.EnabledSource;

            /* Create the feeling 4 button and add it to the canvas */
            System.Windows.Controls.Image theButtonImage4 = new System.Windows.Controls.Image();
            theButtonImage4.Width = 36.0;
            theButtonImage4.Height = 36.0;
            // Feeling 4 starts the middle row at (5, 41); nothing is placed at (41, 41), so the
            // center cell shows only the background.
            System.Windows.Controls.Canvas.SetLeft(theButtonImage4, 5.0);
            System.Windows.Controls.Canvas.SetTop(theButtonImage4, 5.0 + 36.0);
            this.myMainCanvas.Children.Add(theButtonImage4);

            System.Windows.Shapes.Path theButtonActivePath4 = new System.Windows.Shapes.Path();
            theButtonActivePath4.Stroke = null;
            theButtonActivePath4.Fill = System.Windows.Media.Brushes.Transparent;
            theButtonActivePath4.Data = new RectangleGeometry(new Rect(0.0, 0.0, 36.0, 36.0));
            System.Windows.Controls.Canvas.SetLeft(theButtonActivePath4, 5.0);
            System.Windows.Controls.Canvas.SetTop(theButtonActivePath4, 5.0 + 36.0);
            this.myMainCanvas.Children.Add(theButtonActivePath4);

            this.myFeeling4Handler = new SelnodexButtonHandler(theButtonImage4, SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling4Enabled.png")),
                                                                               SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling4Pressed.png")),
                                                                               SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling4Over.png")),
                                                                               null,
                                                                               theButtonActivePath4, 4.0);
            this.myFeeling4Handler.Clicked += new EventHandler<SelnodexButtonEventArgs>(this.OnFeelingHandlerClicked);
            theButtonImage4.Source = this.myFeeling4Handler.EnabledSource;

            /* Create the feeling 5 button and add it to the canvas */
            System.Windows.Controls.Image theButtonImage5 = new System.Windows.Controls.Image();
            theButtonImage5.Width = 36.0;
            theButtonImage5.Height = 36.0;
            // Feeling 5 takes the right end of the middle row at (77, 41), skipping the center, so
            // numbering runs row by row around the empty middle.
            System.Windows.Controls.Canvas.SetLeft(theButtonImage5, 5.0 + 36.0 + 36.0);
            System.Windows.Controls.Canvas.SetTop(theButtonImage5, 5.0 + 36.0);
            this.myMainCanvas.Children.Add(theButtonImage5);

            System.Windows.Shapes.Path theButtonActivePath5 = new System.Windows.Shapes.Path();
            theButtonActivePath5.Stroke = null;
            theButtonActivePath5.Fill = System.Windows.Media.Brushes.Transparent;
            theButtonActivePath5.Data = new RectangleGeometry(new Rect(0.0, 0.0, 36.0, 36.0));
            System.Windows.Controls.Canvas.SetLeft(theButtonActivePath5, 5.0 + 36.0 + 36.0);
            System.Windows.Controls.Canvas.SetTop(theButtonActivePath5, 5.0 + 36.0);
            this.myMainCanvas.Children.Add(theButtonActivePath5);

            this.myFeeling5Handler = new SelnodexButtonHandler(theButtonImage5, SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling5Enabled.png")),
                                                                               SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling5Pressed.png")),
                                                                               SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling5Over.png")),
                                                                               null,
                                                                               theButtonActivePath5, 5.0);
            this.myFeeling5Handler.Clicked += new EventHandler<SelnodexButtonEventArgs>(this.OnFeelingHandlerClicked);
            theButtonImage5.Source = this.myFeeling5Handler.EnabledSource;

            /* Create the feeling 6 button and add it to the canvas */
            System.Windows.Controls.Image theButtonImage6 = new System.Windows.Controls.Image();
            theButtonImage6.Width = 36.0;
            theButtonImage6.Height = 36.0;
            // The bottom row begins at top 5 + 72 = 77; feelings 6, 7 and 8 fill it from left to
            // right.
            System.Windows.Controls.Canvas.SetLeft(theButtonImage6, 5.0);
            System.Windows.Controls.Canvas.SetTop(theButtonImage6, 5.0 + 36.0 + 36.0);
            this.myMainCanvas.Children.Add(theButtonImage6);

            System.Windows.Shapes.Path theButtonActivePath6 = new System.Windows.Shapes.Path();
            theButtonActivePath6.Stroke = null;
            theButtonActivePath6.Fill = System.Windows.Media.Brushes.Transparent;
            theButtonActivePath6.Data = new RectangleGeometry(new Rect(0.0, 0.0, 36.0, 36.0));
            System.Windows.Controls.Canvas.SetLeft(theButtonActivePath6, 5.0);
            System.Windows.Controls.Canvas.SetTop(theButtonActivePath6, 5.0 + 36.0 + 36.0);
            this.myMainCanvas.Children.Add(theButtonActivePath6);

            this.myFeeling6Handler = new SelnodexButtonHandler(theButtonImage6, SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling6Enabled.png")),
                                                                               SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling6Pressed.png")),
                                                                               SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling6Over.png")),
                                                                               null,
                                                                               theButtonActivePath6, 6.0);
            this.myFeeling6Handler.Clicked += new EventHandler<SelnodexButtonEventArgs>(this.OnFeelingHandlerClicked);
            theButtonImage6.Source = this.myFeeling6Handler.EnabledSource;

            /* Create the feeling 7 button and add it to the canvas */
            System.Windows.Controls.Image theButtonImage7 = new System.Windows.Controls.Image();
            theButtonImage7.Width = 36.0;
            theButtonImage7.Height = 36.0;
            // Bottom-center cell at (41, 77).
            System.Windows.Controls.Canvas.SetLeft(theButtonImage7, 5.0 + 36.0);
            System.Windows.Controls.Canvas.SetTop(theButtonImage7, 5.0 + 36.0 + 36.0);
            this.myMainCanvas.Children.Add(theButtonImage7);

            System.Windows.Shapes.Path theButtonActivePath7 = new System.Windows.Shapes.Path();
            theButtonActivePath7.Stroke = null;
            theButtonActivePath7.Fill = System.Windows.Media.Brushes.Transparent;
            theButtonActivePath7.Data = new RectangleGeometry(new Rect(0.0, 0.0, 36.0, 36.0));
            System.Windows.Controls.Canvas.SetLeft(theButtonActivePath7, 5.0 + 36.0);
            System.Windows.Controls.Canvas.SetTop(theButtonActivePath7, 5.0 + 36.0 + 36.0);
            this.myMainCanvas.Children.Add(theButtonActivePath7);

            this.myFeeling7Handler = new SelnodexButtonHandler(theButtonImage7, SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling7Enabled.png")),
                                                                               SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling7Pressed.png")),
                                                                               SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling7Over.png")),
                                                                               null,
                                                                               theButtonActivePath7, 7.0);
            this.myFeeling7Handler.Clicked += new EventHandler<SelnodexButtonEventArgs>(this.OnFeelingHandlerClicked);
            theButtonImage7.Source = this.myFeeling7Handler.EnabledSource;

            /* Create the feeling 8 button and add it to the canvas */
            System.Windows.Controls.Image theButtonImage8 = new System.Windows.Controls.Image();
            theButtonImage8.Width = 36.0;
            theButtonImage8.Height = 36.0;
            // Last cell, bottom-right at (77, 77); its right and bottom edges reach 113, leaving
            // the 5-pixel margin up to 118.
            System.Windows.Controls.Canvas.SetLeft(theButtonImage8, 5.0 + 36.0 + 36.0);
            System.Windows.Controls.Canvas.SetTop(theButtonImage8, 5.0 + 36.0 + 36.0);
            this.myMainCanvas.Children.Add(theButtonImage8);

            System.Windows.Shapes.Path theButtonActivePath8 = new System.Windows.Shapes.Path();
            theButtonActivePath8.Stroke = null;
            theButtonActivePath8.Fill = System.Windows.Media.Brushes.Transparent;
            theButtonActivePath8.Data = new RectangleGeometry(new Rect(0.0, 0.0, 36.0, 36.0));
            System.Windows.Controls.Canvas.SetLeft(theButtonActivePath8, 5.0 + 36.0 + 36.0);
            System.Windows.Controls.Canvas.SetTop(theButtonActivePath8, 5.0 + 36.0 + 36.0);
            this.myMainCanvas.Children.Add(theButtonActivePath8);

            this.myFeeling8Handler = new SelnodexButtonHandler(theButtonImage8, SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling8Enabled.png")),
                                                                               SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling8Pressed.png")),
                                                                               SelnodexFeelingEdit.PngUriToImageSource(new Uri("pack://application:,,,/eFenviNix;Component/SelnodexFeelingEditResources/SelnodexFeeling8Over.png")),
                                                                               null,
                                                                               theButtonActivePath8, 8.0);
            // Last subscription; after this line all eight buttons lead to the same close path.
            this.myFeeling8Handler.Clicked += new EventHandler<SelnodexButtonEventArgs>(this.OnFeelingHandlerClicked);
            theButtonImage8.Source = this.myFeeling8Handler.EnabledSource;
        }

        /* Returns an image source for an image from an uri */
        private static ImageSource PngUriToImageSource(Uri uri_in)
        {
            // PreservePixelFormat keeps the PNG's stored pixel format instead of converting it,
            // and BitmapCacheOption.Default leaves caching to the decoder.
            PngBitmapDecoder thePngDecoder = new PngBitmapDecoder(uri_in, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            // A PNG decodes to a single frame, so frame 0 is the whole image, returned as an
            // ImageSource.
            return thePngDecoder.Frames[0];
        }

        private void OnFeelingHandlerClicked(object sender_in, SelnodexButtonEventArgs e_in)
        {
            // Stored before Close, so SelectedFeeling is already set when any code reacting to the
            // close runs; if UserValue carries the number the handler was built with, the button
            // built with 4.0 yields 4.
            this.mySelectedFeeling = (int)e_in.UserValue;
            // Marks the pick as accepted, in the manner of a dialog result, so a caller can tell a
            // click on a feeling from a close made any other way.
            this.SimulatedDialogResult = true;
            // Every click closes the window, so each instance records exactly one choice.
            this.Close();
        }

        /* Public properties */
        public int SelectedFeeling { get { return this.mySelectedFeeling; } }
    }

    /// <summary>
    /// Contract for an image-based button. Each visual state has its own image source, and Clicked
    /// reports a press through SelnodexButtonEventArgs.
    /// </summary>
    public interface ISelnodexButtonHandler
    {
        /* Methods */
        void Close();

        /* Properties */
        System.Windows.Media.ImageSource EnabledSource { get; set; }
        /// <summary>
        /// Pressed, over and disabled sources complete the four-state set begun by EnabledSource.
        /// </summary>
        System.Windows.Media.ImageSource PressedSource { get; set; }
        System.Windows.Media.ImageSource OverSource { get; set; }
        System.Windows.Media.ImageSource DisabledSource { get; set; }
        /// <summary>
        /// A second four-state set, named with a 2 suffix, parallel to the first.
        /// </summary>
        System.Windows.Media.ImageSource EnabledSource2 { get; set; }
        System.Windows.Media.ImageSource PressedSource2 { get; set; }
        System.Windows.Media.ImageSource OverSource2 { get; set; }
        System.Windows.Media.ImageSource DisabledSource2 { get; set; }
        /// <summary>
        /// Four more state sources for the Friend image, used together with FriendButtonImage
        /// below.
        /// </summary>
        System.Windows.Media.ImageSource FriendEnabledSource { get; set; }
        System.Windows.Media.ImageSource FriendPressedSource { get; set; }
        System.Windows.Media.ImageSource FriendOverSource { get; set; }
        System.Windows.Media.ImageSource FriendDisabledSource { get; set; }
        /// <summary>
        /// Get-only, so the main image and its active path are fixed once the handler exists, while
        /// FriendButtonImage is settable and can be attached later.
        /// </summary>
        System.Windows.Controls.Image ButtonImage { get; }
        System.Windows.Controls.Image FriendButtonImage { get; set; }
        System.Windows.Shapes.Path ButtonActivePath { get; }
        /// <summary>
        /// Read-only to callers, so only the implementation decides whether the button is held
        /// down.
        /// </summary>
        Boolean IsButtonDown { get; }
        Boolean Enabled { get; set; }
        String ToolTipString { get; set; }
        Double ButtonState { get; set; }

        /* Event */
        event EventHandler<SelnodexButtonEventArgs> Clicked;
    }
}
