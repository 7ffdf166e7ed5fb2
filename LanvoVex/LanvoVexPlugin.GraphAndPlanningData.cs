/*
 * Turns training records and planning data into chart elements and planning panel text for the
 * plugin. UpdatePlanningData loads month, week and day planning slots from the database manager
 * for the twelve months from the chosen start month. UpdateGraphElements then rebuilds day lines,
 * week rectangles or month rectangles for the current period, adds the matching records and
 * planned amounts into them, and sets the axis maximum. UpdateValueAxisDescription turns that
 * maximum into a label in the chosen unit, and UpdateDisplayedPlanning formats the planning slots
 * for the panel. Both builders compute week boundaries with the same loop, so week index i covers
 * the same dates in the rectangles and in the planning slots.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using Microsoft.Win32;
using System.Windows.Shapes;
using SpordiaConfiguration;
using FenviNix;
using SpordiaDBManager;

namespace LanvoVex
{
    public partial class LanvoVexPlugin : Grid, SpordiaPlugin.ISpordiaPlugin
    {
        /// <summary>
        /// Rebuilds the chart model for the current period and statistic in a fixed order. It
        /// creates empty buckets (days, weeks or months) with their brushes and planning values,
        /// fills them in one pass over all records, then finds the maximum, and finally removes the
        /// old shapes before repositioning. Buckets must exist before the record pass because
        /// records are placed into them by index. Only the list for the current period is cleared;
        /// the other two keep their last content.
        /// </summary>
        private void UpdateGraphElements()
        {
            // start compute startDayOffset for weeks period
            int FirstDayOfWeekOffset = 0;
            // Counts days from the 1st of the start month to the next day that begins a week in
            // the current culture. The do-while always counts at least once, so the result is 1 to
            // 7. If the 1st is a Wednesday and weeks start on Monday, the offset is 5 and Wed–Sun
            // form a short first week. If the 1st is itself a Monday, the offset is 7, which gives
            // a full first week instead of an empty one.
            DateTime TemporaryDate = new DateTime(myStartYear, myStartMonth, 1);
            do
            {
                FirstDayOfWeekOffset++;
                TemporaryDate = TemporaryDate.AddDays(1);
            } while (TemporaryDate.DayOfWeek != CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
            // stop compute startDayOffset for weeks period

            // update graph
            if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
            {
                int Index;
                double SumValue;

                // clear totally the chart lines
                myDaysLines.Clear();
                // Planning lines are cleared even when planning is off, so an old planning curve
                // does not survive a change of statistic or of the planning flag.
                myDaysPlanningLines.Clear();

                // change graph aspect based on chosen graphtype
                if (myGraphType == (int)eSSStatisticType.Distance)
                {
                    myDaysGraphPolygon.Fill = myDistancePolygonBrush;
                }
                else if (myGraphType == (int)eSSStatisticType.Time)
                {
                    myDaysGraphPolygon.Fill = myTimePolygonBrush;
                }
                else if (myGraphType == (int)eSSStatisticType.VAM)
                {
                    myDaysGraphPolygon.Fill = mySpeedPolygonBrush;
                }
                else if (myGraphType == (int)eSSStatisticType.Trainings)
                {
                    myDaysGraphPolygon.Fill = myCountPolygonBrush;
                }

                // The outline uses its own brush set, separate from the fill above; as with the
                // fill, a graph type outside these four keeps whatever stroke was set before.
                if (myGraphType == (int)eSSStatisticType.Distance)
                {
                    myDaysGraphPolyline.Stroke = myLineDistanceBrush;
                }
                else if (myGraphType == (int)eSSStatisticType.Time)
                {
                    myDaysGraphPolyline.Stroke = myLineTimeBrush;
                }
                else if (myGraphType == (int)eSSStatisticType.VAM)
                {
                    myDaysGraphPolyline.Stroke = myLineSpeedBrush;
                }
                else if (myGraphType == (int)eSSStatisticType.Trainings)
                {
                    myDaysGraphPolyline.Stroke = myLineCountBrush;
                }
                myDaysGraphPolyline.StrokeThickness = 3.0;

                DateTime StartDate = new DateTime(myStartYear, myStartMonth, 1);

                // One empty line per day of the window; myIndex equals the list position, which
                // the record pass relies on when it indexes myDaysLines by days since the start.
                for (Index = 0; Index < myNumberOfDays; Index++)
                {
                    SpordiaSSTrainingLine Line = new SpordiaSSTrainingLine();
                    Line.myIndex = Index;
                    myDaysLines.Add(Line);
                }

                // partial update of planning display
                if ((myGraphType == (int)eSSStatisticType.Distance) && myWithPlanningFlag)
                {
                    // Builds the planned cumulative curve as breakpoints. A point is emitted only
                    // where the daily plan changes. It is placed on the previous day and carries
                    // the total planned through that day, so the straight segments between points
                    // stand for stretches of constant daily plan.
                    SumValue = 0;

                    double dayplan;
                    // -1 means no day has been seen yet, so day 0 only seeds the comparison and
                    // never emits a point.
                    double diffValue = -1;

                    for (Index = 0; Index < myNumberOfDays; Index++)
                    {
                        dayplan = 0.0;
                        // Only running, road cycling and mountain biking add to the daily plan,
                        // whereas the record pass below accepts any sport that mySports enables.
                        if (mySports[SelnodexSportType.Running])
                        {
                            dayplan += myDayPlanning[Index].GetPlan(SelnodexSportType.Running);
                        }
                        if (mySports[SelnodexSportType.RoadCycling])
                        {
                            dayplan += myDayPlanning[Index].GetPlan(SelnodexSportType.RoadCycling);
                        }
                        if (mySports[SelnodexSportType.MountainBikeCycling])
                        {
                            dayplan += myDayPlanning[Index].GetPlan(SelnodexSportType.MountainBikeCycling);
                        }

                        if (diffValue == -1)
                        {
                            diffValue = dayplan;
                        }

                        // Example with daily plans 0, 0, 5000, 5000, 0: day 2 emits a point at
                        // index 1 with sum 0, and day 4 emits one at index 3 with sum 10000. The
                        // closing point below lands on index 4 with sum 10000.
                        if (dayplan != diffValue)
                        {
                            diffValue = dayplan;
                            SpordiaSSPlanningLine planningLine = new SpordiaSSPlanningLine();
                            planningLine.myLine = new Line();
                            planningLine.myLine.SnapsToDevicePixels = true;
                            planningLine.myLine.StrokeThickness = 1;
                            planningLine.myLine.Stroke = myLineSpeedBrush;
                            // SumValue has not yet added this day's plan, so it holds the total
                            // through Index - 1, which matches the point's index.
                            planningLine.myIndex = Index - 1;
                            planningLine.mySumValue = SumValue;
                            myDaysPlanningLines.Add(planningLine);
                        }

                        SumValue += dayplan;
                    }

                    // adding last dotted line
                    SpordiaSSPlanningLine lastPlanningLine = new SpordiaSSPlanningLine();
                    // Closes the curve on the last day with the full planned total. The maximum
                    // search later reads the last element of myDaysPlanningLines as the planned
                    // total, so this point has to be added last.
                    lastPlanningLine.myLine = new Line();
                    lastPlanningLine.myLine.SnapsToDevicePixels = true;
                    lastPlanningLine.myLine.StrokeThickness = 1;
                    lastPlanningLine.myLine.Stroke = myLineSpeedBrush;
                    lastPlanningLine.myIndex = myNumberOfDays - 1;
                    lastPlanningLine.mySumValue = SumValue;
                    myDaysPlanningLines.Add(lastPlanningLine);
                }
            }
            else if (myGraphTimePeriod == (int)eSSTimePeriods.Monthly)
            {
                DateTime StartDate;

                // Week layout: a first week from the 1st of the start month up to the first
                // culture week start, then middle weeks of exactly seven days, then a last week
                // that runs to the end of the stop month. This must match the week dates set in
                // UpdatePlanningData, because planning values come from myWeekPlanning by the same
                // index.
                myWeeksRectangles.Clear();

                StartDate = new DateTime(myStartYear, myStartMonth, 1);

                SpordiaSSTrainingRectangle Firstrectangle = new SpordiaSSTrainingRectangle();
                Firstrectangle.myStartDate = StartDate;
                StartDate = StartDate.AddDays(FirstDayOfWeekOffset);
                // The first rectangle ends the day before the first full week starts. With offset
                // 5 and a Wednesday 1st, StartDate moves to Monday the 6th and the first rectangle
                // ends on Sunday the 5th.
                Firstrectangle.myEndDate = new DateTime(StartDate.Ticks - TimeSpan.TicksPerDay);
                Firstrectangle.myRectangle = new Rectangle();
                Firstrectangle.myRectangle.SnapsToDevicePixels = true;
                if (myGraphType == (int)eSSStatisticType.Distance)
                {
                    Firstrectangle.myRectangle.Fill = myDistanceBrush;
                }
                else if (myGraphType == (int)eSSStatisticType.Time)
                {
                    Firstrectangle.myRectangle.Fill = myTimeBrush;
                }
                else if (myGraphType == (int)eSSStatisticType.VAM)
                {
                    Firstrectangle.myRectangle.Fill = mySpeedBrush;
                }
                else if (myGraphType == (int)eSSStatisticType.Trainings)
                {
                    Firstrectangle.myRectangle.Fill = myCountBrush;
                }

                // Planning bars exist only for the distance chart with planning enabled; otherwise
                // myPlanningRectangle and myPlanningValue are not assigned for this rectangle.
                if ((myGraphType == (int)eSSStatisticType.Distance) && myWithPlanningFlag)
                {
                    Firstrectangle.myPlanningRectangle = new Rectangle();
                    Firstrectangle.myPlanningRectangle.SnapsToDevicePixels = true;
                    Firstrectangle.myPlanningRectangle.Fill = myPlanningBrush;
                    Firstrectangle.myPlanningRectangle.Stroke = Brushes.Red;
                    double planningvalue = 0;
                    if (mySports[SelnodexSportType.Running])
                    {
                        planningvalue += myWeekPlanning[0].GetPlan(SelnodexSportType.Running);
                    }
                    if (mySports[SelnodexSportType.RoadCycling])
                    {
                        planningvalue += myWeekPlanning[0].GetPlan(SelnodexSportType.RoadCycling);
                    }
                    if (mySports[SelnodexSportType.MountainBikeCycling])
                    {
                        planningvalue += myWeekPlanning[0].GetPlan(SelnodexSportType.MountainBikeCycling);
                    }
                    Firstrectangle.myPlanningValue = planningvalue;
                }

                Firstrectangle.myIndex = 0;
                myWeeksRectangles.Add(Firstrectangle);
                // Middle weeks take indices 1 to myNumberOfWeeks - 2. The first and last weeks are
                // built outside the loop because their lengths depend on month boundaries.
                for (int Index = 1; Index < myNumberOfWeeks - 1; Index++)
                {
                    SpordiaSSTrainingRectangle rectangle = new SpordiaSSTrainingRectangle();
                    rectangle.myStartDate = StartDate;
                    // Start plus six days is the inclusive end, and one more day gives the next
                    // week's start.
                    StartDate = StartDate.AddDays(6);
                    rectangle.myEndDate = StartDate;
                    StartDate = StartDate.AddDays(1);
                    rectangle.myRectangle = new Rectangle();
                    rectangle.myRectangle.SnapsToDevicePixels = true;
                    if (myGraphType == (int)eSSStatisticType.Distance)
                    {
                        rectangle.myRectangle.Fill = myDistanceBrush;
                    }
                    else if (myGraphType == (int)eSSStatisticType.Time)
                    {
                        rectangle.myRectangle.Fill = myTimeBrush;
                    }
                    else if (myGraphType == (int)eSSStatisticType.VAM)
                    {
                        rectangle.myRectangle.Fill = mySpeedBrush;
                    }
                    else if (myGraphType == (int)eSSStatisticType.Trainings)
                    {
                        rectangle.myRectangle.Fill = myCountBrush;
                    }

                    if ((myGraphType == (int)eSSStatisticType.Distance) && myWithPlanningFlag)
                    {
                        rectangle.myPlanningRectangle = new Rectangle();
                        rectangle.myPlanningRectangle.SnapsToDevicePixels = true;
                        rectangle.myPlanningRectangle.Fill = myPlanningBrush;
                        rectangle.myPlanningRectangle.Stroke = Brushes.Red;
                        double planningvalue = 0;
                        if (mySports[SelnodexSportType.Running])
                        {
                            planningvalue += myWeekPlanning[Index].GetPlan(SelnodexSportType.Running);
                        }
                        if (mySports[SelnodexSportType.RoadCycling])
                        {
                            planningvalue += myWeekPlanning[Index].GetPlan(SelnodexSportType.RoadCycling);
                        }
                        if (mySports[SelnodexSportType.MountainBikeCycling])
                        {
                            planningvalue += myWeekPlanning[Index].GetPlan(SelnodexSportType.MountainBikeCycling);
                        }
                        rectangle.myPlanningValue = planningvalue;
                    }

                    rectangle.myIndex = Index;
                    myWeeksRectangles.Add(rectangle);
                }
                SpordiaSSTrainingRectangle Lastrectangle = new SpordiaSSTrainingRectangle();
                Lastrectangle.myStartDate = StartDate;
                // The last rectangle ends on the last day of the stop month whatever its weekday,
                // so it can be a partial week.
                Lastrectangle.myEndDate = new DateTime(myStopYear, myStopMonth, DateTime.DaysInMonth(myStopYear, myStopMonth));
                Lastrectangle.myRectangle = new Rectangle();
                Lastrectangle.myRectangle.SnapsToDevicePixels = true;
                if (myGraphType == (int)eSSStatisticType.Distance)
                {
                    Lastrectangle.myRectangle.Fill = myDistanceBrush;
                }
                else if (myGraphType == (int)eSSStatisticType.Time)
                {
                    Lastrectangle.myRectangle.Fill = myTimeBrush;
                }
                else if (myGraphType == (int)eSSStatisticType.VAM)
                {
                    Lastrectangle.myRectangle.Fill = mySpeedBrush;
                }
                else if (myGraphType == (int)eSSStatisticType.Trainings)
                {
                    Lastrectangle.myRectangle.Fill = myCountBrush;
                }

                if ((myGraphType == (int)eSSStatisticType.Distance) && myWithPlanningFlag)
                {
                    Lastrectangle.myPlanningRectangle = new Rectangle();
                    Lastrectangle.myPlanningRectangle.SnapsToDevicePixels = true;
                    Lastrectangle.myPlanningRectangle.Fill = myPlanningBrush;
                    Lastrectangle.myPlanningRectangle.Stroke = Brushes.Red;
                    double planningvalue = 0;
                    if (mySports[SelnodexSportType.Running])
                    {
                        planningvalue += myWeekPlanning[myNumberOfWeeks - 1].GetPlan(SelnodexSportType.Running);
                    }
                    if (mySports[SelnodexSportType.RoadCycling])
                    {
                        planningvalue += myWeekPlanning[myNumberOfWeeks - 1].GetPlan(SelnodexSportType.RoadCycling);
                    }
                    if (mySports[SelnodexSportType.MountainBikeCycling])
                    {
                        planningvalue += myWeekPlanning[myNumberOfWeeks - 1].GetPlan(SelnodexSportType.MountainBikeCycling);
                    }
                    Lastrectangle.myPlanningValue = planningvalue;
                }

                // Indices run from 0 to myNumberOfWeeks - 1 without gaps, so the record pass can
                // index myWeeksRectangles directly with a computed week number.
                Lastrectangle.myIndex = myNumberOfWeeks - 1;
                myWeeksRectangles.Add(Lastrectangle);
            }
            else if (myGraphTimePeriod == (int)eSSTimePeriods.Range)
            {
                int Index;
                DateTime StartDate;

                // Range view: twelve month buckets starting at the start month. Start dates
                // advance with AddMonths, which rolls into the next year, and no end date is set.
                myMonthsRectangles.Clear();

                StartDate = new DateTime(myStartYear, myStartMonth, 1);
                for (Index = 0; Index < 12; Index++)
                {
                    SpordiaSSTrainingRectangle rectangle = new SpordiaSSTrainingRectangle();
                    rectangle.myStartDate = StartDate.AddMonths(Index);
                    rectangle.myRectangle = new Rectangle();
                    rectangle.myRectangle.SnapsToDevicePixels = true;
                    if (myGraphType == (int)eSSStatisticType.Distance)
                    {
                        rectangle.myRectangle.Fill = myDistanceBrush;
                    }
                    else if (myGraphType == (int)eSSStatisticType.Time)
                    {
                        rectangle.myRectangle.Fill = myTimeBrush;
                    }
                    else if (myGraphType == (int)eSSStatisticType.VAM)
                    {
                        rectangle.myRectangle.Fill = mySpeedBrush;
                    }
                    else if (myGraphType == (int)eSSStatisticType.Trainings)
                    {
                        rectangle.myRectangle.Fill = myCountBrush;
                    }

                    if ((myGraphType == (int)eSSStatisticType.Distance) && myWithPlanningFlag)
                    {
                        rectangle.myPlanningRectangle = new Rectangle();
                        rectangle.myPlanningRectangle.SnapsToDevicePixels = true;
                        rectangle.myPlanningRectangle.Fill = myPlanningBrush;
                        rectangle.myPlanningRectangle.Stroke = Brushes.Red;
                        double planningvalue = 0;
                        if (mySports[SelnodexSportType.Running])
                        {
                            // Month planning slot Index covers the same calendar month as this
                            // rectangle, since UpdatePlanningData fills myMonthPlanning from the
                            // same start month.
                            planningvalue += myMonthPlanning[Index].GetPlan(SelnodexSportType.Running);
                        }
                        if (mySports[SelnodexSportType.RoadCycling])
                        {
                            planningvalue += myMonthPlanning[Index].GetPlan(SelnodexSportType.RoadCycling);
                        }
                        if (mySports[SelnodexSportType.MountainBikeCycling])
                        {
                            planningvalue += myMonthPlanning[Index].GetPlan(SelnodexSportType.MountainBikeCycling);
                        }
                        rectangle.myPlanningValue = planningvalue;
                    }

                    rectangle.myIndex = Index;
                    myMonthsRectangles.Add(rectangle);
                }
            }

            // start update date interval
            DateTime TempStartDate = new DateTime(myStartYear, myStartMonth, 1);
            // A record counts if it is dated from the 1st of the start month up to, but not
            // including, the same day one year later. Its sport must also be enabled in mySports,
            // and it must be unfiltered unless filtered records are included. The window is always
            // twelve months, whatever the stop month.
            DateTime TempStopDate = new DateTime(myStartYear + 1, myStartMonth, 1);
            foreach (SpordiaRecord LoopRecord in myDBManager.Records)
            {
                if ((LoopRecord.TrainingDate >= TempStartDate) && (LoopRecord.TrainingDate < TempStopDate) &&
                    (mySports[LoopRecord.SportType]))
                {
                    if ((!LoopRecord.Filtered) || (myWithFilteredFlag))
                    {
                        // Records with no distance (distance chart), no time (time chart), or
                        // missing either (VAM) are skipped, so they add no zeros to averages. The
                        // trainings count has no such check and counts every matching record.
                        if (myGraphType == (int)eSSStatisticType.Distance)
                        {
                            if (LoopRecord.TrainingLength <= 0)
                            {
                                continue;
                            }
                        }
                        else if (myGraphType == (int)eSSStatisticType.Time)
                        {
                            if (LoopRecord.TrainingTime.TotalSeconds <= 0)
                            {
                                continue;
                            }
                        }
                        else if (myGraphType == (int)eSSStatisticType.VAM)
                        {
                            if ((LoopRecord.TrainingLength <= 0) || (LoopRecord.TrainingTime.TotalSeconds <= 0))
                            {
                                continue;
                            }
                        }

                        if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
                        {
                            // The bucket is the number of whole days since the window start.
                            // TimeSpan.Days truncates, so a record at 18:00 on the 4th, with the
                            // window starting on the 1st, goes to index 3. myDaysLines must hold
                            // at least as many entries as the window has days.
                            TimeSpan ts = LoopRecord.TrainingDate - TempStartDate;
                            int index = ts.Days;
                            SpordiaSSTrainingLine line = myDaysLines[index];
                            if (myGraphType == (int)eSSStatisticType.Distance)
                            {
                                line.myValue += LoopRecord.TrainingLength;
                            }
                            else if (myGraphType == (int)eSSStatisticType.Time)
                            {
                                line.myValue += LoopRecord.TrainingTime.TotalSeconds;
                            }
                            else if (myGraphType == (int)eSSStatisticType.VAM)
                            {
                                // VAM only collects per-day totals here; the ratio is formed later
                                // as a running value over the whole window.
                                line.myTotalDistance += LoopRecord.TrainingLength;
                                line.myTotalTime += LoopRecord.TrainingTime.TotalSeconds;
                            }
                            else if (myGraphType == (int)eSSStatisticType.Trainings)
                            {
                                line.myValue++;
                            }
                        }
                        else if (myGraphTimePeriod == (int)eSSTimePeriods.Monthly)
                        {
                            TimeSpan ts = LoopRecord.TrainingDate - TempStartDate;
                            // Adding 7 - FirstDayOfWeekOffset shifts day offsets so that the days
                            // of the first, possibly short, week map to 0. With offset 5, days 0–4
                            // give 0, days 5–11 give 1 and days 12–18 give 2. With offset 7, days
                            // 0–6 give 0.
                            int index = (ts.Days + 7 - FirstDayOfWeekOffset) / 7;
                            SpordiaSSTrainingRectangle rectangle = myWeeksRectangles[index];
                            if (myGraphType == (int)eSSStatisticType.Distance)
                            {
                                rectangle.myValue += LoopRecord.TrainingLength;
                            }
                            else if (myGraphType == (int)eSSStatisticType.Time)
                            {
                                rectangle.myValue += LoopRecord.TrainingTime.TotalSeconds;
                            }
                            else if (myGraphType == (int)eSSStatisticType.VAM)
                            {
                                rectangle.myTotalDistance += LoopRecord.TrainingLength;
                                rectangle.myTotalTime += LoopRecord.TrainingTime.TotalSeconds;
                                // The value is recomputed after every record as total distance
                                // over total time for the week, which weights by time. For
                                // example, 10000 over 3600 plus 5000 over 600 gives 15000/4200 ≈
                                // 3.57, not the mean of the two ratios.
                                if (rectangle.myTotalTime > 0)
                                {
                                    rectangle.myValue = rectangle.myTotalDistance / rectangle.myTotalTime;
                                }
                                else
                                {
                                    rectangle.myValue = 0;
                                }
                            }
                            else if (myGraphType == (int)eSSStatisticType.Trainings)
                            {
                                rectangle.myValue++;
                            }
                        }
                        else if (myGraphTimePeriod == (int)eSSTimePeriods.Range)
                        {
                            // Month offset from the start month with wrap-around. With start month
                            // 10 and a record in February, 2 - 10 = -8, plus 12 = 4, which counts
                            // Oct, Nov, Dec, Jan, Feb.
                            int index = LoopRecord.TrainingDate.Month - myStartMonth;
                            if (index < 0)
                            {
                                index += 12;
                            }
                            SpordiaSSTrainingRectangle rectangle = myMonthsRectangles[index];
                            if (myGraphType == (int)eSSStatisticType.Distance)
                            {
                                rectangle.myValue += LoopRecord.TrainingLength;
                            }
                            else if (myGraphType == (int)eSSStatisticType.Time)
                            {
                                rectangle.myValue += LoopRecord.TrainingTime.TotalSeconds;
                            }
                            else if (myGraphType == (int)eSSStatisticType.VAM)
                            {
                                rectangle.myTotalDistance += LoopRecord.TrainingLength;
                                rectangle.myTotalTime += LoopRecord.TrainingTime.TotalSeconds;
                                if (rectangle.myTotalTime > 0)
                                {
                                    rectangle.myValue = rectangle.myTotalDistance / rectangle.myTotalTime;
                                }
                                else
                                {
                                    rectangle.myValue = 0;
                                }
                            }
                            else if (myGraphType == (int)eSSStatisticType.Trainings)
                            {
                                rectangle.myValue++;
                            }
                        }
                    }
                }
            }
            // stop update date interval

            // get max current value
            double maxvalue = 0;
            // The annual chart is cumulative: each day stores a running value in mySumValue, and
            // the axis maximum comes from these running values rather than from single days.
            if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
            {
                double tempdistance = 0;
                double temptime = 0;
                if (myGraphType == (int)eSSStatisticType.VAM)
                {
                    // For VAM, myTotalDistance and myTotalTime are overwritten in place with
                    // running totals, and mySumValue becomes distance over time from the window
                    // start to that day. Days with no time so far get 0. Example: daily totals
                    // 10000/3600, 0/0 and 5000/1800 become 10000/3600, 10000/3600 and 15000/5400,
                    // which is about 2.78 on every day.
                    foreach (SpordiaSSTrainingLine trainingLoopLine in myDaysLines)
                    {
                        trainingLoopLine.myTotalDistance += tempdistance;
                        trainingLoopLine.myTotalTime += temptime;
                        tempdistance = trainingLoopLine.myTotalDistance;
                        temptime = trainingLoopLine.myTotalTime;
                        if (trainingLoopLine.myTotalTime > 0)
                        {
                            trainingLoopLine.mySumValue = trainingLoopLine.myTotalDistance / trainingLoopLine.myTotalTime;
                        }
                        else
                        {
                            trainingLoopLine.mySumValue = 0;
                        }
                        if (maxvalue < trainingLoopLine.mySumValue)
                        {
                            maxvalue = trainingLoopLine.mySumValue;
                        }
                    }
                }
                else
                {
                    // For the other statistics the running sum ends at the window total. Only
                    // positive amounts or counts are added in the record pass, so the last sum is
                    // also the largest.
                    foreach (SpordiaSSTrainingLine trainingLoopLine in myDaysLines)
                    {
                        maxvalue += trainingLoopLine.myValue;
                        trainingLoopLine.mySumValue = maxvalue;
                    }
                    // With planning, the axis must also fit the planned curve, whose closing point
                    // holds the planned total. That point is always present here, because it is
                    // added under the same condition earlier in this call.
                    if ((myGraphType == (int)eSSStatisticType.Distance) && myWithPlanningFlag)
                    {
                        if (myDaysPlanningLines[myDaysPlanningLines.Count - 1].mySumValue > maxvalue)
                        {
                            maxvalue = myDaysPlanningLines[myDaysPlanningLines.Count - 1].mySumValue;
                        }
                    }
                }
            }
            else if (myGraphTimePeriod == (int)eSSTimePeriods.Monthly)
            {
                // Week and month bars are not cumulative, so the maximum is the largest single
                // bucket, planned values included when planning bars are shown.
                foreach (SpordiaSSTrainingRectangle trainingLoopRectangle in myWeeksRectangles)
                {
                    if (maxvalue < trainingLoopRectangle.myValue)
                    {
                        maxvalue = trainingLoopRectangle.myValue;
                    }
                    if ((myGraphType == (int)eSSStatisticType.Distance) && myWithPlanningFlag)
                    {
                        if (maxvalue < trainingLoopRectangle.myPlanningValue)
                        {
                            maxvalue = trainingLoopRectangle.myPlanningValue;
                        }
                    }
                }
            }
            else if (myGraphTimePeriod == (int)eSSTimePeriods.Range)
            {
                foreach (SpordiaSSTrainingRectangle trainingLoopRectangle in myMonthsRectangles)
                {
                    if (maxvalue < trainingLoopRectangle.myValue)
                    {
                        maxvalue = trainingLoopRectangle.myValue;
                    }
                    if ((myGraphType == (int)eSSStatisticType.Distance) && myWithPlanningFlag)
                    {
                        if (maxvalue < trainingLoopRectangle.myPlanningValue)
                        {
                            maxvalue = trainingLoopRectangle.myPlanningValue;
                        }
                    }
                }
            }

            // update the vertical value axis
            myCurrentMaxValue = maxvalue;
            // The maximum must be stored before this call, because UpdateValueAxisDescription
            // reads myCurrentMaxValue for the label and the dotted lines.
            UpdateValueAxisDescription();

            // update UI shapes from the graph region
            DependencyPropertyDescriptor isMouseOverDescriptor =
                DependencyPropertyDescriptor.FromProperty(IsMouseOverProperty, typeof(Rectangle));
            // Handlers added through a DependencyPropertyDescriptor stay referenced by the
            // property system until removed. The old rectangles are therefore unhooked before
            // their list is cleared, so they are not kept alive with OnRectangleIsMouseOverChanged
            // attached.
            foreach (Rectangle loopRectangle in mySubscribedRectangles)
            {
                isMouseOverDescriptor.RemoveValueChanged(loopRectangle, OnRectangleIsMouseOverChanged);
            }
            mySubscribedRectangles.Clear();

            // Every shape from the previous build is taken off the canvas and the list is emptied,
            // so UpdateGraphElementsPositions(true) starts with no graph shapes registered.
            foreach (Shape loopUIElement in myGraphUIElements)
            {
                myGraphCanvas.Children.Remove(loopUIElement);
            }
            myGraphUIElements.Clear();
            
            UpdateGraphElementsPositions(true);
        }

        /// <summary>
        /// Shows the start and stop months as abbreviated names from myCultureInfo and the years as
        /// invariant digits; months are 1-based, hence the -1 into the zero-based name array.
        /// </summary>
        private void UpdateDateRangeText()
        {
            myStartMonthRangeText.Text = myCultureInfo.DateTimeFormat.AbbreviatedMonthNames[myStartMonth - 1];
            myStartYearRangeText.Text = myStartYear.ToString(CultureInfo.InvariantCulture);
            myStopMonthRangeText.Text = myCultureInfo.DateTimeFormat.AbbreviatedMonthNames[myStopMonth - 1];
            myStopYearRangeText.Text = myStopYear.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Loads planning from the database manager into three slot arrays: twelve month slots from
        /// the start month, myNumberOfWeeks week slots with the same boundaries UpdateGraphElements
        /// uses, and myNumberOfDays single-day slots. Month results are also summed into
        /// myPlanSumValues. The arrays must already hold enough slots; this method only sets their
        /// dates and plans.
        /// </summary>
        private void UpdatePlanningData()
        {
            // selected period
            int startMonthIndex;
            int startYearIndex;

            // update sum values
            myPlanSumValues.RunningPlan = 0;
            myPlanSumValues.RoadCyclingPlan = 0;
            myPlanSumValues.MountainBikeCyclingPlan = 0;

            // get months planning
            startMonthIndex = myStartMonth;
            startYearIndex = myStartYear;
            // One values object is passed by reference to every GetPlanning call, and its result
            // goes to SetPlan and AddPlan right after each call.
            SpordiaPlanningValues tempValues = new SpordiaPlanningValues();
            for (int index = 0; index < 12; index++)
            {
                myMonthPlanning[index].StartDate = new DateTime(startYearIndex, startMonthIndex, 1);
                myMonthPlanning[index].EndDate = new DateTime(startYearIndex, startMonthIndex,
                                                                DateTime.DaysInMonth(startYearIndex, startMonthIndex));

                myDBManager.GetPlanning(myMonthPlanning[index].StartDate, myMonthPlanning[index].EndDate, ref tempValues);
                myMonthPlanning[index].SetPlan(tempValues);

                // update displayed sum data
                myPlanSumValues.AddPlan(tempValues);

                // Month and year advance together. Starting at month 11, slots 0 and 1 are
                // November and December, and slot 2 is January of the following year.
                startMonthIndex++;
                if (startMonthIndex > 12)
                {
                    startMonthIndex = 1;
                    startYearIndex++;
                }
            }
            // planning months ok

            // get weeks planning
            DateTime tempDate = new DateTime(myStartYear, myStartMonth, 1);
            myWeekPlanning[0].StartDate = tempDate;
            // compute first week end date
            do
            {
                // Same first-week rule as in UpdateGraphElements: at least one day is added, so a
                // month that starts on the culture's first weekday gets a full seven-day first
                // week.
                tempDate = tempDate.AddDays(1);
            } while (tempDate.DayOfWeek != CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
            myWeekPlanning[0].EndDate = new DateTime(tempDate.Ticks - TimeSpan.TicksPerDay);
            // set dates for middle weeks
            for (int index = 1; index < myNumberOfWeeks - 1; index++)
            {
                myWeekPlanning[index].StartDate = tempDate;
                tempDate = tempDate.AddDays(6);
                myWeekPlanning[index].EndDate = tempDate;
                tempDate = tempDate.AddDays(1);
            }
            // compute last week end date
            myWeekPlanning[myNumberOfWeeks - 1].StartDate = tempDate;
            // The last week always ends on the last day of the stop month; DaysInMonth gives 29
            // for a leap-year February.
            myWeekPlanning[myNumberOfWeeks - 1].EndDate = new DateTime(myStopYear, myStopMonth, DateTime.DaysInMonth(myStopYear, myStopMonth));
            // compute now planning
            for (int index = 0; index < myNumberOfWeeks; index++)
            {
                myDBManager.GetPlanning(myWeekPlanning[index].StartDate, myWeekPlanning[index].EndDate, ref tempValues);
                myWeekPlanning[index].SetPlan(tempValues);
            }
            // planning weeks ok

            // get first day of the selected period
            DateTime currentdate = new DateTime(myStartYear, myStartMonth, 1);

            // get planning for all selected days
            for (int index = 0; index < myNumberOfDays; index++)
            {
                // Start and end are the same date, so each call asks for one day's plan; day slot
                // index matches the myDaysLines index in the annual chart.
                myDayPlanning[index].StartDate = currentdate.AddDays(index);
                myDayPlanning[index].EndDate = currentdate.AddDays(index);
                myDBManager.GetPlanning(myDayPlanning[index].StartDate, myDayPlanning[index].EndDate, ref tempValues);
                myDayPlanning[index].SetPlan(tempValues);
            }

        }

        /// <summary>
        /// Shows the twelve-month planned total for the selected planning sport as a whole number.
        /// myDistanceUnit 0 divides by 1000 for kilometers, and any other value divides by 1609.344
        /// for miles. For example, 12345 shows 12 as kilometers and 8 as miles (7.67 rounded).
        /// Math.Round rounds halves to even, so 12.5 shows 12.
        /// </summary>
        private void UpdateDisplayedSumPlanning()
        {
            double value;

            if (myDistanceUnit == 0)
            {
                value = myPlanSumValues.GetPlan(myPlanningSportType) / 1000.0;
                value = Math.Round(value);
            }
            else
            {
                value = myPlanSumValues.GetPlan(myPlanningSportType) / 1609.344;
                value = Math.Round(value);
            }
            myPlanningSum.Text = value.ToString("0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Fills the planning panel. myPlanningPeriod 1 shows the twelve month slots labeled as
        /// month name and year; any other value shows the week slots with their start and end
        /// dates. Values are converted with the same divisors as the sum but kept to two decimals
        /// instead of rounded to whole units.
        /// </summary>
        private void UpdateDisplayedPlanning()
        {
            // this controls the sport sum part of the panel
            UpdateDisplayedSumPlanning();

            if (myPlanningPeriod == 1)
            {
                // index walks the zero-based month-name array from the start month and wraps to
                // January with the year advanced, so start month 12 gives Dec followed by Jan of
                // the next year.
                int index = myStartMonth - 1;
                int year = myStartYear;
                for (int loopCounter = 0; loopCounter < 12; loopCounter++)
                {
                    myPlanningDateBlocks[loopCounter].Text =
                        myCultureInfo.DateTimeFormat.AbbreviatedMonthNames[index] + " " +
                        year.ToString(CultureInfo.InvariantCulture);
                    index++;
                    if (index > 11)
                    {
                        index -= 12;
                        year++;
                    }

                    // choose the value and show it
                    double value;

                    // put to second decimal
                    if (myDistanceUnit == 0)
                    {
                        value = myMonthPlanning[loopCounter].GetPlan(myPlanningSportType) / 1000.0;
                    }
                    else
                    {
                        value = myMonthPlanning[loopCounter].GetPlan(myPlanningSportType) / 1609.344;
                    }
                    myPlanningValueBoxes[loopCounter].Text = value.ToString("0.00", CultureInfo.InvariantCulture);
                }
            }
            else
            {
                // there are 53 weeks to show or less
                CultureInfo myLocalCulture;
                // The UI culture is used only when the short date format contains MMM, which needs
                // month names. Numeric-only formats are rendered with the invariant culture's
                // rules.
                if (myShortDateFormat.Contains("MMM"))
                {
                    myLocalCulture = myCultureInfo;
                }
                else
                {
                    myLocalCulture = CultureInfo.InvariantCulture;
                }

                // Writes one label and one value box per week, so myPlanningDateBlocks and
                // myPlanningValueBoxes must hold at least myNumberOfWeeks entries; the month view
                // uses only the first twelve.
                for (int index = 0; index < myNumberOfWeeks; index++)
                {
                    myPlanningDateBlocks[index].Text = myWeekPlanning[index].StartDate.ToString(myShortDateFormat, myLocalCulture);
                    myPlanningDateBlocks[index].Text += "\n";
                    myPlanningDateBlocks[index].Text += myWeekPlanning[index].EndDate.ToString(myShortDateFormat, myLocalCulture);

                    double value;

                    if (myDistanceUnit == 0)
                    {
                        value = myWeekPlanning[index].GetPlan(myPlanningSportType) / 1000.0;
                    }
                    else
                    {
                        value = myWeekPlanning[index].GetPlan(myPlanningSportType) / 1609.344;
                    }
                    myPlanningValueBoxes[index].Text = value.ToString("0.00", CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Stores the start month and year in the plugin configuration as invariant-culture
        /// strings, updating existing keys or adding them; the stop month and year are not written
        /// here.
        /// </summary>
        private void UpdateConfigDateRange()
        {
            Dictionary<String, String> dict = myConfigManager.PluginConfig;
            if (dict.ContainsKey("SSPluginStartMonth"))
            {
                dict["SSPluginStartMonth"] = myStartMonth.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                dict.Add("SSPluginStartMonth", myStartMonth.ToString(CultureInfo.InvariantCulture));
            }

            if (dict.ContainsKey("SSPluginStartYear"))
            {
                dict["SSPluginStartYear"] = myStartYear.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                dict.Add("SSPluginStartYear", myStartYear.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Writes the axis maximum and its unit for the current statistic from myCurrentMaxValue,
        /// then refreshes the dotted lines. Distance divides by 1000 or 1609.344 and is shown as
        /// whole km or mi; a graph type outside the four listed leaves both texts unchanged.
        /// </summary>
        private void UpdateValueAxisDescription()
        {
            if (myGraphType == (int)eSSStatisticType.Distance)
            {
                double displaypart = myCurrentMaxValue;
                if (myDistanceUnit == 0)
                {
                    displaypart /= 1000.0;
                    myValueGraphFirstText.Text = displaypart.ToString("0", CultureInfo.InvariantCulture);
                    myValueGraphSecondText.Text = "km";
                }
                else
                {
                    displaypart /= 1609.344;
                    myValueGraphFirstText.Text = displaypart.ToString("0", CultureInfo.InvariantCulture);
                    myValueGraphSecondText.Text = "mi";
                }
            }
            else if (myGraphType == (int)eSSStatisticType.Time)
            {
                // Time shows total hours and minutes, with days folded into hours. For example,
                // 95000 seconds is 1 day 2 h 23 min and shows as 26:23; seconds are dropped.
                TimeSpan ts = TimeSpan.FromSeconds(myCurrentMaxValue);
                myValueGraphFirstText.Text = (ts.Days * 24 + ts.Hours).ToString(CultureInfo.InvariantCulture) + ":" + ts.Minutes.ToString("00", CultureInfo.InvariantCulture);
                myValueGraphSecondText.Text = "";
            }
            else if (myGraphType == (int)eSSStatisticType.VAM)
            {
                // VAM values are distance over time. Multiplying by 3.6 gives km/h, and
                // 3600/1609.344 gives mph, so 5 shows as 18.00 km/h or 11.18 mph.
                double displaypart = myCurrentMaxValue;
                if (myDistanceUnit == 0)
                {
                    displaypart *= 3.6;
                    myValueGraphFirstText.Text = displaypart.ToString("0.00", CultureInfo.InvariantCulture);
                    myValueGraphSecondText.Text = "km/h";
                }
                else
                {
                    displaypart = displaypart * 3600.0 / 1609.344;
                    myValueGraphFirstText.Text = displaypart.ToString("0.00", CultureInfo.InvariantCulture);
                    myValueGraphSecondText.Text = "mph";
                }
            }
            else if (myGraphType == (int)eSSStatisticType.Trainings)
            {
                // The trainings maximum is a plain count and is shown without a unit.
                myValueGraphFirstText.Text = myCurrentMaxValue.ToString(CultureInfo.InvariantCulture);
                myValueGraphSecondText.Text = "";
            }

            // update dotted lines for value in graph based on scale
            UpdateDottedLines();
        }
    }
}
