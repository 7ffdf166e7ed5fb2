/*
 * Shows a borderless, transparent WPF window with a message in an image-framed bar. The bar opens
 * from 91 pixels to a width fitted to the measured text, then closes the same way before the
 * window closes. The constructor lays out a three-column grid of image pieces, transparent drag
 * paths and button images, and sends each button's Clicked event through an
 * ISelnodexButtonHandler. Activation keeps the window on the virtual screen and starts a 10 ms
 * DispatcherTimer. OnResizeTimer grows the grid in five steps; a click sets myClosing so the same
 * timer shrinks it and closes the window, after which callers read SimulatedDialogResult. The file
 * also has an image that draws outside its layout slot, and a window that lists strings for the
 * user to pick one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Media.Effects;
using System.Windows.Input;

namespace FenviNix
{
    /// <summary>
    /// Modal window for "question box". This is the question-mark style "yes/no" modal box.
    /// </summary>
    public sealed class SelnodexQuestionBox : Window
    {
        #region Fields

        /// <summary>
        /// Target width of the resized grid and of the window itself: the measured text width plus
        /// 114. For a message measuring 100 pixels this is 214.
        /// </summary>
        private double myFinalWidth;
        /// <summary>
        /// Width added on each tick while opening and removed on each tick while closing. It is a
        /// fifth of the distance from the 91-pixel start to myFinalWidth, so a final width of 214
        /// gives (214 - 91) / 5 = 24.6.
        /// </summary>
        private double myResizeStep;
        /// <summary>
        /// Number of growth steps applied so far, from 0 to 5. OnActivated starts the animation
        /// only while it is 0. The closing branch counts it back down and closes the window at zero
        /// or below.
        /// </summary>
        private int myResizeCounter;
        /// <summary>
        /// Button logic for the accept image; its Clicked event drives OnAcceptClicked.
        /// </summary>
        private ISelnodexButtonHandler myAcceptHandler;
        /// <summary>
        /// Null when the box is built with onlyAccept_in set, which is why OnClosed tests it before
        /// unsubscribing.
        /// </summary>
        private ISelnodexButtonHandler myCancelHandler;
        /// <summary>
        /// Becomes true after accept and false after cancel. It keeps the default false if the
        /// window closes without either button.
        /// </summary>
        private bool mySimulatedDialogResult;
        /// <summary>
        /// Transparent hit areas over the three columns. Their drag handler is attached only when
        /// the opening animation finishes and is detached when closing starts, so the window can't
        /// be dragged while it shrinks.
        /// </summary>
        private Path myDragPathLeft = new Path();
        private Path myDragPathMiddle = new Path();
        private Path myDragPathRight = new Path();
        /// <summary>
        /// Chooses the direction of OnResizeTimer: false grows, true shrinks and then closes.
        /// Nothing sets it back to false, so later clicks can only change the result.
        /// </summary>
        private bool myClosing;
        /// <summary>
        /// One timer serves both opening and closing. It runs only while an animation is in
        /// progress and is stopped at either end.
        /// </summary>
        private DispatcherTimer myResizeTimer = new DispatcherTimer();
        /// <summary>
        /// This is the "main" view of the message box, incl left, center and right parts - everything that changes size.
        /// </summary>
        private Grid myResizedGrid = new Grid();
        #endregion

        /// <summary>
        /// Create important parts of the view that won't change - the "greyed out" part at top
        /// Creates everything which doesn't change.
        /// </summary>
        /// <param name="text_in">Text to display</param>
        /// <param name="onlyAccept_in">
        /// Accept and cancel buttons will either an "accept only" box (things like "Action completed,"
        /// which doesn't need a cancel button) or a normal box
        /// </param>
        public SelnodexQuestionBox(string text_in, bool onlyAccept_in)
        {
            // WPF allows AllowsTransparency only with WindowStyle.None. Together with a null
            // background this leaves only the grid's images visible, so the PNG edges give the box
            // its shape.
            this.WindowStyle = WindowStyle.None;
            this.ShowInTaskbar = false;
            this.AllowsTransparency = true;
            this.Background = null;
            //Set the dimensions of the view we start off with.
            myResizedGrid.Width = 91;
            // 91 pixels is the starting width the animation grows from, and it must match the 91
            // subtracted when myResizeStep is computed.
            myResizedGrid.Height = 40;
            myResizedGrid.ShowGridLines = false;
            //Each resized part - left, middle and right, will go inside a column.
            ColumnDefinition aLeftColumn = new ColumnDefinition();
            // The fixed 12-pixel side columns keep their width while the star column takes up
            // every change in grid width, so only the middle strip stretches.
            aLeftColumn.Width = new GridLength(12, GridUnitType.Pixel);
            ColumnDefinition aMiddleColumn = new ColumnDefinition();
            aMiddleColumn.Width = new GridLength(1, GridUnitType.Star);
            ColumnDefinition aRightColumn = new ColumnDefinition();
            aRightColumn.Width = new GridLength(12, GridUnitType.Pixel);
            myResizedGrid.ColumnDefinitions.Add(aLeftColumn);
            myResizedGrid.ColumnDefinitions.Add(aMiddleColumn);
            myResizedGrid.ColumnDefinitions.Add(aRightColumn);
            //Create the middle part first.
            //The resize animation will take place in 5 steps of 10 milliseconds each.
            Image aMiddlePartImage = new Image();
            aMiddlePartImage.Height = 40;
            // Stretch.Fill lets this middle strip widen with its column as the grid grows.
            aMiddlePartImage.Stretch = Stretch.Fill;
            Uri aMiddlePartUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexQuestionBoxResources/SelnodexQuestionBoxMiddle.png");
            PngBitmapDecoder aMiddlePartDecoder = new PngBitmapDecoder(aMiddlePartUri, BitmapCreateOptions.PreservePixelFormat,
                BitmapCacheOption.Default);
            ImageSource aMiddlePartSource = aMiddlePartDecoder.Frames[0];
            aMiddlePartImage.Source = aMiddlePartSource;
            Grid.SetRow(aMiddlePartImage, 0);
            Grid.SetColumn(aMiddlePartImage, 1);
            myResizedGrid.Children.Add(aMiddlePartImage);

            TextBlock aResizedPartTextBlock = new TextBlock();
            aResizedPartTextBlock.Foreground = Brushes.White;
            aResizedPartTextBlock.FontFamily = new FontFamily("Arial,Global Sans Serif");
            aResizedPartTextBlock.FontStyle = FontStyles.Normal;
            aResizedPartTextBlock.FontWeight = FontWeights.Medium;
            aResizedPartTextBlock.FontStretch = FontStretches.Normal;
            aResizedPartTextBlock.FontSize = 12;
            aResizedPartTextBlock.TextAlignment = TextAlignment.Center;
            //The TextBlock displays what we send in, padded on the left by the "icon space" of 45 pixels.
            aResizedPartTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            aResizedPartTextBlock.VerticalAlignment = VerticalAlignment.Center;
            aResizedPartTextBlock.Padding = new Thickness(45, 0, 0, 0);
            aResizedPartTextBlock.Text = text_in;
            Grid.SetRow(aResizedPartTextBlock, 0);
            Grid.SetColumn(aResizedPartTextBlock, 1);
            myResizedGrid.Children.Add(aResizedPartTextBlock);
            //We need to calculate the final width for the resizing, beforehand.
            FormattedText aFormattedText = new FormattedText(text_in,
                System.Globalization.CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight,
                new Typeface(new FontFamily("Arial,Global Sans Serif"), FontStyles.Normal, FontWeights.Medium, FontStretches.Normal),
                12.0,
                Brushes.White);
            // The measurement uses the same font family, style, weight, stretch and size as the
            // TextBlock above, so myFinalWidth fits the drawn text. If either setting changes
            // without the other, the final width no longer matches the text.
            double aFormattedTextWidth = aFormattedText.Width;

            //The left column is static and contains an image.
            NotClippedImage aLeftImage = new NotClippedImage();
            // This image is 63 pixels wide but sits in a 12-pixel column. NotClippedImage and
            // ClipToBounds set to false let it draw past the column edge instead of being cut off.
            aLeftImage.Width = 63;
            aLeftImage.Height = 40;
            aLeftImage.ClipToBounds = false;
            Uri aLeftUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexQuestionBoxResources/SelnodexQuestionBoxLeft.png");
            PngBitmapDecoder aLeftDecoder = new PngBitmapDecoder(aLeftUri, BitmapCreateOptions.PreservePixelFormat,
                BitmapCacheOption.Default);
            ImageSource aLeftSource = aLeftDecoder.Frames[0];
            aLeftImage.Source = aLeftSource;
            Grid.SetRow(aLeftImage, 0);
            Grid.SetColumn(aLeftImage, 0);
            myResizedGrid.Children.Add(aLeftImage);

            NotClippedImage aRightImage = new NotClippedImage();
            aRightImage.Width = 67;
            aRightImage.Height = 40;
            // Right alignment ties the 67-pixel right end piece to the right edge of its 12-pixel
            // column, so it moves outward as the grid widens.
            aRightImage.HorizontalAlignment = HorizontalAlignment.Right;
            Uri aRightUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexQuestionBoxResources/SelnodexQuestionBoxRight.png");
            PngBitmapDecoder aRightDecoder = new PngBitmapDecoder(aRightUri, BitmapCreateOptions.PreservePixelFormat,
                BitmapCacheOption.Default);
            ImageSource aRightSource = aRightDecoder.Frames[0];
            aRightImage.Source = aRightSource;
            aRightImage.ClipToBounds = false;
            Grid.SetRow(aRightImage, 0);
            Grid.SetColumn(aRightImage, 2);
            myResizedGrid.Children.Add(aRightImage);

            //Create invisible paths to allow dragging
            myDragPathLeft.Stroke = null;
            // A transparent fill, unlike a null fill, still takes part in hit testing, so these
            // invisible shapes receive the mouse presses used for dragging.
            myDragPathLeft.Fill = Brushes.Transparent;
            myDragPathLeft.Data = new RectangleGeometry(new Rect(0.0, 0.0, 12, 40));
            Grid.SetRow(myDragPathLeft, 0);
            Grid.SetColumn(myDragPathLeft, 0);
            myResizedGrid.Children.Add(myDragPathLeft);
            myDragPathMiddle.Stroke = null;
            myDragPathMiddle.Fill = Brushes.Transparent;
            myDragPathMiddle.Data = new RectangleGeometry(new Rect(0.0, 0.0, 1.0, 40));
            // The 1-pixel rectangle is stretched over the whole star column, however wide the grid
            // becomes.
            myDragPathMiddle.Stretch = Stretch.Fill;
            Grid.SetRow(myDragPathMiddle, 0);
            Grid.SetColumn(myDragPathMiddle, 1);
            myResizedGrid.Children.Add(myDragPathMiddle);
            myDragPathRight.Stroke = null;
            myDragPathRight.Fill = Brushes.Transparent;
            myDragPathRight.Data = new RectangleGeometry(new Rect(0.0, 0.0, 12, 40));
            Grid.SetRow(myDragPathRight, 0);
            Grid.SetColumn(myDragPathRight, 2);
            // The drag paths are added after the images and text, so they lie above them and catch
            // presses anywhere on the bar. The button images and paths added next lie above the
            // middle drag path, so presses on a button reach the button and don't start a drag.
            myResizedGrid.Children.Add(myDragPathRight);

            //Create the accept and cancel buttons.
            Image aAcceptButtonImage = new Image();
            //Normal state = 23x23
            aAcceptButtonImage.Width = 23;
            aAcceptButtonImage.Height = 23;
            // Right-aligned in the middle column, the accept button moves with the bar's right
            // edge as the grid grows.
            aAcceptButtonImage.HorizontalAlignment = HorizontalAlignment.Right;
            aAcceptButtonImage.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(aAcceptButtonImage, 0);
            Grid.SetColumn(aAcceptButtonImage, 1);
            myResizedGrid.Children.Add(aAcceptButtonImage);
            ImageSource anAcceptButtonStandardSource = null;
            Uri anAcceptButtonStandardUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexQuestionBoxResources/SelnodexQuestionBoxAcceptEnabled.png");
            PngBitmapDecoder anAcceptButtonStandardDecoder = new PngBitmapDecoder(anAcceptButtonStandardUri, BitmapCreateOptions.PreservePixelFormat,
                BitmapCacheOption.Default);
            anAcceptButtonStandardSource = anAcceptButtonStandardDecoder.Frames[0];
            ImageSource anAcceptButtonMouseOverSource = null;
            Uri anAcceptButtonMouseOverUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexQuestionBoxResources/SelnodexQuestionBoxAcceptOver.png");
            PngBitmapDecoder anAcceptButtonMouseOverDecoder = new PngBitmapDecoder(anAcceptButtonMouseOverUri, BitmapCreateOptions.PreservePixelFormat,
                BitmapCacheOption.Default);
            anAcceptButtonMouseOverSource = anAcceptButtonMouseOverDecoder.Frames[0];
            ImageSource anAcceptButtonMouseDownSource = null;
            Uri anAcceptButtonMouseDownUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexQuestionBoxResources/SelnodexQuestionBoxAcceptPressed.png");
            PngBitmapDecoder anAcceptButtonMouseDownDecoder = new PngBitmapDecoder(anAcceptButtonMouseDownUri, BitmapCreateOptions.PreservePixelFormat,
                BitmapCacheOption.Default);
            anAcceptButtonMouseDownSource = anAcceptButtonMouseDownDecoder.Frames[0];
            aAcceptButtonImage.Source = anAcceptButtonStandardSource;
            Path anAcceptButtonPath = new Path();
            anAcceptButtonPath.Stroke = null;
            anAcceptButtonPath.Fill = Brushes.Transparent;
            // This transparent 20 by 16 rectangle, centred vertically at the right of the column,
            // is handed to the button handler together with the image and its three state sources.
            anAcceptButtonPath.Data = new RectangleGeometry(new Rect(0.0, 0.0, 20, 16));
            anAcceptButtonPath.HorizontalAlignment = HorizontalAlignment.Right;
            anAcceptButtonPath.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(anAcceptButtonPath, 0);
            Grid.SetColumn(anAcceptButtonPath, 1);
            myResizedGrid.Children.Add(anAcceptButtonPath);
            myAcceptHandler = new SelnodexButtonHandler(aAcceptButtonImage, anAcceptButtonStandardSource,
                anAcceptButtonMouseDownSource, anAcceptButtonMouseOverSource, null, anAcceptButtonPath, 0);
            // The subscription exists from construction on, so a click can arrive before the
            // opening animation ends; OnAcceptClicked handles that case.
            myAcceptHandler.Clicked += OnAcceptClicked;

            // Accept-only boxes get no cancel image, path or handler, which leaves myCancelHandler
            // null.
            if (!onlyAccept_in)
            {
                Image aCancelButtonImage = new Image();
                //Normal state = 20x22
                aCancelButtonImage.Width = 20;
                aCancelButtonImage.Height = 22;
                aCancelButtonImage.HorizontalAlignment = HorizontalAlignment.Left;
                aCancelButtonImage.VerticalAlignment = VerticalAlignment.Center;
                Grid.SetRow(aCancelButtonImage, 0);
                Grid.SetColumn(aCancelButtonImage, 1);
                myResizedGrid.Children.Add(aCancelButtonImage);
                ImageSource aCancelButtonStandardSource = null;
                Uri aCancelButtonStandardUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexQuestionBoxResources/SelnodexQuestionBoxCancelEnabled.png");
                PngBitmapDecoder aCancelButtonStandardDecoder = new PngBitmapDecoder(aCancelButtonStandardUri, BitmapCreateOptions.PreservePixelFormat,
                    BitmapCacheOption.Default);
                aCancelButtonStandardSource = aCancelButtonStandardDecoder.Frames[0];
                ImageSource aCancelButtonMouseOverSource = null;
                Uri aCancelButtonMouseOverUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexQuestionBoxResources/SelnodexQuestionBoxCancelOver.png");
                PngBitmapDecoder aCancelButtonMouseOverDecoder = new PngBitmapDecoder(aCancelButtonMouseOverUri, BitmapCreateOptions.PreservePixelFormat,
                    BitmapCacheOption.Default);
                aCancelButtonMouseOverSource = aCancelButtonMouseOverDecoder.Frames[0];
                ImageSource aCancelButtonMouseDownSource = null;
                Uri aCancelButtonMouseDownUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexQuestionBoxResources/SelnodexQuestionBoxCancelPressed.png");
                PngBitmapDecoder aCancelButtonMouseDownDecoder = new PngBitmapDecoder(aCancelButtonMouseDownUri, BitmapCreateOptions.PreservePixelFormat,
                    BitmapCacheOption.Default);
                aCancelButtonMouseDownSource = aCancelButtonMouseDownDecoder.Frames[0];
                aCancelButtonImage.Source = aCancelButtonStandardSource;
                Path aCancelButtonPath = new Path();
                aCancelButtonPath.Stroke = null;
                aCancelButtonPath.Fill = Brushes.Transparent;
                aCancelButtonPath.Data = new RectangleGeometry(new Rect(0.0, 0.0, 16, 16));
                aCancelButtonPath.HorizontalAlignment = HorizontalAlignment.Left;
                aCancelButtonPath.VerticalAlignment = VerticalAlignment.Center;
                Grid.SetRow(aCancelButtonPath, 0);
                Grid.SetColumn(aCancelButtonPath, 1);
                myResizedGrid.Children.Add(aCancelButtonPath);
                myCancelHandler = new SelnodexButtonHandler(aCancelButtonImage, aCancelButtonStandardSource,
                    aCancelButtonMouseDownSource, aCancelButtonMouseOverSource, null, aCancelButtonPath, 0);
                myCancelHandler.Clicked += OnCancelClicked;
            }
            // Adds 114 pixels to the measured text width for the parts of the bar that are not
            // text, such as the two 12-pixel side columns and the 45-pixel text padding.
            myFinalWidth = aFormattedTextWidth + 114;
            //The resizing transition lasts 5 steps.
            //The timer ticks every 10 milliseconds.
            myResizeStep = (myFinalWidth - 91) / 5;
            //Assign the resize timer
            myResizeTimer.Interval = TimeSpan.FromMilliseconds(10);
            // The same Tick handler serves both directions, and OnClosed removes it.
            myResizeTimer.Tick += OnResizeTimer;

            //Visual settings of the resized grid.
            myResizedGrid.HorizontalAlignment = HorizontalAlignment.Center;
            Grid.SetRow(myResizedGrid, 0);
            Grid.SetColumn(myResizedGrid, 0);

            Grid aContainingGrid = new Grid();
            // NaN width and height mean automatic size, so the containing grid takes the size of
            // the window.
            aContainingGrid.Width = Double.NaN;
            aContainingGrid.Height = Double.NaN;
            aContainingGrid.ShowGridLines = false;

            aContainingGrid.Children.Add(myResizedGrid);

            // The window gets its final width at once; only the inner grid animates, and the
            // transparent area around it shows nothing.
            this.Width = myFinalWidth;
            this.Height = 40;
            this.Content = aContainingGrid;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Marks Alt presses, and keys reported as Key.System while Alt is held, as handled.
            // base.OnKeyDown is not called for any key.
            if (e.Key == Key.LeftAlt ||
                e.Key == Key.RightAlt ||
                e.Key == Key.System)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Read after the window closes to learn whether accept or cancel was clicked.
        /// </summary>
        public bool SimulatedDialogResult
        {
            get
            {
                return mySimulatedDialogResult;
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Activation can happen more than once, for example when focus returns. The zero
            // counter limits positioning and starting the animation to the time before the first
            // growth step.
            if (myResizeCounter == 0)
            {
                // Right edge of the whole virtual desktop across all monitors.
                double aVirtualScreenBoundary = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;
                double aLeftPosition = this.Left;
                // The window moves left if its final width would cross the right edge, then right
                // if that pushed it past the left edge. On a desktop spanning 0 to 1920 with
                // myFinalWidth 214, a Left of 1800 becomes 1920 - 214 = 1706.
                if ((aLeftPosition + myFinalWidth) > aVirtualScreenBoundary)
                {
                    aLeftPosition = aVirtualScreenBoundary - myFinalWidth;
                }
                if (aLeftPosition < SystemParameters.VirtualScreenLeft)
                {
                    aLeftPosition = SystemParameters.VirtualScreenLeft;
                }
                this.Left = aLeftPosition;
                // The timer starts with myClosing false, so its ticks run the five growth steps.
                myResizeTimer.Start();
            }
        }

        private void OnAcceptClicked(object sender_in, EventArgs e_in)
        {
            // The result is stored before the closing check, so a click during the closing
            // animation still overwrites it.
            mySimulatedDialogResult = true;
            if (myClosing)
            {
                return;
            }
            // While the opening animation runs, the timer is already enabled. Setting myClosing
            // makes its next tick shrink instead, undoing only the steps applied so far. The drag
            // handlers are not attached yet, so there is nothing to detach.
            if (myResizeTimer.IsEnabled)
            {
                myClosing = true;
                return;
            }
            // Dragging is switched off before the closing animation so the window is not moved
            // while it shrinks.
            myDragPathLeft.MouseLeftButtonDown -= myDragPath_MouseLeftButtonDown;
            myDragPathMiddle.MouseLeftButtonDown -= myDragPath_MouseLeftButtonDown;
            myDragPathRight.MouseLeftButtonDown -= myDragPath_MouseLeftButtonDown;
            myClosing = true;
            myResizeTimer.Start();
        }

        private void OnCancelClicked(object sender_in, EventArgs e_in)
        {
            // Follows the same steps as OnAcceptClicked, except that the result becomes false.
            mySimulatedDialogResult = false;
            if (myClosing)
            {
                return;
            }
            if (myResizeTimer.IsEnabled)
            {
                myClosing = true;
                return;
            }
            myDragPathLeft.MouseLeftButtonDown -= myDragPath_MouseLeftButtonDown;
            myDragPathMiddle.MouseLeftButtonDown -= myDragPath_MouseLeftButtonDown;
            myDragPathRight.MouseLeftButtonDown -= myDragPath_MouseLeftButtonDown;
            myClosing = true;
            myResizeTimer.Start();
        }

        private void OnResizeTimer(object sender_in, EventArgs e_in)
        {
            // Growth branch: each tick adds one step and counts it. After the fifth tick the grid
            // has reached myFinalWidth, the timer stops and dragging is switched on.
            if (!myClosing)
            {
                myResizedGrid.Width = myResizedGrid.Width + myResizeStep;
                myResizeCounter++;
                if (myResizeCounter >= 5)
                {
                    myResizeTimer.Stop();
                    myDragPathLeft.MouseLeftButtonDown += myDragPath_MouseLeftButtonDown;
                    myDragPathMiddle.MouseLeftButtonDown += myDragPath_MouseLeftButtonDown;
                    myDragPathRight.MouseLeftButtonDown += myDragPath_MouseLeftButtonDown;
                    return;
                }
            }
            else
            {
                // Shrink branch: each tick removes one step and counts down. If closing begins
                // with the counter at 2, two ticks bring the grid back to 91 pixels. The
                // less-or-equal test also ends the animation when closing starts before any growth
                // tick, after one step below 91.
                myResizedGrid.Width = myResizedGrid.Width - myResizeStep;
                myResizeCounter--;
                if (myResizeCounter <= 0)
                {
                    myResizeTimer.Stop();
                    // Close leads to OnClosed, which detaches this handler and releases the button
                    // handlers.
                    this.Close();
                    return;
                }
            }
        }

        private void myDragPath_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove moves the window with the mouse while the left button is held. WPF requires
            // the left button to be down for DragMove, which is why it is attached only as a
            // left-button handler.
            this.DragMove();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Removing the timer and button subscriptions and closing the handlers ends the links
            // between this window and the objects it created.
            myResizeTimer.Tick -= OnResizeTimer;
            if (myAcceptHandler != null)
            {
                myAcceptHandler.Clicked -= OnAcceptClicked;
                myAcceptHandler.Close();
            }
            if (myCancelHandler != null)
            {
                myCancelHandler.Clicked -= OnCancelClicked;
                myCancelHandler.Close();
            }
        }
    }

    /// <summary>
    /// Invisible container for the icon images, so they don't get clipped
    /// when animated. Everything else is "natural" WPF.
    /// </summary>
    public class NotClippedImage : Image
    {
        /// <summary>
        /// Returning null instead of a clip geometry lets the image draw outside its layout slot.
        /// The question box's end pieces need this because they are wider than their 12-pixel
        /// columns.
        /// </summary>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            return null;
        }
    }

    /// <summary>
    /// Displays several (max ~10) string entries, allowing the user
    /// to select one of them. Think "Yes, No, Cancel".
    /// </summary>
    public class SelnodexStringSelector : SelnodexBaseWindowEdit
    {
        #region Fields
        /// <summary>
        /// Text of the clicked entry; null until an entry is clicked.
        /// </summary>
        private string mySelectedString;
        /// <summary>
        /// Horizontal gradient, dark at both ends and light in the middle, shown behind an entry
        /// while the mouse is over it. Every entry uses this one instance.
        /// </summary>
        private LinearGradientBrush myTextBlockBackgroundBrush;
        /// <summary>
        /// One shadow effect used by all the entry text blocks.
        /// </summary>
        DropShadowEffect myShadowEffect;
        #endregion

        /// <summary>
        /// The height is 10 + 20 * count, so three entries give 70 pixels. An empty collection
        /// gives a window 10 pixels high and 40 pixels wide with nothing to click.
        /// </summary>
        public SelnodexStringSelector(System.Collections.ObjectModel.ReadOnlyCollection<string> entries_in)
        {
            //5 pixels from the top, each item gets 20 pixels and final bottom padding of 5 = 10.
            double aHeight = 10 + (20 * entries_in.Count);
            //Get the width of the widest entry by constructing formattedtexts and measuring their widths.
            //The margin is 20 pixels on each side, so width = widest + 40.
            double aWidth = 0;

            // A spare TextBlock supplies the default font family, so the measurement uses the same
            // family as the entry TextBlocks, which never set one.
            TextBlock aTestTextBlock = new TextBlock();
            Typeface aTestTypeface = new Typeface(aTestTextBlock.FontFamily,
                FontStyles.Normal, FontWeights.Medium, FontStretches.Normal);
            foreach (string anEntry in entries_in)
            {
                FormattedText aFormattedText = new FormattedText(anEntry,
                    System.Globalization.CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight,
                    aTestTypeface,
                    12.0,
                    Brushes.White);
                // Keeps the widest measured entry. With widths 30, 52 and 41 the window becomes 52
                // + 40 = 92 pixels wide.
                if (aFormattedText.Width > aWidth)
                {
                    aWidth = aFormattedText.Width;
                }
            }
            aWidth += 40;

            this.Width = aWidth;
            this.Height = aHeight;


            myNoTimerCheck = true;

            ImageSource anImageSource = null;
            Uri anUri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexDateFormatEditResources/SelnodexDateFormatEditBackground.png");
            PngBitmapDecoder aDecoder = new PngBitmapDecoder(anUri, BitmapCreateOptions.PreservePixelFormat,
                BitmapCacheOption.Default);
            anImageSource = aDecoder.Frames[0];
            // The background reuses the date format editor's image, stretched to fill.
            myBackgroundImage.Source = anImageSource;
            myBackgroundImage.Stretch = Stretch.Fill;

            Grid aBackgroundImageGrid = new Grid();
            aBackgroundImageGrid.Width = this.Width;
            aBackgroundImageGrid.Height = this.Height;
            // The background image moves from the canvas into a grid sized to the window, because
            // a canvas does not size its children. Inside the grid, Stretch.Fill scales the image
            // to the whole window.
            myMainCanvas.Children.Remove(myBackgroundImage);
            myMainCanvas.Children.Add(aBackgroundImageGrid);
            aBackgroundImageGrid.Children.Add(myBackgroundImage);

            //Brush for hovering over the TextBlocks.
            myTextBlockBackgroundBrush = new System.Windows.Media.LinearGradientBrush();
            myTextBlockBackgroundBrush.StartPoint = new Point(0, 0.5);
            myTextBlockBackgroundBrush.EndPoint = new Point(1, 0.5);
            myTextBlockBackgroundBrush.GradientStops.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(0, 0, 50), 0.0));
            myTextBlockBackgroundBrush.GradientStops.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(150, 150, 255), 0.5));
            myTextBlockBackgroundBrush.GradientStops.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(0, 0, 50), 1.0));

            myShadowEffect = new DropShadowEffect();
            myShadowEffect.Direction = 330;
            myShadowEffect.Color = System.Windows.Media.Color.FromRgb(0, 0, 0);
            myShadowEffect.Opacity = 0.8;
            myShadowEffect.ShadowDepth = 3;

            int aRunningCounter = 0;
            foreach (string anEntry in entries_in)
            {
                TextBlock aTextBlock = new TextBlock();
                // Each entry spans the window minus 5 pixels on each side and sits 20 pixels below
                // the one before, starting 5 pixels from the top. The third entry (counter 2) gets
                // a top of 45.
                aTextBlock.Width = aWidth - 10;
                aTextBlock.Height = 20;
                Canvas.SetLeft(aTextBlock, 5);
                Canvas.SetTop(aTextBlock, 5 + (aRunningCounter * 20));
                aTextBlock.Foreground = Brushes.White;
                aTextBlock.FontSize = 12;
                aTextBlock.TextAlignment = TextAlignment.Center;
                aTextBlock.Padding = new Thickness(0, 3, 0, 0);
                aTextBlock.Effect = myShadowEffect;
                aTextBlock.Text = anEntry;
                myMainCanvas.Children.Add(aTextBlock);
                aTextBlock.MouseEnter += aTextBlock_MouseEnter;
                aTextBlock.MouseLeave += aTextBlock_MouseLeave;
                // MouseDown fires for any mouse button, so any button selects an entry.
                aTextBlock.MouseDown += aTextBlock_MouseDown;
                aRunningCounter++;
            }

            

        }

        private void aTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock aTextBlock = (TextBlock)sender;
            // The result and the text are stored before Close, so both are ready when the caller's
            // wait for the window ends.
            this.SimulatedDialogResult = true;
            // The text is kept, not the position, so duplicate entries can't be told apart.
            mySelectedString = aTextBlock.Text;
            this.Close();
        }

        private void aTextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            TextBlock aTextBlock = (TextBlock)sender;
            // Leaving an entry removes the hover gradient that MouseEnter painted.
            aTextBlock.Background = Brushes.Transparent;
        }

        private void aTextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            TextBlock aTextBlock = (TextBlock)sender;
            aTextBlock.Background = myTextBlockBackgroundBrush;
        }

        /// <summary>
        /// What the user selected to exit the modal.
        /// </summary>
        public string SelectedString
        {
            get
            {
                // Stays null if the window closes without an entry being clicked.
                return mySelectedString;
            }
        }


    }
}
