/*
 * Provides a small window for choosing a heart rate on a 30 to 230 slider, either as one value or
 * as a start~end range, with a toggle button to switch modes and a large number readout. The
 * constructor builds everything onto the inherited canvas: background, two looping sprite
 * animations, a transparent drag surface, the slider, and a bottom strip holding the toggle, text
 * and BPM label. Slider events copy whole-number results into private fields and refresh the text.
 * Toggle clicks rewrite the slider mode, its width and position, and the button hit area. The
 * animation timer runs only between OnOpened and OnClosed. Moving the mouse out of the window
 * closes it and sets SimulatedDialogResult to whether anything changed; callers then read the
 * getters.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Globalization;
using Telerik.Windows.Controls;

namespace FenviNix
{
    /// <summary>
    /// Implements a special HeartRate Edit Control for SelnodexTraining.
    /// </summary>
    public sealed class SelnodexHeartRateEdit : SelnodexBaseWindowEdit
    {
        /// <summary>
        /// Set to true by every slider event and every toggle click, and never cleared;
        /// OnMouseLeave passes it out as SimulatedDialogResult.
        /// </summary>
        private bool myChangedFlag = false;
        /// <summary>
        /// Current mode: true means range, false means single value. It starts from range_in, is
        /// flipped by OnHeartRateClicked, and decides which text format the slider handlers write.
        /// </summary>
        private bool mySelectedRange = false;

        /// <summary>
        /// Start and end are kept for range mode and the value for single mode, but each handler
        /// updates its field in either mode, so the inactive fields also hold the last slider
        /// state.
        /// </summary>
        private int mySelectedHeartRateStart = 0;
        private int mySelectedHeartRateEnd = 0;
        private int mySelectedHeartRateValue = 0;

        private Image mySleepImage;
        private Image myRotopedImage;
        /// <summary>
        /// The rotoped counter cycles 0 to 3 on every tick; the sleep counter counts ticks from 0
        /// to 20 and switches frames only at fixed counts.
        /// </summary>
        private int myAnimationSleepCounter = 0;
        private int myAnimationRotopedCounter = 0;

        private List<ImageSource> mySleepImageSources = new List<ImageSource>();
        private List<ImageSource> myRotopedImageSources = new List<ImageSource>();

        private TextBlock myHeartRateText;

        /// <summary>
        /// Ticks every 100 ms once started in OnOpened; OnClosed stops it.
        /// </summary>
        private DispatcherTimer myAnimationTimer = new DispatcherTimer();

        private RadSlider myHeartRateSlider = new RadSlider();
        private SelnodexButtonHandler myHeartRateHandler;

        /// <summary>
        /// Constructor, builds the GUI.
        /// </summary>
        /// <param name="range_in">Should be range editable?</param>
        /// <param name="start_in">Predefined lower bound.</param>
        /// <param name="end_in">Predefined upper bound.</param>
        /// <param name="set_in">Was the HeartRate set?</param>
        public SelnodexHeartRateEdit(bool range_in, int start_in, int end_in, bool set_in) : base()
        {
            // Intialise edit.
            this.mySelectedRange = range_in;

            // The background image and the full-window drag path are both sized from these two
            // values.
            this.Width = 356;
            this.Height = 98;

            // Background.
            ImageSource source = null;
            // Decodes the first frame of an embedded PNG; the same pattern loads every image
            // below.
            Uri uri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexHeartRateEditResources/SelnodexHeartRateEditBackground.png");
            PngBitmapDecoder decoder = new PngBitmapDecoder(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            source = decoder.Frames[0];

            myBackgroundImage.Width = this.Width;
            myBackgroundImage.Height = this.Height;
            myBackgroundImage.Source = source;

            // Sleeping rotoped.
            this.mySleepImage = new Image();
            this.mySleepImage.Width = 52;
            this.mySleepImage.Height = 44;
            Canvas.SetLeft(this.mySleepImage, 10);
            Canvas.SetTop(this.mySleepImage, 10);
            myMainCanvas.Children.Add(this.mySleepImage);

            ImageSource s1 = null;
            Uri u1 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexHeartRateEditResources/SelnodexHeartRateEditSleep1.png");
            PngBitmapDecoder d1 = new PngBitmapDecoder(u1, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            s1 = d1.Frames[0];

            ImageSource s2 = null;
            Uri u2 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexHeartRateEditResources/SelnodexHeartRateEditSleep2.png");
            PngBitmapDecoder d2 = new PngBitmapDecoder(u2, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            s2 = d2.Frames[0];

            ImageSource s3 = null;
            Uri u3 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexHeartRateEditResources/SelnodexHeartRateEditSleep3.png");
            PngBitmapDecoder d3 = new PngBitmapDecoder(u3, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            s3 = d3.Frames[0];

            ImageSource s4 = null;
            Uri u4 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexHeartRateEditResources/SelnodexHeartRateEditSleep4.png");
            PngBitmapDecoder d4 = new PngBitmapDecoder(u4, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            s4 = d4.Frames[0];

            // The order of these adds fixes the frame indices OnAnimationTimer uses; index 0 is
            // shown first and again at each cycle restart.
            this.mySleepImageSources.Add(s1);
            this.mySleepImageSources.Add(s2);
            this.mySleepImageSources.Add(s3);
            this.mySleepImageSources.Add(s4);

            this.mySleepImage.Source = this.mySleepImageSources[0];

            // Running rotoped.
            this.myRotopedImage = new Image();
            this.myRotopedImage.Width = 38;
            this.myRotopedImage.Height = 43;
            // Left 302 plus width 38 puts the right edge at 340, inside the 356-wide window.
            Canvas.SetLeft(this.myRotopedImage, 302);
            Canvas.SetTop(this.myRotopedImage, 10);
            myMainCanvas.Children.Add(this.myRotopedImage);

            ImageSource r1 = null;
            Uri v1 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexHeartRateEditResources/SelnodexHeartRateEditRotoped1.png");
            PngBitmapDecoder e1 = new PngBitmapDecoder(v1, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            r1 = e1.Frames[0];

            ImageSource r2 = null;
            Uri v2 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexHeartRateEditResources/SelnodexHeartRateEditRotoped2.png");
            PngBitmapDecoder e2 = new PngBitmapDecoder(v2, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            r2 = e2.Frames[0];

            ImageSource r3 = null;
            Uri v3 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexHeartRateEditResources/SelnodexHeartRateEditRotoped3.png");
            PngBitmapDecoder e3 = new PngBitmapDecoder(v3, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            r3 = e3.Frames[0];

            ImageSource r4 = null;
            Uri v4 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexHeartRateEditResources/SelnodexHeartRateEditRotoped4.png");
            PngBitmapDecoder e4 = new PngBitmapDecoder(v4, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            r4 = e4.Frames[0];

            this.myRotopedImageSources.Add(r1);
            this.myRotopedImageSources.Add(r2);
            this.myRotopedImageSources.Add(r3);
            this.myRotopedImageSources.Add(r4);

            this.myRotopedImage.Source = this.myRotopedImageSources[0];

            // Dragging.
            Path p = new Path();
            p.Stroke = null;
            p.Fill = Brushes.Transparent;
            p.Data = new RectangleGeometry(new Rect(0, 0, this.Width, this.Height));

            myMainCanvas.Children.Add(p);

            p.MouseLeftButtonDown += new MouseButtonEventHandler(OnDragMouseLeftButtonDown);

            // Heart rate slider.
            this.myHeartRateSlider.Orientation = Orientation.Horizontal;
            // Snapping to ticks spaced 1 apart from a whole-number Minimum keeps thumb positions
            // on whole beats, so the (int) casts in the handlers normally cut nothing off.
            this.myHeartRateSlider.IsSnapToTickEnabled = true;
            this.myHeartRateSlider.TickPlacement = TickPlacement.None;
            this.myHeartRateSlider.TickFrequency = 1;
            this.myHeartRateSlider.Focusable = false;

            this.myHeartRateSlider.Minimum = 30;
            this.myHeartRateSlider.Maximum = 230;

            // Both layouts are centred in the 356 window: 67 + 222 + 67 = 356 for range mode and
            // 71 + 214 + 71 = 356 for single mode. OnHeartRateClicked repeats the same numbers.
            if (this.mySelectedRange)
            {
                this.myHeartRateSlider.IsSelectionRangeEnabled = true;
                this.myHeartRateSlider.Width = 222;
                Canvas.SetLeft(this.myHeartRateSlider, 67);
                Canvas.SetTop(this.myHeartRateSlider, 20 + 4);
                this.myHeartRateSlider.SelectionStart = start_in;
                this.myHeartRateSlider.SelectionEnd = end_in;
                this.myHeartRateSlider.Value = 0;

                this.mySelectedHeartRateStart = start_in;
                this.mySelectedHeartRateEnd = end_in;
                this.mySelectedHeartRateValue = 0;
            }
            else
            {
                this.myHeartRateSlider.IsSelectionRangeEnabled = false;
                this.myHeartRateSlider.Width = 214;
                Canvas.SetLeft(this.myHeartRateSlider, 71);
                Canvas.SetTop(this.myHeartRateSlider, 20 + 4);
                this.myHeartRateSlider.SelectionStart = 0;
                this.myHeartRateSlider.SelectionEnd = 0;
                // In single mode start_in is used as the value and end_in is ignored.
                this.myHeartRateSlider.Value = start_in;

                this.mySelectedHeartRateStart = 0;
                this.mySelectedHeartRateEnd = 0;
                this.mySelectedHeartRateValue = start_in;
            }

            myMainCanvas.Children.Add(this.myHeartRateSlider);

            // The handlers are attached only after the initial slider values are set, so building
            // the window does not raise them or set myChangedFlag.
            this.myHeartRateSlider.SelectionStartChanged += new RoutedPropertyChangedEventHandler<double>(this.myHeartRateSlider_SelectionStartChanged);
            this.myHeartRateSlider.SelectionEndChanged += new RoutedPropertyChangedEventHandler<double>(this.myHeartRateSlider_SelectionEndChanged);
            this.myHeartRateSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(this.myHeartRateSlider_ValueChanged);

            // Buttons and BPM.
            Border b = new Border();
            b.Width = this.Width;
            b.Height = 38;
            Canvas.SetLeft(b, 0);
            Canvas.SetTop(b, 60);
            b.Background = Brushes.Transparent;

            StackPanel sp2 = new StackPanel();
            sp2.Background = Brushes.Transparent;
            sp2.Orientation = Orientation.Horizontal;
            sp2.HorizontalAlignment = HorizontalAlignment.Center;

            // Toggle image: 52 wide with the range artwork, narrowed to 21 for the single artwork.
            Image i1 = new Image();
            i1.Width = 52;
            i1.Height = 19;
            i1.VerticalAlignment = VerticalAlignment.Top;
            i1.Margin = new Thickness(0, 10, 0, 0);
            sp2.Children.Add(i1);

            ImageSource source1_1 = null;
            Uri uri1 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexHeartRateEditResources/SelnodexHeartRateRangeEnabled.png");
            PngBitmapDecoder decoder1 = new PngBitmapDecoder(uri1, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            source1_1 = decoder1.Frames[0];

            ImageSource source1_2 = null;
            Uri uri2 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexHeartRateEditResources/SelnodexHeartRateRangePressed.png");
            PngBitmapDecoder decoder2 = new PngBitmapDecoder(uri2, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            source1_2 = decoder2.Frames[0];

            ImageSource source1_3 = null;
            Uri uri3 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexHeartRateEditResources/SelnodexHeartRateRangeOver.png");
            PngBitmapDecoder decoder3 = new PngBitmapDecoder(uri3, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            source1_3 = decoder3.Frames[0];

            ImageSource source2_1 = null;
            Uri uri4 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexHeartRateEditResources/SelnodexHeartRateSingleEnabled.png");
            PngBitmapDecoder decoder4 = new PngBitmapDecoder(uri4, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            source2_1 = decoder4.Frames[0];

            ImageSource source2_2 = null;
            Uri uri5 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexHeartRateEditResources/SelnodexHeartRateSinglePressed.png");
            PngBitmapDecoder decoder5 = new PngBitmapDecoder(uri5, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            source2_2 = decoder5.Frames[0];

            ImageSource source2_3 = null;
            Uri uri6 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexHeartRateEditResources/SelnodexHeartRateSingleOver.png");
            PngBitmapDecoder decoder6 = new PngBitmapDecoder(uri6, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            source2_3 = decoder6.Frames[0];

            // Transparent hit area for the toggle. Its left margin of minus its own width (52 - 52
            // = 0) lays it exactly over i1 without taking up room, so the text still follows right
            // after the image.
            Path p1 = new Path();
            p1.Stroke = null;
            p1.Fill = Brushes.Transparent;
            p1.Data = new RectangleGeometry(new Rect(0, 0, 52, 19));
            p1.Margin = new Thickness(-52, 10, 0, 0);

            sp2.Children.Add(p1);

            // The handler gets the image, the three range-mode sources and the hit path; the
            // single-mode sources go into the "2" properties. In the code below, ButtonState 1.0
            // goes with the range images and 2.0 with the single images.
            this.myHeartRateHandler = new SelnodexButtonHandler(i1, source1_1, source1_2, source1_3, null, p1, 0.0f);
            this.myHeartRateHandler.EnabledSource2 = source2_1;
            this.myHeartRateHandler.PressedSource2 = source2_2;
            this.myHeartRateHandler.OverSource2 = source2_3;

            this.myHeartRateHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnHeartRateClicked);

            if (this.mySelectedRange)
            {
                i1.Source = source1_1;
                this.myHeartRateHandler.ButtonState = 1.0f;
            }
            else
            {
                // In single mode the image, the hit rectangle and the negative margin all shrink
                // to 21 together so that the overlay still matches the picture.
                i1.Width = 21;
                p1.Data = new RectangleGeometry(new Rect(0, 0, 21, 19));
                p1.Margin = new Thickness(-21, 10, 0, 0);

                i1.Source = source2_1;
                this.myHeartRateHandler.ButtonState = 2.0f;
            }

            this.myHeartRateText = new TextBlock();
            this.myHeartRateText.Margin = new Thickness(5, 0, 0, 0);
            this.myHeartRateText.Height = 30;
            this.myHeartRateText.FontSize = 30;
            this.myHeartRateText.Foreground = Brushes.Blue;

            sp2.Children.Add(this.myHeartRateText);

            // When set_in is false, placeholders are shown even though the slider already sits at
            // the given numbers; the first slider event replaces them. Numbers use
            // InvariantCulture, so the digits do not depend on the user's locale.
            if (this.mySelectedRange)
            {
                if (set_in)
                {
                    this.myHeartRateText.Text = this.mySelectedHeartRateStart.ToString(CultureInfo.InvariantCulture) + " ~ " + this.mySelectedHeartRateEnd.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    this.myHeartRateText.Text = "??? ~ ???";
                }
            }
            else
            {
                if (set_in)
                {
                    this.myHeartRateText.Text = this.mySelectedHeartRateValue.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    this.myHeartRateText.Text = "???";
                }
            }

            Image i2 = new Image();
            i2.Width = 40;
            i2.Height = 24;
            i2.VerticalAlignment = VerticalAlignment.Top;
            i2.Margin = new Thickness(10, 10, 0, 0);

            Uri uri7 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexHeartRateEditResources/SelnodexHeartRateEditBPM.png");
            PngBitmapDecoder decoder7 = new PngBitmapDecoder(uri7, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            i2.Source = decoder7.Frames[0];

            sp2.Children.Add(i2);

            // A press anywhere in the bottom strip, including on the toggle, reaches this handler;
            // the override below decides whether to drag.
            b.MouseLeftButtonDown += new MouseButtonEventHandler(OnDragMouseLeftButtonDown);

            b.Child = sp2;

            myMainCanvas.Children.Add(b);

            // 100 ms per tick sets every animation timing: a 4-frame rotoped loop takes 400 ms,
            // and the sleep loop takes 20 ticks, or 2 s.
            this.myAnimationTimer.Interval = TimeSpan.FromMilliseconds(100);
            this.myAnimationTimer.Tick += new EventHandler(OnAnimationTimer);
        }

        /// <summary>
        /// Special handling of the OnDragMouseLeftButtonDown because of the switch button.
        /// </summary>
        /// <param name="sender">The object fireing the event.</param>
        /// <param name="e">The Arguments of the MouseButtonEvent.</param>
        protected override void OnDragMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press on the toggle's hit path bubbles up to the bottom border. Returning early
            // while the button handler reports IsButtonDown stops that press from also starting a
            // window drag.
            if (this.myHeartRateHandler.IsButtonDown)
            {
                return;
            }

            base.OnDragMouseLeftButtonDown(sender, e);
        }

        /// <summary>
        /// Override of inherited OnOpened.
        /// </summary>
        /// <param name="e">The arguments of the Event.</param>
        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);

            // The timer starts only after the base open handling, so animation runs only while the
            // window is open.
            this.myAnimationTimer.Start();
        }

        /// <summary>
        /// Override of inherited OnClose.
        /// </summary>
        /// <param name="e">The arguments of the Event.</param>
        protected override void OnClosed(EventArgs e)
        {
            // The timer is stopped before the base close handling, so no tick swaps images after
            // closing.
            this.myAnimationTimer.Stop();

            base.OnClosed(e);
        }

        private void OnAnimationTimer(object sender_in, EventArgs e_in)
        {
            // The counter is incremented before use, so the first tick shows frame 1; frame 0
            // returns on every fourth tick.
            this.myAnimationRotopedCounter++;
            if (this.myAnimationRotopedCounter > 3)
            {
                this.myAnimationRotopedCounter = 0;
            }

            this.myRotopedImage.Source = this.myRotopedImageSources[this.myAnimationRotopedCounter];

            // Trace: frame 0 stays up for counts 0 to 7 (800 ms), frame 1 for 8 to 11, frame 2 for
            // 12 to 15, frame 3 for 16 to 19 (400 ms each), and at 20 the counter resets to 0 with
            // frame 0.
            this.myAnimationSleepCounter++;
            if (this.myAnimationSleepCounter == 8)
            {
                this.mySleepImage.Source = this.mySleepImageSources[1];
            }
            else if (this.myAnimationSleepCounter == 12)
            {
                this.mySleepImage.Source = this.mySleepImageSources[2];
            }
            else if (this.myAnimationSleepCounter == 16)
            {
                this.mySleepImage.Source = this.mySleepImageSources[3];
            }
            else if (this.myAnimationSleepCounter == 20)
            {
                this.myAnimationSleepCounter = 0;
                this.mySleepImage.Source = this.mySleepImageSources[0];
            }
        }

        /// <summary>
        /// Overlay for inhertid OnMouseLeave.
        /// </summary>
        /// <param name="e">Arguments of the Event.</param>
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            // IgnoreMouseLeave is set before the base handler runs. Leaving the window then acts
            // as confirmation: the result reports whether anything changed, and the window closes.
            this.IgnoreMouseLeave = true;

            base.OnMouseLeave(e);

            this.SimulatedDialogResult = this.myChangedFlag;
            this.Close();
        }

        /// <summary>
        /// Switches between range and single mode. It always counts as a change, even if the user
        /// changes nothing afterwards.
        /// </summary>
        private void OnHeartRateClicked(object sender, EventArgs e)
        {
            this.myChangedFlag = true;

            if (this.mySelectedRange)
            {
                // The mode flag is cleared first, so a ValueChanged raised by the next lines
                // already writes the single-value text.
                this.mySelectedRange = false;

                this.myHeartRateSlider.IsSelectionRangeEnabled = false;
                // The new value is the truncated midpoint of the old range; for example, 60 and 81
                // give 70.5, which becomes 70.
                this.myHeartRateSlider.Value = (int)((this.myHeartRateSlider.SelectionStart + this.myHeartRateSlider.SelectionEnd) / 2.0f);
                // Rewrites the text from the field directly, because when the midpoint equals the
                // current value no ValueChanged is raised to do it.
                this.myHeartRateText.Text = mySelectedHeartRateValue.ToString(CultureInfo.InvariantCulture);
                this.myHeartRateSlider.Width = 214;
                Canvas.SetLeft(this.myHeartRateSlider, 71);

                this.myHeartRateHandler.ButtonImage.Width = 21;
                this.myHeartRateHandler.ButtonActivePath.Data = new RectangleGeometry(new Rect(0, 0, 21, 19));
                this.myHeartRateHandler.ButtonActivePath.Margin = new Thickness(-21, 10, 0, 0);

                this.myHeartRateHandler.ButtonState = 2.0f;
            }
            else
            {
                this.mySelectedRange = true;

                this.myHeartRateSlider.IsSelectionRangeEnabled = true;
                // The selection collapses onto the current value, and the order of the two sets
                // keeps start no larger than end at every step. With value 150 and selection
                // 60-80, end moves first (60-150) and then start. With selection 160-180, start
                // moves first (150-180) and then end.
                if (this.myHeartRateSlider.SelectionEnd < this.myHeartRateSlider.Value)
                {
                    this.myHeartRateSlider.SelectionEnd = this.myHeartRateSlider.Value;
                    this.myHeartRateSlider.SelectionStart = this.myHeartRateSlider.Value;
                }
                else
                {
                    this.myHeartRateSlider.SelectionStart = this.myHeartRateSlider.Value;
                    this.myHeartRateSlider.SelectionEnd = this.myHeartRateSlider.Value;
                }
                // Uses the fields as the selection events left them; if the selection already
                // equalled the value, no event fired and the earlier numbers remain.
                this.myHeartRateText.Text = mySelectedHeartRateStart.ToString(CultureInfo.InvariantCulture) + " ~ " + mySelectedHeartRateEnd.ToString(CultureInfo.InvariantCulture);
                this.myHeartRateSlider.Width = 222;
                Canvas.SetLeft(this.myHeartRateSlider, 67);

                // Restores the 52-wide range artwork and hit area, mirroring the constructor's
                // range layout.
                this.myHeartRateHandler.ButtonImage.Width = 52;
                this.myHeartRateHandler.ButtonActivePath.Data = new RectangleGeometry(new Rect(0, 0, 52, 19));
                this.myHeartRateHandler.ButtonActivePath.Margin = new Thickness(-52, 10, 0, 0);

                this.myHeartRateHandler.ButtonState = 1.0f;
            }
        }

        private void myHeartRateSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.myChangedFlag = true;
            // The value is always recorded, even in range mode, but the text is rewritten only in
            // single mode.
            this.mySelectedHeartRateValue = (int)this.myHeartRateSlider.Value;
            if (!this.mySelectedRange)
            {
                this.myHeartRateText.Text = mySelectedHeartRateValue.ToString(CultureInfo.InvariantCulture);
            }
        }

        private void myHeartRateSlider_SelectionEndChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.myChangedFlag = true;
            // The end is always recorded, but the text shows "start ~ end" only in range mode.
            this.mySelectedHeartRateEnd = (int)this.myHeartRateSlider.SelectionEnd;
            if (this.mySelectedRange)
            {
                this.myHeartRateText.Text = mySelectedHeartRateStart.ToString(CultureInfo.InvariantCulture) + " ~ " + mySelectedHeartRateEnd.ToString(CultureInfo.InvariantCulture);
            }
        }

        private void myHeartRateSlider_SelectionStartChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.myChangedFlag = true;
            // Mirrors the end handler: the start is stored in either mode and shown only in range
            // mode.
            this.mySelectedHeartRateStart = (int)this.myHeartRateSlider.SelectionStart;
            if (this.mySelectedRange)
            {
                this.myHeartRateText.Text = mySelectedHeartRateStart.ToString(CultureInfo.InvariantCulture) + " ~ " + mySelectedHeartRateEnd.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Accesss the status, if a heart rate range is selected.
        /// </summary>
        public bool SelectedRange
        {
            // Callers check this first to know whether the start/end pair or the single value
            // applies.
            get { return this.mySelectedRange; }
        }

        /// <summary>
        /// Accesss the selected HeartRate start.
        /// </summary>
        public int SelectedHeartRateStart
        {
            // Meaningful when SelectedRange is true; it holds the last whole-number selection
            // start.
            get { return this.mySelectedHeartRateStart; }
        }

        /// <summary>
        /// Accesss the selected HeartRate end.
        /// </summary>
        public int SelectedHeartRateEnd
        {
            get { return this.mySelectedHeartRateEnd; }
        }

        /// <summary>
        /// Accessor for the selected heartrate vlaue.
        /// </summary>
        public int SelectedHeartRateValue
        {
            // Meaningful when SelectedRange is false; it holds the last whole-number slider value.
            get { return this.mySelectedHeartRateValue; }
        }

        /// <summary>
        /// Accessor for the tooltip.
        /// </summary>
        public string HeartRateSwitchToolTip
        {
            // Reads and writes the tooltip text stored on the toggle button's handler.
            get { return this.myHeartRateHandler.ToolTipString; }
            set { this.myHeartRateHandler.ToolTipString = value; }
        }
    }
}
