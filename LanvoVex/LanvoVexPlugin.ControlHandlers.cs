/*
 * Event handlers for the statistics plugin grid: they show and place hover popups for month and
 * week bars, lay out the axes when the canvas is resized, and toggle the filter, planning, sport
 * and distance-unit switches. Each switch handler flips a flag or button state, writes the new
 * value into the shared plugin configuration map, and then redraws the graph. Planning text boxes
 * commit their value to the database when they lose keyboard focus, and many handlers first move
 * focus to myFocusParking so that any text box being edited commits. A small state machine with a
 * storyboard shows and hides the planning panel and can reverse an animation partway through. A
 * popup for choosing the planning sport is opened when the pointer enters the sport image, and a
 * one-shot timer keeps it from reopening straight away.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media.Animation;
using SpordiaDBManager;
using SpordiaConfiguration;
using FenviNix;

namespace LanvoVex
{
    /// <summary>
    /// Class derived from a Grid control.
    /// It represent LanvoVex Plugin
    /// </summary>
    public partial class LanvoVexPlugin : Grid, SpordiaPlugin.ISpordiaPlugin
    {
        /// <summary>
        /// Decodes the PNG at the given URI and returns its first frame as the image source.
        /// PreservePixelFormat keeps the pixel format stored in the file instead of converting it.
        /// </summary>
        private static ImageSource PngUriToImageSource(Uri uri_in)
        {
            PngBitmapDecoder aBitmap = new PngBitmapDecoder(uri_in, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

            return aBitmap.Frames[0];
        }

        /// <summary>
        /// Tick handler of the one-shot ignore timer. It clears the flag set in
        /// aSTE_GoingToBeClosed and stops the timer, so the sport-type popup can be opened by mouse
        /// enter again after one interval.
        /// </summary>
        private void OnIgnoreMouseEnterTimer(object sender_in, EventArgs e_in)
        {
            myIgnoreMouseEnter = false;
            myIgnoreMouseEnterTimer.Stop();
        }

        /// <summary>
        /// Sets myNumberOfDays and myNumberOfWeeks for the span from myStartMonth/myStartYear to
        /// myStopMonth/myStopYear. Leap years are detected by the length of February inside that
        /// span.
        /// </summary>
        private void CalculateNumberOfWeeksAndDays()
        {
            int aDaysInFeb;

            // A start month of January or February means the February in the span belongs to the
            // start year; otherwise it belongs to the stop year. For example, a span starting in
            // month 3 uses February of myStopYear.
            if (myStartMonth < 3)
            {
                aDaysInFeb = DateTime.DaysInMonth(myStartYear, 2);
            }
            else
            {
                aDaysInFeb = DateTime.DaysInMonth(myStopYear, 2);
            }

            // A 28-day February gives 365 days and always 53 weeks; the leap-year check below is
            // skipped.
            if (aDaysInFeb == 28)
            {// normal year
                myNumberOfDays = 365;
                myNumberOfWeeks = 53;
                return;
            }

            // leap year

            myNumberOfDays = 366;

            // Despite its name, this is the last day of the stop month, not necessarily a Sunday.
            DateTime aSundayDatetime = new DateTime(myStopYear, myStopMonth, DateTime.DaysInMonth(myStopYear, myStopMonth));

            // In a leap year, if the span's last day falls on the current culture's first day of
            // the week, that day begins a week of its own, so 54 week slots are counted instead of
            // 53.
            if (aSundayDatetime.DayOfWeek == CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)
            {
                myNumberOfWeeks = 54;
            }
            else
            {
                myNumberOfWeeks = 53;
            }
            return;
        }

        /// <summary>
        /// Keeps whichever info popup is open next to the pointer. Its position is the pointer's
        /// screen point shifted left by 57 and up by 88 for the two-line popup or by 109 for the
        /// taller three- and four-line popups. Only the horizontal position is clamped to the
        /// virtual screen; the vertical position is not clamped. If myInfoWindowNumberOfLines holds
        /// any other value, nothing moves.
        /// </summary>
        private void OnRectangleMouseMove(object sender, MouseEventArgs e)
        {
            // PointToScreen turns the pointer position into screen coordinates, which are what the
            // popup offsets use, so the popup follows across monitors.
            Point aPoint = PointToScreen(Mouse.GetPosition(this));

            // horizontalespace 57 vertical 88
            if (myInfoWindowNumberOfLines == 2)
            {
                double hor = aPoint.X - 57;
                double ver = aPoint.Y - 88;

                // Right edge of the virtual screen, which spans all monitors, used to keep the
                // popup's right edge on screen.
                double aMaxWidth = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;

                if (hor < SystemParameters.VirtualScreenLeft) { 
                    hor = SystemParameters.VirtualScreenLeft; 
                }

                // Shifts the popup left by just enough to fit. For example, with a right edge of
                // 1920 and a width of 150, hor 1800 becomes 1770.
                if (hor + myGraph2LineInfo.Width > aMaxWidth)
                {
                    hor = aMaxWidth - myGraph2LineInfo.Width;
                }
                
                myGraph2LineInfo.HorizontalOffset = hor;
                myGraph2LineInfo.VerticalOffset = ver;
            }
            else if (myInfoWindowNumberOfLines == 3)
            {
                double hor = aPoint.X - 57;
                double ver = aPoint.Y - 109;

                double aMaxWidth = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;

                if (hor < SystemParameters.VirtualScreenLeft)
                {
                    hor = SystemParameters.VirtualScreenLeft;
                }

                if (hor + myGraph3LineInfo.Width > aMaxWidth)
                {
                    hor = aMaxWidth - myGraph3LineInfo.Width;
                }

                myGraph3LineInfo.HorizontalOffset = hor;
                myGraph3LineInfo.VerticalOffset = ver;
            }
            else if (myInfoWindowNumberOfLines == 4)
            {
                double hor = aPoint.X - 57;
                double ver = aPoint.Y - 109;

                double aMaxWidth = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;

                if (hor < SystemParameters.VirtualScreenLeft)
                {
                    hor = SystemParameters.VirtualScreenLeft;
                }

                if (hor + myGraph4LineInfo.Width > aMaxWidth)
                {
                    hor = aMaxWidth - myGraph4LineInfo.Width;
                }

                myGraph4LineInfo.HorizontalOffset = hor;
                myGraph4LineInfo.VerticalOffset = ver;
            }
        }

        /// <summary>
        /// Opens an info popup for the month or week bar the pointer is over, or closes all three
        /// popups when it leaves. Month bars are searched first and then week bars; a match on
        /// either the value bar or its planning bar counts. The popup size chosen here is stored in
        /// myInfoWindowNumberOfLines, which OnRectangleMouseMove uses to decide which popup to
        /// move.
        /// </summary>
        private void OnRectangleIsMouseOverChanged(object sender, EventArgs args)
        {   // show information about the month or week the mouse is over
            Rectangle aRect = (Rectangle)sender;

            if (aRect.IsMouseOver)
            {
                // Moves keyboard focus off any planning text box, so that an edit in progress is
                // committed through its lost-focus handler.
                myFocusParking.Focus();


                Boolean aFlag = false;
                foreach (SpordiaSSTrainingRectangle aSSTrainingRect in myMonthsRectangles)
                {
                    if (aSSTrainingRect.myRectangle == aRect || aSSTrainingRect.myPlanningRectangle == aRect)
                    {
                        aFlag = true;
                        // Planning values are shown only for the distance graph while planning is
                        // on; that case needs one more line for the plan text.
                        if (myGraphType == (int)eSSStatisticType.Distance && myWithPlanningFlag)
                        {
                            myInfoWindowNumberOfLines = 3;
                            myGraph3LineInfo.IsOpen = true;
                            // The title is the localized abbreviated month name and the year of
                            // the bar's start date, for example a short month name followed by a
                            // four-digit year.
                            myGraph3LineInfo.TopText = myCultureInfo.DateTimeFormat.AbbreviatedMonthNames[aSSTrainingRect.myStartDate.Month - 1] + " " + aSSTrainingRect.myStartDate.Year.ToString(CultureInfo.InvariantCulture);

                            double aDouble = aSSTrainingRect.myValue;
                            SpordiaLocalizationManager aLocMan = SpordiaLocalizationManager.Instance;

                            if (myDistanceUnit == 0)
                            {
                                // Values are stored in meters. They are divided by 1000 for
                                // kilometers or by 1609.344 for miles, and any other unit value is
                                // treated as miles.
                                aDouble = aDouble / 1000;
                                myGraph3LineInfo.MiddleText = aDouble.ToString("0.00", CultureInfo.InvariantCulture) + " km";
                                aDouble = aSSTrainingRect.myPlanningValue / 1000;
                                // The planned amount is shown with no decimals, while the actual
                                // amount uses two.
                                myGraph3LineInfo.BottomText = aLocMan.GetLocalizedString("PLAN") + " " + aDouble.ToString("0", CultureInfo.InvariantCulture) + " km";
                            }
                            else
                            {
                                aDouble = aDouble / 1609.344;
                                myGraph3LineInfo.MiddleText = aDouble.ToString("0.00", CultureInfo.InvariantCulture) + " mi";
                                aDouble = aSSTrainingRect.myPlanningValue / 1609.344;
                                myGraph3LineInfo.BottomText = aLocMan.GetLocalizedString("PLAN") + " " + aDouble.ToString("0", CultureInfo.InvariantCulture) + " mi";

                            }
                        }
                        else
                        {
                            myGraph2LineInfo.IsOpen = true;
                            myInfoWindowNumberOfLines = 2;
                            myGraph2LineInfo.TopText = myCultureInfo.DateTimeFormat.AbbreviatedMonthNames[aSSTrainingRect.myStartDate.Month - 1] + " " + aSSTrainingRect.myStartDate.Year.ToString(CultureInfo.InvariantCulture);
                            if (myGraphType == (int)eSSStatisticType.Distance)
                            {
                                double aDouble = aSSTrainingRect.myValue;

                                if (myDistanceUnit == 0)
                                {
                                    aDouble = aDouble / 1000;
                                    myGraph2LineInfo.BottomText = aDouble.ToString("0.00", CultureInfo.InvariantCulture) + " km";
                                }
                                else
                                {
                                    aDouble = aDouble / 1609.344;
                                    myGraph2LineInfo.BottomText = aDouble.ToString("0.00", CultureInfo.InvariantCulture) + " mi";
                                }
                            }
                            else if (myGraphType == (int)eSSStatisticType.Time)
                            {
                                TimeSpan aTimeSpan = TimeSpan.FromSeconds(aSSTrainingRect.myValue);
                                // Days are folded into hours so that totals of 24 hours or more do
                                // not wrap. For example, 90061 seconds is 1 day, 1 hour, 1 minute
                                // and 1 second, which is shown as "25:01:01".
                                int aHours = (aTimeSpan.Days) * 24 + (aTimeSpan.Hours);

                                myGraph2LineInfo.BottomText = aHours.ToString(CultureInfo.InvariantCulture) + ":" + aTimeSpan.Minutes.ToString("00", CultureInfo.InvariantCulture) + ":" + aTimeSpan.Seconds.ToString("00", CultureInfo.InvariantCulture);
                            }
                            else if (myGraphType == (int)eSSStatisticType.VAM)
                            {
                                double aDouble = aSSTrainingRect.myValue;

                                if (myDistanceUnit == 0)
                                {
                                    // The stored value is taken as meters per second: 3.6 gives
                                    // km/h, and 3600 / 1609.344 gives mph.
                                    aDouble = aDouble * 3.6;
                                    myGraph2LineInfo.BottomText = aDouble.ToString("0.00", CultureInfo.InvariantCulture) + " km/h";
                                }
                                else
                                {
                                    aDouble = aDouble * 3600 / 1609.344;
                                    myGraph2LineInfo.BottomText = aDouble.ToString("0.00", CultureInfo.InvariantCulture) + " mph";
                                }
                            }
                            else if (myGraphType == (int)eSSStatisticType.Trainings)
                            {
                                SpordiaLocalizationManager aLocMan = SpordiaLocalizationManager.Instance;
                                // The cast truncates any fraction. A count of 1 uses the singular
                                // text, 2 to 4 use the middle text, and anything else, including 0
                                // or a negative count, uses the text for five or more.
                                Int32 anInt = ((int)aSSTrainingRect.myValue);

                                if (anInt > 4 || anInt < 1)
                                {
                                    myGraph2LineInfo.BottomText = anInt.ToString(CultureInfo.InvariantCulture) + " " + aLocMan.GetLocalizedString("TRAININGS_5_MAX");
                                }
                                else if (anInt > 1)
                                {
                                    myGraph2LineInfo.BottomText = anInt.ToString(CultureInfo.InvariantCulture) + " " + aLocMan.GetLocalizedString("TRAININGS_2_4");
                                }
                                else
                                {
                                    myGraph2LineInfo.BottomText = anInt.ToString(CultureInfo.InvariantCulture) + " " + aLocMan.GetLocalizedString("TRAININGS_1");
                                }
                            }
                        }
                    }
                    // The first matching month bar wins and ends the month scan, and the week scan
                    // below is then skipped.
                    if (aFlag)
                    {
                        break;
                    }
                }

                if (!aFlag)
                {
                    // Week bars get a popup that is one line taller than the month version,
                    // because they show both the start and the end date instead of a month title.
                    foreach (SpordiaSSTrainingRectangle aSSTrainingRect in myWeeksRectangles)
                    {
                        if (aSSTrainingRect.myRectangle == aRect || aSSTrainingRect.myPlanningRectangle == aRect)
                        {
                            aFlag = true;
                            if (myGraphType == (int)eSSStatisticType.Distance && myWithPlanningFlag)
                            {
                                myInfoWindowNumberOfLines = 4;
                                myGraph4LineInfo.IsOpen = true;
               
                                // A format containing "MMM" holds a month name, so it is formatted
                                // with the plugin's culture to be localized; purely numeric
                                // formats use the invariant culture.
                                myGraph4LineInfo.FirstText = aSSTrainingRect.myStartDate.ToString(myShortDateFormat, myShortDateFormat.Contains("MMM") ? myCultureInfo : CultureInfo.InvariantCulture);
                                myGraph4LineInfo.SecondText = aSSTrainingRect.myEndDate.ToString(myShortDateFormat, myShortDateFormat.Contains("MMM") ? myCultureInfo : CultureInfo.InvariantCulture);

                                double aDouble = aSSTrainingRect.myValue;
                                SpordiaLocalizationManager aLocMan = SpordiaLocalizationManager.Instance;

                                if (myDistanceUnit == 0)
                                {
                                    aDouble = aDouble / 1000;
                                    myGraph4LineInfo.ThirdText = aDouble.ToString("0.00", CultureInfo.InvariantCulture) + " km";
                                    aDouble = aSSTrainingRect.myPlanningValue / 1000;
                                    myGraph4LineInfo.FourthText = aLocMan.GetLocalizedString("PLAN") + " " + aDouble.ToString("0", CultureInfo.InvariantCulture) + " km";
                                }
                                else
                                {
                                    aDouble = aDouble / 1609.344;
                                    myGraph4LineInfo.ThirdText = aDouble.ToString("0.00", CultureInfo.InvariantCulture) + " mi";
                                    aDouble = aSSTrainingRect.myPlanningValue / 1609.344;
                                    myGraph4LineInfo.FourthText = aLocMan.GetLocalizedString("PLAN") + " " + aDouble.ToString("0", CultureInfo.InvariantCulture) + " mi";

                                }
                            }
                            else
                            {
                                myInfoWindowNumberOfLines = 3;
                                myGraph3LineInfo.IsOpen = true;
                                myGraph3LineInfo.TopText = aSSTrainingRect.myStartDate.ToString(myShortDateFormat, myShortDateFormat.Contains("MMM") ? myCultureInfo : CultureInfo.InvariantCulture);
                                myGraph3LineInfo.MiddleText = aSSTrainingRect.myEndDate.ToString(myShortDateFormat, myShortDateFormat.Contains("MMM") ? myCultureInfo : CultureInfo.InvariantCulture);
                                if (myGraphType == (int)eSSStatisticType.Distance)
                                {
                                    double aDouble = aSSTrainingRect.myValue;
                                    if (myDistanceUnit == 0)
                                    {
                                        aDouble = aDouble / 1000;
                                        myGraph3LineInfo.BottomText = aDouble.ToString("0.00", CultureInfo.InvariantCulture) + " km";
                                    }
                                    else
                                    {
                                        aDouble = aDouble / 1609.344;
                                        myGraph3LineInfo.BottomText = aDouble.ToString("0.00", CultureInfo.InvariantCulture) + " mi";
                                    }
                                }
                                else if (myGraphType == (int)eSSStatisticType.Time)
                                {
                                    var aTimeSpan = TimeSpan.FromSeconds(aSSTrainingRect.myValue);
                                    var aHours = (aTimeSpan.Days) * 24 + (aTimeSpan.Hours);

                                    myGraph3LineInfo.BottomText = aHours.ToString(CultureInfo.InvariantCulture) + ":" + aTimeSpan.Minutes.ToString("00", CultureInfo.InvariantCulture) + ":" + aTimeSpan.Seconds.ToString("00", CultureInfo.InvariantCulture);
                                }
                                else if (myGraphType == (int)eSSStatisticType.VAM)
                                {
                                    var aDouble = aSSTrainingRect.myValue;
                                    if (myDistanceUnit == 0)
                                    {
                                        aDouble = aDouble * 3.6;
                                        myGraph3LineInfo.BottomText = aDouble.ToString("0.00", CultureInfo.InvariantCulture) + " km/h";
                                    }
                                    else
                                    {
                                        aDouble = aDouble * 3600 / 1609.344;
                                        myGraph3LineInfo.BottomText = aDouble.ToString("0.00", CultureInfo.InvariantCulture) + " mph";
                                    }
                                }
                                else if (myGraphType == (int)eSSStatisticType.Trainings)
                                {
                                    SpordiaLocalizationManager aLocMan = SpordiaLocalizationManager.Instance;
                                    var anInt = ((int)aSSTrainingRect.myValue);

                                    if (anInt > 4 || anInt < 1 )
                                    {
                                        myGraph3LineInfo.BottomText = anInt.ToString(CultureInfo.InvariantCulture) + " " + aLocMan.GetLocalizedString("TRAININGS_5_MAX");
                                    }
                                    else if (anInt > 1)
                                    {
                                        myGraph3LineInfo.BottomText = anInt.ToString(CultureInfo.InvariantCulture) + " " + aLocMan.GetLocalizedString("TRAININGS_2_4");
                                    }
                                    else
                                    {
                                        myGraph3LineInfo.BottomText = anInt.ToString(CultureInfo.InvariantCulture) + " " + aLocMan.GetLocalizedString("TRAININGS_1");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // The pointer has left a bar, so all three popups are closed whichever one was
                // open.
                myGraph2LineInfo.IsOpen = false;
                myGraph3LineInfo.IsOpen = false;
                myGraph4LineInfo.IsOpen = false;
            }
        }

        // handle the change of size of the Grid
        // update graph elements
        private void myGraphCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Element positions are refreshed first and the axes after them; the axis lines are
            // only adjusted when the canvas is taller than 50, so very short canvases keep their
            // previous axes.
            UpdateGraphElementsPositions(false);

            if (myGraphCanvas.ActualHeight > 50)
            {
                // The axis layout is tied to the canvas bottom: the type image is 32 above it, the
                // X axis runs at height - 38 from x 48 to width - 5, and the Y axis runs at x 58
                // from y 5 down to height - 35. The X axis therefore starts 10 left of the Y axis
                // and the Y axis extends 3 below the X axis.
                Canvas.SetTop(myGraphTypeImage, myGraphCanvas.ActualHeight - 32);

                myXLine.X1 = 48;
                myXLine.Y1 = myGraphCanvas.ActualHeight - 38;
                myXLine.X2 = myGraphCanvas.ActualWidth - 5;
                myXLine.Y2 = myGraphCanvas.ActualHeight - 38;

                myYLine.X1 = 58;
                myYLine.Y1 = 5;
                myYLine.X2 = 58;
                myYLine.Y2 = myGraphCanvas.ActualHeight - 35;

                UpdateXAxisDescriptions(true);
            }

            // The two value texts need more room, so they are shown only when the canvas is taller
            // than 70 and collapsed otherwise.
            if (myGraphCanvas.ActualHeight > 70)
            {
                myValueGraphFirstText.Visibility = Visibility.Visible;
                myValueGraphSecondText.Visibility = Visibility.Visible;
            }
            else
            {
                myValueGraphFirstText.Visibility = Visibility.Collapsed;
                myValueGraphSecondText.Visibility = Visibility.Collapsed;
            }
            // Update the dotted lines (if any).
            UpdateDottedLines();
        }

        // what to do when clicked
        private void OnFilterSwitchClicked(object sender, EventArgs e)
        {
            myFocusParking.Focus();
            SpordiaLocalizationManager aLocMan = SpordiaLocalizationManager.Instance;

            // Enabled means filtered trainings are included and Enabled2 means they are excluded.
            // Each click switches between the two and updates the button and its label to match.
            if (myWithFilteredFlag)
            {
                myFilterSwitchHandler.ButtonState = ButtonState.Enabled2;
                myWithFilteredFlag = false;
                myFilterSwitchTextBlock.Text = aLocMan.GetLocalizedString("EXCLUDING_FILTER_TEXT");
            }
            else
            {
                myFilterSwitchHandler.ButtonState = ButtonState.Enabled;
                myWithFilteredFlag = true;
                myFilterSwitchTextBlock.Text = aLocMan.GetLocalizedString("INCLUDING_FILTER_TEXT");
            }

            // update configuration
            Dictionary<string, string> aMap = myConfigManager.PluginConfig;
            // The flag is stored as "True" or "False" under its key, and the key is added if it is
            // not there yet.
            if (aMap.ContainsKey("SSPluginWithFilteredFlag"))
            {
                aMap["SSPluginWithFilteredFlag"] = myWithFilteredFlag.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                aMap.Add("SSPluginWithFilteredFlag", myWithFilteredFlag.ToString(CultureInfo.InvariantCulture));
            }

            UpdateGraphElements();

            // The annual view also has a vertical line in the day graph, which has to be placed
            // again after the redraw. The same call follows the other switch handlers.
            if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
            {
                UpdateDayGraphVerticalLinePosition(-1, false, true);
            }
        }

        // handle the clicked event of the planning switch
        private void OnPlanningSwitchClicked(object sender, EventArgs e)
        {
            myFocusParking.Focus();

            // The planning flag is toggled and saved the same way as the filter flag.
            if (myWithPlanningFlag)
            {
                myPlanningSwitchHandler.ButtonState = ButtonState.Enabled2;
                myWithPlanningFlag = false;
            }
            else
            {
                myPlanningSwitchHandler.ButtonState = ButtonState.Enabled;
                myWithPlanningFlag = true;
            }

            // update configuration
            Dictionary<string, string> aMap = myConfigManager.PluginConfig;

            if (aMap.ContainsKey("SSPluginWithPlanningFlag"))
            {
                aMap["SSPluginWithPlanningFlag"] = myWithPlanningFlag.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                aMap.Add("SSPluginWithPlanningFlag", myWithPlanningFlag.ToString(CultureInfo.InvariantCulture));
            }
            // update graph elements
            if (myGraphType == (int)eSSStatisticType.Distance)
            {
                UpdateGraphElements();

                if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
                {
                    UpdateDayGraphVerticalLinePosition(-1, false, true);
                }
            }
        }

        // handle the clicked event of the sport buttons
        private void OnSportSwitchClicked(object sender, SelnodexButtonEventArgs e_in)
        {
            myFocusParking.Focus();
            SelnodexSportType aSportType = SelnodexSportType.Unknown;
            SelnodexButtonHandler aSwitchButton = null;
            String aPlugConfigStr = null;

            // UserValue selects the sport: 1 is running, 2 is road cycling and 3 is mountain bike.
            // Any other value leaves aSwitchButton null, so nothing is toggled or saved, but the
            // graph is still redrawn below.
            int i = ((int)e_in.UserValue);

            switch (i)
            {
                case 1:
                    aSportType = SelnodexSportType.Running;
                    aSwitchButton = myRunningSwitchHandler;
                    aPlugConfigStr = "SSPluginRunningSwitch";
                    break;
                case 2:
                    aSportType = SelnodexSportType.RoadCycling;
                    aSwitchButton = myCyclingSwitchHandler;
                    aPlugConfigStr = "SSPluginRoadCyclingSwitch";
                    break;
                case 3:
                    aSportType = SelnodexSportType.MountainBikeCycling;
                    aSwitchButton = myMtbSwitchHandler;
                    aPlugConfigStr = "SSPluginMountainBikeCyclingSwitch";
                    break;
                default:
                    break;
            }

            if (aSwitchButton != null)
            {
                // Enabled means the sport is included in the graph. The inclusion map and the
                // button state are switched together so they stay in step.
                if (aSwitchButton.ButtonState == ButtonState.Enabled)
                {
                    mySports[aSportType] = false;
                    aSwitchButton.ButtonState = ButtonState.Enabled2;
                }
                else
                {
                    mySports[aSportType] = true;
                    aSwitchButton.ButtonState = ButtonState.Enabled;
                }

                // update configuration
                Dictionary<string, string> aMap = myConfigManager.PluginConfig;
                if (aMap.ContainsKey(aPlugConfigStr))
                {
                    // Stores the sport's inclusion as "True" or "False" under that sport's own
                    // configuration key.
                    aMap[aPlugConfigStr] = mySports[aSportType].ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    aMap.Add(aPlugConfigStr, mySports[aSportType].ToString(CultureInfo.InvariantCulture));
                }
            }
            UpdateGraphElements();

            if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
            {
                UpdateDayGraphVerticalLinePosition(-1, false, true);
            }
        }

        /// <summary>
        /// Toggles the distance unit between 0 (kilometers) and 1 (miles) by writing to the
        /// configuration manager. Any current value other than 0 switches it to 0. myDistanceUnit
        /// itself is not set here.
        /// </summary>
        private void OnDistanceUnitClicked(object sender, EventArgs e)
        {
            myFocusParking.Focus();

            if (myDistanceUnit == 0)
            {
                myConfigManager.DistanceUnit = 1;
            }
            else
            {
                myConfigManager.DistanceUnit = 0;
            }
        }

        /// <summary>
        /// Return does not commit directly; it moves focus away, and the lost-focus handler then
        /// commits the value.
        /// </summary>
        private void PlanningTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                myFocusParking.Focus();
            }
        }

        /// <summary>
        /// Commits a planning text box. It parses the text as an invariant number, with unparsable
        /// text becoming 0, writes the number back with two decimals, converts it to meters and
        /// saves it for the month or week the box belongs to. The box's Id is the index into the
        /// month or week planning list.
        /// </summary>
        private void PlanningTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            SpordiaNumericTextBox aTextBox = ((SpordiaNumericTextBox)sender);

            double aValue;

            try
            {
                // Only FormatException is turned into 0, so text such as "abc" is saved as 0.00.
                aValue = Convert.ToDouble(aTextBox.Text, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                aValue = 0;
            }
            aTextBox.Text = aValue.ToString("0.00", CultureInfo.InvariantCulture);

            if (myDistanceUnit == 0)
            {
                // The entered value is in the display unit and is converted to meters, the unit
                // that GetPlan and SetPlanning compare and store here.
                aValue = aValue * 1000;
            }
            else
            {
                aValue = aValue * 1609.344;
            }

            // A planning period of 1 means the boxes edit monthly plans; any other value means
            // weekly plans.
            if (myPlanningPeriod == 1)
            {
                double aCurrentPlan = myMonthPlanning[aTextBox.Id].GetPlan(myPlanningSportType);

                // Changes of 100 meters or less are not written. For example, with a plan of 5000,
                // entering 5.05 km gives 5050 and is not saved, while 5.2 km gives 5200 and is
                // saved, after which the displayed sum is refreshed.
                if (Math.Abs(aCurrentPlan - aValue) > 100)
                {
                    myDBManager.SetPlanning(myMonthPlanning[aTextBox.Id].StartDate, myMonthPlanning[aTextBox.Id].EndDate, aValue, myPlanningSportType);
                    UpdateDisplayedSumPlanning();
                }
            }
            else
            {      
                double aCurrentPlan = myWeekPlanning[aTextBox.Id].GetPlan(myPlanningSportType);
              
                if (Math.Abs(aCurrentPlan - aValue) > 100)
                {
                    myDBManager.SetPlanning(myWeekPlanning[aTextBox.Id].StartDate, myWeekPlanning[aTextBox.Id].EndDate, aValue, myPlanningSportType);
                    UpdateDisplayedSumPlanning();
                }
            }
        }

        /// <summary>
        /// Opens the planning sport chooser when the pointer enters the sport image, unless the
        /// ignore flag set after a confirmed choice is still on. A new popup instance is created
        /// and subscribed to on every enter.
        /// </summary>
        private void aPlanningSportTypePath_MouseEnter(object sender, MouseEventArgs e)
        {
            if (myIgnoreMouseEnter)
            {
                return;
            }
            myFocusParking.Focus();

            SelnodexSportTypeEdit aSTE = new SelnodexSportTypeEdit();

            // The image's screen rectangle, one pixel larger in each direction, is passed as the
            // popup's Mini bounds.
            Point aPoint = myPlanningSportTypeImage.PointToScreen(new Point(0, 0));

            aSTE.MiniLeft = aPoint.X;
            aSTE.MiniTop = aPoint.Y;
            aSTE.MiniWidth = myPlanningSportTypeImage.ActualWidth + 1;
            aSTE.MiniHeight = myPlanningSportTypeImage.ActualHeight + 1;

            // Centers the popup on the center of the image. For example, an image centered at
            // (400, 300) and a popup 200 wide and 100 high give offsets of (300, 250).
            aPoint = myPlanningSportTypeImage.PointToScreen(new Point(myPlanningSportTypeImage.ActualWidth / 2, myPlanningSportTypeImage.ActualHeight / 2));

            aSTE.HorizontalOffset = aPoint.X - aSTE.Width / 2;
            aSTE.VerticalOffset = aPoint.Y - aSTE.Height / 2;

            Window aWindow = Application.Current.MainWindow;
            aSTE.SetOwner(aWindow);

            aSTE.GoingToBeClosed += new EventHandler(aSTE_GoingToBeClosed);

            aSTE.Start();
        }

        /// <summary>
        /// Applies the sport chosen in the popup, but only if it was confirmed. Starting the ignore
        /// timer here keeps the pointer, still over the image, from reopening the popup at once;
        /// OnIgnoreMouseEnterTimer clears the flag again.
        /// </summary>
        private void aSTE_GoingToBeClosed(object sender, EventArgs e)
        {
            SelnodexSportTypeEdit aSTE = ((SelnodexSportTypeEdit)sender);
            if (aSTE.SimulatedDialogResult == true)
            {
                myIgnoreMouseEnterTimer.Start();
                myIgnoreMouseEnter = true;

                // Nothing changes if the same sport was chosen again. Otherwise the image, the
                // configuration entry and the displayed planning are all updated.
                if (myPlanningSportType != aSTE.SelectedSportType)
                {
                    myPlanningSportType = aSTE.SelectedSportType;
                    String aSportType;

                    switch (myPlanningSportType)
                    {
                        case SelnodexSportType.Running:
                            // Image sources are indexed 0 for running, 1 for road cycling and 2
                            // for mountain bike.
                            myPlanningSportTypeImage.Source = myPlanningSportTypeImageSources[0];
                            aSportType = "Running";
                            break;
                        case SelnodexSportType.RoadCycling:
                            myPlanningSportTypeImage.Source = myPlanningSportTypeImageSources[1];
                            aSportType = "RoadCycling";
                            break;
                        case SelnodexSportType.MountainBikeCycling:
                            myPlanningSportTypeImage.Source = myPlanningSportTypeImageSources[2];
                            aSportType = "MountainBikeCycling";
                            break;
                        default:
                            // Any other sport type falls back to running, and the field is reset
                            // as well, so the image, the stored name and the planning all agree.
                            myPlanningSportType = SelnodexSportType.Running;
                            myPlanningSportTypeImage.Source = myPlanningSportTypeImageSources[0];
                            aSportType = "Running";
                            break;
                    }

                    Dictionary<string, string> aMap = myConfigManager.PluginConfig;
                    if (aMap.ContainsKey("SSPluginPlanningSportType"))
                    {
                        // The sport is stored by name ("Running", "RoadCycling" or
                        // "MountainBikeCycling"), not as a number.
                        aMap["SSPluginPlanningSportType"] = aSportType;
                    }
                    else
                    {
                        aMap.Add("SSPluginPlanningSportType", aSportType);
                    }
                    UpdateDisplayedPlanning();
                }
            }
            

        }

        /// <summary>
        /// Switches the planning panel between shown and hidden with a four-state machine: 0 is
        /// hidden, 1 is showing, 2 is shown and 3 is hiding. Clicking while idle starts the
        /// opposite animation. Clicking during an animation reverses it from the matching point,
        /// and myStoryboard_Completed moves the state on from 1 to 2 or from 3 to 0.
        /// </summary>
        private void OnPlanningTextClicked(object sender, SelnodexButtonEventArgs e)
        {
            myFocusParking.Focus();

            if (myAnimationState == 0)
            {
                myAnimationState = 1;
                myStoryboard.Children.Clear();
                myStoryboard.Children.Add(myShowingAnimation);
                // The storyboard is begun as controllable, which the Stop, Seek and GetCurrentTime
                // calls on this element need.
                myStoryboard.Begin(this, true);
                return;
            }

            if (myAnimationState == 1)
            {
                myAnimationState = 3;
                // Time still left in the showing animation, used as the point at which hiding
                // starts. If both animations last 400 ms and showing has run for 100 ms, hiding
                // starts at 300 ms and so takes 100 ms to get back.
                var t = myShowingAnimation.Duration.TimeSpan - myStoryboard.GetCurrentTime(this).Value;


                // Stopping before the swap keeps the interrupted animation from completing, so
                // myStoryboard_Completed does not see the new state too early.
                myStoryboard.Stop(this);
                myStoryboard.Children.Clear();
                myStoryboard.Children.Add(myHidingAnimation);
                myStoryboard.Begin(this, true);
                myStoryboard.Seek(this, t, TimeSeekOrigin.BeginTime);

                return;
            }

            if (myAnimationState == 2)
            {
                myAnimationState = 3;
                myStoryboard.Children.Clear();
                myStoryboard.Children.Add(myHidingAnimation);
                myStoryboard.Begin(this, true);
                return;
            }

            if (myAnimationState == 3)
            {
                myAnimationState = 1;
                // The mirror case: a hiding animation that is interrupted becomes a showing
                // animation that starts from the matching point.
                var t = myHidingAnimation.Duration.TimeSpan - myStoryboard.GetCurrentTime(this).Value;

                myStoryboard.Stop(this);
                myStoryboard.Children.Clear();
                myStoryboard.Children.Add(myShowingAnimation);
                myStoryboard.Begin(this, true);
                myStoryboard.Seek(this, t, TimeSeekOrigin.BeginTime);
                return;
            }
        }

        /// <summary>
        /// Ends an animation: a finished showing (1) becomes shown (2), and a finished hiding (3)
        /// becomes hidden (0). The idle states 0 and 2 are left as they are.
        /// </summary>
        private void myStoryboard_Completed(object sender, EventArgs e)
        {
            if (myAnimationState == 1)
            {
                myAnimationState = 2;
                return;
            }

            if (myAnimationState == 3)
            {
                myAnimationState = 0;
                return;
            }
        }
    }
}
