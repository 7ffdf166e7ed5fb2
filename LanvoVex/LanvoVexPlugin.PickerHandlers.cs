/*
 * Handles the plugin's clicks and hovers for the planning grid, the month and year range texts,
 * and the graph time period and graph type pickers. The planning toggle switches between one and
 * two planning periods, saves the choice in myConfigManager.PluginConfig as invariant-culture
 * text, and grows or shrinks the grid beyond its first 12 rows. Each picker opens a popup near the
 * mouse or the image, kept inside the virtual screen, and reacts in a GoingToBeClosed handler that
 * runs only when SimulatedDialogResult is true. Accepted range changes call
 * UpdateAfterDateRangeChanged. Accepted picker changes save the new value, swap the image and
 * redraw the graph. Every accepted choice starts myIgnoreMouseEnterTimer and sets
 * myIgnoreMouseEnter, which makes both image MouseEnter handlers return at once while the flag
 * stays set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Globalization;

using SpordiaPlugin;
using FenviNix;
using SpordiaConfiguration;

namespace LanvoVex
{
    public partial class LanvoVexPlugin : Grid, ISpordiaPlugin
    {

        #region PLANNING_METHODS
        
        /// <summary>
        /// Flips myPlanningPeriod between 1 and 2, and any value other than 1 becomes 1. It then
        /// saves the new value and rebuilds the grid rows past row 11 to match. Rows 0 to 11 are
        /// never touched here, so the first twelve weeks always stay on screen.
        /// </summary>
        private void OnPlanningPeriodClicked(object sender, EventArgs e)
        {
            // Moving focus to myFocusParking first makes a planning value box that is being edited
            // lose keyboard focus, which raises its LostKeyboardFocus handler before any row is
            // removed.
            myFocusParking.Focus();

            if (myPlanningPeriod == 1)
            {
                myPlanningPeriodHandler.ButtonState = ButtonState.Enabled2;
                myPlanningPeriod = 2;
            }
            else
            {
                myPlanningPeriodHandler.ButtonState = ButtonState.Enabled;
                myPlanningPeriod = 1;
            }
            // The value is written as invariant-culture text, so reading it back does not depend
            // on the user's number format. An existing key is overwritten, and a missing key is
            // added.
            Dictionary<string, string> theInfo = myConfigManager.PluginConfig;
            if(theInfo.ContainsKey("SSPluginPlanningPeriod"))
            {
                theInfo["SSPluginPlanningPeriod"] = myPlanningPeriod.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                theInfo.Add("SSPluginPlanningPeriod", myPlanningPeriod.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            if (myPlanningPeriod == 1)
            {
                myPlanningGrid.RowDefinitions.RemoveRange(12, myPlanningGrid.RowDefinitions.Count - 12);

                for (int i = 12; i < myPlanningDateBlocks.Count; i++)
                {
                    myPlanningGrid.Children.Remove(myPlanningDateBlocks[i]);
                    myPlanningGrid.Children.Remove(myPlanningLines[i - 1]);
                    myPlanningGrid.Children.Remove(myPlanningValueBoxes[i]);
                }

                myPlanningDateBlocks.RemoveRange(12, myPlanningDateBlocks.Count - 12);
                myPlanningLines.RemoveRange(11, myPlanningLines.Count - 11);
                myPlanningValueBoxes.RemoveRange(12, myPlanningValueBoxes.Count - 12);
            }
            else
            {
                // New controls are placed at row i from 12 up, so the grid must hold exactly 12
                // rows when this runs. If myNumberOfWeeks is 12 or less, nothing is added.
                for (int i = 12; i < myNumberOfWeeks; i++)
                {
                    RowDefinition newRowDefinition = new RowDefinition();
                    newRowDefinition.Height = new GridLength(1.0, GridUnitType.Star);
                    newRowDefinition.MinHeight = 30.0;
                    myPlanningGrid.RowDefinitions.Add(newRowDefinition);

                    TextBlock newDateBlock = new TextBlock();
                    newDateBlock.Margin = new Thickness(0.0, 0.0, 5.0, 0.0);
                    newDateBlock.VerticalAlignment = VerticalAlignment.Center;
                    newDateBlock.HorizontalAlignment = HorizontalAlignment.Right;
                    newDateBlock.TextAlignment = TextAlignment.Right;
                    newDateBlock.FontSize = 12.0;
                    Grid.SetRow(newDateBlock, i);
                    Grid.SetColumn(newDateBlock, 0);
                    myPlanningGrid.Children.Add(newDateBlock);
                    myPlanningDateBlocks.Add(newDateBlock);

                    // The row index i is passed to each new value box, and both key and focus-loss
                    // events go to the same handlers as the other planning boxes. MaxLength 7 caps
                    // the length of the text typed into it.
                    SpordiaNumericTextBox newValueBox = new SpordiaNumericTextBox(true, i);
                    newValueBox.UndoLimit = 2;
                    newValueBox.MaxLength = 7;
                    newValueBox.Style = myPlanningTextBoxStyle;
                    newValueBox.VerticalContentAlignment = VerticalAlignment.Center;
                    newValueBox.Padding = new Thickness(0.0, 0.0, 5.0, 0.0);
                    newValueBox.TextAlignment = TextAlignment.Right;
                    newValueBox.KeyDown += new KeyEventHandler(PlanningTextBox_KeyDown);
                    newValueBox.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(PlanningTextBox_LostKeyboardFocus);
                    Grid.SetRow(newValueBox, i);
                    Grid.SetColumn(newValueBox, 1);
                    myPlanningGrid.Children.Add(newValueBox);
                    myPlanningValueBoxes.Add(newValueBox);

                    // A line from (0,0) to (1,0) with Stretch.Fill and a span of two columns draws
                    // a horizontal rule across the top of row i. Aliased edges and device-pixel
                    // snapping keep it one pixel thick.
                    Line newLine = new Line();
                    newLine.Stroke = myPlanningLineBrush;
                    newLine.StrokeThickness = 1.0;
                    RenderOptions.SetEdgeMode(newLine, EdgeMode.Aliased);
                    newLine.X1 = 0;
                    newLine.Y1 = 0;
                    newLine.X2 = 1;
                    newLine.Y2 = 0;
                    Grid.SetColumnSpan(newLine, 2);
                    Grid.SetRow(newLine, i);
                    Grid.SetColumn(newLine, 0);
                    newLine.Stretch = Stretch.Fill;
                    newLine.SnapsToDevicePixels = true;
                    newLine.VerticalAlignment = VerticalAlignment.Top;
                    myPlanningGrid.Children.Add(newLine);
                    myPlanningLines.Add(newLine);
                }
            }

            // Called after the rows are rebuilt, so the refresh sees the new number of date blocks
            // and value boxes.
            UpdateDisplayedPlanning();
        }

        /// <summary>
        /// Planning data is recomputed before the display and graph are refreshed, because both
        /// read it. The graph is redrawn only for the distance graph type. In the annual time
        /// period the day graph's vertical line is then positioned again.
        /// </summary>
        private void OnPlanningChanged(object sender, EventArgs e)
        {
            UpdatePlanningData();
            UpdateDisplayedPlanning();

            if (myGraphType == (int)eSSStatisticType.Distance)
            {
                UpdateGraphElements();

                if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
                {
                    UpdateDayGraphVerticalLinePosition(-1.0, false, true);
                }
            }
        }

        #endregion

        #region RANGE_METHODS

        /// <summary>
        /// Shows the range text in red while the mouse is over it and returns it to
        /// myRangeTextBrush afterwards. The sender must be a TextBlock, otherwise the as cast gives
        /// null and reading IsMouseOver throws.
        /// </summary>
        private void OnRangeTextIsMouseOverChanged(object sender, EventArgs args)
        {
            TextBlock theTextBlock = sender as TextBlock;

            if (theTextBlock.IsMouseOver)
            {
                theTextBlock.Foreground = Brushes.Red;
            }
            else
            {
                theTextBlock.Foreground = myRangeTextBrush;
            }
        }

        private void MonthRangeText_MouseDown(object sender, MouseButtonEventArgs e)
        {
            myFocusParking.Focus();

            // Only myStartMonthRangeText counts as the start. Any other sender is treated as the
            // stop month.
            TextBlock theTextBlock = sender as TextBlock;
            if (theTextBlock == myStartMonthRangeText)
            {
                myStartMonthClicked = true;
            }
            else
            {
                myStartMonthClicked = false;
            }

            List<string> transferList = new List<string>();

            // AbbreviatedMonthNames has 13 entries, the last one empty for 12-month calendars, so
            // only the first 12 are offered.
            for (int i = 0; i < 12; i++)
            {
                transferList.Add(myCultureInfo.DateTimeFormat.AbbreviatedMonthNames[i]);
            }

            SelnodexStringSelector monthStringSelector = new SelnodexStringSelector(new ReadOnlyCollection<String>(transferList));
            
            // The popup is centred on the mouse point in screen coordinates. Example: a 200 by 300
            // selector clicked at (500,400) starts at (400,250).
            Point displayPosition = theTextBlock.PointToScreen(Mouse.GetPosition(theTextBlock));
            double displayPositionX = displayPosition.X - monthStringSelector.Width / 2.0;
            double displayPositionY = displayPosition.Y - monthStringSelector.Height / 2.0;

            // rightBoundary holds the right edge of the virtual screen and bottomBoundary its
            // bottom edge. Example: VirtualScreenLeft -1920 and width 3840 give 1920. A selector
            // 200 wide centred at x 1900 starts at 1800, goes past the edge, and is moved to 1720.
            double rightBoundary = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;
            double bottomBoundary = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;

            // Left and top are clamped before right and bottom, so a selector wider than the
            // virtual screen ends up flush with the right edge. Example: screen 0 to 1000 and a
            // width of 1200 give first 0 and then -200.
            if (displayPositionX < SystemParameters.VirtualScreenLeft)
            {
                displayPositionX = SystemParameters.VirtualScreenLeft;
            }

            if (displayPositionY < SystemParameters.VirtualScreenTop)
            {
                displayPositionY = SystemParameters.VirtualScreenTop;
            }

            if (displayPositionX + monthStringSelector.Width > rightBoundary)
            {
                displayPositionX = rightBoundary - monthStringSelector.Width;
            }

            if (displayPositionY + monthStringSelector.Height > bottomBoundary)
            {
                displayPositionY = bottomBoundary - monthStringSelector.Height;
            }

            monthStringSelector.HorizontalOffset = displayPositionX;
            monthStringSelector.VerticalOffset = displayPositionY;

            // The Mini rectangle here equals the popup's own final position and size. The graph
            // pickers below set it to the image bounds instead.
            monthStringSelector.MiniLeft = displayPositionX;
            monthStringSelector.MiniTop = displayPositionY;
            monthStringSelector.MiniWidth = monthStringSelector.Width;
            monthStringSelector.MiniHeight = monthStringSelector.Height;

            Window owner = Application.Current.MainWindow;
            monthStringSelector.SetOwner(owner);

            // The handler is attached before Start, so the result is read in
            // MonthRangeTextSS_GoingToBeClosed when the selector closes.
            monthStringSelector.GoingToBeClosed += new EventHandler(MonthRangeTextSS_GoingToBeClosed);

            monthStringSelector.Start();
        }

        /// <summary>
        /// Applies a chosen month only when the selector reports SimulatedDialogResult true.
        /// Setting myIgnoreMouseEnter here stops the graph pickers from opening on the MouseEnter
        /// that can follow the popup closing.
        /// </summary>
        private void MonthRangeTextSS_GoingToBeClosed(object sender, EventArgs e)
        {
            SelnodexStringSelector theSpordiaStringSelector = (SelnodexStringSelector)sender;

            if (theSpordiaStringSelector.SimulatedDialogResult)
            {
                myIgnoreMouseEnterTimer.Start();
                myIgnoreMouseEnter = true;

                int newMonth = 0;

                // The chosen string is matched by ordinal comparison against the same culture's
                // names. If nothing matches, newMonth stays 0.
                for (int i = 0; i < 12; i++)
                {
                    if (String.Compare(theSpordiaStringSelector.SelectedString, myCultureInfo.DateTimeFormat.AbbreviatedMonthNames[i], StringComparison.Ordinal) == 0)
                    {
                        newMonth = i + 1;
                        break;
                    }
                }

                bool dateRangeChanged = false;

                // The range always covers twelve months. Changing the start month sets the stop
                // month to the month before, in the next year, and January is the exception.
                // Example: start month 4 in year Y gives stop month 3 of Y+1, and start month 1
                // gives stop month 12 of Y.
                if (myStartMonthClicked)
                {
                    if (newMonth != myStartMonth)
                    {
                        dateRangeChanged = true;
                        myStartMonth = newMonth;
                        if (myStartMonth == 1)
                        {
                            myStopMonth = 12;
                            myStopYear = myStartYear;
                        }
                        else
                        {
                            myStopMonth = myStartMonth - 1;
                            myStopYear = myStartYear + 1;
                        }
                    }
                }
                else
                {
                    if (newMonth != myStopMonth)
                    {
                        // Mirror of the start case. Stop month 12 gives start month 1 in the same
                        // year. Stop month 5 in year Y gives start month 6 of Y-1.
                        dateRangeChanged = true;
                        myStopMonth = newMonth;
                        if (myStopMonth == 12)
                        {
                            myStartMonth = 1;
                            myStartYear = myStopYear;
                        }
                        else
                        {
                            myStartMonth = myStopMonth + 1;
                            myStartYear = myStopYear - 1;
                        }
                    }
                }

                // UpdateAfterDateRangeChanged runs only when the month actually differs, so
                // picking the current month does nothing beyond setting the ignore flag.
                if (dateRangeChanged)
                {
                    UpdateAfterDateRangeChanged();
                }
            }
        }

        /// <summary>
        /// Offers seven years centred on the clicked year, from centerYear-3 to centerYear+3.
        /// Example: a start year of 10 lists 7 to 13. Positioning and clamping follow the month
        /// selector.
        /// </summary>
        private void YearRangeText_MouseDown(object sender, MouseButtonEventArgs e)
        {
            myFocusParking.Focus();

            TextBlock theTextBlock = sender as TextBlock;
            int centerYear;
            if (theTextBlock == myStartYearRangeText)
            {
                myStartYearClicked = true;
                centerYear = myStartYear;
            }
            else
            {
                myStartYearClicked = false;
                centerYear = myStopYear;
            }

            List<string> transferList = new List<string>();

            for (int i = centerYear - 3; i < centerYear + 4; i++)
            {
                transferList.Add(i.ToString(CultureInfo.InvariantCulture));
            }

            SelnodexStringSelector yearStringSelector = new SelnodexStringSelector(new ReadOnlyCollection<String>(transferList));

            Point displayPosition = theTextBlock.PointToScreen(Mouse.GetPosition(theTextBlock));
            double displayPositionX = displayPosition.X - yearStringSelector.Width / 2.0;
            double displayPositionY = displayPosition.Y - yearStringSelector.Height / 2.0;

            double rightBoundary = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;
            double bottomBoundary = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;

            if (displayPositionX < SystemParameters.VirtualScreenLeft)
            {
                displayPositionX = SystemParameters.VirtualScreenLeft;
            }

            if (displayPositionY < SystemParameters.VirtualScreenTop)
            {
                displayPositionY = SystemParameters.VirtualScreenTop;
            }

            if (displayPositionX + yearStringSelector.Width > rightBoundary)
            {
                displayPositionX = rightBoundary - yearStringSelector.Width;
            }

            if (displayPositionY + yearStringSelector.Height > bottomBoundary)
            {
                displayPositionY = bottomBoundary - yearStringSelector.Height;
            }

            yearStringSelector.HorizontalOffset = displayPositionX;
            yearStringSelector.VerticalOffset = displayPositionY;

            yearStringSelector.MiniLeft = displayPositionX;
            yearStringSelector.MiniTop = displayPositionY;
            yearStringSelector.MiniWidth = yearStringSelector.Width;
            yearStringSelector.MiniHeight = yearStringSelector.Height;

            Window owner = Application.Current.MainWindow;
            yearStringSelector.SetOwner(owner);

            yearStringSelector.GoingToBeClosed += new EventHandler(YearRangeTextSS_GoingToBeClosed);

            yearStringSelector.Start();
        }

        /// <summary>
        /// Applies a chosen year when the selector reports SimulatedDialogResult true. A string
        /// that is not a number leaves newYear at 0 through the FormatException catch.
        /// </summary>
        private void YearRangeTextSS_GoingToBeClosed(object sender, EventArgs e)
        {
            SelnodexStringSelector theSpordiaStringSelector = (SelnodexStringSelector)sender;

            if (theSpordiaStringSelector.SimulatedDialogResult)
            {
                myIgnoreMouseEnterTimer.Start();
                myIgnoreMouseEnter = true;

                int newYear = 0;
                try
                {
                    newYear = Convert.ToInt32(theSpordiaStringSelector.SelectedString, CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    // do nothing
                }

                bool dateRangeChanged = false;

                // The other year comes from myStartMonth. A range starting in January lies inside
                // one year, while any other start month spans two. Example: start month 7 with
                // start year Y gives stop year Y+1.
                if (myStartYearClicked)
                {
                    if (newYear != myStartYear)
                    {
                        dateRangeChanged = true;
                        myStartYear = newYear;
                        if (myStartMonth == 1)
                        {
                            myStopYear = myStartYear;
                        }
                        else
                        {
                            myStopYear = myStartYear + 1;
                        }
                    }
                }
                else
                {
                    // Example: start month 7 and a new stop year Y give start year Y-1. With start
                    // month 1, both years become Y.
                    if (newYear != myStopYear)
                    {
                        dateRangeChanged = true;
                        myStopYear = newYear;
                        if (myStartMonth == 1)
                        {
                            myStartYear = myStopYear;
                        }
                        else
                        {
                            myStartYear = myStopYear - 1;
                        }
                    }
                }

                if (dateRangeChanged)
                {
                    UpdateAfterDateRangeChanged();
                }
            }
        }

        #endregion

        #region GRAPH_TIME_PERIOD_METHODS

        /// <summary>
        /// Opens the graph time period picker as soon as the mouse enters the image, unless
        /// myIgnoreMouseEnter is set by a picker that has just closed.
        /// </summary>
        private void myGraphTimePeriodImage_MouseEnter(object sender, MouseEventArgs e)
        {
            if (myIgnoreMouseEnter)
            {
                return;
            }

            myFocusParking.Focus();

            SelnodexTriangleGraphTimePeriodEdit tgtpe = new SelnodexTriangleGraphTimePeriodEdit();

            // The Mini rectangle is the image's screen bounds, one unit larger in each direction.
            Point topLeft = myGraphTimePeriodImage.PointToScreen(new Point(0.0, 0.0));
            tgtpe.MiniLeft = topLeft.X;
            tgtpe.MiniTop = topLeft.Y;
            tgtpe.MiniWidth = myGraphTimePeriodImage.ActualWidth + 1.0;
            tgtpe.MiniHeight = myGraphTimePeriodImage.ActualHeight + 1.0;

            // The popup is centred on the image centre and raised 15 units.
            Point displayPosition = myGraphTimePeriodImage.PointToScreen(new Point(myGraphTimePeriodImage.ActualWidth / 2.0, myGraphTimePeriodImage.ActualHeight / 2.0));
            double displayPositionX = displayPosition.X - tgtpe.Width / 2.0;
            double displayPositionY = displayPosition.Y - tgtpe.Height / 2.0 - 15.0;

            double rightBoundary = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;
            double bottomBoundary = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;

            // When the popup would cross the left or right screen edge, it is moved inside and its
            // top is set 76 units above the mouse instead. In those two branches the top and
            // bottom clamping is not applied.
            if (displayPositionX < SystemParameters.VirtualScreenLeft)
            {
                displayPositionX = SystemParameters.VirtualScreenLeft;
                Point screenPosition = myGraphTimePeriodImage.PointToScreen(Mouse.GetPosition(myGraphTimePeriodImage));
                displayPositionY = screenPosition.Y - 76.0;
            }
            else if (displayPositionX + tgtpe.Width > rightBoundary)
            {
                displayPositionX = rightBoundary - tgtpe.Width;
                Point screenPosition = myGraphTimePeriodImage.PointToScreen(Mouse.GetPosition(myGraphTimePeriodImage));
                displayPositionY = screenPosition.Y - 76.0;
            }
            else
            {
                if (displayPositionY < SystemParameters.VirtualScreenTop)
                {
                    displayPositionY = SystemParameters.VirtualScreenTop;
                }

                if (displayPositionY + tgtpe.Height > bottomBoundary)
                {
                    displayPositionY = bottomBoundary - tgtpe.Height;
                }
            }

            tgtpe.HorizontalOffset = displayPositionX;
            tgtpe.VerticalOffset = displayPositionY;
            // Tooltips for the three choices come from SpordiaLocalizationManager keys, so their
            // text follows the loaded localization.
            SpordiaLocalizationManager theLocalizationManager = SpordiaLocalizationManager.Instance;
            tgtpe.DaysToolTip = theLocalizationManager.GetLocalizedString("TIME_PERIOD_DAYS_TOOL_TIP");
            tgtpe.WeeksToolTip = theLocalizationManager.GetLocalizedString("TIME_PERIOD_WEEKS_TOOL_TIP");
            tgtpe.MonthsToolTip = theLocalizationManager.GetLocalizedString("TIME_PERIOD_MONTHS_TOOL_TIP");
            
            Window owner = Application.Current.MainWindow;
            tgtpe.SetOwner(owner);

            tgtpe.GoingToBeClosed += new EventHandler(aTGTPE_GoingToBeClosed);

            tgtpe.Start();
        }

        #endregion

        #region GRAPH_TIME_PERIOD_METHODS

        /// <summary>
        /// Acts only on an accepted pick that differs from the current myGraphTimePeriod, and saves
        /// it in PluginConfig under SSPluginGraphTimePeriod.
        /// </summary>
        private void aTGTPE_GoingToBeClosed(object sender, EventArgs e)
        {
            SelnodexTriangleGraphTimePeriodEdit theSpordiaTriangleGraphTimePeriodEdit = (SelnodexTriangleGraphTimePeriodEdit)sender;

            if (theSpordiaTriangleGraphTimePeriodEdit.SimulatedDialogResult)
            {
                myIgnoreMouseEnterTimer.Start();
                myIgnoreMouseEnter = true;

                if (theSpordiaTriangleGraphTimePeriodEdit.SelectedGraphTimePeriod != myGraphTimePeriod)
                {
                    myGraphTimePeriod = theSpordiaTriangleGraphTimePeriodEdit.SelectedGraphTimePeriod;
                    Dictionary<string, string> theInfo = myConfigManager.PluginConfig;
                    if (theInfo.ContainsKey("SSPluginGraphTimePeriod"))
                    {
                        theInfo["SSPluginGraphTimePeriod"] = myGraphTimePeriod.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        theInfo.Add("SSPluginGraphTimePeriod", myGraphTimePeriod.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }

                    // Annual shows the day image, Monthly the week image and Range the month
                    // image. Any other value leaves the previous image in place.
                    if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
                    {
                        myGraphTimePeriodImage.Source = myGraphDayImageSource;
                    }
                    else if (myGraphTimePeriod == (int)eSSTimePeriods.Monthly)
                    {
                        myGraphTimePeriodImage.Source = myGraphWeekImageSource;
                    }
                    else if (myGraphTimePeriod == (int)eSSTimePeriods.Range)
                    {
                        myGraphTimePeriodImage.Source = myGraphMonthImageSource;
                    }

                    // Graph elements are rebuilt before the X axis descriptions and the vertical
                    // line are updated, so those updates see the new time period.
                    UpdateGraphElements();
                    UpdateXAxisDescriptions(false);

                    // The annual view keeps the info texts and sets the vertical line's day offset
                    // again. The other views clear the date, value and plan difference texts,
                    // since nothing is shown for them here.
                    if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
                    {
                        UpdateLineGraphVerticalLineDayOffset();
                    }
                    else
                    {
                        myGraphInfoDateTextBlock.Text = "";
                        myGraphInfoValueTextBlock.Text = "";
                        myGraphInfoPlanDiffTextBlock.Text = "";
                    }
                }
            }
        }

        #endregion

        #region GRAPH_TYPE_METHODS

        /// <summary>
        /// Same pattern as the time period picker, for choosing the graph type. Here the Mini
        /// rectangle starts one unit further left, and the fallback top is 51 units above the
        /// mouse.
        /// </summary>
        private void myGraphTypeImage_MouseEnter(object sender, MouseEventArgs e)
        {
            if (myIgnoreMouseEnter)
            {
                return;
            }

            myFocusParking.Focus();

            SpordiaCircleGraphTypeEdit cgte = new SpordiaCircleGraphTypeEdit();

            Point topLeft = myGraphTypeImage.PointToScreen(new Point(0.0, 0.0));
            cgte.MiniLeft = topLeft.X - 1.0;
            cgte.MiniTop = topLeft.Y;
            cgte.MiniWidth = myGraphTypeImage.ActualWidth + 1.0;
            cgte.MiniHeight = myGraphTypeImage.ActualHeight + 1.0;

            Point displayPosition = myGraphTypeImage.PointToScreen(new Point(myGraphTypeImage.ActualWidth / 2.0, myGraphTypeImage.ActualHeight / 2.0));
            double displayPositionX = displayPosition.X - cgte.Width / 2.0;
            double displayPositionY = displayPosition.Y - cgte.Height / 2.0;

            double rightBoundary = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;
            double bottomBoundary = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;

            // As in the time period picker, horizontal clamping replaces the centred top with a
            // mouse-relative one and skips the vertical clamping.
            if (displayPositionX < SystemParameters.VirtualScreenLeft)
            {
                displayPositionX = SystemParameters.VirtualScreenLeft;
                Point screenPosition = myGraphTypeImage.PointToScreen(Mouse.GetPosition(myGraphTypeImage));
                displayPositionY = screenPosition.Y - 51.0;
            }
            else if (displayPositionX + cgte.Width > rightBoundary)
            {
                displayPositionX = rightBoundary - cgte.Width;
                Point screenPosition = myGraphTypeImage.PointToScreen(Mouse.GetPosition(myGraphTypeImage));
                displayPositionY = screenPosition.Y - 51.0;
            }
            else
            {
                if (displayPositionY < SystemParameters.VirtualScreenTop)
                {
                    displayPositionY = SystemParameters.VirtualScreenTop;
                }

                if (displayPositionY + cgte.Height > bottomBoundary)
                {
                    displayPositionY = bottomBoundary - cgte.Height;
                }
            }

            cgte.HorizontalOffset = displayPositionX;
            cgte.VerticalOffset = displayPositionY;
            SpordiaLocalizationManager theLocalizationManager = SpordiaLocalizationManager.Instance;
            cgte.DistanceToolTip = theLocalizationManager.GetLocalizedString("GRAPH_TYPE_DISTANCE_TOOL_TIP");
            cgte.TimeToolTip = theLocalizationManager.GetLocalizedString("GRAPH_TYPE_TIME_TOOL_TIP");
            cgte.SpeedToolTip = theLocalizationManager.GetLocalizedString("GRAPH_TYPE_SPEED_TOOL_TIP");
            cgte.AmountToolTip = theLocalizationManager.GetLocalizedString("GRAPH_TYPE_AMOUNT_TOOL_TIP");

            Window owner = Application.Current.MainWindow;
            cgte.SetOwner(owner);

            cgte.GoingToBeClosed += new EventHandler(aCGTE_GoingToBeClosed);

            cgte.Start();
        }

        /// <summary>
        /// Acts only on an accepted pick that differs from myGraphType, and saves it in
        /// PluginConfig under SSPluginGraphType.
        /// </summary>
        private void aCGTE_GoingToBeClosed(object sender, EventArgs e)
        {
            SpordiaCircleGraphTypeEdit theSpordiaCircleGraphTypeEdit = (SpordiaCircleGraphTypeEdit)sender;

            if (theSpordiaCircleGraphTypeEdit.SimulatedDialogResult)
            {
                myIgnoreMouseEnterTimer.Start();
                myIgnoreMouseEnter = true;

                if (theSpordiaCircleGraphTypeEdit.SelectedGraphType != myGraphType)
                {
                    myGraphType = theSpordiaCircleGraphTypeEdit.SelectedGraphType;
                    Dictionary<string, string> theInfo = myConfigManager.PluginConfig;
                    if (theInfo.ContainsKey("SSPluginGraphType"))
                    {
                        theInfo["SSPluginGraphType"] = myGraphType.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        theInfo.Add("SSPluginGraphType", myGraphType.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }

                    // Distance, Time, VAM and Trainings map to the distance, time, speed and
                    // amount images. Any other value leaves the previous image in place.
                    if (myGraphType == (int)eSSStatisticType.Distance)
                    {
                        myGraphTypeImage.Source = myGraphDistanceImageSource;
                    }
                    else if (myGraphType == (int)eSSStatisticType.Time)
                    {
                        myGraphTypeImage.Source = myGraphTimeImageSource;
                    }
                    else if (myGraphType == (int)eSSStatisticType.VAM)
                    {
                        myGraphTypeImage.Source = myGraphSpeedImageSource;
                    }
                    else if (myGraphType == (int)eSSStatisticType.Trainings)
                    {
                        myGraphTypeImage.Source = myGraphAmountImageSource;
                    }

                    UpdateGraphElements();

                    // Only the annual day graph has a vertical line to move after the redraw.
                    if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
                    {
                        UpdateDayGraphVerticalLinePosition(-1.0, false, true);
                    }
                }
            }
        }

        #endregion
    }
}
