/*
 * Builds a small borderless temperature editor with a slider and a toggle button, letting the user
 * pick either one temperature or a start–end range on a Celsius (unit 0) or Fahrenheit (any other
 * unit) scale. The constructor sizes the window, chooses the slider limits and layout for the unit
 * and mode, and seeds the slider and the cached fields from its arguments before it attaches the
 * slider handlers. From then on, the slider events keep the cached start, end and value fields and
 * the displayed text in step with the slider. The toggle button switches between single and range
 * mode and reshapes the slider. Leaving the window with the mouse closes it and reports through
 * SimulatedDialogResult whether anything changed; callers then read the cached fields through the
 * public properties.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace FenviNix
{
    public sealed class SelnodexTemperatureEdit : SelnodexBaseWindowEdit
    {
        /// <summary>
        /// Set by every slider handler and by the toggle, and handed over as SimulatedDialogResult
        /// when the window closes, so it means "the user touched something" even if the final
        /// values match the starting ones.
        /// </summary>
        private bool myChangedFlag;
        private readonly RadSlider myTemperatureSlider = new RadSlider();
        /// <summary>
        /// Zero selects the Celsius layout and the -30..50 slider limits; any other value selects
        /// the Fahrenheit layout and the -22..122 limits.
        /// </summary>
        private int myTemperatureUnit;
        /// <summary>
        /// True while the slider edits a start–end selection and false while it edits a single
        /// value; it decides which cached fields the text shows and which the caller should read.
        /// </summary>
        private bool mySelectedRange;
        private int mySelectedTemperatureStart;
        private int mySelectedTemperatureEnd;
        private int mySelectedTemperatureValue;
        private TextBlock myTemperatureText;
        private SelnodexButtonHandler myTemperatureHandler;

        /// <summary>
        /// In range mode start_in and end_in become the selection and the value starts at 0; in
        /// single mode start_in becomes the value and end_in is ignored. When set_in is false, the
        /// text shows question marks instead of the numbers, although the slider still takes the
        /// given positions.
        /// </summary>
        public SelnodexTemperatureEdit(int temperatureUnit_in, bool range_in, int start_in, int end_in, bool set_in)
        {
            mySelectedRange = range_in;
            myTemperatureUnit = temperatureUnit_in;

            ImageSource image1 = null;

            if (myTemperatureUnit == 0)
            {
                // The Celsius layout is 16 pixels wider than the Fahrenheit one, and the text,
                // slider and button offsets below differ to match.
                Width = 276;
                Height = 98;
                var image1Uri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTemperatureEditResources/SelnodexTemperatureCelsiusEditBackground.png", UriKind.Absolute);
                var imageDecoder1 = new System.Windows.Media.Imaging.PngBitmapDecoder(image1Uri, System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat, System.Windows.Media.Imaging.BitmapCacheOption.Default);
                image1 = imageDecoder1.Frames[0];
            }
            else
            {
                Width = 260;
                Height = 98;
                var image1Uri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTemperatureEditResources/SelnodexTemperatureFahrenheitEditBackground.png", UriKind.Absolute);
                var imageDecoder1 = new System.Windows.Media.Imaging.PngBitmapDecoder(image1Uri, System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat, System.Windows.Media.Imaging.BitmapCacheOption.Default);
                image1 = imageDecoder1.Frames[0];
            }

            myBackgroundImage.Width = Width;
            myBackgroundImage.Height = Height;
            myBackgroundImage.Source = image1;

            myTemperatureText = new TextBlock();
            if (myTemperatureUnit == 0)
            {
                myTemperatureText.Width = 130;
            }
            else
            {
                myTemperatureText.Width = 136;
            }
            myTemperatureText.Height = 30;
            myTemperatureText.TextAlignment = TextAlignment.Center;
            myTemperatureText.Foreground = Brushes.Blue;
            myTemperatureText.FontSize = 30;
            if (myTemperatureUnit == 0)
            {
                Canvas.SetLeft(myTemperatureText, 73);
            }
            else
            {
                Canvas.SetLeft(myTemperatureText, 62);
            }
            Canvas.SetTop(myTemperatureText, 60);
            myMainCanvas.Children.Add(myTemperatureText);

            // A transparent rectangle over the whole window catches left-button presses and passes
            // them to the drag handler, so the user can move the window by grabbing any empty
            // spot. Controls added after it sit on top and get their own clicks.
            var background = new System.Windows.Shapes.Path();
            background.Stroke = null;
            background.Fill = Brushes.Transparent;
            background.Data = new RectangleGeometry(new Rect(0.0, 0.0, Width, Height));
            myMainCanvas.Children.Add(background);
            background.MouseLeftButtonDown += OnDragMouseLeftButtonDown;

            myTemperatureSlider.Orientation = Orientation.Horizontal;
            myTemperatureSlider.IsSnapToTickEnabled = true;
            myTemperatureSlider.TickPlacement = TickPlacement.None;
            myTemperatureSlider.TickFrequency = 1;
            myTemperatureSlider.Focusable = false;

            // The slider snaps to whole steps of 1, so the (int) casts in the handlers lose
            // nothing.
            if (myTemperatureUnit == 0)
            {
                myTemperatureSlider.Minimum = -30;
                myTemperatureSlider.Maximum = 50;

                if (mySelectedRange)
                {
                    myTemperatureSlider.IsSelectionRangeEnabled = true;
                    // In range mode the slider is 8 pixels wider and starts 4 pixels further left
                    // than in single mode (182 at 47 against 174 at 51). OnTemperatureClicked
                    // repeats the same pairs when it switches mode.
                    myTemperatureSlider.Width = 182;
                    Canvas.SetLeft(myTemperatureSlider, 47);
                    Canvas.SetTop(myTemperatureSlider, 19);
                    myTemperatureSlider.SelectionStart = start_in;
                    myTemperatureSlider.SelectionEnd = end_in;
                    myTemperatureSlider.Value = 0;

                    mySelectedTemperatureStart = start_in;
                    mySelectedTemperatureEnd = end_in;
                    mySelectedTemperatureValue = 0;
                }
                else
                {
                    myTemperatureSlider.IsSelectionRangeEnabled = false;
                    myTemperatureSlider.Width = 174;
                    Canvas.SetLeft(myTemperatureSlider, 51);
                    Canvas.SetTop(myTemperatureSlider, 19);
                    myTemperatureSlider.SelectionStart = 0;
                    myTemperatureSlider.SelectionEnd = 0;
                    myTemperatureSlider.Value = start_in;

                    mySelectedTemperatureStart = 0;
                    mySelectedTemperatureEnd = 0;
                    mySelectedTemperatureValue = start_in;
                }
            }
            else
            {
                myTemperatureSlider.Minimum = -22;
                myTemperatureSlider.Maximum = 122;

                if (mySelectedRange)
                {
                    myTemperatureSlider.IsSelectionRangeEnabled = true;
                    myTemperatureSlider.Width = 166;
                    Canvas.SetLeft(myTemperatureSlider, 47);
                    Canvas.SetTop(myTemperatureSlider, 19);
                    myTemperatureSlider.SelectionStart = start_in;
                    myTemperatureSlider.SelectionEnd = end_in;
                    myTemperatureSlider.Value = 0;

                    mySelectedTemperatureStart = start_in;
                    mySelectedTemperatureEnd = end_in;
                    mySelectedTemperatureValue = 0;
                }
                else
                {
                    myTemperatureSlider.IsSelectionRangeEnabled = false;
                    myTemperatureSlider.Width = 158;
                    Canvas.SetLeft(myTemperatureSlider, 51);
                    Canvas.SetTop(myTemperatureSlider, 19);
                    myTemperatureSlider.SelectionStart = 0;
                    myTemperatureSlider.SelectionEnd = 0;
                    myTemperatureSlider.Value = start_in;

                    mySelectedTemperatureStart = 0;
                    mySelectedTemperatureEnd = 0;
                    mySelectedTemperatureValue = start_in;
                }
            }

            myMainCanvas.Children.Add(myTemperatureSlider);
            // The handlers are attached only after the initial selection and value are set. Those
            // first assignments therefore do not mark the editor as changed or overwrite the
            // cached fields.
            myTemperatureSlider.SelectionStartChanged += myTemperatureSlider_SelectionStartChanged;
            myTemperatureSlider.SelectionEndChanged += myTemperatureSlider_SelectionEndChanged;
            myTemperatureSlider.ValueChanged += myTemperatureSlider_ValueChanged;

            if (mySelectedRange)
            {
                if (set_in)
                {
                    // Range text takes the form "start ~ end", for example "5 ~ 20", formatted
                    // with the invariant culture so the minus sign and digits do not depend on the
                    // user's locale.
                    myTemperatureText.Text = mySelectedTemperatureStart.ToString(CultureInfo.InvariantCulture) + " ~ " + mySelectedTemperatureEnd.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    myTemperatureText.Text = "??? ~ ???";
                }
            }
            else
            {
                if (set_in)
                {
                    myTemperatureText.Text = mySelectedTemperatureValue.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    myTemperatureText.Text = "???";
                }
            }

            var image = new Image();
            image.Width = 37;
            image.Height = 34;
            if (myTemperatureUnit == 0)
            {
                Canvas.SetLeft(image, 36);
            }
            else
            {
                Canvas.SetLeft(image, 25);
            }
            Canvas.SetTop(image, 60);
            myMainCanvas.Children.Add(image);

            // Loads three images for the range mode and three for the single mode. The first set
            // goes to the handler's main sources and the second set to its "2" sources.
            ImageSource image2 = null;
            var image2Uri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTemperatureEditResources/SelnodexTemperatureRangeEnabled.png", UriKind.Absolute);
            var imageDecoder2 = new System.Windows.Media.Imaging.PngBitmapDecoder(image2Uri, System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat, System.Windows.Media.Imaging.BitmapCacheOption.Default);
            image2 = imageDecoder2.Frames[0];
            ImageSource image3 = null;
            var image3Uri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTemperatureEditResources/SelnodexTemperatureRangePressed.png", UriKind.Absolute);
            var imageDecoder3 = new System.Windows.Media.Imaging.PngBitmapDecoder(image3Uri, System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat, System.Windows.Media.Imaging.BitmapCacheOption.Default);
            image3 = imageDecoder3.Frames[0];
            ImageSource image4 = null;
            var image4Uri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTemperatureEditResources/SelnodexTemperatureRangeOver.png", UriKind.Absolute);
            var imageDecoder4 = new System.Windows.Media.Imaging.PngBitmapDecoder(image4Uri, System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat, System.Windows.Media.Imaging.BitmapCacheOption.Default);
            image4 = imageDecoder4.Frames[0];

            ImageSource image5 = null;
            var image5Uri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTemperatureEditResources/SelnodexTemperatureSingleEnabled.png", UriKind.Absolute);
            var imageDecoder5 = new System.Windows.Media.Imaging.PngBitmapDecoder(image5Uri, System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat, System.Windows.Media.Imaging.BitmapCacheOption.Default);
            image5 = imageDecoder5.Frames[0];
            ImageSource image6 = null;
            var image6Uri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTemperatureEditResources/SelnodexTemperatureSinglePressed.png", UriKind.Absolute);
            var imageDecoder6 = new System.Windows.Media.Imaging.PngBitmapDecoder(image6Uri, System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat, System.Windows.Media.Imaging.BitmapCacheOption.Default);
            image6 = imageDecoder6.Frames[0];
            ImageSource image7 = null;
            var image7Uri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTemperatureEditResources/SelnodexTemperatureSingleOver.png", UriKind.Absolute);
            var imageDecoder7 = new System.Windows.Media.Imaging.PngBitmapDecoder(image7Uri, System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat, System.Windows.Media.Imaging.BitmapCacheOption.Default);
            image7 = imageDecoder7.Frames[0];

            if (mySelectedRange)
            {
                image.Source = image2;
            }
            else
            {
                image.Source = image5;
            }

            // A transparent rectangle the same size and position as the button image is added
            // after the drag background. It serves as the button's hit area, so clicks here do not
            // start a drag.
            var tempControl = new System.Windows.Shapes.Path();
            tempControl.Stroke = null;
            tempControl.Fill = Brushes.Transparent;
            tempControl.Data = new RectangleGeometry(new Rect(0.0, 0.0, 37, 34));
            if (myTemperatureUnit == 0)
            {
                Canvas.SetLeft(tempControl, 36);
            }
            else
            {
                Canvas.SetLeft(tempControl, 25);
            }
            Canvas.SetTop(tempControl, 60);
            myMainCanvas.Children.Add(tempControl);

            myTemperatureHandler = new SelnodexButtonHandler(image, image2, image3, image4, null, tempControl, 0);
            myTemperatureHandler.EnabledSource2 = image5;
            myTemperatureHandler.PressedSource2 = image6;
            myTemperatureHandler.OverSource2 = image7;
            myTemperatureHandler.Clicked += OnTemperatureClicked;

            // ButtonState 1 goes with range mode and 2 with single mode, here and in
            // OnTemperatureClicked.
            if (mySelectedRange)
            {
                myTemperatureHandler.ButtonState = 1;
            }
            else
            {
                myTemperatureHandler.ButtonState = 2;
            }
        }

        /// <summary>
        /// IgnoreMouseLeave is set before the base handler runs. The result is then copied from
        /// myChangedFlag and the window closes, so moving the pointer out is how the editor is
        /// committed.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            IgnoreMouseLeave = true;
            base.OnMouseLeave(e);
            SimulatedDialogResult = myChangedFlag;
            Close();
        }

        /// <summary>
        /// Toggles between range and single mode and counts as a change even if no value moves.
        /// Each branch sets mySelectedRange before it touches the slider, so the slider events
        /// fired along the way already update the text for the new mode.
        /// </summary>
        private void OnTemperatureClicked(object sender, EventArgs e)
        {
            myChangedFlag = true;

            if (mySelectedRange)
            {
                mySelectedRange = false;
                myTemperatureSlider.IsSelectionRangeEnabled = false;
                // The single value becomes the midpoint of the range, truncated toward zero. For
                // example, 10 and 25 give 17.5, which becomes 17, and -5 and 2 give -1.5, which
                // becomes -1. If this changes Value, the ValueChanged handler refreshes
                // mySelectedTemperatureValue before the next lines read it.
                myTemperatureSlider.Value = (int)((myTemperatureSlider.SelectionStart + myTemperatureSlider.SelectionEnd) / 2.0);
                myTemperatureHandler.ButtonState = 2;
                myTemperatureText.Text = mySelectedTemperatureValue.ToString(CultureInfo.InvariantCulture);

                if (myTemperatureUnit == 0)
                {
                    myTemperatureSlider.Width = 174;
                    Canvas.SetLeft(myTemperatureSlider, 51);
                }
                else
                {
                    myTemperatureSlider.Width = 158;
                    Canvas.SetLeft(myTemperatureSlider, 51);
                }
            }
            else
            {
                mySelectedRange = true;
                myTemperatureSlider.IsSelectionRangeEnabled = true;

                // Both ends collapse onto the current value. The end that must move toward the
                // value is assigned first, so start never exceeds end between the two assignments.
                // For example, with value 20 and a selection of 0..0, end goes to 20 first and
                // then start goes to 20.
                if (myTemperatureSlider.SelectionEnd < myTemperatureSlider.Value)
                {
                    myTemperatureSlider.SelectionEnd = myTemperatureSlider.Value;
                    myTemperatureSlider.SelectionStart = myTemperatureSlider.Value;
                }
                else
                {
                    myTemperatureSlider.SelectionStart = myTemperatureSlider.Value;
                    myTemperatureSlider.SelectionEnd = myTemperatureSlider.Value;
                }

                myTemperatureHandler.ButtonState = 1;
                // By now the SelectionStartChanged and SelectionEndChanged handlers have copied
                // the new ends into the cached fields, if they changed, so this text matches the
                // slider.
                myTemperatureText.Text = mySelectedTemperatureStart.ToString(CultureInfo.InvariantCulture) + " ~ " + mySelectedTemperatureEnd.ToString(CultureInfo.InvariantCulture);

                if (myTemperatureUnit == 0)
                {
                    myTemperatureSlider.Width = 182;
                    Canvas.SetLeft(myTemperatureSlider, 47);
                }
                else
                {
                    myTemperatureSlider.Width = 166;
                    Canvas.SetLeft(myTemperatureSlider, 47);
                }
            }
        }

        /// <summary>
        /// Caches the value in both modes, but shows it only in single mode. In range mode the
        /// value stays hidden and is used only as the midpoint source when switching back.
        /// </summary>
        private void myTemperatureSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            myChangedFlag = true;
            mySelectedTemperatureValue = (int)myTemperatureSlider.Value;
            if (mySelectedRange == false)
            {
                myTemperatureText.Text = mySelectedTemperatureValue.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Caches the end in both modes and redraws "start ~ end" only in range mode. The start
        /// shown is whatever the start handler last cached.
        /// </summary>
        private void myTemperatureSlider_SelectionEndChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            myChangedFlag = true;
            mySelectedTemperatureEnd = (int)myTemperatureSlider.SelectionEnd;

            if (mySelectedRange)
            {
                myTemperatureText.Text = mySelectedTemperatureStart.ToString(CultureInfo.InvariantCulture) + " ~ " + mySelectedTemperatureEnd.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The mirror of the end handler: it caches the start and redraws the range text only in
        /// range mode.
        /// </summary>
        private void myTemperatureSlider_SelectionStartChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            myChangedFlag = true;
            mySelectedTemperatureStart = (int)myTemperatureSlider.SelectionStart;

            if (mySelectedRange)
            {
                myTemperatureText.Text = mySelectedTemperatureStart.ToString(CultureInfo.InvariantCulture) + " ~ " + mySelectedTemperatureEnd.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Tells the caller which results apply: the start and end pair when true, or
        /// SelectedTemperatureValue when false.
        /// </summary>
        public bool SelectedRange
        {
            get { return mySelectedRange; }
        }

        /// <summary>
        /// Returns the start last reported by the slider. This is 0 if the editor opened in single
        /// mode and never switched.
        /// </summary>
        public int SelectedTemperatureStart
        {
            get { return mySelectedTemperatureStart; }
        }

        public int SelectedTemperatureEnd
        {
            get { return mySelectedTemperatureEnd; }
        }

        /// <summary>
        /// Returns the single value last reported by the slider. This is 0 if the editor opened in
        /// range mode and never switched.
        /// </summary>
        public int SelectedTemperatureValue
        {
            get { return mySelectedTemperatureValue; }
        }

        public int TemperatureUnit
        {
            get { return myTemperatureUnit; }
        }

        /// <summary>
        /// Passes straight through to the button handler, so it needs the handler the constructor
        /// creates.
        /// </summary>
        public string TemperatureSwitchToolTip
        {
            get { return myTemperatureHandler.ToolTipString; }
            set { myTemperatureHandler.ToolTipString = value; }
        }
    }
}
