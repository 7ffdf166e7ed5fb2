/*
 * Builds a small 112 by 112 window that offers eight image buttons and closes as soon as one is
 * clicked, recording which one. The constructor gives each button a 34 by 34 Image and a
 * transparent Path placed over the same spot on myMainCanvas. It hands both, three PNG sources and
 * a distinct number from 1.0 to 8.0 to a SelnodexButtonHandler. All eight handlers raise Clicked
 * into one method, which stores the number, sets SimulatedDialogResult to true and calls Close.
 * Callers read SelectedWeather after the window closes. myMainCanvas, myBackgroundImage,
 * SimulatedDialogResult and Close are not declared in this class, so they come from
 * SelnodexBaseWindowEdit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

// That's a small edit window to simulate weather

namespace FenviNix
{    
    /// <summary>
    /// Edit simulating weather
    /// </summary>
    public sealed class SpordiaWeatherEdit : SelnodexBaseWindowEdit
    {

        #region Private members

        /// <summary>
        /// Stays at the int default of 0 until a button is clicked, then holds the clicked button's
        /// number, 1 to 8, so 0 means the window closed without a choice.
        /// </summary>
        private int mySelectedWeather;

        /// <summary>
        /// Handler fields are numbered like the grid cells they drive, and each handler is built
        /// with the matching number, so myWeather5Handler carries 5.0.
        /// </summary>
        private SelnodexButtonHandler myWeather1Handler;
        private SelnodexButtonHandler myWeather2Handler;
        private SelnodexButtonHandler myWeather3Handler;
        private SelnodexButtonHandler myWeather4Handler;
        private SelnodexButtonHandler myWeather5Handler;
        private SelnodexButtonHandler myWeather6Handler;
        private SelnodexButtonHandler myWeather7Handler;
        private SelnodexButtonHandler myWeather8Handler;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes an instance of SpordiaWeatherEdit
        /// </summary>
        public SpordiaWeatherEdit()
        {
            // Set up main window
            Width = 112.0;
            // 112 is the 3 by 3 grid plus margins: 5 + 3 × 34 + 5 = 112, leaving a 5 pixel border
            // on every side of the cells.
            Height = 112.0;            

            // Set background
            myBackgroundImage.Width = Width;
            // The background image is sized from the window so that it covers the whole 112 square
            // under the buttons.
            myBackgroundImage.Height = Height;
            // The pack URI names the assembly eFenviNix, not the namespace
            // FenviNix. Every image in this window depends on that assembly name and
            // on the PNGs being compiled into it as resources.
            myBackgroundImage.Source = PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditBackground.png"));


            #region Button 1

            // Button 1 occupies the top-left cell of the grid.
            Image zWeather1Image = new Image();
            zWeather1Image.Width = 34.0;
            zWeather1Image.Height = 34.0;

            // Cell origins along each axis are 5, 39 and 73, each 34 apart, so neighbouring cells
            // touch without overlapping.
            Canvas.SetLeft(zWeather1Image, 5.0);
            Canvas.SetTop(zWeather1Image, 5.0);
            
            myMainCanvas.Children.Add(zWeather1Image);

            // The Path is added to the canvas after the Image, so it lies above the Image and
            // takes the pointer input for that cell.
            Path zWeather1Path = new Path();

            zWeather1Path.Stroke = null;
            // A Transparent brush, unlike a null Fill, still takes part in WPF hit testing, so the
            // whole rectangle responds to the mouse while drawing nothing.
            zWeather1Path.Fill = Brushes.Transparent;
            // The rectangle is in the Path's own coordinates, starting at 0,0, so Canvas.SetLeft
            // and SetTop alone place it; its 34 by 34 size must match the Image.
            zWeather1Path.Data = new RectangleGeometry(new Rect(0.0, 0.0, 34, 34));

            // The Path's position must equal the Image's, or the clickable area and the picture
            // would drift apart.
            Canvas.SetLeft(zWeather1Path, 5.0);
            Canvas.SetTop(zWeather1Path, 5.0);            

            myMainCanvas.Children.Add(zWeather1Path);

            // Arguments go in this order: target Image, enabled, pressed and over sources, null,
            // the hit Path and the button's number. The number 1.0 is what the click method later
            // turns into SelectedWeather 1.
            myWeather1Handler = new SelnodexButtonHandler(zWeather1Image,
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather1Enabled.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather1Pressed.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather1Over.png")),
                                                                    null, zWeather1Path, 1.0);
            // All eight buttons subscribe the same method, which tells them apart only by the
            // number each handler carries.
            myWeather1Handler.Clicked += OnWeatherHandlerClicked;
            // The Image starts out showing the enabled picture; nothing else in this constructor
            // sets a source on it.
            zWeather1Image.Source = myWeather1Handler.EnabledSource;

            #endregion

            #region Button 2

            Image zWeather2Image = new Image();
            zWeather2Image.Width = 34.0;
            zWeather2Image.Height = 34.0;

            // 39 = 5 + 34, so button 2 sits directly right of button 1 in the top row.
            Canvas.SetLeft(zWeather2Image, 39.0);
            Canvas.SetTop(zWeather2Image, 5.0);

            myMainCanvas.Children.Add(zWeather2Image);

            Path zWeather2Path = new Path();

            zWeather2Path.Stroke = null;
            zWeather2Path.Fill = Brushes.Transparent;
            zWeather2Path.Data = new RectangleGeometry(new Rect(0.0, 0.0, 34, 34));

            Canvas.SetLeft(zWeather2Path, 39.0);
            Canvas.SetTop(zWeather2Path, 5.0);

            myMainCanvas.Children.Add(zWeather2Path);

            myWeather2Handler = new SelnodexButtonHandler(zWeather2Image,
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather2Enabled.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather2Pressed.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather2Over.png")),
                                                                    null, zWeather2Path, 2.0);
            myWeather2Handler.Clicked += OnWeatherHandlerClicked;
            zWeather2Image.Source = myWeather2Handler.EnabledSource;

            #endregion

            #region Button 3

            Image zWeather3Image = new Image();
            zWeather3Image.Width = 34.0;
            zWeather3Image.Height = 34.0;

            // 73 = 39 + 34; the cell's right edge at 107 leaves the same 5 pixel margin as on the
            // left.
            Canvas.SetLeft(zWeather3Image, 73.0);
            Canvas.SetTop(zWeather3Image, 5.0);

            myMainCanvas.Children.Add(zWeather3Image);

            Path zWeather3Path = new Path();

            zWeather3Path.Stroke = null;
            zWeather3Path.Fill = Brushes.Transparent;
            zWeather3Path.Data = new RectangleGeometry(new Rect(0.0, 0.0, 34, 34));

            Canvas.SetLeft(zWeather3Path, 73.0);
            Canvas.SetTop(zWeather3Path, 5.0);

            myMainCanvas.Children.Add(zWeather3Path);

            myWeather3Handler = new SelnodexButtonHandler(zWeather3Image,
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather3Enabled.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather3Pressed.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather3Over.png")),
                                                                    null, zWeather3Path, 3.0);
            myWeather3Handler.Clicked += OnWeatherHandlerClicked;
            zWeather3Image.Source = myWeather3Handler.EnabledSource;

            #endregion

            #region Button 4

            Image zWeather4Image = new Image();
            zWeather4Image.Width = 34.0;
            zWeather4Image.Height = 34.0;

            // Button 4 starts the middle row at y = 39, below button 1.
            Canvas.SetLeft(zWeather4Image, 5.0);
            Canvas.SetTop(zWeather4Image, 39.0);

            myMainCanvas.Children.Add(zWeather4Image);

            Path zWeather4Path = new Path();

            zWeather4Path.Stroke = null;
            zWeather4Path.Fill = Brushes.Transparent;
            zWeather4Path.Data = new RectangleGeometry(new Rect(0.0, 0.0, 34, 34));

            Canvas.SetLeft(zWeather4Path, 5.0);
            Canvas.SetTop(zWeather4Path, 39.0);

            myMainCanvas.Children.Add(zWeather4Path);

            myWeather4Handler = new SelnodexButtonHandler(zWeather4Image,
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather4Enabled.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather4Pressed.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather4Over.png")),
                                                                    null, zWeather4Path, 4.0);
            myWeather4Handler.Clicked += OnWeatherHandlerClicked;
            zWeather4Image.Source = myWeather4Handler.EnabledSource;

            #endregion

            #region Button 5

            Image zWeather5Image = new Image();
            zWeather5Image.Width = 34.0;
            zWeather5Image.Height = 34.0;

            // Button 5 takes the right cell of the middle row; the centre cell at 39,39 receives
            // no button, so the middle row holds only numbers 4 and 5.
            Canvas.SetLeft(zWeather5Image, 73.0);
            Canvas.SetTop(zWeather5Image, 39.0);

            myMainCanvas.Children.Add(zWeather5Image);

            Path zWeather5Path = new Path();

            zWeather5Path.Stroke = null;
            zWeather5Path.Fill = Brushes.Transparent;
            zWeather5Path.Data = new RectangleGeometry(new Rect(0.0, 0.0, 34, 34));

            Canvas.SetLeft(zWeather5Path, 73.0);
            Canvas.SetTop(zWeather5Path, 39.0);

            myMainCanvas.Children.Add(zWeather5Path);

            myWeather5Handler = new SelnodexButtonHandler(zWeather5Image,
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather5Enabled.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather5Pressed.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather5Over.png")),
                                                                    null, zWeather5Path, 5.0);
            myWeather5Handler.Clicked += OnWeatherHandlerClicked;
            zWeather5Image.Source = myWeather5Handler.EnabledSource;

            #endregion

            #region Button 6

            Image zWeather6Image = new Image();
            zWeather6Image.Width = 34.0;
            zWeather6Image.Height = 34.0;

            // Button 6 starts the bottom row at y = 73, whose lower edge at 107 again leaves a 5
            // pixel margin.
            Canvas.SetLeft(zWeather6Image, 5.0);
            Canvas.SetTop(zWeather6Image, 73.0);

            myMainCanvas.Children.Add(zWeather6Image);

            Path zWeather6Path = new Path();

            zWeather6Path.Stroke = null;
            zWeather6Path.Fill = Brushes.Transparent;
            zWeather6Path.Data = new RectangleGeometry(new Rect(0.0, 0.0, 34, 34));

            Canvas.SetLeft(zWeather6Path, 5.0);
            Canvas.SetTop(zWeather6Path, 73.0);

            myMainCanvas.Children.Add(zWeather6Path);

            myWeather6Handler = new SelnodexButtonHandler(zWeather6Image,
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather6Enabled.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather6Pressed.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather6Over.png")),
                                                                    null, zWeather6Path, 6.0);
            myWeather6Handler.Clicked += OnWeatherHandlerClicked;
            zWeather6Image.Source = myWeather6Handler.EnabledSource;

            #endregion

            #region Button 7

            Image zWeather7Image = new Image();
            zWeather7Image.Width = 34.0;
            zWeather7Image.Height = 34.0;

            // Button 7 fills the bottom-middle cell, directly below the empty centre.
            Canvas.SetLeft(zWeather7Image, 39.0);
            Canvas.SetTop(zWeather7Image, 73.0);

            myMainCanvas.Children.Add(zWeather7Image);

            Path zWeather7Path = new Path();

            zWeather7Path.Stroke = null;
            zWeather7Path.Fill = Brushes.Transparent;
            zWeather7Path.Data = new RectangleGeometry(new Rect(0.0, 0.0, 34, 34));

            Canvas.SetLeft(zWeather7Path, 39.0);
            Canvas.SetTop(zWeather7Path, 73.0);

            myMainCanvas.Children.Add(zWeather7Path);

            myWeather7Handler = new SelnodexButtonHandler(zWeather7Image,
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather7Enabled.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather7Pressed.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather7Over.png")),
                                                                    null, zWeather7Path, 7.0);
            myWeather7Handler.Clicked += OnWeatherHandlerClicked;
            zWeather7Image.Source = myWeather7Handler.EnabledSource;

            #endregion
            #region Button 8

            Image zWeather8Image = new Image();
            zWeather8Image.Width = 34.0;
            zWeather8Image.Height = 34.0;

            // Button 8 takes the bottom-right cell, the last of the eight.
            Canvas.SetLeft(zWeather8Image, 73.0);
            Canvas.SetTop(zWeather8Image, 73.0);

            myMainCanvas.Children.Add(zWeather8Image);

            Path zWeather8Path = new Path();

            zWeather8Path.Stroke = null;
            zWeather8Path.Fill = Brushes.Transparent;
            zWeather8Path.Data = new RectangleGeometry(new Rect(0.0, 0.0, 34, 34));

            Canvas.SetLeft(zWeather8Path, 73.0);
            Canvas.SetTop(zWeather8Path, 73.0);

            myMainCanvas.Children.Add(zWeather8Path);

            // Button 8's handler carries 8.0, the highest number any button can report.
            myWeather8Handler = new SelnodexButtonHandler(zWeather8Image,
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather8Enabled.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather8Pressed.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/" + "eFenviNix" + ";" + "Component/SpordiaWeatherEditResources/SpordiaWeatherEditWeather8Over.png")),
                                                                    null, zWeather8Path, 8.0);
            // Button 8 subscribes the shared click method like the other seven.
            myWeather8Handler.Clicked += OnWeatherHandlerClicked;
            // As with the other buttons, the enabled picture is shown before any pointer
            // interaction.
            zWeather8Image.Source = myWeather8Handler.EnabledSource;

            #endregion
        }

        #endregion

        #region Private methods

        /// <summary>
        /// PngUriToImageSource
        /// </summary>
        /// <param name="uri_in">Uri</param>
        /// <returns>ImageSource</returns>
        private static ImageSource PngUriToImageSource(Uri uri_in)
        {
            // PreservePixelFormat keeps each PNG's stored pixel format. The method has no
            // try/catch, so an exception from the decoder (for example a resource that cannot be
            // found under the pack URI) leaves the constructor and the window is not created.
            PngBitmapDecoder zDecoder = new PngBitmapDecoder(uri_in, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

            // Only the first frame is returned, which for a single-image PNG is the whole picture.
            return zDecoder.Frames[0];
        }


        /// <summary>
        /// OnWeatherHandlerClicked
        /// </summary>
        /// <param name="sender_in">sender</param>
        /// <param name="e_in">e</param>
        private void OnWeatherHandlerClicked(object sender_in, SelnodexButtonEventArgs e_in)
        {
            // The event's UserValue is cast to int and kept as the selection. Clicking the
            // bottom-left button, whose handler was built with 6.0, stores 6 here.
            mySelectedWeather = (int)e_in.UserValue;
            // The result is set before Close so that anything reacting to the window closing
            // already sees a successful choice.
            SimulatedDialogResult = true;
            // The window closes on the first click, so at most one selection is recorded per
            // window.
            Close();
        }

        #endregion

        #region Public properties
        /// <summary>
        /// SelectedWeather
        /// </summary>
        public int SelectedWeather
        {
            // Read-only: the value changes only through a button click, and it is 0 if the window
            // was closed by other means.
            get
            {
                return mySelectedWeather;
            }
        }
        #endregion
    }
}
