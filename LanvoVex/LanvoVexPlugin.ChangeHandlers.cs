/*
 * Keeps the statistics plugin's graph and planning views in step with changes to the date range,
 * training data, filter, record count, date format, distance unit and language. Most handlers
 * rebuild the graph through UpdateGraphElements. When the graph period is Annual they then call
 * UpdateDayGraphVerticalLinePosition(-1, false, true). UpdateDottedLines draws dashed horizontal
 * reference lines with value labels on myGraphCanvas, choosing a step so the lines fit the canvas
 * height. The weekly planning grid keeps three parallel lists (date blocks, value boxes, lines)
 * that must stay the same length as the grid's rows. The class also serves the plugin's name,
 * localized tooltip and image.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Globalization;

using SpordiaDBManager;
using SpordiaConfiguration;
using FenviNix;
using SpordiaPlugin;

namespace LanvoVex
{
    public partial class LanvoVexPlugin : Grid, ISpordiaPlugin
    {

        /// <summary>
        /// Refreshes everything that depends on the selected date range. The week count is
        /// recomputed first, so the weekly planning grid (myPlanningPeriod == 2) can gain or lose a
        /// row before planning data, configuration and the graph are updated from the new range.
        /// </summary>
        private void UpdateAfterDateRangeChanged()
        {

            UpdateDateRangeText();

            // The previous count is kept so the grid is touched only when the recomputed number of
            // weeks actually differs.
            int tmpOldNumberOfWeeks = myNumberOfWeeks;
            CalculateNumberOfWeeksAndDays();

            // Only one row is added or removed per call, so the grid matches the new count when it
            // moves by a single week, for example from 52 to 53 or from 53 to 52.
            if (tmpOldNumberOfWeeks != myNumberOfWeeks)
            {
                if (myPlanningPeriod == 2)
                {
                    // Any new count other than 53 drops the last row. A count of 53 appends one
                    // row.
                    if (myNumberOfWeeks != 53)
                    {
                        // Removes the row definition and the last element of each parallel list,
                        // both from the grid's children and from the list itself. This keeps list
                        // index i pointing at the controls in row i.
                        myPlanningGrid.RowDefinitions.RemoveAt(myPlanningGrid.RowDefinitions.Count - 1);
                        myPlanningGrid.Children.Remove(myPlanningDateBlocks[myPlanningDateBlocks.Count - 1]);
                        myPlanningGrid.Children.Remove(myPlanningLines[myPlanningLines.Count - 1]);
                        myPlanningGrid.Children.Remove(myPlanningValueBoxes[myPlanningValueBoxes.Count - 1]);
                        myPlanningDateBlocks.RemoveAt(myPlanningDateBlocks.Count - 1);
                        myPlanningLines.RemoveAt(myPlanningLines.Count - 1);
                        myPlanningValueBoxes.RemoveAt(myPlanningValueBoxes.Count - 1);
                    }
                    else
                    {
                        // The new row gets the same star height as a shared share of the grid,
                        // with a 30 pixel minimum so the text box stays usable when the grid is
                        // short.
                        RowDefinition aRowDefinition = new RowDefinition();
                        aRowDefinition.Height = new GridLength(1, GridUnitType.Star);
                        aRowDefinition.MinHeight = 30;
                        myPlanningGrid.RowDefinitions.Add(aRowDefinition);

                        TextBlock aTextBlock = new TextBlock();
                        aTextBlock.Margin = new Thickness(0, 0, 5, 0);
                        aTextBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        aTextBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        aTextBlock.TextAlignment = TextAlignment.Right;
                        aTextBlock.FontSize = 12;
                        // Rows are zero-based, so week 53 goes into row 52, which is
                        // myNumberOfWeeks - 1 after the recount.
                        Grid.SetRow(aTextBlock, myNumberOfWeeks - 1);
                        Grid.SetColumn(aTextBlock, 0);
                        myPlanningGrid.Children.Add(aTextBlock);
                        myPlanningDateBlocks.Add(aTextBlock);

                        // The text box is built with the same zero-based row index it is placed
                        // in. MaxLength limits typed input to 7 characters.
                        SpordiaNumericTextBox aNumericTextBox = new SpordiaNumericTextBox(true, myNumberOfWeeks - 1);
                        aNumericTextBox.UndoLimit = 2;
                        aNumericTextBox.MaxLength = 7;
                        aNumericTextBox.Style = myPlanningTextBoxStyle;
                        aNumericTextBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                        aNumericTextBox.Padding = new Thickness(0, 0, 5, 0);
                        aNumericTextBox.TextAlignment = TextAlignment.Right;
                        // Keystrokes and loss of focus on the new box go to the planning text box
                        // handlers, so the added week can be edited like the others.
                        aNumericTextBox.KeyDown += new KeyEventHandler(PlanningTextBox_KeyDown);
                        aNumericTextBox.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(PlanningTextBox_LostKeyboardFocus);
                        Grid.SetRow(aNumericTextBox, myNumberOfWeeks - 1);
                        Grid.SetColumn(aNumericTextBox, 1);
                        myPlanningGrid.Children.Add(aNumericTextBox);
                        myPlanningValueBoxes.Add(aNumericTextBox);

                        // The line runs from X 0 to X 1 and Stretch.Fill widens it across both
                        // spanned columns. Top alignment puts it on the row's upper edge as a
                        // separator. Aliased edges and pixel snapping keep the 1 pixel stroke
                        // sharp.
                        Line aLine = new Line();
                        aLine.Stroke = myPlanningLineBrush;
                        aLine.StrokeThickness = 1;
                        RenderOptions.SetEdgeMode(aLine, EdgeMode.Aliased);
                        aLine.X1 = 0;
                        aLine.Y1 = 0;
                        aLine.X2 = 1;
                        aLine.Y2 = 0;
                        Grid.SetColumnSpan(aLine, 2);
                        Grid.SetRow(aLine, myNumberOfWeeks - 1);
                        Grid.SetColumn(aLine, 0);
                        aLine.Stretch = Stretch.Fill;
                        aLine.SnapsToDevicePixels = true;
                        aLine.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        myPlanningGrid.Children.Add(aLine);
                        myPlanningLines.Add(aLine);
                    }
                }
            }

            // These run after the row lists are adjusted, so anything they read from the planning
            // grid already reflects the new number of weeks.
            UpdatePlanningData();
            UpdateDisplayedPlanning();

            // Writes the new range to the configuration before the graph is rebuilt.
            UpdateConfigDateRange();

            UpdateGraphElements();
            // Only the Annual period uses the vertical line's day offset, so it is recalculated
            // only for that period.
            if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
            {
                UpdateLineGraphVerticalLineDayOffset();
            }

            UpdateXAxisDescriptions(false);
        }


        /// <summary>
        /// Rebuilds the dashed reference lines and their labels on the graph canvas from
        /// myCurrentMaxValue and the canvas size. A step is picked from a fixed ladder so that at
        /// most tmpNumOfDottedLines lines appear. The new shapes are built in temporary lists and
        /// then swapped in for the old ones.
        /// </summary>
        private void UpdateDottedLines()
        {
            // With a zero maximum there is nothing to scale against, and the y formula below would
            // divide by zero. Existing lines and labels are therefore removed and the method
            // stops.
            if (myCurrentMaxValue == 0)
            {
                if (myDottedLines.Count != 0)
                {
                    foreach (Line aLine in myDottedLines)
                    {
                        myGraphCanvas.Children.Remove(aLine);
                    }
                    myDottedLines.Clear();
                }
                if (myDottedTextBlocks.Count != 0)
                {
                    foreach (TextBlock aTextBlock in myDottedTextBlocks)
                    {
                        myGraphCanvas.Children.Remove(aTextBlock);
                    }

                    myDottedTextBlocks.Clear();
                }
                return;
            }

            // Allows one line per 50 pixels after reserving 72 pixels. A 372 pixel canvas gives
            // (372 - 72) / 50 = 6. The cast truncates toward zero, so a 100 pixel canvas gives 0
            // and a 50 pixel canvas gives (int)-0.44 = 0.
            int tmpNumOfDottedLines = (int)((myGraphCanvas.ActualHeight - 72) / 50);

            
            // New shapes are collected here and only put on the canvas after the old ones are
            // removed.
            List<Line> tmpLines = new List<Line>();
            List<TextBlock> tmpTextBlocks = new List<TextBlock>();
           
            int i;
            // When there is no room, the temporary lists stay empty, and the swap at the end
            // removes every existing line and label.
            if (tmpNumOfDottedLines > 0)
            {
                // Time values are handled in seconds, as the TimeSpan.FromSeconds label conversion
                // shows. The ladder takes the first step whose (lines + 1) multiple exceeds the
                // maximum. With max 1000 and 6 lines: 7*60 = 420 and 7*120 = 840 are too small,
                // and 7*180 = 1260 > 1000, so the step is 180 and lines fall at 180, 360, 540, 720
                // and 900.
                if (myGraphType == (int)eSSStatisticType.Time)
                {
                    double tmpGridUnit = 0;
                    // Below 120 seconds the step equals the maximum, which yields a single line at
                    // the top of the plot.
                    if (myCurrentMaxValue < 120)
                    {
                        tmpGridUnit = myCurrentMaxValue;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 60 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 60;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 120 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 120;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 180 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 180;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 240 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 240;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 300 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 300;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 600 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 600;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 900 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 900;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 1200 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 1200;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 1500 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 1500;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 1800 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 1800;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 2100 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 2100;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 2400 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 2400;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 2700 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 2700;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 3000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 3000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 3300 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 3300;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 3600 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 3600;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 5400 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 5400;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 7200 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 7200;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 9000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 9000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 10800 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 10800;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 14400 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 14400;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 18000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 18000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 21600 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 21600;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 25200 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 25200;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 28800 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 28800;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 32400 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 32400;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 36000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 36000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 54000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 54000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 72000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 72000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 90000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 90000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 108000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 108000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 126000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 126000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 144000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 144000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 162000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 162000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 180000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 180000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 198000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 198000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 360000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 360000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 540000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 540000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 720000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 720000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 900000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 900000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 1080000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 1080000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 1260000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 1260000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 1440000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 1440000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 1620000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 1620000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 1800000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 1800000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 2160000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 2160000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 2520000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 2520000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 2880000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 2880000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 3240000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 3240000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 3600000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 3600000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 5400000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 5400000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 7200000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 7200000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 9000000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 9000000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 10800000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 10800000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 12600000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 12600000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 14400000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 14400000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 16200000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 16200000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 18000000 > myCurrentMaxValue)
                    {
                        tmpGridUnit = 18000000;
                    }
                    else
                    {
                        tmpGridUnit = myCurrentMaxValue;
                    }

                    // The ladder guarantees max < (lines + 1) * step, so i * step <= max stops by
                    // i = lines at the latest. The canvas therefore never gets more lines than it
                    // has room for.
                    for (i = 1; (i * tmpGridUnit) <= myCurrentMaxValue; i++)
                    {
                        double tmpYValue = 0;
                        if (myCurrentMaxValue > 0)
                        {
                            // Maps a value to canvas y, with the plot starting at y = 10 and
                            // spanning ActualHeight - 48 pixels from the maximum down to zero. For
                            // height 372, max 1000 and value 180: 10 + (324 / 1000) * 820 =
                            // 275.68. The maximum itself lands at y = 10.
                            tmpYValue = 10 + ((myGraphCanvas.ActualHeight - 48) / myCurrentMaxValue) * (myCurrentMaxValue - (i * tmpGridUnit));
                        }

                        Line tmpLine = new Line();
                        tmpLine.Stroke = Brushes.Gray;
                        RenderOptions.SetEdgeMode(tmpLine, EdgeMode.Aliased);
                        tmpLine.SnapsToDevicePixels = true;
                        // Lines start at x = 58, leaving the 53 pixel wide label column at the
                        // left free, and stop 5 pixels short of the right edge.
                        tmpLine.X1 = 58;
                        tmpLine.Y1 = tmpYValue;
                        tmpLine.X2 = myGraphCanvas.ActualWidth - 5;
                        tmpLine.Y2 = tmpYValue;
                        // Dash pattern of 2 units drawn and 4 units gap, measured in stroke
                        // thickness.
                        tmpLine.StrokeDashArray = DoubleCollection.Parse("2,4");
                        tmpLines.Add(tmpLine);

                        // Lines within 30 pixels of the top get no label. Their line is still
                        // drawn.
                        if (tmpYValue > 30)
                        {
                            TextBlock tmpTextBlock = new TextBlock();
                            tmpTextBlock.Width = 53;
                            tmpTextBlock.Height = 15;
                            tmpTextBlock.Foreground = Brushes.Gray;
                            tmpTextBlock.FontSize = 12;
                            tmpTextBlock.TextAlignment = TextAlignment.Right;
                            Canvas.SetLeft(tmpTextBlock, 0);
                            // Raising the 15 pixel high label by 8 pixels roughly centres its text
                            // on the line.
                            Canvas.SetTop(tmpTextBlock, tmpYValue - 8);
                            TimeSpan tmpTimeSpan = TimeSpan.FromSeconds(i * tmpGridUnit);
                            // Hours include whole days, so 90000 seconds shows as "25:00" rather
                            // than "1:00". Seconds are dropped, so a 90 second step shows "0:01".
                            // Invariant culture keeps the digits independent of the selected
                            // language.
                            tmpTextBlock.Text = (tmpTimeSpan.Days * 24 + tmpTimeSpan.Hours).ToString(CultureInfo.InvariantCulture) + ":" + tmpTimeSpan.Minutes.ToString("00", CultureInfo.InvariantCulture);
                            tmpTextBlocks.Add(tmpTextBlock);
                        }
                    }
                }
                else
                {
                    // Non-time types are converted to display units before a step is chosen.
                    // Distance is divided by 1000 or by 1609.344, the metres in a mile, depending
                    // on myDistanceUnit. VAM is multiplied by 3.6, or by 3600 / 1609.344 for the
                    // other unit. Trainings are used as a plain count.
                    double tmpValueInUnit = 0;
                    if (myGraphType == (int)eSSStatisticType.Distance)
                    {
                        if (myDistanceUnit == 0)
                        {
                            tmpValueInUnit = myCurrentMaxValue / 1000;
                        }
                        else
                        {
                            tmpValueInUnit = myCurrentMaxValue / 1609.344;
                        }
                    }
                    else if (myGraphType == (int)eSSStatisticType.VAM)
                    {
                        if (myDistanceUnit == 0)
                        {
                            tmpValueInUnit = myCurrentMaxValue * 3.6;
                        }
                        else
                        {
                            tmpValueInUnit = myCurrentMaxValue * 3600 / 1609.344;
                        }
                    }
                    else if (myGraphType == (int)eSSStatisticType.Trainings)
                    {
                        tmpValueInUnit = myCurrentMaxValue;
                    }


                    double tmpGridUnit = 0;
                    // Below 2 display units, the step equals the value, producing one line at the
                    // top.
                    if (tmpValueInUnit < 2)
                    {
                        tmpGridUnit = tmpValueInUnit;
                    }
                    else if ((tmpNumOfDottedLines + 1) > tmpValueInUnit)
                    {
                        tmpGridUnit = 1;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 2 > tmpValueInUnit)
                    {
                        tmpGridUnit = 2;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 3 > tmpValueInUnit)
                    {
                        tmpGridUnit = 3;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 4 > tmpValueInUnit)
                    {
                        tmpGridUnit = 4;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 5 > tmpValueInUnit)
                    {
                        tmpGridUnit = 5;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 10 > tmpValueInUnit)
                    {
                        tmpGridUnit = 10;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 20 > tmpValueInUnit)
                    {
                        tmpGridUnit = 20;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 30 > tmpValueInUnit)
                    {
                        tmpGridUnit = 30;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 40 > tmpValueInUnit)
                    {
                        tmpGridUnit = 40;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 50 > tmpValueInUnit)
                    {
                        tmpGridUnit = 50;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 60 > tmpValueInUnit)
                    {
                        tmpGridUnit = 60;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 70 > tmpValueInUnit)
                    {
                        tmpGridUnit = 70;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 80 > tmpValueInUnit)
                    {
                        tmpGridUnit = 80;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 90 > tmpValueInUnit)
                    {
                        tmpGridUnit = 90;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 100 > tmpValueInUnit)
                    {
                        tmpGridUnit = 100;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 150 > tmpValueInUnit)
                    {
                        tmpGridUnit = 150;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 200 > tmpValueInUnit)
                    {
                        tmpGridUnit = 200;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 250 > tmpValueInUnit)
                    {
                        tmpGridUnit = 250;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 300 > tmpValueInUnit)
                    {
                        tmpGridUnit = 300;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 350 > tmpValueInUnit)
                    {
                        tmpGridUnit = 350;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 400 > tmpValueInUnit)
                    {
                        tmpGridUnit = 400;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 450 > tmpValueInUnit)
                    {
                        tmpGridUnit = 450;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 500 > tmpValueInUnit)
                    {
                        tmpGridUnit = 500;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 600 > tmpValueInUnit)
                    {
                        tmpGridUnit = 600;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 700 > tmpValueInUnit)
                    {
                        tmpGridUnit = 700;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 800 > tmpValueInUnit)
                    {
                        tmpGridUnit = 800;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 900 > tmpValueInUnit)
                    {
                        tmpGridUnit = 900;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 1000 > tmpValueInUnit)
                    {
                        tmpGridUnit = 1000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 1500 > tmpValueInUnit)
                    {
                        tmpGridUnit = 1500;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 2000 > tmpValueInUnit)
                    {
                        tmpGridUnit = 2000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 2500 > tmpValueInUnit)
                    {
                        tmpGridUnit = 2500;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 3000 > tmpValueInUnit)
                    {
                        tmpGridUnit = 3000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 3500 > tmpValueInUnit)
                    {
                        tmpGridUnit = 3500;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 4000 > tmpValueInUnit)
                    {
                        tmpGridUnit = 4000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 4500 > tmpValueInUnit)
                    {
                        tmpGridUnit = 4500;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 5000 > tmpValueInUnit)
                    {
                        tmpGridUnit = 5000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 6000 > tmpValueInUnit)
                    {
                        tmpGridUnit = 6000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 7000 > tmpValueInUnit)
                    {
                        tmpGridUnit = 7000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 8000 > tmpValueInUnit)
                    {
                        tmpGridUnit = 8000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 9000 > tmpValueInUnit)
                    {
                        tmpGridUnit = 9000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 10000 > tmpValueInUnit)
                    {
                        tmpGridUnit = 10000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 15000 > tmpValueInUnit)
                    {
                        tmpGridUnit = 15000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 20000 > tmpValueInUnit)
                    {
                        tmpGridUnit = 20000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 25000 > tmpValueInUnit)
                    {
                        tmpGridUnit = 25000;
                    }
                    else if ((tmpNumOfDottedLines + 1) * 30000 > tmpValueInUnit)
                    {
                        tmpGridUnit = 30000;
                    }
                    else
                    {
                        tmpGridUnit = tmpValueInUnit;
                    }

                    for (i = 1; (i * tmpGridUnit) <= tmpValueInUnit; i++)
                    {
                        double tmpYValue = 0;
                        if (tmpValueInUnit > 0)
                        {
                            // Same y mapping as the time branch, but using the converted value
                            // instead of the raw maximum.
                            tmpYValue = 10 + ((myGraphCanvas.ActualHeight - 48) / tmpValueInUnit) * (tmpValueInUnit - (i * tmpGridUnit));
                        }

                        Line tmpLine = new Line();
                        tmpLine.Stroke = Brushes.Gray;
                        RenderOptions.SetEdgeMode(tmpLine, EdgeMode.Aliased);
                        tmpLine.SnapsToDevicePixels = true;
                        tmpLine.X1 = 58;
                        tmpLine.Y1 = tmpYValue;
                        tmpLine.X2 = myGraphCanvas.ActualWidth - 5;
                        tmpLine.Y2 = tmpYValue;
                        tmpLine.StrokeDashArray = DoubleCollection.Parse("2,4");
                        tmpLines.Add(tmpLine);

                        // The label cut-off is 45 pixels from the top here, compared with 30 in
                        // the time branch.
                        if (tmpYValue > 45)
                        {
                            TextBlock tmpTextBlock = new TextBlock();
                            tmpTextBlock.Width = 53;
                            tmpTextBlock.Height = 15;
                            tmpTextBlock.Foreground = Brushes.Gray;
                            tmpTextBlock.FontSize = 12;
                            tmpTextBlock.TextAlignment = TextAlignment.Right;
                            Canvas.SetLeft(tmpTextBlock, 0);
                            Canvas.SetTop(tmpTextBlock, tmpYValue - 8);
                            // The "0" format rounds to a whole number. A single line at 1.4 units
                            // is therefore labelled "1", and one at 1.6 units is labelled "2".
                            tmpTextBlock.Text = (i * tmpGridUnit).ToString("0", CultureInfo.InvariantCulture);
                            tmpTextBlocks.Add(tmpTextBlock);
                        }
                    }
                }
            }

            
            // The old lines leave the canvas before the list is replaced, otherwise they would
            // stay drawn with no reference left to remove them later.
            foreach (Line aLine in myDottedLines)
            {
                myGraphCanvas.Children.Remove(aLine);
            }
            myDottedLines.Clear();

            myDottedLines = tmpLines;
            foreach (Line aLine in myDottedLines)
            {
                // Inserting at index 0 places the lines before the existing canvas children. With
                // no explicit z-index set, they are drawn underneath the graph content.
                myGraphCanvas.Children.Insert(0, aLine);
            }


            // Labels are swapped the same way but appended at the end, so they are drawn above
            // other canvas children.
            foreach (TextBlock aTextBlock in myDottedTextBlocks)
            {
                myGraphCanvas.Children.Remove(aTextBlock);
            }

            myDottedTextBlocks.Clear();

            myDottedTextBlocks = tmpTextBlocks;
            foreach (TextBlock aTextBlock in myDottedTextBlocks)
            {
                myGraphCanvas.Children.Add(aTextBlock);
            }


        }

        /// <summary>
        /// Plain data holder pairing one bar's value, planning value, totals and date span with its
        /// two Rectangle shapes and an index. It has no behaviour of its own.
        /// </summary>
        class SpordiaSSTrainingRectangle
        {
            public double myValue;
            public double myPlanningValue;

            public double myTotalDistance;
            public double myTotalTime;

            public DateTime myStartDate;
            public DateTime myEndDate;

            public Rectangle myRectangle;
            public Rectangle myPlanningRectangle;
            public int myIndex;
        }

        /// <summary>
        /// Plain data holder for one line point: a value, a separately stored sum value, distance
        /// and time totals, and an index.
        /// </summary>
        class SpordiaSSTrainingLine
        {
            public double myValue;

            public double mySumValue;

            public double myTotalDistance;
            public double myTotalTime;

            public int myIndex;
        }

        /// <summary>
        /// Plain data holder pairing a sum value with the Line shape drawn for it and an index.
        /// </summary>
        class SpordiaSSPlanningLine
        {
            public double mySumValue;

            public Line myLine;
            public int myIndex;
        }







        /// <summary>
        /// Redraws only for the five training record and seance entries listed. Changes to any
        /// other data entry are ignored here.
        /// </summary>
        private void OnDataChanged(Object sender, SpordiaDataChangedEventArgs e)
        {
            if (e.DataEntry == SpordiaDataEntryEnum.SE_TRAINING_RECORD_X_COORDINATES ||
                e.DataEntry == SpordiaDataEntryEnum.SE_TRAINING_SEANCE_INDICES ||
                e.DataEntry == SpordiaDataEntryEnum.SE_TRAINING_SEANCE_START_TIMES ||
                e.DataEntry == SpordiaDataEntryEnum.SE_TRAINING_SEANCE_DURATIONS ||
                e.DataEntry == SpordiaDataEntryEnum.SE_TRAINING_SEANCE_DISTANCES)
            {
                UpdateGraphElements();
                if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
                {
                    UpdateDayGraphVerticalLinePosition(-1, false, true);
                }
            }
        }

        /// <summary>
        /// Notifications whose Index is -10 or -100 return without redrawing. Every other filter
        /// change rebuilds the graph like a data change.
        /// </summary>
        private void OnFilterChanged(Object sender, SpordiaDataChangedEventArgs e)
        {
            if (e.Index == -10 || e.Index == -100)
            {
                return;
            }

            UpdateGraphElements();
            if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
            {
                UpdateDayGraphVerticalLinePosition(-1, false, true);
            }
        }

        /// <summary>
        /// A change in the number of records triggers the same redraw as a data change.
        /// </summary>
        private void OnRecordCountChanged(Object sender, EventArgs e)
        {
            UpdateGraphElements();
            if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
            {
                UpdateDayGraphVerticalLinePosition(-1, false, true);
            }
        }

        /// <summary>
        /// Configured formats with a full month name ("MMMM") are replaced by the fixed short form
        /// "d. MMM yyyy". Any other format is used unchanged as the short format.
        /// </summary>
        private void OnDateFormatChanged(Object sender, EventArgs e)
        {
            if (myConfigManager.DateFormat.Contains("MMMM"))
            {
                myShortDateFormat = "d. MMM yyyy";
            }
            else
            {
                myShortDateFormat = myConfigManager.DateFormat;
            }

            // Planning dates are redrawn only in weekly planning mode (myPlanningPeriod == 2). The
            // x-axis labels are redrawn for every period except Range.
            if(myPlanningPeriod == 2)
            {
                UpdateDisplayedPlanning();
            }

            if(myGraphTimePeriod != (int)eSSTimePeriods.Range)
            {
                UpdateXAxisDescriptions(false);
            }

            if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
            {
                UpdateDayGraphVerticalLinePosition(-1, false, true);
            }
        }








        /// <summary>
        /// Returns a fixed name. Unlike the tooltip, it is not localized.
        /// </summary>
        public string PluginName
        {
            get
            {
                return "eLanvoVex";
            }
        }


        /// <summary>
        /// The string is looked up on every read, so the tooltip follows language changes without
        /// being cached.
        /// </summary>
        public string PluginToolTip
        {
            get
            {
                SpordiaLocalizationManager aLocalizationManager = SpordiaLocalizationManager.Instance;

                return aLocalizationManager.GetLocalizedString("SS_PLUGIN_TOOL_TIP");
            }
        }

        public ImageSource PluginImageSource
        {
            get
            {
                return myPluginImageSource;
            }
        }

        /// <summary>
        /// Reads the new unit from the configuration and shows it on the unit button, using Enabled
        /// for unit 0 and Enabled2 otherwise. Planning values are redisplayed for every graph type.
        /// </summary>
        private void OnDistanceUnitChanged(object sender, EventArgs e)
        {
            myDistanceUnit = myConfigManager.DistanceUnit;
            if (myDistanceUnit == 0)
            {
                myDistanceUnitHandler.ButtonState = ButtonState.Enabled;
            }
            else
            {
                myDistanceUnitHandler.ButtonState = ButtonState.Enabled2;
            }

            UpdateDisplayedPlanning();

            // In UpdateDottedLines only Distance and VAM values are converted by unit, so only
            // these graph types need their value axis and day line refreshed.
            if (myGraphType == (int)eSSStatisticType.Distance || myGraphType == (int)eSSStatisticType.VAM)
            {
                UpdateValueAxisDescription();
                if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
                {
                    UpdateDayGraphVerticalLinePosition(-1, false, true);
                }
            }
        }

        /// <summary>
        /// Rebuilds the culture, then re-reads every localized text, tooltip and image before
        /// refreshing the date range text, planning and axis labels. This way they are formatted
        /// with the new culture and strings.
        /// </summary>
        private void OnLanguageChanged(Object sender, EventArgs e)
        {
            myLanguage = myConfigManager.Language;
            switch (myLanguage)
            {
                case SpordiaLanguage.English:
                    // Passing false for useUserOverride ignores the user's own regional settings,
                    // so formats depend only on the chosen language.
                    myCultureInfo = new CultureInfo("en-US", false);
                    break;

                case SpordiaLanguage.BritishEnglish:
                    myCultureInfo = new CultureInfo("en-GB", false);
                    break;

                case SpordiaLanguage.Slovak:
                    myCultureInfo = new CultureInfo("sk-SK", false);
                    // A newly built CultureInfo is writable, so its abbreviated month names can be
                    // replaced. The .NET setter requires an array of exactly 13 entries and throws
                    // otherwise.
                    myCultureInfo.DateTimeFormat.AbbreviatedMonthNames = mySlovakAbbreviatedMonthNames;
                    break;

                // Any other language falls back to US English formatting.
                default:
                    myCultureInfo = new CultureInfo("en-US", false);
                    break;
            }

            SpordiaLocalizationManager aLocalizationManager = SpordiaLocalizationManager.Instance;

            // The filter switch caption depends on whether filtered records are currently
            // included.
            if (myWithFilteredFlag)
            {
                myFilterSwitchTextBlock.Text = aLocalizationManager.GetLocalizedString("INCLUDING_FILTER_TEXT");
            }
            else
            {
                myFilterSwitchTextBlock.Text = aLocalizationManager.GetLocalizedString("EXCLUDING_FILTER_TEXT");
            }
            myPlanningSwitchTextBlock.Text = aLocalizationManager.GetLocalizedString("PLANNING_TEXT");

            myPlanningPeriodHandler.ToolTipString = aLocalizationManager.GetLocalizedString("PLANNING_PERIOD_TOOL_TIP");
            myDistanceUnitHandler.ToolTipString = aLocalizationManager.GetLocalizedString("DISTANCE_UNIT_TOOL_TIP");
            myRunningSwitchHandler.ToolTipString = aLocalizationManager.GetLocalizedString("RUNNING_SWITCH_TOOL_TIP");
            myCyclingSwitchHandler.ToolTipString = aLocalizationManager.GetLocalizedString("CYCLING_SWITCH_TOOL_TIP");
            myMtbSwitchHandler.ToolTipString = aLocalizationManager.GetLocalizedString("MTB_SWITCH_TOOL_TIP");
            myFilterSwitchHandler.ToolTipString = aLocalizationManager.GetLocalizedString("FILTER_SWITCH_TOOL_TIP");
            myPlanningSwitchHandler.ToolTipString = aLocalizationManager.GetLocalizedString("PLANNING_SWITCH_TOOL_TIP");

            ((TextBlock)((Border)myDateRangeToolTip.Content).Child).Inlines.Clear();
            ((TextBlock)((Border)myDateRangeToolTip.Content).Child).Inlines.Add("\n" + " " + aLocalizationManager.GetLocalizedString("DATE_RANGE_TOOL_TIP") + " " + "\n");

            // The planning button's three state images are reloaded for the new language. The
            // displayed image is then reset to the enabled one, because the control would
            // otherwise keep showing the previous language's picture.
            myPlanningTextHandler.EnabledSource = GetLocalizedPngImageSource("SpordiaSSModulPlanningEnabled");
            myPlanningTextHandler.PressedSource = GetLocalizedPngImageSource("SpordiaSSModulPlanningPressed");
            myPlanningTextHandler.OverSource = GetLocalizedPngImageSource("SpordiaSSModulPlanningOver");
            myPlanningTextHandler.ButtonImage.Source = myPlanningTextHandler.EnabledSource;

            // The caption is sized to the bitmap's pixel width and height, so it displays at its
            // pixel size regardless of any DPI stored in the file.
            myCaptionImage.Source = GetLocalizedPngImageSource("SpordiaSSModulCaption");
            myCaptionImage.Width = ((BitmapSource)myCaptionImage.Source).PixelWidth;
            myCaptionImage.Height = ((BitmapSource)myCaptionImage.Source).PixelHeight;


            // These run after the culture and localized strings are set, so the date text,
            // planning and axis labels pick up the new language.
            UpdateDateRangeText();
            UpdateDisplayedPlanning();

            UpdateXAxisDescriptions(false);
            if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
            {
                UpdateDayGraphVerticalLinePosition(-1, false, true);
            }
        }

        /// <summary>
        /// Builds a pack URI to a resource in the eLanvoVex assembly, adding "_EN.png" for either
        /// English variant and "_SK.png" for Slovak. It decodes the PNG and returns its first
        /// frame. Because that frame is a BitmapSource, callers can cast the result to read its
        /// pixel size.
        /// </summary>
        private ImageSource GetLocalizedPngImageSource(String id_in)
        {
            string aSourceString = "pack://application:,,,/eLanvoVex;Component/Resources/" + id_in;

            if (myLanguage == SpordiaLanguage.English || myLanguage == SpordiaLanguage.BritishEnglish)
            {
                aSourceString += "_EN.png";
            }
            else if (myLanguage == SpordiaLanguage.Slovak)
            {
                aSourceString += "_SK.png";
            }

            Uri aUri = new Uri(aSourceString);
            // PreservePixelFormat keeps the image's stored pixel format rather than converting it
            // on decode.
            PngBitmapDecoder aDecoder = new PngBitmapDecoder(aUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            return aDecoder.Frames[0];
        }
    }
}
