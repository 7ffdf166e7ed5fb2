/*
 * Lays out the bottom time axis of a graph canvas and the vertical day cursor with its info texts.
 * UpdateXAxisDescriptions picks one of three layouts from myGraphTimePeriod: day ticks for Annual,
 * week ticks for Monthly and twelve month slots for Range. With onlyPositions_in false it also
 * rebuilds the label texts and re-adds the elements to myGraphCanvas, recording them in
 * myXAxisDescriptionElements so the next rebuild can remove them. Mouse moves over the line graph
 * path go to UpdateDayGraphVerticalLinePosition, which turns an x position into a day offset,
 * fills the date, value and plan texts and moves the cursor line. When the mouse leaves the path,
 * UpdateLineGraphVerticalLineDayOffset puts the cursor back on today or the last day.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

using SpordiaPlugin;
using SpordiaConfiguration;
using FenviNix;

namespace LanvoVex
{
    public partial class LanvoVexPlugin : Grid, ISpordiaPlugin
    {
        /// <summary>
        /// With onlyPositions_in true only coordinates and widths change and the texts and canvas
        /// children stay as they are. With false the elements are removed, their texts rebuilt and
        /// they are added back.
        /// </summary>
        void UpdateXAxisDescriptions(bool onlyPositions_in)
        {
            // These margins must match the ones in UpdateDayGraphVerticalLinePosition so the axis
            // ticks line up with the cursor; the plot width is the canvas width minus 70.
            int xleftoffset = 60;
            int offsetright = 10;
            int offset = xleftoffset + offsetright;

            // Elements must leave the canvas before they are added again, because WPF throws when
            // a UIElement that is already a child is added to a panel a second time.
            if (onlyPositions_in == false)
            {
                foreach (UIElement element in myXAxisDescriptionElements)
                {
                    myGraphCanvas.Children.Remove(element);
                }

                myXAxisDescriptionElements.Clear();
            }

            if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
            {
                // Each day gets one slot of equal width, for example (800 - 70) / 365 = 2.0
                // pixels.
                double lineoffset = (myGraphCanvas.ActualWidth - offset) / myNumberOfDays;

                // Ticks sit at slot centres, so this marks day index 182; with 2.0 pixel slots it
                // lands at 60 + 1 + 364 = 425.
                myXAxisMidleLine.X1 = xleftoffset + lineoffset / 2.0 + 182.0 * lineoffset;
                // Every tick runs from 33 to 38 pixels above the canvas bottom, a 5 pixel mark
                // above the label row.
                myXAxisMidleLine.Y1 = myGraphCanvas.ActualHeight - 33.0;
                myXAxisMidleLine.X2 = myXAxisMidleLine.X1;
                myXAxisMidleLine.Y2 = myGraphCanvas.ActualHeight - 38.0;

                // Equal to the centre of the last slot, index myNumberOfDays - 1, written as one
                // half slot back from the right end.
                myXAxisEndLine.X1 = xleftoffset - lineoffset / 2.0 + myNumberOfDays * lineoffset;
                myXAxisEndLine.Y1 = myGraphCanvas.ActualHeight - 33.0;
                myXAxisEndLine.X2 = myXAxisEndLine.X1;
                myXAxisEndLine.Y2 = myGraphCanvas.ActualHeight - 38.0;

                // The start label is pinned at 38 pixels, the same floor the Monthly branch uses
                // for its start labels.
                Canvas.SetLeft(myXAxisStartTopTextBlock, 38);
                Canvas.SetTop(myXAxisStartTopTextBlock, myGraphCanvas.ActualHeight - 22.0);

                // The middle label begins 45 pixels left of its tick, which puts the tick roughly
                // under its centre.
                Canvas.SetLeft(myXAxisMidleTopTextBlock, myXAxisMidleLine.X1 - 45.0);
                Canvas.SetTop(myXAxisMidleTopTextBlock, myGraphCanvas.ActualHeight - 22.0);

                // The end label is anchored from the right edge, so its position does not depend
                // on its text width.
                Canvas.SetRight(myXAxisEndTopTextBlock, 5);
                Canvas.SetTop(myXAxisEndTopTextBlock, myGraphCanvas.ActualHeight - 22.0);

                if (onlyPositions_in == false)
                {
                    CultureInfo info;

                    // A format with "MMM" prints month names, so it uses the plugin culture; other
                    // formats use the invariant culture so the digits and separators stay fixed.
                    if (myShortDateFormat.Contains("MMM"))
                    {
                        info = myCultureInfo;
                    }
                    else
                    {
                        info = CultureInfo.InvariantCulture;
                    }

                    DateTime date = new DateTime(myStartYear, myStartMonth, 1);

                    myXAxisStartTopTextBlock.Text = date.ToString(myShortDateFormat, info);
                    // NaN restores automatic width, which clears the measured width the Monthly
                    // branch may have set on this shared text block.
                    myXAxisStartTopTextBlock.Width = double.NaN;

                    // Start plus 182 days is the date of day index 182, the same day the middle
                    // tick marks.
                    date = date.AddDays(182.0);
                    myXAxisMidleTopTextBlock.Text = date.ToString(myShortDateFormat, info);

                    // The end label shows the last calendar day of the stop month, for example
                    // 2024-02-29 for February 2024.
                    date = new DateTime(myStopYear, myStopMonth, DateTime.DaysInMonth(myStopYear, myStopMonth));
                    myXAxisEndTopTextBlock.Text = date.ToString(myShortDateFormat, info);

                    myGraphCanvas.Children.Add(myXAxisMidleLine);
                    myXAxisDescriptionElements.Add(myXAxisMidleLine);

                    myGraphCanvas.Children.Add(myXAxisEndLine);
                    myXAxisDescriptionElements.Add(myXAxisEndLine);

                    myGraphCanvas.Children.Add(myXAxisStartTopTextBlock);
                    myXAxisDescriptionElements.Add(myXAxisStartTopTextBlock);

                    myGraphCanvas.Children.Add(myXAxisMidleTopTextBlock);
                    myXAxisDescriptionElements.Add(myXAxisMidleTopTextBlock);

                    myGraphCanvas.Children.Add(myXAxisEndTopTextBlock);
                    myXAxisDescriptionElements.Add(myXAxisEndTopTextBlock);
                }
            }
            else if (myGraphTimePeriod == (int)eSSTimePeriods.Monthly)
            {
                // Here the texts are built before the positions because the start labels are
                // centred from their measured widths.
                if (onlyPositions_in == false)
                {
                    CultureInfo info;

                    if (myShortDateFormat.Contains("MMM"))
                    {
                        info = myCultureInfo;
                    }
                    else
                    {
                        info = CultureInfo.InvariantCulture;
                    }

                    DateTime date = new DateTime(myStartYear, myStartMonth, 1);

                    myXAxisStartTopTextBlock.Text = date.ToString(myShortDateFormat, info);
                    FontFamily family = myXAxisStartTopTextBlock.FontFamily;
                    // Widths are measured with a Medium weight typeface; the 3 pixel margin leaves
                    // room so the text is not clipped.
                    Typeface typeface = new Typeface(family, FontStyles.Normal, FontWeights.Medium, FontStretches.Normal);
                    FormattedText formattext = new FormattedText(myXAxisStartTopTextBlock.Text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, myXAxisStartTopTextBlock.FontSize, myXAxisStartTopTextBlock.Foreground);
                    myXAxisStartTopTextBlock.Width = formattext.Width + 3.0;

                    // The do loop always advances at least once, so a start that already falls on
                    // the first day of the week moves a full week ahead.
                    do
                    {
                        date = date.AddDays(1);
                    }
                    while (date.DayOfWeek != CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);

                    // Stepping back one day gives the last day of the first week: a Monday
                    // 2021-03-01 start with Monday as first weekday reaches 03-08 and then 03-07.
                    date = new DateTime(date.Ticks - TimeSpan.TicksPerDay);

                    myXAxisStartBottomTextBlock.Text = date.ToString(myShortDateFormat, info);

                    formattext = new FormattedText(myXAxisStartBottomTextBlock.Text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, myXAxisStartBottomTextBlock.FontSize, myXAxisStartBottomTextBlock.Foreground);
                    myXAxisStartBottomTextBlock.Width = formattext.Width + 3.0;

                    // With E as the first week's end, E + 176 is the first day of week index 26,
                    // the week the middle tick marks.
                    date = date.AddDays(176);
                    myXAxisMidleTopTextBlock.Text = date.ToString(myShortDateFormat, info);

                    // E + 182 is the last day of week index 26, so the two middle labels show that
                    // week's first and last day.
                    date = date.AddDays(6);
                    myXAxisMidleBottomTextBlock.Text = date.ToString(myShortDateFormat, info);

                    // E + 183 + 7 * (weeks - 28) equals E + 1 + 7 * (weeks - 2), the first day of
                    // the last week, index myNumberOfWeeks - 1.
                    date = date.AddDays(1 + 7 * (myNumberOfWeeks - 28));
                    myXAxisEndTopTextBlock.Text = date.ToString(myShortDateFormat, info);

                    // The bottom end label closes the last week on the final calendar day of the
                    // stop month instead of a full week.
                    date = new DateTime(myStopYear, myStopMonth, DateTime.DaysInMonth(myStopYear, myStopMonth));
                    myXAxisEndBottomTextBlock.Text = date.ToString(myShortDateFormat, info);

                    myGraphCanvas.Children.Add(myXAxisStartLine);
                    myXAxisDescriptionElements.Add(myXAxisStartLine);

                    myGraphCanvas.Children.Add(myXAxisMidleLine);
                    myXAxisDescriptionElements.Add(myXAxisMidleLine);

                    myGraphCanvas.Children.Add(myXAxisEndLine);
                    myXAxisDescriptionElements.Add(myXAxisEndLine);

                    myGraphCanvas.Children.Add(myXAxisStartTopTextBlock);
                    myXAxisDescriptionElements.Add(myXAxisStartTopTextBlock);

                    myGraphCanvas.Children.Add(myXAxisStartBottomTextBlock);
                    myXAxisDescriptionElements.Add(myXAxisStartBottomTextBlock);

                    myGraphCanvas.Children.Add(myXAxisMidleTopTextBlock);
                    myXAxisDescriptionElements.Add(myXAxisMidleTopTextBlock);

                    myGraphCanvas.Children.Add(myXAxisMidleBottomTextBlock);
                    myXAxisDescriptionElements.Add(myXAxisMidleBottomTextBlock);

                    myGraphCanvas.Children.Add(myXAxisEndTopTextBlock);
                    myXAxisDescriptionElements.Add(myXAxisEndTopTextBlock);

                    myGraphCanvas.Children.Add(myXAxisEndBottomTextBlock);
                    myXAxisDescriptionElements.Add(myXAxisEndBottomTextBlock);
                }

                // In this layout each slot is one week, so the cursor math, which uses days, does
                // not apply here.
                double lineoffset = (myGraphCanvas.ActualWidth - offset) / myNumberOfWeeks;

                myXAxisStartLine.X1 = xleftoffset + lineoffset / 2.0;
                myXAxisStartLine.Y1 = myGraphCanvas.ActualHeight - 33.0;
                myXAxisStartLine.X2 = myXAxisStartLine.X1;
                myXAxisStartLine.Y2 = myGraphCanvas.ActualHeight - 38.0;

                // Week index 26 matches the week whose dates the middle labels show.
                myXAxisMidleLine.X1 = xleftoffset + lineoffset / 2.0 + 26.0 * lineoffset;
                myXAxisMidleLine.Y1 = myGraphCanvas.ActualHeight - 33.0;
                myXAxisMidleLine.X2 = myXAxisMidleLine.X1;
                myXAxisMidleLine.Y2 = myGraphCanvas.ActualHeight - 38.0;

                myXAxisEndLine.X1 = xleftoffset - lineoffset / 2.0 + myNumberOfWeeks * lineoffset;
                myXAxisEndLine.Y1 = myGraphCanvas.ActualHeight - 33.0;
                myXAxisEndLine.X2 = myXAxisEndLine.X1;
                myXAxisEndLine.Y2 = myGraphCanvas.ActualHeight - 38.0;

                // The start labels are centred on the first tick but clamped to at least 38 pixels
                // so a wide label cannot reach into the left margin.
                double startLeft = myXAxisStartLine.X1 - myXAxisStartTopTextBlock.Width / 2.0;

                if (startLeft < 38)
                {
                    startLeft = 38;
                }

                double startBottomLeft = myXAxisStartLine.X1 - myXAxisStartBottomTextBlock.Width / 2.0;

                if (startBottomLeft < 38)
                {
                    startBottomLeft = 38;
                }

                Canvas.SetLeft(myXAxisStartTopTextBlock, startLeft);
                // Two label rows: the top row is 30 pixels above the bottom and the bottom row is
                // 15 pixels above it.
                Canvas.SetTop(myXAxisStartTopTextBlock, myGraphCanvas.ActualHeight - 30.0);

                Canvas.SetLeft(myXAxisStartBottomTextBlock, startBottomLeft);
                Canvas.SetTop(myXAxisStartBottomTextBlock, myGraphCanvas.ActualHeight - 15.0);

                Canvas.SetLeft(myXAxisMidleTopTextBlock, myXAxisMidleLine.X1 - 45.0);
                Canvas.SetTop(myXAxisMidleTopTextBlock, myGraphCanvas.ActualHeight - 30.0);

                Canvas.SetLeft(myXAxisMidleBottomTextBlock, myXAxisMidleLine.X1 - 45.0);
                Canvas.SetTop(myXAxisMidleBottomTextBlock, myGraphCanvas.ActualHeight - 15.0);

                Canvas.SetRight(myXAxisEndTopTextBlock, 5);
                Canvas.SetTop(myXAxisEndTopTextBlock, myGraphCanvas.ActualHeight - 30.0);

                Canvas.SetRight(myXAxisEndBottomTextBlock, 5);
                Canvas.SetTop(myXAxisEndBottomTextBlock, myGraphCanvas.ActualHeight - 15.0);
            }
            else if (myGraphTimePeriod == (int)eSSTimePeriods.Range)
            {
                // Range always has twelve month slots; a canvas narrower than the margins would
                // give a negative slot, so it is clamped to 0.
                double lineoffset = (myGraphCanvas.ActualWidth - offset) / 12.0;

                if (lineoffset < 0)
                {
                    lineoffset = 0.0;
                }

                double width = 0.0;

                // Slots under 30 pixels shift every label left by half the shortfall: a 25 pixel
                // slot gives (30 - 25) / 2 = 2.5.
                if (lineoffset < 30.0)
                {
                    width = 30.0 - lineoffset;
                    width = width / 2.0;
                }

                for (int i = 0; i < 12; i++)
                {
                    myMonthXAxisLines[i].X1 = xleftoffset + lineoffset / 2.0 + i * lineoffset;
                    myMonthXAxisLines[i].Y1 = myGraphCanvas.ActualHeight - 33.0;

                    myMonthXAxisLines[i].X2 = xleftoffset + lineoffset / 2.0 + i * lineoffset;
                    myMonthXAxisLines[i].Y2 = myGraphCanvas.ActualHeight - 38.0;

                    // Each month label is exactly as wide as its slot and starts at the slot's
                    // left edge, so it is centred under that slot's tick.
                    myMonthXAxisTextBlocks[i].Width = lineoffset;

                    Canvas.SetLeft(myMonthXAxisTextBlocks[i], xleftoffset + i * lineoffset - width);
                    Canvas.SetTop(myMonthXAxisTextBlocks[i], myGraphCanvas.ActualHeight - 30.0);

                    // The first and last months always stay visible; the ten in between are
                    // collapsed when slots are narrower than 30 pixels.
                    switch (i)
                    {
                        case 0:
                        case 11: // last
                            myMonthXAxisTextBlocks[i].Visibility = Visibility.Visible;
                            break;

                        default:
                            if (lineoffset < 30.0)
                            {
                                myMonthXAxisTextBlocks[i].Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                myMonthXAxisTextBlocks[i].Visibility = Visibility.Visible;
                            }
                            break;
                    }
                }

                // The year labels take the first and last month slots in the lower row.
                myMonthXAxisStartYearTextBlock.Width = lineoffset;
                Canvas.SetLeft(myMonthXAxisStartYearTextBlock, xleftoffset - width);
                Canvas.SetTop(myMonthXAxisStartYearTextBlock, myGraphCanvas.ActualHeight - 15.0);

                myMonthXAxisEndYearTextBlock.Width = lineoffset;
                Canvas.SetLeft(myMonthXAxisEndYearTextBlock, xleftoffset + 11 * lineoffset - width);
                Canvas.SetTop(myMonthXAxisEndYearTextBlock, myGraphCanvas.ActualHeight - 15.0);

                if (onlyPositions_in == false)
                {
                    // Names start at the start month and wrap after December: start month 11 gives
                    // Nov, Dec, Jan and on through Oct.
                    int monthIndex = myStartMonth - 1;

                    for (int i = 0; i < 12; i++)
                    {
                        myMonthXAxisTextBlocks[i].Text = myCultureInfo.DateTimeFormat.AbbreviatedMonthNames[monthIndex];
                        monthIndex++;

                        if (monthIndex > 11)
                        {
                            monthIndex = monthIndex - 12;
                        }

                        myGraphCanvas.Children.Add(myMonthXAxisTextBlocks[i]);
                        myXAxisDescriptionElements.Add(myMonthXAxisTextBlocks[i]);
                    }

                    // Only the start and stop years are shown, under the first and last month.
                    myMonthXAxisStartYearTextBlock.Text = myStartYear.ToString(CultureInfo.InvariantCulture);
                    myMonthXAxisEndYearTextBlock.Text = myStopYear.ToString(CultureInfo.InvariantCulture);

                    foreach (Line line in myMonthXAxisLines)
                    {
                        myGraphCanvas.Children.Add(line);
                        myXAxisDescriptionElements.Add(line);
                    }

                    myGraphCanvas.Children.Add(myMonthXAxisStartYearTextBlock);
                    myXAxisDescriptionElements.Add(myMonthXAxisStartYearTextBlock);

                    myGraphCanvas.Children.Add(myMonthXAxisEndYearTextBlock);
                    myXAxisDescriptionElements.Add(myMonthXAxisEndYearTextBlock);
                }
            }
        }

        /// <summary>
        /// The position is taken relative to the path, so the x value is already measured from the
        /// plot's left edge, not the canvas edge.
        /// </summary>
        void OnLineGraphMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Point point = e.GetPosition(myLineGraphPath);
            UpdateDayGraphVerticalLinePosition(point.X, true, true);
        }

        /// <summary>
        /// If today falls in the twelve months from the first day of the start month, the cursor
        /// goes to today's index, otherwise to the last day: a 2024-03-01 start on 2024-03-11 gives
        /// 10, and out of range gives 364 or 365.
        /// </summary>
        void UpdateLineGraphVerticalLineDayOffset()
        {
            DateTime rangeStart = new DateTime(myStartYear, myStartMonth, 1);
            DateTime rangeStop = new DateTime(myStartYear + 1, myStartMonth, 1);

            if (rangeStart <= DateTime.Today && rangeStop > DateTime.Today)
            {
                myLineGraphVerticalLineDayOffset = (DateTime.Today - rangeStart).Days;
            }
            else
            {
                myLineGraphVerticalLineDayOffset = (rangeStop - rangeStart).Days - 1;
            }

            // The -1 is ignored because updateOffset_in is false; only the texts and the line
            // position are refreshed.
            UpdateDayGraphVerticalLinePosition(-1, false, true);
        }

        void OnPathIsMouseOverChanged(object sender, EventArgs args)
        {
            // The handler runs on every change of IsMouseOver, but only the change to not-over
            // resets the cursor.
            if (myLineGraphPath.IsMouseOver == false)
            {
                UpdateLineGraphVerticalLineDayOffset();
            }
        }

        /// <summary>
        /// The three flags let callers move the line with or without recomputing the day from x and
        /// with or without refreshing the texts.
        /// </summary>
        void UpdateDayGraphVerticalLinePosition(double offsetX_in, bool updateOffset_in, bool updateText_in)
        {
            int xleftoffset = 60;
            int offsetright = 10;
            int yoffsettop = 10;
            int yoffsetbottom = 40;
            int offset = xleftoffset + offsetright;

            // The same day slot width as the Annual axis, clamped to 0 for canvases narrower than
            // the margins.
            double lineoffset = (myGraphCanvas.ActualWidth - offset) / myNumberOfDays;

            if (lineoffset < 0.0)
            {
                lineoffset = 0.0;
            }

            if (updateOffset_in)
            {
                if (lineoffset > 0)
                {
                    // The x position is divided by the slot width and truncated: 101 pixels with
                    // 2.0 pixel slots gives day 50.
                    myLineGraphVerticalLineDayOffset = (int)(offsetX_in / lineoffset);
                }
                else
                {
                    myLineGraphVerticalLineDayOffset = 0;
                }

                // Positions past the last slot are capped at the last day, index myNumberOfDays -
                // 1.
                if (myLineGraphVerticalLineDayOffset >= myNumberOfDays)
                {
                    myLineGraphVerticalLineDayOffset = myNumberOfDays - 1;
                }
            }

            if (updateText_in)
            {
                CultureInfo info;

                if (myShortDateFormat.Contains("MMM"))
                {
                    info = myCultureInfo;
                }
                else
                {
                    info = CultureInfo.InvariantCulture;
                }

                DateTime date = new DateTime(myStartYear, myStartMonth, 1);

                // The date text shows the range start and the selected day, for example start plus
                // 50 days.
                myGraphInfoDateTextBlock.Text = date.ToString(myShortDateFormat, info) + " - " + date.AddDays(myLineGraphVerticalLineDayOffset).ToString(myShortDateFormat, info);

                double value = 0;

                // This keeps the sum of the last line whose index is not past the cursor day and
                // stops at the first one past it. It finds that line only when myDaysLines is
                // sorted by ascending index, and it leaves 0 when no line qualifies.
                foreach (SpordiaSSTrainingLine lineObject in myDaysLines)
                {
                    if (lineObject.myIndex > myLineGraphVerticalLineDayOffset)
                    {
                        break;
                    }
                    else
                    {
                        value = lineObject.mySumValue;
                    }
                }

                // The plan difference is cleared first so it stays empty for every graph type
                // except Distance with planning.
                myGraphInfoPlanDiffTextBlock.Text = "";

                if (myGraphType == (int)eSSStatisticType.Distance)
                {
                    // A unit of 0 means kilometres: the value is divided by 1000, and otherwise by
                    // 1609.344, the number of metres in a mile.
                    if (myDistanceUnit == 0)
                    {
                        value = value / 1000.0;
                        myGraphInfoValueTextBlock.Text = value.ToString("0.00", CultureInfo.InvariantCulture) + " km";
                    }
                    else
                    {
                        value = value / 1609.344;
                        myGraphInfoValueTextBlock.Text = value.ToString("0.00", CultureInfo.InvariantCulture) + " mi";
                    }

                    if (myWithPlanningFlag)
                    {
                        SpordiaLocalizationManager language = SpordiaLocalizationManager.Instance;
                        double planValue = 0;

                        // The plan sums the daily plans from day 0 up to and including the cursor
                        // day, but only for the sports switched on in mySports.
                        for (int i = 0; i <= myLineGraphVerticalLineDayOffset; i++)
                        {
                            if (mySports[SelnodexSportType.RoadCycling])
                            {
                                planValue += myDayPlanning[i].GetPlan(SelnodexSportType.RoadCycling);
                            }
                            if (mySports[SelnodexSportType.Running])
                            {
                                planValue += myDayPlanning[i].GetPlan(SelnodexSportType.Running);
                            }
                            if (mySports[SelnodexSportType.MountainBikeCycling])
                            {
                                planValue += myDayPlanning[i].GetPlan(SelnodexSportType.MountainBikeCycling);
                            }
                        }

                        if (myDistanceUnit == 0)
                        {
                            planValue = planValue / 1000.0;
                            // The plan is printed with no decimals in the same unit as the done
                            // value shown before it.
                            myGraphInfoValueTextBlock.Text += " (" + language.GetLocalizedString("PLAN") + " " + planValue.ToString("0", CultureInfo.InvariantCulture) + " km)";
                        }
                        else
                        {
                            planValue = planValue / 1609.344;
                            myGraphInfoValueTextBlock.Text += " (" + language.GetLocalizedString("PLAN") + " " + planValue.ToString("0", CultureInfo.InvariantCulture) + " mi)";
                        }

                        // The plan is shown rounded, but this difference is truncated toward zero.
                        // Plan 12.7 and done 10.2 gives 2, shown as "- 2". A lead of less than one
                        // unit also truncates to 0 and shows as green "+ 0".
                        int diff = (int)(planValue - value);

                        // A done value above the plan is shown as a green positive lead, and
                        // anything else as a red shortfall.
                        if (planValue - value < 0)
                        {
                            diff = -1 * diff;
                            myGraphInfoPlanDiffTextBlock.Foreground = System.Windows.Media.Brushes.Green;
                            myGraphInfoPlanDiffTextBlock.Text = "+ " + diff.ToString(CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            myGraphInfoPlanDiffTextBlock.Foreground = System.Windows.Media.Brushes.Red;
                            myGraphInfoPlanDiffTextBlock.Text = "- " + diff.ToString(CultureInfo.InvariantCulture);
                        }

                        if (myDistanceUnit == 0)
                        {
                            myGraphInfoPlanDiffTextBlock.Text += " km";
                        }
                        else
                        {
                            myGraphInfoPlanDiffTextBlock.Text += " mi";
                        }
                    }
                }
                else if (myGraphType == (int)eSSStatisticType.Time)
                {
                    // The value is read as seconds and days are folded into the hours: 90061
                    // seconds gives 1 day 1:01:01, shown as "25:01:01".
                    TimeSpan span = TimeSpan.FromSeconds(value);
                    int hours = span.Days * 24 + span.Hours;

                    myGraphInfoValueTextBlock.Text = hours.ToString(CultureInfo.InvariantCulture) + ":" + span.Minutes.ToString("00", CultureInfo.InvariantCulture) + ":" + span.Seconds.ToString("00", CultureInfo.InvariantCulture);
                }
                else if (myGraphType == (int)eSSStatisticType.VAM)
                {
                    if (myDistanceUnit == 0)
                    {
                        // The value is read as metres per second: multiplying by 3.6 gives km/h
                        // and by 3600 / 1609.344 gives mph.
                        value = value * 3.6;
                        myGraphInfoValueTextBlock.Text = value.ToString("0.00", CultureInfo.InvariantCulture) + " km/h";
                    }
                    else
                    {
                        value = value * 3600.0 / 1609.344;
                        myGraphInfoValueTextBlock.Text = value.ToString("0.00", CultureInfo.InvariantCulture) + " mph";
                    }
                }
                else if (myGraphType == (int)eSSStatisticType.Trainings)
                {
                    SpordiaLocalizationManager language = SpordiaLocalizationManager.Instance;
                    // The count is truncated to whole trainings; 0 and counts above 4 use
                    // TRAININGS_5_MAX, 2 to 4 use TRAININGS_2_4 and 1 uses TRAININGS_1.
                    int trainings = (int)value;

                    if (trainings > 4 || trainings < 1)
                    {
                        myGraphInfoValueTextBlock.Text = trainings.ToString(CultureInfo.InvariantCulture) + " " + language.GetLocalizedString("TRAININGS_5_MAX");
                    }
                    else if (trainings > 1)
                    {
                        myGraphInfoValueTextBlock.Text = trainings.ToString(CultureInfo.InvariantCulture) + " " + language.GetLocalizedString("TRAININGS_2_4");
                    }
                    else
                    {
                        myGraphInfoValueTextBlock.Text = trainings.ToString(CultureInfo.InvariantCulture) + " " + language.GetLocalizedString("TRAININGS_1");
                    }
                }
            }

            // The bottom of the line is kept at least at the top offset so the line never runs
            // upward on a very short canvas.
            double height = myGraphCanvas.ActualHeight - yoffsetbottom;
            if (height < yoffsettop)
            {
                height = yoffsettop;
            }

            // The cursor sits at the centre of its day slot, the same way the Annual ticks are
            // placed: day 50 with 2.0 pixel slots gives 60 + 1 + 100 = 161.
            myLineGraphVerticalLine.X1 = xleftoffset + lineoffset / 2.0 + myLineGraphVerticalLineDayOffset * lineoffset;
            myLineGraphVerticalLine.X2 = myLineGraphVerticalLine.X1;
            myLineGraphVerticalLine.Y1 = yoffsettop;
            myLineGraphVerticalLine.Y2 = height;
        }
    }
}
