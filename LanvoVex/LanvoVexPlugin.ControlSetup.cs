/*
 * Builds this plugin grid's whole control tree in code, in three areas: a left planning panel, a
 * vertical tab strip beside it, and a right area with a toolbar and a graph canvas. The planning
 * panel has toggles for period, sport and distance unit, plus a scrollable grid of date labels and
 * numeric boxes. Every SelnodexButtonHandler created here is given an Image and a transparent Path
 * of the same size and position, along with its state images. Its starting image and ButtonState
 * come from fields such as myPlanningPeriod, myDistanceUnit, mySports and myWithFilteredFlag, so
 * those must hold their values before Construction2 runs. Collections and text blocks such as
 * myPlanningDateBlocks, myPlanningSum and myGraphCanvas are used here without being created, so
 * they must already exist. Planning lists are filled before UpdatePlanningData and
 * UpdateDisplayedPlanning, and graph lists, brushes and lines are created before
 * UpdateGraphElements and UpdateXAxisDescriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using SpordiaPlugin;
using SpordiaDBManager;
using System.IO;
using SpordiaConfiguration;
using FenviNix;

namespace LanvoVex
{
    public partial class LanvoVexPlugin : Grid, ISpordiaPlugin
    {
        /// <summary>
        /// Runs once to build the layout. The order inside matters: handlers, rows and period lists
        /// are created before the update calls that read them, and the graph canvas SizeChanged
        /// subscription is made last, after every element it touches exists.
        /// </summary>
        private void Construction2()
        {
            // The localization singleton supplies every tooltip and the filter caption set below,
            // looked up by string key.
            SpordiaLocalizationManager anInstance = SpordiaLocalizationManager.Instance;
            // aHelpGrid holds the planning panel: a 30-pixel header row for the toggles and a star
            // row for the scrolling list, in one star column that takes the full width of its
            // cell.
            Grid aHelpGrid = new Grid();
            ColumnDefinition aDef00 = new ColumnDefinition();
            aDef00.Width = new GridLength(1, GridUnitType.Star);
            aHelpGrid.ColumnDefinitions.Add(aDef00);
            RowDefinition aDef01 = new RowDefinition();
            aDef01.Height = new GridLength(30, GridUnitType.Pixel);
            RowDefinition aDef02 = new RowDefinition();
            aDef02.Height = new GridLength(1, GridUnitType.Star);
            aHelpGrid.RowDefinitions.Add(aDef01);
            aHelpGrid.RowDefinitions.Add(aDef02);
            // Spanning four rows from row 1 places the planning panel over rows 1 to 4 of this
            // grid in column 0, the same rows the tab strip images in column 1 cover.
            Grid.SetRowSpan(aHelpGrid, 4);
            Grid.SetRow(aHelpGrid, 1);
            Grid.SetColumn(aHelpGrid, 0);
            this.InternalChildren.Add(aHelpGrid);
            Canvas aPlanningCanvas = new Canvas();
            // Clipping keeps anything positioned past the canvas edges from drawing over the list
            // below the 30-pixel header row.
            aPlanningCanvas.ClipToBounds = true;
            Grid.SetRow(aPlanningCanvas, 0);
            Grid.SetColumn(aPlanningCanvas, 0);
            aHelpGrid.Children.Add(aPlanningCanvas);
            // myFocusParking sits at Top 50, which is below the 30-pixel header row. Because the
            // canvas clips, the button is not drawn, yet it stays in the visual tree.
            myFocusParking = new Button();
            Canvas.SetLeft(myFocusParking, 0);
            Canvas.SetTop(myFocusParking, 50);
            aPlanningCanvas.Children.Add(myFocusParking);
            Image aPlanningPeriodImage = new Image();
            // SnapsToDevicePixels keeps the 24 by 21 icon on whole pixels so the bitmap is not
            // blurred by subpixel placement.
            aPlanningPeriodImage.SnapsToDevicePixels = true;
            aPlanningPeriodImage.Width = 24;
            aPlanningPeriodImage.Height = 21;
            Canvas.SetLeft(aPlanningPeriodImage, 10);
            Canvas.SetTop(aPlanningPeriodImage, 6);
            aPlanningCanvas.Children.Add(aPlanningPeriodImage);
            // The Path has the same 24 by 21 rectangle and position as the image. A Transparent
            // fill, unlike a null fill, is hit-testable in WPF, so the path can receive mouse
            // input over the icon.
            System.Windows.Shapes.Path aPlanningPeriodPath = new System.Windows.Shapes.Path();
            aPlanningPeriodPath.Stroke = null;
            aPlanningPeriodPath.Fill = Brushes.Transparent;
            aPlanningPeriodPath.Data = new RectangleGeometry(new Rect(0, 0, 24, 21));
            Canvas.SetLeft(aPlanningPeriodPath, 10);
            Canvas.SetTop(aPlanningPeriodPath, 6);
            aPlanningCanvas.Children.Add(aPlanningPeriodPath);
            // The handler is given the target image, its Enabled, Pressed and Over sources, null,
            // the hit-test path, and 0. The first image set is the one shown in the Enabled state.
            myPlanningPeriodHandler = new SelnodexButtonHandler(aPlanningPeriodImage, PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulMonthPlanEnabled.png", UriKind.RelativeOrAbsolute)), PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulMonthPlanPressed.png", UriKind.RelativeOrAbsolute)), PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulMonthPlanOver.png", UriKind.RelativeOrAbsolute)), null, aPlanningPeriodPath, 0);
            // The second image set (week-plan images) backs the Enabled2 state, so the handler can
            // show one of two visual states for the same button.
            myPlanningPeriodHandler.EnabledSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulWeekPlanEnabled.png", UriKind.RelativeOrAbsolute));
            myPlanningPeriodHandler.PressedSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulWeekPlanPressed.png", UriKind.RelativeOrAbsolute));
            myPlanningPeriodHandler.OverSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulWeekPlanOver.png", UriKind.RelativeOrAbsolute));
            myPlanningPeriodHandler.Clicked += OnPlanningPeriodClicked;
            myPlanningPeriodHandler.ToolTipString = anInstance.GetLocalizedString("PLANNING_PERIOD_TOOL_TIP");
            // A myPlanningPeriod of 1 shows the month-plan set. Any other value falls to the
            // week-plan set, which matches the row-count rule further down, where 1 gives 12 rows
            // and anything else gives myNumberOfWeeks rows.
            if (myPlanningPeriod == 1)
            {
                aPlanningPeriodImage.Source = myPlanningPeriodHandler.EnabledSource;
                myPlanningPeriodHandler.ButtonState = ButtonState.Enabled;
            }
            else
            {
                aPlanningPeriodImage.Source = myPlanningPeriodHandler.EnabledSource2;
                myPlanningPeriodHandler.ButtonState = ButtonState.Enabled2;
            }
            // The order of these three Adds is what the switch below relies on: index 0 is
            // Running, 1 is RoadCycling and 2 is MountainBikeCycling. Reordering them would show
            // the wrong icon.
            myPlanningSportTypeImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulRunningIcon.png", UriKind.RelativeOrAbsolute)));
            myPlanningSportTypeImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulCyclingIcon.png", UriKind.RelativeOrAbsolute)));
            myPlanningSportTypeImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulMtbIcon.png", UriKind.RelativeOrAbsolute)));
            myPlanningSportTypeImage = new Image();
            myPlanningSportTypeImage.SnapsToDevicePixels = true;
            myPlanningSportTypeImage.Width = 31;
            myPlanningSportTypeImage.Height = 28;
            Canvas.SetLeft(myPlanningSportTypeImage, 35);
            Canvas.SetTop(myPlanningSportTypeImage, 1);
            aPlanningCanvas.Children.Add(myPlanningSportTypeImage);
            // Picks the sport icon from the index-based sources list according to the current
            // sport type.
            switch (myPlanningSportType)
            {
                case SelnodexSportType.Running:
                    {
                        myPlanningSportTypeImage.Source = myPlanningSportTypeImageSources[0];
                    }
                    break;
                case SelnodexSportType.RoadCycling:
                    {
                        myPlanningSportTypeImage.Source = myPlanningSportTypeImageSources[1];
                    }
                    break;
                case SelnodexSportType.MountainBikeCycling:
                    {
                        myPlanningSportTypeImage.Source = myPlanningSportTypeImageSources[2];
                    }
                    break;
                // Any value other than the three known types is written back to the field as
                // Running, so later code sees a valid sport type and the Running icon.
                default:
                    {
                        myPlanningSportType = SelnodexSportType.Running;
                        myPlanningSportTypeImage.Source = myPlanningSportTypeImageSources[0];
                    }
                    break;
            }
            // This path has no SelnodexButtonHandler. It gets only a MouseEnter subscription, so
            // hovering over the sport icon is the only input wired here.
            System.Windows.Shapes.Path aPlanningSportTypePath = new System.Windows.Shapes.Path();
            aPlanningSportTypePath.Stroke = null;
            aPlanningSportTypePath.Fill = Brushes.Transparent;
            aPlanningSportTypePath.Data = new RectangleGeometry(new Rect(0, 0, 31, 28));
            Canvas.SetLeft(aPlanningSportTypePath, 35);
            Canvas.SetTop(aPlanningSportTypePath, 1);
            aPlanningCanvas.Children.Add(aPlanningSportTypePath);
            aPlanningSportTypePath.MouseEnter += aPlanningSportTypePath_MouseEnter;
            // The sum block is 55 wide and placed at left 65, so its right-aligned text ends at x
            // 120, just before the distance unit icon at x 125.
            myPlanningSum.Height = 20; 
            myPlanningSum.Width = 55;
            // The sum text is drawn in a fixed purple (RGB 150, 0, 255) at size 18, larger than
            // the 12-point list text.
            myPlanningSum.Foreground = new SolidColorBrush(Color.FromRgb(150, 0, 255));
            myPlanningSum.FontSize = 18;
            myPlanningSum.TextAlignment = TextAlignment.Right;
            Canvas.SetLeft(myPlanningSum, 65);
            Canvas.SetTop(myPlanningSum, 6);
            aPlanningCanvas.Children.Add(myPlanningSum);
            Image aDistanceUnitImage = new Image();
            aDistanceUnitImage.SnapsToDevicePixels = true;
            aDistanceUnitImage.Width = 22;
            aDistanceUnitImage.Height = 20;
            Canvas.SetLeft(aDistanceUnitImage, 125);
            Canvas.SetTop(aDistanceUnitImage, 4);
            aPlanningCanvas.Children.Add(aDistanceUnitImage);
            System.Windows.Shapes.Path aDistanceUnitPath = new System.Windows.Shapes.Path();
            aDistanceUnitPath.Stroke = null;
            aDistanceUnitPath.Fill = Brushes.Transparent;
            aDistanceUnitPath.Data = new RectangleGeometry(new Rect(0, 0, 22, 20));
            Canvas.SetLeft(aDistanceUnitPath, 125);
            Canvas.SetTop(aDistanceUnitPath, 4);
            aPlanningCanvas.Children.Add(aDistanceUnitPath);
            // This is the same two-state pattern as the period button, with kilometre images as
            // the first set and mile images as the second.
            myDistanceUnitHandler = new SelnodexButtonHandler(aDistanceUnitImage, PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulKmEnabled.png", UriKind.RelativeOrAbsolute)), PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulKmPressed.png", UriKind.RelativeOrAbsolute)), PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulKmOver.png", UriKind.RelativeOrAbsolute)), null, aDistanceUnitPath, 0);
            myDistanceUnitHandler.EnabledSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulMileEnabled.png", UriKind.RelativeOrAbsolute));
            myDistanceUnitHandler.PressedSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulMilePressed.png", UriKind.RelativeOrAbsolute));
            myDistanceUnitHandler.OverSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulMileOver.png", UriKind.RelativeOrAbsolute));
            myDistanceUnitHandler.Clicked += OnDistanceUnitClicked;
            myDistanceUnitHandler.ToolTipString = anInstance.GetLocalizedString("DISTANCE_UNIT_TOOL_TIP");
            // A myDistanceUnit of 0 starts with the kilometre set and Enabled. Any other value
            // starts with the mile set and Enabled2.
            if (myDistanceUnit == 0)
            {
                aDistanceUnitImage.Source = myDistanceUnitHandler.EnabledSource;
                myDistanceUnitHandler.ButtonState = ButtonState.Enabled;
            }
            else
            {
                aDistanceUnitImage.Source = myDistanceUnitHandler.EnabledSource2;
                myDistanceUnitHandler.ButtonState = ButtonState.Enabled2;
            }
            // The line runs from x 0 to 1. Stretch.Fill widens it to the header cell's width, and
            // bottom alignment makes it a one-pixel rule under the toggles.
            Line aBreakLine = new Line();
            aBreakLine.Stroke = myRangeTextBrush;
            aBreakLine.StrokeThickness = 1;
            // Aliased edges together with pixel snapping keep the one-pixel rule sharp instead of
            // letting it blur across two rows of pixels.
            RenderOptions.SetEdgeMode(aBreakLine, EdgeMode.Aliased);
            aBreakLine.X1 = 0;
            aBreakLine.Y1 = 0;
            aBreakLine.X2 = 1;
            aBreakLine.Y2 = 0;
            Grid.SetRow(aBreakLine, 0);
            Grid.SetColumn(aBreakLine, 0);
            aBreakLine.Stretch = Stretch.Fill;
            aBreakLine.SnapsToDevicePixels = true;
            aBreakLine.VerticalAlignment = VerticalAlignment.Bottom;
            aHelpGrid.Children.Add(aBreakLine);
            // The star widths 60 and 40 split the list so date labels get 60% of the width and
            // value boxes 40%.
            myPlanningGrid = new Grid();
            ColumnDefinition aDef0 = new ColumnDefinition();
            aDef0.Width = new GridLength(60, GridUnitType.Star);
            ColumnDefinition aDef1 = new ColumnDefinition();
            aDef1.Width = new GridLength(40, GridUnitType.Star);
            myPlanningGrid.ColumnDefinitions.Add(aDef0);
            myPlanningGrid.ColumnDefinitions.Add(aDef1);
            // The month view always has 12 rows. Otherwise the row count follows myNumberOfWeeks,
            // so that field must be set before this runs.
            int aRowCount = 0;
            if (myPlanningPeriod == 1)
            {
                aRowCount = 12;
            }
            else
            {
                aRowCount = myNumberOfWeeks;
            }
            // Each pass adds one row with a date block in column 0 and a value box in column 1.
            // Both are appended in row order, so index i in myPlanningDateBlocks and
            // myPlanningValueBoxes is row i.
            for (int aRow = 0; aRow < aRowCount; aRow++)
            {
                RowDefinition aDef = new RowDefinition();
                aDef.Height = new GridLength(1, GridUnitType.Star);
                // MinHeight 30 stops rows from shrinking to fit. For example, 53 week rows need at
                // least 1590 pixels, which makes the ScrollViewer below scroll.
                aDef.MinHeight = 30;
                myPlanningGrid.RowDefinitions.Add(aDef);
                // Planned text blocks
                TextBlock aPlannedDate = new TextBlock();
                aPlannedDate.Margin = new Thickness(0, 0, 5, 0);
                aPlannedDate.VerticalAlignment = VerticalAlignment.Center;
                aPlannedDate.HorizontalAlignment = HorizontalAlignment.Right;
                aPlannedDate.TextAlignment = TextAlignment.Right;
                aPlannedDate.FontSize = 12;
                Grid.SetRow(aPlannedDate, aRow);
                Grid.SetColumn(aPlannedDate, 0);
                myPlanningGrid.Children.Add(aPlannedDate);
                myPlanningDateBlocks.Add(aPlannedDate);
                // Planning values text boxes
                myPlanningTextBoxStyle = (Style) Application.Current.FindResource("PlanningTextBox");
                // The box is constructed with true and its row index, the same number as its
                // position in myPlanningValueBoxes.
                SpordiaNumericTextBox aPlannedBox = new SpordiaNumericTextBox(true, aRow);
                aPlannedBox.UndoLimit = 2;
                // MaxLength caps input at 7 characters, and UndoLimit 2 keeps only two undo steps
                // per box.
                aPlannedBox.MaxLength = 7;
                aPlannedBox.Style = myPlanningTextBoxStyle;
                aPlannedBox.VerticalContentAlignment = VerticalAlignment.Center;
                aPlannedBox.Padding = new Thickness(0, 0, 5, 0);
                aPlannedBox.TextAlignment = TextAlignment.Right;
                // Key presses and loss of keyboard focus are the two points where edits in a box
                // are handled. Both go to shared handlers for every row.
                aPlannedBox.KeyDown += PlanningTextBox_KeyDown;
                aPlannedBox.LostKeyboardFocus += PlanningTextBox_LostKeyboardFocus;
                Grid.SetRow(aPlannedBox, aRow);
                Grid.SetColumn(aPlannedBox, 1);
                myPlanningGrid.Children.Add(aPlannedBox);
                myPlanningValueBoxes.Add(aPlannedBox);
                // Row 0 gets no separator because the grid's top edge already bounds it. So n rows
                // produce n - 1 lines, for example 11 for the month view, and myPlanningLines[i]
                // belongs to row i + 1.
                if (aRow != 0)
                {
                    Line aLine = new Line();
                    aLine.Stroke = myPlanningLineBrush;
                    aLine.StrokeThickness = 1;
                    RenderOptions.SetEdgeMode(aLine, EdgeMode.Aliased);
                    aLine.X1 = 0;
                    aLine.Y1 = 0;
                    aLine.X2 = 1;
                    aLine.Y2 = 0;
                    // Spanning both columns makes the top-aligned separator cross the date label
                    // and the value box.
                    Grid.SetColumnSpan(aLine, 2);
                    Grid.SetRow(aLine, aRow);
                    Grid.SetColumn(aLine, 0);
                    aLine.Stretch = Stretch.Fill;
                    aLine.SnapsToDevicePixels = true;
                    aLine.VerticalAlignment = VerticalAlignment.Top;
                    myPlanningGrid.Children.Add(aLine);
                    myPlanningLines.Add(aLine);
                }
            }
            // This vertical line goes from y 0 to 1 and is stretched to its span's height. Right
            // alignment in column 0 makes it the divider between dates and values.
            Line aLastLine = new Line();
            aLastLine.Stroke = myPlanningLineBrush;
            aLastLine.StrokeThickness = 1;
            RenderOptions.SetEdgeMode(aLastLine, EdgeMode.Aliased);
            aLastLine.X1 = 0;
            aLastLine.Y1 = 0;
            aLastLine.X2 = 0;
            aLastLine.Y2 = 1;
            // The span of 54 equals the count of week periods created below. WPF clamps a span to
            // the rows that exist, so with 12 month rows the divider covers those 12.
            Grid.SetRowSpan(aLastLine, 54);
            Grid.SetRow(aLastLine, 0);
            Grid.SetColumn(aLastLine, 0);
            aLastLine.Stretch = Stretch.Fill;
            aLastLine.SnapsToDevicePixels = true;
            aLastLine.HorizontalAlignment = HorizontalAlignment.Right;
            myPlanningGrid.Children.Add(aLastLine);
            // The month, week and day period lists are filled to fixed sizes of 12, 54 and 366
            // whatever period is displayed, so they must be filled before UpdatePlanningData runs.
            for (int i = 0; i < 12; ++i)
            {
                myMonthPlanning.Add(new SpordiaPlanningPeriod());
            }
            for (int i = 0; i < 54; ++i)
            {
                myWeekPlanning.Add(new SpordiaPlanningPeriod());
            }
            for (int i = 0; i < 366; ++i)
            {
                myDayPlanning.Add(new SpordiaPlanningPeriod());
            }
            // A fresh sums object is created before the two updates, so they run only after the
            // boxes, date blocks and period lists exist.
            myPlanSumValues = new SpordiaPlanningValues();
            UpdatePlanningData();
            UpdateDisplayedPlanning();
            // The ScrollViewer hosts the planning grid in the star row under the header, which is
            // where the 30-pixel row minimum turns into scrolling.
            ScrollViewer aPlanningScroll = new ScrollViewer();
            aPlanningScroll.Content = myPlanningGrid;
            Grid.SetRow(aPlanningScroll, 1);
            Grid.SetColumn(aPlanningScroll, 0);
            aHelpGrid.Children.Add(aPlanningScroll);
            // These three images build the tab strip in column 1: a fixed 20 by 20 top cap in row
            // 1, a stretched middle piece over rows 2 and 3, and a fixed bottom cap in row 4.
            Image aHelpImage00 = new Image();
            aHelpImage00.SnapsToDevicePixels = true;
            aHelpImage00.Width = 20;
            aHelpImage00.Height = 20;
            aHelpImage00.Source = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulPlanningTop.png", UriKind.RelativeOrAbsolute));
            Grid.SetRow(aHelpImage00, 1);
            Grid.SetColumn(aHelpImage00, 1);
            this.InternalChildren.Add(aHelpImage00);
            Image aHelpImage01 = new Image();
            aHelpImage01.SnapsToDevicePixels = true;
            aHelpImage01.Source = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulPlanningMiddle.png", UriKind.RelativeOrAbsolute));
            // Stretch.Fill on the middle image lets it take whatever height rows 2 and 3 get, so
            // the strip fills the gap between its caps.
            aHelpImage01.Stretch = Stretch.Fill;
            aHelpImage01.HorizontalAlignment = HorizontalAlignment.Stretch;
            aHelpImage01.VerticalAlignment = VerticalAlignment.Stretch;
            Grid.SetRow(aHelpImage01, 2);
            Grid.SetRowSpan(aHelpImage01, 2);
            Grid.SetColumn(aHelpImage01, 1);
            this.InternalChildren.Add(aHelpImage01);
            Image aHelpImage02 = new Image();
            aHelpImage02.SnapsToDevicePixels = true;
            aHelpImage02.Width = 20;
            aHelpImage02.Height = 20;
            aHelpImage02.Source = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulPlanningBottom.png", UriKind.RelativeOrAbsolute));
            Grid.SetRow(aHelpImage02, 4);
            Grid.SetColumn(aHelpImage02, 1);
            this.InternalChildren.Add(aHelpImage02);
            // The 164-pixel-tall label is centred vertically over the same rows as the middle
            // piece, with a matching transparent hit path on top of it.
            Image aPlanningTextImage = new Image();
            aPlanningTextImage.SnapsToDevicePixels = true;
            aPlanningTextImage.Width = 20;
            aPlanningTextImage.Height = 164;
            aPlanningTextImage.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(aPlanningTextImage, 2);
            Grid.SetRowSpan(aPlanningTextImage, 2);
            Grid.SetColumn(aPlanningTextImage, 1);
            this.InternalChildren.Add(aPlanningTextImage);
            System.Windows.Shapes.Path aPlanningTextPath = new System.Windows.Shapes.Path();
            aPlanningTextPath.Stroke = null;
            aPlanningTextPath.Fill = Brushes.Transparent;
            aPlanningTextPath.Data = new RectangleGeometry(new Rect(0, 0, 20, 164));
            aPlanningTextPath.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(aPlanningTextPath, 2);
            Grid.SetRowSpan(aPlanningTextPath, 2);
            Grid.SetColumn(aPlanningTextPath, 1);
            this.InternalChildren.Add(aPlanningTextPath);
            // The label's images come from GetLocalizedPngImageSource by base name, so they can
            // differ per language. This handler gets no second image set and no tooltip, and only
            // its image source is set here, with no ButtonState.
            myPlanningTextHandler = new SelnodexButtonHandler(aPlanningTextImage, GetLocalizedPngImageSource("SpordiaSSModulPlanningEnabled"), GetLocalizedPngImageSource("SpordiaSSModulPlanningPressed"), GetLocalizedPngImageSource("SpordiaSSModulPlanningOver"), null, aPlanningTextPath, 0);
            myPlanningTextHandler.Clicked += OnPlanningTextClicked;
            aPlanningTextImage.Source = myPlanningTextHandler.EnabledSource;
            // The right-hand toolbar canvas covers rows 1 and 2 of column 2 and is clipped to
            // them, while the graph canvas takes rows 3 and 4.
            Canvas aHelpCanvas00 = new Canvas();
            aHelpCanvas00.ClipToBounds = true;
            Grid.SetRowSpan(aHelpCanvas00, 2);
            Grid.SetRow(aHelpCanvas00, 1);
            Grid.SetColumn(aHelpCanvas00, 2);
            this.InternalChildren.Add(aHelpCanvas00);
            Image aRunningSwitchImage = new Image();
            aRunningSwitchImage.SnapsToDevicePixels = true;
            aRunningSwitchImage.Width = 31;
            aRunningSwitchImage.Height = 28;
            // The sport switches sit at left 10, 45 and 80, 35 pixels apart. With a width of 31
            // that leaves a 4-pixel gap between them.
            Canvas.SetLeft(aRunningSwitchImage, 10);
            Canvas.SetTop(aRunningSwitchImage, 6);
            aHelpCanvas00.Children.Add(aRunningSwitchImage);
            System.Windows.Shapes.Path aRunningSwitchPath = new System.Windows.Shapes.Path();
            aRunningSwitchPath.Stroke = null;
            aRunningSwitchPath.Fill = Brushes.Transparent;
            aRunningSwitchPath.Data = new RectangleGeometry(new Rect(0, 0, 31, 28));
            Canvas.SetLeft(aRunningSwitchPath, 10);
            Canvas.SetTop(aRunningSwitchPath, 6);
            aHelpCanvas00.Children.Add(aRunningSwitchPath);
            // The running, cycling and MTB handlers share OnSportSwitchClicked and pass 1, 2 and 3
            // as the last argument, while the other handlers in this method pass 0.
            myRunningSwitchHandler = new SelnodexButtonHandler(aRunningSwitchImage, PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulRunningOnEnabled.png", UriKind.RelativeOrAbsolute)), PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulRunningOnPressed.png", UriKind.RelativeOrAbsolute)), PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulRunningOnOver.png", UriKind.RelativeOrAbsolute)), null, aRunningSwitchPath, 1);
            myRunningSwitchHandler.EnabledSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulRunningOffEnabled.png", UriKind.RelativeOrAbsolute));
            myRunningSwitchHandler.PressedSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulRunningOffPressed.png", UriKind.RelativeOrAbsolute));
            myRunningSwitchHandler.OverSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulRunningOffOver.png", UriKind.RelativeOrAbsolute));
            myRunningSwitchHandler.Clicked += OnSportSwitchClicked;
            myRunningSwitchHandler.ToolTipString = anInstance.GetLocalizedString("RUNNING_SWITCH_TOOL_TIP");
            // mySports is indexed by sport type. True starts the switch on its On images and
            // Enabled, and false starts it on its Off images and Enabled2.
            if (mySports[SelnodexSportType.Running])
            {
                aRunningSwitchImage.Source = myRunningSwitchHandler.EnabledSource;
                myRunningSwitchHandler.ButtonState = ButtonState.Enabled;
            }
            else
            {
                aRunningSwitchImage.Source = myRunningSwitchHandler.EnabledSource2;
                myRunningSwitchHandler.ButtonState = ButtonState.Enabled2;
            }
            Image aCyclingSwitchImage = new Image();
            aCyclingSwitchImage.SnapsToDevicePixels = true;
            aCyclingSwitchImage.Width = 31;
            aCyclingSwitchImage.Height = 28;
            Canvas.SetLeft(aCyclingSwitchImage, 45);
            Canvas.SetTop(aCyclingSwitchImage, 6);
            aHelpCanvas00.Children.Add(aCyclingSwitchImage);
            System.Windows.Shapes.Path aCyclingSwitchPath = new System.Windows.Shapes.Path();
            aCyclingSwitchPath.Stroke = null;
            aCyclingSwitchPath.Fill = Brushes.Transparent;
            aCyclingSwitchPath.Data = new RectangleGeometry(new Rect(0, 0, 31, 28));
            Canvas.SetLeft(aCyclingSwitchPath, 45);
            Canvas.SetTop(aCyclingSwitchPath, 6);
            aHelpCanvas00.Children.Add(aCyclingSwitchPath);
            myCyclingSwitchHandler = new SelnodexButtonHandler(aCyclingSwitchImage, PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulCyclingOnEnabled.png", UriKind.RelativeOrAbsolute)), PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulCyclingOnPressed.png", UriKind.RelativeOrAbsolute)), PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulCyclingOnOver.png", UriKind.RelativeOrAbsolute)), null, aCyclingSwitchPath, 2);
            myCyclingSwitchHandler.EnabledSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulCyclingOffEnabled.png", UriKind.RelativeOrAbsolute));
            myCyclingSwitchHandler.PressedSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulCyclingOffPressed.png", UriKind.RelativeOrAbsolute));
            myCyclingSwitchHandler.OverSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulCyclingOffOver.png", UriKind.RelativeOrAbsolute));
            myCyclingSwitchHandler.Clicked += OnSportSwitchClicked;
            myCyclingSwitchHandler.ToolTipString = anInstance.GetLocalizedString("CYCLING_SWITCH_TOOL_TIP");
            // The cycling switch follows the same rule, reading the RoadCycling entry of mySports.
            if (mySports[SelnodexSportType.RoadCycling])
            {
                aCyclingSwitchImage.Source = myCyclingSwitchHandler.EnabledSource;
                myCyclingSwitchHandler.ButtonState = ButtonState.Enabled;
            }
            else
            {
                aCyclingSwitchImage.Source = myCyclingSwitchHandler.EnabledSource2;
                myCyclingSwitchHandler.ButtonState = ButtonState.Enabled2;
            }
            Image aMtbSwitchImage = new Image();
            aMtbSwitchImage.SnapsToDevicePixels = true;
            aMtbSwitchImage.Width = 31;
            aMtbSwitchImage.Height = 28;
            Canvas.SetLeft(aMtbSwitchImage, 80);
            Canvas.SetTop(aMtbSwitchImage, 6);
            aHelpCanvas00.Children.Add(aMtbSwitchImage);
            System.Windows.Shapes.Path aMtbSwitchPath = new System.Windows.Shapes.Path();
            aMtbSwitchPath.Stroke = null;
            aMtbSwitchPath.Fill = Brushes.Transparent;
            aMtbSwitchPath.Data = new RectangleGeometry(new Rect(0, 0, 31, 28));
            Canvas.SetLeft(aMtbSwitchPath, 80);
            Canvas.SetTop(aMtbSwitchPath, 6);
            aHelpCanvas00.Children.Add(aMtbSwitchPath);
            myMtbSwitchHandler = new SelnodexButtonHandler(aMtbSwitchImage, PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulMtbOnEnabled.png", UriKind.RelativeOrAbsolute)), PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulMtbOnPressed.png", UriKind.RelativeOrAbsolute)), PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulMtbOnOver.png", UriKind.RelativeOrAbsolute)), null, aMtbSwitchPath, 3);
            myMtbSwitchHandler.EnabledSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulMtbOffEnabled.png", UriKind.RelativeOrAbsolute));
            myMtbSwitchHandler.PressedSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulMtbOffPressed.png", UriKind.RelativeOrAbsolute));
            myMtbSwitchHandler.OverSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulMtbOffOver.png", UriKind.RelativeOrAbsolute));
            myMtbSwitchHandler.Clicked += OnSportSwitchClicked;
            myMtbSwitchHandler.ToolTipString = anInstance.GetLocalizedString("MTB_SWITCH_TOOL_TIP");
            // The MTB switch reads the MountainBikeCycling entry of mySports.
            if (mySports[SelnodexSportType.MountainBikeCycling])
            {
                aMtbSwitchImage.Source = myMtbSwitchHandler.EnabledSource;
                myMtbSwitchHandler.ButtonState = ButtonState.Enabled;
            }
            else
            {
                aMtbSwitchImage.Source = myMtbSwitchHandler.EnabledSource2;
                myMtbSwitchHandler.ButtonState = ButtonState.Enabled2;
            }
            Image aFilterSwitchImage = new Image();
            aFilterSwitchImage.SnapsToDevicePixels = true;
            aFilterSwitchImage.Width = 22;
            aFilterSwitchImage.Height = 15;
            Canvas.SetLeft(aFilterSwitchImage, 120);
            Canvas.SetTop(aFilterSwitchImage, 13);
            aHelpCanvas00.Children.Add(aFilterSwitchImage);
            System.Windows.Shapes.Path aFilterSwitchPath = new System.Windows.Shapes.Path();
            aFilterSwitchPath.Stroke = null;
            aFilterSwitchPath.Fill = Brushes.Transparent;
            aFilterSwitchPath.Data = new RectangleGeometry(new Rect(0, 0, 22, 15));
            Canvas.SetLeft(aFilterSwitchPath, 120);
            Canvas.SetTop(aFilterSwitchPath, 13);
            aHelpCanvas00.Children.Add(aFilterSwitchPath);
            // The filter handler passes null in the Over slot and sets no OverSource2, so it has
            // no hover image in either state. Only its Enabled and Pressed images change.
            myFilterSwitchHandler = new SelnodexButtonHandler(aFilterSwitchImage, PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulEyeOpenEnabled.png", UriKind.RelativeOrAbsolute)), PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulEyeOpenPressed.png", UriKind.RelativeOrAbsolute)), null, null, aFilterSwitchPath, 0);
            myFilterSwitchHandler.EnabledSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulEyeCloseEnabled.png", UriKind.RelativeOrAbsolute));
            myFilterSwitchHandler.PressedSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulEyeClosePressed.png", UriKind.RelativeOrAbsolute));
            myFilterSwitchHandler.Clicked += OnFilterSwitchClicked;
            myFilterSwitchHandler.ToolTipString = anInstance.GetLocalizedString("FILTER_SWITCH_TOOL_TIP");
            // myWithFilteredFlag drives both this icon state and the caption below, so the two
            // always start out matching. True gives the eye-open set and Enabled.
            if (myWithFilteredFlag)
            {
                aFilterSwitchImage.Source = myFilterSwitchHandler.EnabledSource;
                myFilterSwitchHandler.ButtonState = ButtonState.Enabled;
            }
            else
            {
                aFilterSwitchImage.Source = myFilterSwitchHandler.EnabledSource2;
                myFilterSwitchHandler.ButtonState = ButtonState.Enabled2;
            }
            // The caption is drawn in light grey (RGB 200 on each channel) at left 147, just right
            // of the 22-pixel filter icon that starts at 120.
            myFilterSwitchTextBlock.FontSize = 12;
            myFilterSwitchTextBlock.Foreground = new SolidColorBrush(Color.FromRgb(200, 200, 200));
            myFilterSwitchTextBlock.TextAlignment = TextAlignment.Center;
            Canvas.SetLeft(myFilterSwitchTextBlock, 147);
            Canvas.SetTop(myFilterSwitchTextBlock, 7);
            aHelpCanvas00.Children.Add(myFilterSwitchTextBlock);
            if (myWithFilteredFlag)
            {
                myFilterSwitchTextBlock.Text = anInstance.GetLocalizedString("INCLUDING_FILTER_TEXT");
            }
            else
            {
                myFilterSwitchTextBlock.Text = anInstance.GetLocalizedString("EXCLUDING_FILTER_TEXT");
            }
            // The date and value info blocks share left 220, width 180 and centred text, stacked
            // at top 7 and 20. No text is assigned to them here.
            myGraphInfoDateTextBlock.FontSize = 12;
            myGraphInfoDateTextBlock.Foreground = myRangeTextBrush;
            myGraphInfoDateTextBlock.Width = 180;
            myGraphInfoDateTextBlock.TextAlignment = TextAlignment.Center;
            Canvas.SetLeft(myGraphInfoDateTextBlock, 220);
            Canvas.SetTop(myGraphInfoDateTextBlock, 7);
            aHelpCanvas00.Children.Add(myGraphInfoDateTextBlock);
            myGraphInfoValueTextBlock.FontSize = 12;
            myGraphInfoValueTextBlock.Foreground = myRangeTextBrush;
            myGraphInfoValueTextBlock.Width = 180;
            myGraphInfoValueTextBlock.TextAlignment = TextAlignment.Center;
            Canvas.SetLeft(myGraphInfoValueTextBlock, 220);
            Canvas.SetTop(myGraphInfoValueTextBlock, 20);
            aHelpCanvas00.Children.Add(myGraphInfoValueTextBlock);
            // The plan difference block starts at 420, past the 180-pixel info column that ends at
            // 400, and is left-aligned so its text grows to the right.
            myGraphInfoPlanDiffTextBlock.FontSize = 12;
            myGraphInfoPlanDiffTextBlock.Foreground = myRangeTextBrush;
            myGraphInfoPlanDiffTextBlock.TextAlignment = TextAlignment.Left;
            Canvas.SetLeft(myGraphInfoPlanDiffTextBlock, 420);
            Canvas.SetTop(myGraphInfoPlanDiffTextBlock, 20);
            aHelpCanvas00.Children.Add(myGraphInfoPlanDiffTextBlock);
            // The graph canvas sits in rows 3 and 4 of column 2 with a 300-pixel minimum width.
            // Clipping keeps plotted shapes from spilling into the toolbar above.
            myGraphCanvas.ClipToBounds = true;
            myGraphCanvas.MinWidth = 300;
            Grid.SetRowSpan(myGraphCanvas, 2);
            Grid.SetRow(myGraphCanvas, 3);
            Grid.SetColumn(myGraphCanvas, 2);
            this.InternalChildren.Add(myGraphCanvas);
            // Each series brush runs top to bottom, from grey at the top to the series colour at
            // the bottom: blue for distance, green for time, red for speed and yellow for count.
            myDistanceBrush = new LinearGradientBrush();
            myDistanceBrush.StartPoint = new Point(0.5, 0);
            myDistanceBrush.EndPoint = new Point(0.5, 1);
            myDistanceBrush.GradientStops.Add(new GradientStop(Color.FromRgb(150, 150, 150), 0));
            myDistanceBrush.GradientStops.Add(new GradientStop(Color.FromRgb(50, 50, 255), 1));
            // The polygon variants keep the same colours with alpha 100 of 255, about 39% opaque,
            // so filled areas stay see-through.
            myDistancePolygonBrush = new LinearGradientBrush();
            myDistancePolygonBrush.StartPoint = new Point(0.5, 0);
            myDistancePolygonBrush.EndPoint = new Point(0.5, 1);
            myDistancePolygonBrush.GradientStops.Add(new GradientStop(Color.FromArgb(100, 150, 150, 150), 0));
            myDistancePolygonBrush.GradientStops.Add(new GradientStop(Color.FromArgb(100, 50, 50, 255), 1));
            myTimeBrush = new LinearGradientBrush();
            myTimeBrush.StartPoint = new Point(0.5, 0);
            myTimeBrush.EndPoint = new Point(0.5, 1);
            myTimeBrush.GradientStops.Add(new GradientStop(Color.FromRgb(150, 150, 150), 0));
            myTimeBrush.GradientStops.Add(new GradientStop(Color.FromRgb(50, 255, 50), 1));
            myTimePolygonBrush = new LinearGradientBrush();
            myTimePolygonBrush.StartPoint = new Point(0.5, 0);
            myTimePolygonBrush.EndPoint = new Point(0.5, 1);
            myTimePolygonBrush.GradientStops.Add(new GradientStop(Color.FromArgb(100, 150, 150, 150), 0));
            myTimePolygonBrush.GradientStops.Add(new GradientStop(Color.FromArgb(100, 50, 255, 50), 1));
            mySpeedBrush = new LinearGradientBrush();
            mySpeedBrush.StartPoint = new Point(0.5, 0);
            mySpeedBrush.EndPoint = new Point(0.5, 1);
            mySpeedBrush.GradientStops.Add(new GradientStop(Color.FromRgb(150, 150, 150), 0));
            mySpeedBrush.GradientStops.Add(new GradientStop(Color.FromRgb(255, 50, 50), 1));
            mySpeedPolygonBrush = new LinearGradientBrush();
            mySpeedPolygonBrush.StartPoint = new Point(0.5, 0);
            mySpeedPolygonBrush.EndPoint = new Point(0.5, 1);
            mySpeedPolygonBrush.GradientStops.Add(new GradientStop(Color.FromArgb(100, 150, 150, 150), 0));
            mySpeedPolygonBrush.GradientStops.Add(new GradientStop(Color.FromArgb(100, 255, 50, 50), 1));
            myCountBrush = new LinearGradientBrush();
            myCountBrush.StartPoint = new Point(0.5, 0);
            myCountBrush.EndPoint = new Point(0.5, 1);
            myCountBrush.GradientStops.Add(new GradientStop(Color.FromRgb(150, 150, 150), 0));
            myCountBrush.GradientStops.Add(new GradientStop(Color.FromRgb(255, 255, 50), 1));
            myCountPolygonBrush = new LinearGradientBrush();
            myCountPolygonBrush.StartPoint = new Point(0.5, 0);
            myCountPolygonBrush.EndPoint = new Point(0.5, 1);
            myCountPolygonBrush.GradientStops.Add(new GradientStop(Color.FromArgb(100, 150, 150, 150), 0));
            myCountPolygonBrush.GradientStops.Add(new GradientStop(Color.FromArgb(100, 255, 255, 50), 1));
            // The solid line brushes match the gradient end colours, except count, which uses 200,
            // 200, 50 instead of the 255, 255, 50 of its gradient.
            myLineDistanceBrush = new SolidColorBrush(Color.FromRgb(50, 50, 255));
            myLineTimeBrush = new SolidColorBrush(Color.FromRgb(50, 255, 50));
            myLineSpeedBrush = new SolidColorBrush(Color.FromRgb(255, 50, 50));
            myLineCountBrush = new SolidColorBrush(Color.FromRgb(200, 200, 50));
            myGraphTypeImage = new Image();
            myGraphTypeImage.SnapsToDevicePixels = true;
            myGraphTypeImage.Width = 32;
            myGraphTypeImage.Height = 32;
            Canvas.SetLeft(myGraphTypeImage, 5);
            Canvas.SetTop(myGraphTypeImage, 100);
            myGraphCanvas.Children.Add(myGraphTypeImage);
            myGraphDistanceImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulGraphDistance.png", UriKind.RelativeOrAbsolute));
            myGraphTimeImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulGraphTime.png", UriKind.RelativeOrAbsolute));
            myGraphSpeedImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulGraphSpeed.png", UriKind.RelativeOrAbsolute));
            myGraphAmountImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SelnodexSSModulGraphAmount.png", UriKind.RelativeOrAbsolute));
            // myGraphType is compared with the enum cast to int, and VAM maps to the speed image.
            // A value matching none of the four leaves the image source unset.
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
            // Hovering over the graph type icon is wired through MouseEnter, much like the sport
            // type icon in the planning header.
            myGraphTypeImage.MouseEnter += myGraphTypeImage_MouseEnter;
            // The axis lines are created with no coordinates, so they have zero length and draw
            // nothing until their endpoints are assigned.
            myXLine = new Line();
            myXLine.Stroke = Brushes.Black;
            RenderOptions.SetEdgeMode(myXLine, EdgeMode.Aliased);
            myXLine.SnapsToDevicePixels = true;
            myGraphCanvas.Children.Add(myXLine);
            myYLine = new Line();
            myYLine.Stroke = Brushes.Black;
            RenderOptions.SetEdgeMode(myYLine, EdgeMode.Aliased);
            myYLine.SnapsToDevicePixels = true;
            myGraphCanvas.Children.Add(myYLine);
            // The fixed tick runs from x 53 to 63 at y 10, just right of the two 53-wide value
            // texts.
            Line aValueLine = new Line();
            aValueLine.Stroke = Brushes.Black;
            RenderOptions.SetEdgeMode(aValueLine, EdgeMode.Aliased);
            aValueLine.SnapsToDevicePixels = true;
            aValueLine.X1 = 53;
            aValueLine.Y1 = 10;
            aValueLine.X2 = 63;
            aValueLine.Y2 = 10;
            myGraphCanvas.Children.Add(aValueLine);
            // The first value text spans y 4 to 19 and the second starts at 19, so the two
            // 15-pixel blocks stack without overlapping.
            myValueGraphFirstText.Width = 53;
            myValueGraphFirstText.Height = 15;
            myValueGraphFirstText.Foreground = Brushes.Black;
            myValueGraphFirstText.FontSize = 12;
            myValueGraphFirstText.TextAlignment = TextAlignment.Center;
            Canvas.SetLeft(myValueGraphFirstText, 0);
            Canvas.SetTop(myValueGraphFirstText, 4);
            myGraphCanvas.Children.Add(myValueGraphFirstText);
            myValueGraphSecondText.Width = 53;
            myValueGraphSecondText.Height = 15;
            myValueGraphSecondText.Foreground = Brushes.Black;
            myValueGraphSecondText.FontSize = 12;
            myValueGraphSecondText.TextAlignment = TextAlignment.Center;
            myValueGraphSecondText.VerticalAlignment = VerticalAlignment.Top;
            Canvas.SetLeft(myValueGraphSecondText, 0);
            Canvas.SetTop(myValueGraphSecondText, 19);
            myGraphCanvas.Children.Add(myValueGraphSecondText);
            myDottedLines = new List<Line>();
            myDottedTextBlocks = new List<TextBlock>();
            myMonthXAxisLines = new List<Line>();
            myMonthXAxisTextBlocks = new List<TextBlock>();
            // The 12 month axis lines and labels are created and styled, but they are not added to
            // the canvas here. They only show once something places them on a canvas.
            for (int i = 0; i < 12; ++i)
            {
                Line aLine = new Line();
                aLine.Stroke = Brushes.Black;
                RenderOptions.SetEdgeMode(aLine, EdgeMode.Aliased);
                aLine.StrokeThickness = 1;
                aLine.SnapsToDevicePixels = true;
                myMonthXAxisLines.Add(aLine);
                TextBlock aTextBlock = new TextBlock();
                aTextBlock.Foreground = Brushes.Black;
                aTextBlock.FontSize = 12;
                aTextBlock.MinWidth = 30;
                aTextBlock.TextAlignment = TextAlignment.Center;
                myMonthXAxisTextBlocks.Add(aTextBlock);
            }
            // The start and end year blocks share the month labels' minimum width of 30 and their
            // centred text.
            myMonthXAxisStartYearTextBlock.Foreground = Brushes.Black;
            myMonthXAxisStartYearTextBlock.MinWidth = 30;
            myMonthXAxisStartYearTextBlock.FontSize = 12;
            myMonthXAxisStartYearTextBlock.TextAlignment = TextAlignment.Center;
            myMonthXAxisEndYearTextBlock.Foreground = Brushes.Black;
            myMonthXAxisEndYearTextBlock.MinWidth = 30;
            myMonthXAxisEndYearTextBlock.FontSize = 12;
            myMonthXAxisEndYearTextBlock.TextAlignment = TextAlignment.Center;
            // Each pair of top and bottom description blocks has an alignment that fits its
            // position: start left, middle centred in a fixed 90-pixel width, and end right.
            myXAxisStartTopTextBlock.Foreground = Brushes.Black;
            myXAxisStartTopTextBlock.FontSize = 12;
            myXAxisStartTopTextBlock.TextAlignment = TextAlignment.Left;
            myXAxisStartBottomTextBlock.Foreground = Brushes.Black;
            myXAxisStartBottomTextBlock.FontSize = 12;
            myXAxisStartBottomTextBlock.TextAlignment = TextAlignment.Left;
            myXAxisMidleTopTextBlock.Foreground = Brushes.Black;
            myXAxisMidleTopTextBlock.FontSize = 12;
            myXAxisMidleTopTextBlock.TextAlignment = TextAlignment.Center;
            myXAxisMidleTopTextBlock.Width = 90;
            myXAxisMidleBottomTextBlock.Foreground = Brushes.Black;
            myXAxisMidleBottomTextBlock.FontSize = 12;
            myXAxisMidleBottomTextBlock.TextAlignment = TextAlignment.Center;
            myXAxisMidleBottomTextBlock.Width = 90;
            myXAxisEndTopTextBlock.Foreground = Brushes.Black;
            myXAxisEndTopTextBlock.FontSize = 12;
            myXAxisEndTopTextBlock.TextAlignment = TextAlignment.Right;
            myXAxisEndBottomTextBlock.Foreground = Brushes.Black;
            myXAxisEndBottomTextBlock.FontSize = 12;
            myXAxisEndBottomTextBlock.TextAlignment = TextAlignment.Right;
            // The start, middle and end lines share the black one-pixel aliased style of the month
            // lines and are likewise not added to the canvas here.
            myXAxisStartLine = new Line();
            myXAxisStartLine.Stroke = Brushes.Black;
            RenderOptions.SetEdgeMode(myXAxisStartLine, EdgeMode.Aliased);
            myXAxisStartLine.StrokeThickness = 1;
            myXAxisStartLine.SnapsToDevicePixels = true;
            myXAxisMidleLine = new Line();
            myXAxisMidleLine.Stroke = Brushes.Black;
            RenderOptions.SetEdgeMode(myXAxisMidleLine, EdgeMode.Aliased);
            myXAxisMidleLine.StrokeThickness = 1;
            myXAxisMidleLine.SnapsToDevicePixels = true;
            myXAxisEndLine = new Line();
            myXAxisEndLine.Stroke = Brushes.Black;
            RenderOptions.SetEdgeMode(myXAxisEndLine, EdgeMode.Aliased);
            myXAxisEndLine.StrokeThickness = 1;
            myXAxisEndLine.SnapsToDevicePixels = true;
            // These empty collections, the days polygon and the polyline are created before
            // UpdateGraphElements, which runs after they exist.
            myMonthsRectangles = new List<SpordiaSSTrainingRectangle>();
            myWeeksRectangles = new List<SpordiaSSTrainingRectangle>();
            myDaysLines = new List<SpordiaSSTrainingLine>();
            myDaysPlanningLines = new List<SpordiaSSPlanningLine>();
            myGraphUIElements = new List<Shape>();
            myXAxisDescriptionElements = new List<UIElement>();
            mySubscribedRectangles = new List<Rectangle>();
            myDaysGraphPolygon = new Polygon();
            myDaysGraphPolyline = new Polyline();
            myGraph2LineInfo = new SelnodexInfo2LineWindow();
            myGraph3LineInfo = new SelnodexInfo3LineWindow();
            myGraph4LineInfo = new SelnodexInfo4LineWindow();
            // A transparent fill makes the line graph path hit-testable across its whole shape, so
            // moving the mouse anywhere over it raises MouseMove.
            myLineGraphPath = new System.Windows.Shapes.Path();
            myLineGraphPath.Stroke = null;
            myLineGraphPath.Fill = Brushes.Transparent;
            // IsMouseOver has no changed event of its own, so a DependencyPropertyDescriptor
            // registers OnPathIsMouseOverChanged for changes on this one path.
            DependencyPropertyDescriptor aDescPath = DependencyPropertyDescriptor.FromProperty(UIElement.IsMouseOverProperty, typeof(System.Windows.Shapes.Path));
            aDescPath.AddValueChanged(myLineGraphPath, OnPathIsMouseOverChanged);
            myLineGraphPath.MouseMove += OnLineGraphMouseMove;
            // The grey vertical marker line is created here with aliased, pixel-snapped edges.
            myLineGraphVerticalLine = new Line();
            myLineGraphVerticalLine.Stroke = Brushes.Gray;
            RenderOptions.SetEdgeMode(myLineGraphVerticalLine, EdgeMode.Aliased);
            myLineGraphVerticalLine.SnapsToDevicePixels = true;
            // The graph is built before the axis descriptions. The Annual-only call runs after
            // both, once the graph elements exist.
            UpdateGraphElements();
            UpdateXAxisDescriptions(false);
            if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
            {
                UpdateLineGraphVerticalLineDayOffset();
            }
            // The size handler is subscribed last, after every graph element exists.
            myGraphCanvas.SizeChanged += myGraphCanvas_SizeChanged;
        }
    }
}
