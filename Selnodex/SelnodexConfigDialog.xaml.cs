/*
 * Builds a borderless, fixed 440 by 280 WPF window entirely in code, where the user picks, for
 * each of three sports, which of twelve named entries are recorded. Choices are written straight
 * into the caller's Dictionary<string, List<string>>. The constructor lays a six-by-six Grid of
 * skin images and puts a SelnodexButtonHandler, paired with a transparent Path as its hit area, on
 * each clickable image. It then calls InitializeMiddleGrid to build the twelve switches and
 * UpdateSwitches to show the current sport's list. myCurrentSport ties the parts together: a sport
 * click calls ActivateButton, then sets myCurrentSport, then calls UpdateSwitches, and
 * OnSwitchClicked adds or removes entry names in that sport's list. Accept and Cancel only set the
 * flag behind SimulatedDialogResult and close the window, after which OnClosed detaches handlers
 * and closes the button handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using FenviNix;

namespace Selnodex
{
	/// <summary>
	/// Dialog to choose the recorded entries for each sport
	/// </summary>
	public sealed class SelnodexConfigDialog : Window
	{
		#region Construction
		// Construction
        public SelnodexConfigDialog(Dictionary<string, List<string>> configuration_in)
        {
            // save the configuration data
            myConfigurationData = configuration_in;

            // load the localization manager
            myLocalizationManager = SpordiaLocalizationManager.Instance;

            // WPF accepts AllowsTransparency = true only when WindowStyle is None, so these two
            // settings must change together. Dropping the window style also removes the title bar
            // and its drag area, which is why the transparent drag paths further down call
            // DragMove.
            WindowStyle = WindowStyle.None;
            // With no title bar and no taskbar entry, the code here closes the dialog from
            // OnAcceptClicked and OnCancelClicked.
            ShowInTaskbar = false;
            // With transparency on, the transparent pixels of the skin PNGs, and any cell left
            // without an image, show whatever lies behind the window.
            AllowsTransparency = true;
            // A null Background paints nothing behind rootGrid, so the visible shape of the window
            // comes only from the images and filled shapes added below.
            this.Background = null;

            // make sure to round the size to integers - otherwise the window sizes are off by a pixel!
            this.UseLayoutRounding = true;

            // set the fixed sizes of the window
            this.Width = 440.0d;
            // 280 is the sum of the six row heights defined below (15 + 32 + 16 + 10 + 157 + 50),
            // and 440 is the sum of the six column widths (16 + 227 + 29 + 68 + 86 + 14), so the
            // pixel-sized cells fill the window exactly. Changing a row or column size means
            // changing these sizes too.
            this.Height = 280.0d;

            // create the root element which will hold all the other UI elements (no virtualization on UI elements!)
            Grid rootGrid = new Grid();
            // NaN is WPF's Auto size, so the root grid takes whatever size the window gives it,
            // which is the fixed 440 by 280 above.
            rootGrid.Width = Double.NaN;
            rootGrid.Height = Double.NaN;
            rootGrid.ShowGridLines = false;

            // define the column sizes
            ColumnDefinition statusTextColumn = new ColumnDefinition();
            // Column 0, 16 px wide, holds the left frame edge and the two left corner images.
            statusTextColumn.Width = new GridLength(16.0d, GridUnitType.Pixel);

            ColumnDefinition trailTextColumn = new ColumnDefinition();
            // Column 1 is 227 px wide, the same width as the trail text canvas and the sport icon
            // canvas placed in it.
            trailTextColumn.Width = new GridLength(227.0d, GridUnitType.Pixel);

            ColumnDefinition leftWaveColumn = new ColumnDefinition();
            // Column 2, 29 px wide, matches the 29-wide wave images stacked in rows 0 to 2.
            leftWaveColumn.Width = new GridLength(29.0d, GridUnitType.Pixel);

            ColumnDefinition leftButtonsColumn = new ColumnDefinition();
            // Columns 1 to 4 together give 227 + 29 + 68 + 86 = 410 px. That is the width the
            // switch backgrounds and the middle grid span, and the sum of the middle grid's own
            // four columns.
            leftButtonsColumn.Width = new GridLength(68.0d, GridUnitType.Pixel);

            ColumnDefinition rightButtonsColumn = new ColumnDefinition();
            // Column 4, 86 px wide, hosts both Accept and Cancel, which are kept apart by
            // alignment and margin rather than by separate columns.
            rightButtonsColumn.Width = new GridLength(86.0d, GridUnitType.Pixel);

            ColumnDefinition rightWaveColumn = new ColumnDefinition();
            // Columns 4 and 5 together are 86 + 14 = 100 px, the width of the bottom-right image
            // that spans them.
            rightWaveColumn.Width = new GridLength(14.0d, GridUnitType.Pixel);

            // The Add order fixes the indices 0 to 5 that every Grid.SetColumn call below refers
            // to, so inserting a column here shifts all later indices.
            rootGrid.ColumnDefinitions.Add(statusTextColumn);
            rootGrid.ColumnDefinitions.Add(trailTextColumn);
            rootGrid.ColumnDefinitions.Add(leftWaveColumn);
            rootGrid.ColumnDefinitions.Add(leftButtonsColumn);
            rootGrid.ColumnDefinitions.Add(rightButtonsColumn);
            rootGrid.ColumnDefinitions.Add(rightWaveColumn);

            // define the row sizes
            RowDefinition statusRow = new RowDefinition();
            // Row 0, 15 px high, matches the three top frame images.
            statusRow.Height = new GridLength(15.0d, GridUnitType.Pixel);

            RowDefinition sportIconsRow = new RowDefinition();
            // Row 1, 32 px high, matches the 32-high canvas of sport icons.
            sportIconsRow.Height = new GridLength(32.0d, GridUnitType.Pixel);

            RowDefinition trailTextRow = new RowDefinition();
            // Row 2, 16 px high, holds the sport name text and the 16-high frame images beside it.
            trailTextRow.Height = new GridLength(16.0d, GridUnitType.Pixel);

            RowDefinition switchesTextRow = new RowDefinition();
            // Row 3, 10 px high, holds only switchesContainer1 and the 10-high right edge image.
            switchesTextRow.Height = new GridLength(10.0d, GridUnitType.Pixel);

            RowDefinition switchesRow = new RowDefinition();
            // Row 4, 157 px high, holds the middle grid of switches. With that grid's 10 px bottom
            // margin, 147 px are left for its seven rows.
            switchesRow.Height = new GridLength(157.0d, GridUnitType.Pixel);

            RowDefinition onOffButtonsRow = new RowDefinition();
            // Row 5, 50 px high, holds the bottom frame, the description text and the Accept and
            // Cancel buttons.
            onOffButtonsRow.Height = new GridLength(50.0d, GridUnitType.Pixel);

            // As with the columns, the Add order gives rows 0 to 5 for every Grid.SetRow call
            // below.
            rootGrid.RowDefinitions.Add(statusRow);
            rootGrid.RowDefinitions.Add(sportIconsRow);
            rootGrid.RowDefinitions.Add(trailTextRow);
            rootGrid.RowDefinitions.Add(switchesTextRow);
            rootGrid.RowDefinitions.Add(switchesRow);
            rootGrid.RowDefinitions.Add(onOffButtonsRow);

            // dialog image 1
            Image dialogImage1 = new Image();
            // A fixed 16 by 15 image fills cell (row 0, column 0) exactly, since that column is 16
            // px wide and that row is 15 px high.
            dialogImage1.Width = 16;
            dialogImage1.Height = 15;
            // Every pack URI names the eSporDia assembly and a file under Resources. Renaming
            // either makes the decode throw, and the exception leaves the constructor.
            dialogImage1.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogTopLeft.png"));
            Grid.SetRow(dialogImage1, 0);
            Grid.SetColumn(dialogImage1, 0);
            rootGrid.Children.Add(dialogImage1);

            // dialog image 2
            Image dialogImage2 = new Image();
            // No Width is set and Stretch is Fill, so this image is stretched across the full 227
            // px of column 1 at a height of 15 px.
            dialogImage2.Height = 15;
            dialogImage2.Stretch = Stretch.Fill;
            dialogImage2.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogTopOne.png"));
            Grid.SetRow(dialogImage2, 0);
            Grid.SetColumn(dialogImage2, 1);
            rootGrid.Children.Add(dialogImage2);

            // dialog image 3
            Image dialogImage3 = new Image();
            // Three wave images stack in column 2: 15 px in row 0, a stretched one in row 1, and
            // 16 px in row 2, for 63 px of height in all.
            dialogImage3.Width = 29;
            dialogImage3.Height = 15;
            dialogImage3.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogTopWave.png"));
            Grid.SetRow(dialogImage3, 0);
            Grid.SetColumn(dialogImage3, 2);
            rootGrid.Children.Add(dialogImage3);

            // dialog image 4
            Image dialogImage4 = new Image();
            // Only the width is fixed, and Stretch.Fill lets the height follow row 1's 32 px.
            dialogImage4.Width = 29;
            dialogImage4.Stretch = Stretch.Fill;
            dialogImage4.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogMiddleWave.png"));
            Grid.SetRow(dialogImage4, 1);
            Grid.SetColumn(dialogImage4, 2);
            rootGrid.Children.Add(dialogImage4);

            // dialog image 5
            Image dialogImage5 = new Image();
            dialogImage5.Width = 29;
            // 16 px high to match row 2, where the frame steps out to the right.
            dialogImage5.Height = 16;
            dialogImage5.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogBottomWave.png"));
            Grid.SetRow(dialogImage5, 2);
            Grid.SetColumn(dialogImage5, 2);
            rootGrid.Children.Add(dialogImage5);

            // dialog image 6
            Image dialogImage6 = new Image();
            // This image spans columns 3 and 4, so Stretch.Fill draws it 68 + 86 = 154 px wide at
            // 16 px high. No image is placed in rows 0 and 1 of columns 3 to 5, so that 168 by 47
            // px corner of the window is left undrawn.
            dialogImage6.Height = 16;
            dialogImage6.Stretch = Stretch.Fill;
            dialogImage6.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogTopTwo.png"));
            Grid.SetRow(dialogImage6, 2);
            Grid.SetColumn(dialogImage6, 3);
            Grid.SetColumnSpan(dialogImage6, 2);
            rootGrid.Children.Add(dialogImage6);

            // dialog image 7
            Image dialogImage7 = new Image();
            // The right frame starts here, in row 2 of column 5, at 14 by 16 px.
            dialogImage7.Width = 14;
            dialogImage7.Height = 16;
            dialogImage7.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogTopRight.png"));
            Grid.SetRow(dialogImage7, 2);
            Grid.SetColumn(dialogImage7, 5);
            rootGrid.Children.Add(dialogImage7);

            // dialog image 8
            Image dialogImage8 = new Image();
            dialogImage8.Width = 14;
            // 10 px high to match row 3.
            dialogImage8.Height = 10;
            dialogImage8.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogTopRightTwo.png"));
            Grid.SetRow(dialogImage8, 3);
            Grid.SetColumn(dialogImage8, 5);
            rootGrid.Children.Add(dialogImage8);

            // dialog image 9
            Image dialogImage9 = new Image();
            dialogImage9.Width = 14;
            // Stretched to row 4's 157 px height.
            dialogImage9.Stretch = Stretch.Fill;
            dialogImage9.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogRight.png"));
            Grid.SetRow(dialogImage9, 4);
            Grid.SetColumn(dialogImage9, 5);
            rootGrid.Children.Add(dialogImage9);

            // dialog image 10
            Image dialogImage10 = new Image();
            // 100 by 50 fits the two spanned columns (86 + 14) and row 5 exactly.
            dialogImage10.Width = 100;
            dialogImage10.Height = 50;
            dialogImage10.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogBottomRight.png"));
            Grid.SetRow(dialogImage10, 5);
            Grid.SetColumn(dialogImage10, 4);
            Grid.SetColumnSpan(dialogImage10, 2);
            rootGrid.Children.Add(dialogImage10);

            // dialog image 11
            Image dialogImage11 = new Image();
            dialogImage11.Height = 50;
            // This image spans columns 1 to 3, so it is stretched to 227 + 29 + 68 = 324 px wide,
            // meeting the 100 px bottom-right image at column 4.
            dialogImage11.Stretch = Stretch.Fill;
            dialogImage11.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogBottom.png"));
            Grid.SetRow(dialogImage11, 5);
            Grid.SetColumn(dialogImage11, 1);
            Grid.SetColumnSpan(dialogImage11, 3);
            rootGrid.Children.Add(dialogImage11);

            // dialog image 12
            Image dialogImage12 = new Image();
            // The bottom-left corner, 16 by 50, fills column 0 of row 5.
            dialogImage12.Width = 16;
            dialogImage12.Height = 50;
            dialogImage12.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogBottomLeft.png"));
            Grid.SetRow(dialogImage12, 5);
            Grid.SetColumn(dialogImage12, 0);
            rootGrid.Children.Add(dialogImage12);

            // dialog image 13
            Image dialogImage13 = new Image();
            dialogImage13.Width = 16;
            // This image spans rows 1 to 4 and is stretched to 32 + 16 + 10 + 157 = 215 px high,
            // joining the top-left and bottom-left corners.
            dialogImage13.Stretch = Stretch.Fill;
            dialogImage13.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogLeft.png"));
            Grid.SetRow(dialogImage13, 1);
            Grid.SetRowSpan(dialogImage13, 4);
            Grid.SetColumn(dialogImage13, 0);
            rootGrid.Children.Add(dialogImage13);

            // trail text background
            Canvas trailTextContainer = new Canvas();
            // Sized to fill column 1 of row 2 exactly. The sport name text block added later sits
            // in the same cell and is drawn over this canvas, because WPF draws later children on
            // top.
            trailTextContainer.Width = 227.0d;
            trailTextContainer.Height = 16;
            // The same RGB fill is used for this canvas, both switch rectangles and the sport icon
            // canvas, so together they read as one panel.
            trailTextContainer.Background = new SolidColorBrush(Color.FromRgb(0x2f, 0x37, 0x44));
            Grid.SetRow(trailTextContainer, 2);
            Grid.SetColumn(trailTextContainer, 1);
            rootGrid.Children.Add(trailTextContainer);

            // switches background - first part
            Rectangle switchesContainer1 = new Rectangle();
            // Stroke and Fill share one colour, so the rectangle's outline adds no visible border.
            switchesContainer1.Stroke = new SolidColorBrush(Color.FromRgb(0x2f, 0x37, 0x44));
            switchesContainer1.Fill = new SolidColorBrush(Color.FromRgb(0x2f, 0x37, 0x44));
            Grid.SetRow(switchesContainer1, 3);
            Grid.SetColumn(switchesContainer1, 1);
            // Spans columns 1 to 4 (410 px) in row 3. switchesContainer2 does the same in row 4,
            // so the two cover 10 + 157 = 167 px of height behind the switches.
            Grid.SetColumnSpan(switchesContainer1, 4);
            switchesContainer1.HorizontalAlignment = HorizontalAlignment.Stretch;
            switchesContainer1.VerticalAlignment = VerticalAlignment.Stretch;
            rootGrid.Children.Add(switchesContainer1);

            // switches background - second part
            Rectangle switchesContainer2 = new Rectangle();
            switchesContainer2.Stroke = new SolidColorBrush(Color.FromRgb(0x2f, 0x37, 0x44));
            switchesContainer2.Fill = new SolidColorBrush(Color.FromRgb(0x2f, 0x37, 0x44));
            Grid.SetRow(switchesContainer2, 4);
            Grid.SetColumn(switchesContainer2, 1);
            Grid.SetColumnSpan(switchesContainer2, 4);
            switchesContainer2.HorizontalAlignment = HorizontalAlignment.Stretch;
            switchesContainer2.VerticalAlignment = VerticalAlignment.Stretch;
            rootGrid.Children.Add(switchesContainer2);

            // trail status textblock
            mySportTextBlock = new TextBlock();
            // Placed in the same cell as trailTextContainer and added after it, so the text is
            // drawn above its background.
            Grid.SetRow(mySportTextBlock, 2);
            Grid.SetColumn(mySportTextBlock, 1);
            mySportTextBlock.Foreground = new SolidColorBrush(Color.FromRgb(0x00, 0xc8, 0xff));
            mySportTextBlock.FontSize = 12.0d;
            mySportTextBlock.TextAlignment = TextAlignment.Center;
            // Left alignment makes the block only as wide as its text. The padding makes it start
            // 5 px in from the left edge of column 1.
            mySportTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            mySportTextBlock.VerticalAlignment = VerticalAlignment.Bottom;
            mySportTextBlock.Padding = new Thickness(5.0d, 0.0d, 0.0d, 0.0d);
            // Starts with the running name because myCurrentSport starts as Running.
            // ActivateButton replaces this text when another sport is picked.
            mySportTextBlock.Text = myLocalizationManager.GetLocalizedString("RUNNING");
            rootGrid.Children.Add(mySportTextBlock);

            // description text
            TextBlock configDescriptionTextBlock = new TextBlock();
            Grid.SetRow(configDescriptionTextBlock, 5);
            Grid.SetColumn(configDescriptionTextBlock, 1);
            // Spans columns 1 to 3 of the bottom row, 324 px, over the stretched bottom image,
            // leaving column 4 to the buttons.
            Grid.SetColumnSpan(configDescriptionTextBlock, 3);
            configDescriptionTextBlock.Foreground = new SolidColorBrush(Color.FromRgb(0xc8, 0xc8, 0xc8));
            configDescriptionTextBlock.FontSize = 12.0d;
            configDescriptionTextBlock.TextAlignment = TextAlignment.Left;
            configDescriptionTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            configDescriptionTextBlock.VerticalAlignment = VerticalAlignment.Top;
            // Top alignment with 10 px of top padding places the text 10 px below the top of the
            // 50 px bottom row.
            configDescriptionTextBlock.Padding = new Thickness(5.0d, 10.0d, 0.0d, 0.0d);
            configDescriptionTextBlock.Text = myLocalizationManager.GetLocalizedString("CONFIG_DESCRIPTION");
            rootGrid.Children.Add(configDescriptionTextBlock);

            // drag dummy path 1
            myDragPath.Stroke = null;
            // A Transparent brush is still hit-testable in WPF, while a null Fill is not, so this
            // invisible path can receive mouse clicks.
            myDragPath.Fill = Brushes.Transparent;
            // The 440 by 280 rectangle matches the window, and the path spans all six rows and
            // columns, so it lies over the whole window.
            myDragPath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 440.0d, 280.0d));
            Grid.SetRow(myDragPath, 0);
            Grid.SetRowSpan(myDragPath, 6);
            Grid.SetColumn(myDragPath, 0);
            Grid.SetColumnSpan(myDragPath, 6);
            // WPF draws and hit-tests later children on top. This path is added after the frame
            // images, background shapes and both text blocks, but before the sport canvas, the
            // buttons and the middle grid. Clicks on the frame and the texts therefore reach this
            // path and drag the window, while the controls added afterwards stay clickable above
            // it.
            rootGrid.Children.Add(myDragPath);
            // DragMove, called from this handler, needs the left mouse button to be down, which a
            // MouseLeftButtonDown event guarantees; it returns once the button is released. The
            // three drag paths share this handler, and OnClosed detaches it from each of them.
            myDragPath.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(myDragPath_MouseLeftButtonDown);

            // selected sport background
            Canvas selectedSportContainer = new Canvas();
            selectedSportContainer.Width = 227.0d;
            selectedSportContainer.Height = 32.0d;
            // A Canvas with a Background is hit-testable over its whole 227 by 32 area, so it
            // would take clicks away from myDragPath beneath it. mySportIconsDragPath, added
            // inside the canvas below, restores dragging there.
            selectedSportContainer.Background = new SolidColorBrush(Color.FromRgb(0x2f, 0x37, 0x44));
            Grid.SetRow(selectedSportContainer, 1);
            Grid.SetColumn(selectedSportContainer, 1);
            rootGrid.Children.Add(selectedSportContainer);

            // sport icons default background
            Image sportIconsBackground = new Image();
            sportIconsBackground.Width = 124.0d;
            sportIconsBackground.Height = 28.0d;
            sportIconsBackground.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogDisabledSportIcons.png"));
            // 0 + 6 + 31 + 31 + 31 = 99 places this 124 px image just after the three 31 px sport
            // icons, which start at 6, 37 and 68. It ends at 223, inside the 227 px canvas.
            Canvas.SetLeft(sportIconsBackground, 0.0d + 6.0d + 31.0d + 31.0d + 31.0d);
            Canvas.SetTop(sportIconsBackground, 0);
            selectedSportContainer.Children.Add(sportIconsBackground);

            // drag dummy path 2
            mySportIconsDragPath.Stroke = null;
            mySportIconsDragPath.Fill = Brushes.Transparent;
            // Covers the whole 227 by 32 canvas.
            mySportIconsDragPath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 227.0d, 32.0d));
            Canvas.SetLeft(mySportIconsDragPath, 0.0d);
            Canvas.SetTop(mySportIconsDragPath, 0.0d);
            // Added after the background image but before the icons and their hit paths, so it
            // sits above the canvas fill and below every sport button.
            selectedSportContainer.Children.Add(mySportIconsDragPath);
            mySportIconsDragPath.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(myDragPath_MouseLeftButtonDown);

            // running button
            Image runningIcon = new Image();
            runningIcon.Width = 31.0d;
            runningIcon.Height = 28.0d;
            // Each sport icon is 31 px wide and the row starts 6 px in: running at 6, road cycling
            // at 37, mountain bike cycling at 68.
            Canvas.SetLeft(runningIcon, 0.0d + 6.0d);
            Canvas.SetTop(runningIcon, 0);
            selectedSportContainer.Children.Add(runningIcon);

            // running path dummy
            Path runningPath = new Path();
            runningPath.Stroke = null;
            runningPath.Fill = Brushes.Transparent;
            // The hit path has the icon's 31 by 28 size and the same canvas offset, so it covers
            // the icon exactly. It is added after the icon, so it takes the clicks.
            runningPath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 31.0d, 28.0d));
            Canvas.SetLeft(runningPath, 0.0d + 6.0d);
            Canvas.SetTop(runningPath, 0.0d);
            selectedSportContainer.Children.Add(runningPath);

            // The arguments are the image to update; the enabled, pressed, mouse-over and disabled
            // sources; the hit-test path; and a user value. The 0.0d user value is not read by the
            // sport click handlers.
            myRunningHandler = new SelnodexButtonHandler(runningIcon,
                                                        PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogRunningEnabled.png")),
                                                        PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogRunningPressed.png")),
                                                        PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogRunningOver.png")),
                                                        PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogRunningDisabled.png")),
                                                        runningPath,
                                                        0.0d);
            // OnRunningClicked takes plain EventArgs. The conversion to
            // EventHandler<SelnodexButtonEventArgs> is allowed because that argument type derives
            // from EventArgs, which EventHandler<T> requires on .NET 4.0.
            myRunningHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnRunningClicked);
            // Running is the starting sport (see myCurrentSport), so its button starts disabled,
            // the same state ActivateButton gives whichever sport is selected.
            myRunningHandler.Enabled = false;
            // The Source is set here to match the starting state: the disabled image for Running,
            // and the enabled image for the other two sports below.
            runningIcon.Source = myRunningHandler.DisabledSource;

            // road cycling button
            Image roadCyclingIcon = new Image();
            roadCyclingIcon.Width = 31.0d;
            roadCyclingIcon.Height = 28.0d;
            // 6 + 31 = 37, just right of the running icon.
            Canvas.SetLeft(roadCyclingIcon, 0.0d + 6.0d + 31.0d);
            Canvas.SetTop(roadCyclingIcon, 0);
            selectedSportContainer.Children.Add(roadCyclingIcon);

            // road cycling path dummy
            Path roadCyclingPath = new Path();
            roadCyclingPath.Stroke = null;
            roadCyclingPath.Fill = Brushes.Transparent;
            roadCyclingPath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 31.0d, 28.0d));
            Canvas.SetLeft(roadCyclingPath, 0.0d + 6.0d + 31.0d);
            Canvas.SetTop(roadCyclingPath, 0.0d);
            selectedSportContainer.Children.Add(roadCyclingPath);

            myRoadCyclingHandler = new SelnodexButtonHandler(roadCyclingIcon,
                                                            PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogRoadCyclingEnabled.png")),
                                                            PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogRoadCyclingPressed.png")),
                                                            PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogRoadCyclingOver.png")),
                                                            PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogRoadCyclingDisabled.png")),
                                                            roadCyclingPath,
                                                            0.0d);
            myRoadCyclingHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnRoadCyclingClicked);
            // Road cycling is not the starting sport, so it shows its enabled image.
            roadCyclingIcon.Source = myRoadCyclingHandler.EnabledSource;

            // mountain bike cycling button
            Image mountainBikeCyclingIcon = new Image();
            mountainBikeCyclingIcon.Width = 31.0d;
            mountainBikeCyclingIcon.Height = 28.0d;
            // 6 + 31 + 31 = 68, the third and last sport slot.
            Canvas.SetLeft(mountainBikeCyclingIcon, 0.0d + 6.0d + 31.0d + 31.0d);
            Canvas.SetTop(mountainBikeCyclingIcon, 0);
            selectedSportContainer.Children.Add(mountainBikeCyclingIcon);

            // mountain bike cycling path dummy
            Path mountainBikeCyclingPath = new Path();
            mountainBikeCyclingPath.Stroke = null;
            mountainBikeCyclingPath.Fill = Brushes.Transparent;
            mountainBikeCyclingPath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 31.0d, 28.0d));
            Canvas.SetLeft(mountainBikeCyclingPath, 0.0d + 6.0d + 31.0d + 31.0d);
            Canvas.SetTop(mountainBikeCyclingPath, 0.0d);
            selectedSportContainer.Children.Add(mountainBikeCyclingPath);

            myMountainBikeCyclingHandler = new SelnodexButtonHandler(mountainBikeCyclingIcon,
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogMountainBikeCyclingEnabled.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogMountainBikeCyclingPressed.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogMountainBikeCyclingOver.png")),
                                                                    PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogMountainBikeCyclingDisabled.png")),
                                                                    mountainBikeCyclingPath,
                                                                    0.0d);
            myMountainBikeCyclingHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnMountainBikeCyclingClicked);
            // Like road cycling, mountain bike cycling is not the starting sport, so its enabled
            // image is shown.
            mountainBikeCyclingIcon.Source = myMountainBikeCyclingHandler.EnabledSource;

            // accept button
            Image acceptButton = new Image();
            // Accept and Cancel share column 4 (86 px wide) of the bottom row and are kept apart
            // by alignment. Right-aligned, the 23 px Accept image covers x 63 to 86 of the column.
            // Cancel, left-aligned with a 40 px margin and 20 px wide, covers 40 to 60.
            acceptButton.Width = 23.0d;
            acceptButton.Height = 23.0d;
            acceptButton.HorizontalAlignment = HorizontalAlignment.Right;
            acceptButton.VerticalAlignment = VerticalAlignment.Center;
            // The 5 px top margin, shared by Cancel, shifts the vertically centred button a little
            // below the middle of the 50 px row.
            acceptButton.Margin = new Thickness(0.0d, 5.0d, 0.0d, 0.0d);
            Grid.SetRow(acceptButton, 5);
            Grid.SetColumn(acceptButton, 4);
            rootGrid.Children.Add(acceptButton);

            // accept button path dummy
            Path acceptPath = new Path();
            acceptPath.Stroke = null;
            acceptPath.Fill = Brushes.Transparent;
            // The hit rectangle, 20 by 16, is smaller than the 23 by 23 image. With the same right
            // alignment it covers x 66 to 86 of the column, and only that area responds to clicks.
            acceptPath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 20.0d, 16.0d));
            acceptPath.HorizontalAlignment = HorizontalAlignment.Right;
            acceptPath.VerticalAlignment = VerticalAlignment.Center;
            acceptPath.Margin = new Thickness(0.0d, 5.0d, 0.0d, 0.0d);
            Grid.SetRow(acceptPath, 5);
            Grid.SetColumn(acceptPath, 4);
            // Added after the image, so the path lies above it and receives the clicks.
            rootGrid.Children.Add(acceptPath);

            // No disabled image is passed, because nothing in this class disables Accept or
            // Cancel.
            myAcceptHandler = new SelnodexButtonHandler
            (
                acceptButton,
                PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogAcceptEnabled.png")),
                PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogAcceptPressed.png")),
                PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogAcceptOver.png")),
                null,
                acceptPath,
                0.0d
            );

            // OnClosed removes this subscription and closes the handler.
            myAcceptHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnAcceptClicked);
            acceptButton.Source = myAcceptHandler.EnabledSource;

            // cancel button
            Image cancelButton = new Image();
            // 20 by 22 px, placed by its 40 px left margin rather than by a column of its own.
            cancelButton.Width = 20.0d;
            cancelButton.Height = 22.0d;
            cancelButton.HorizontalAlignment = HorizontalAlignment.Left;
            cancelButton.VerticalAlignment = VerticalAlignment.Center;
            cancelButton.Margin = new Thickness(40.0d, 5.0d, 0.0d, 0.0d);
            Grid.SetRow(cancelButton, 5);
            Grid.SetColumn(cancelButton, 4);
            rootGrid.Children.Add(cancelButton);

            // cancel button path dummy
            Path cancelPath = new Path();
            cancelPath.Stroke = null;
            cancelPath.Fill = Brushes.Transparent;
            // A 16 by 16 hit rectangle at the same 40 px margin, covering x 40 to 56 of the
            // column, within the 20 px wide image.
            cancelPath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 16.0d, 16.0d));
            cancelPath.HorizontalAlignment = HorizontalAlignment.Left;
            cancelPath.VerticalAlignment = VerticalAlignment.Center;
            cancelPath.Margin = new Thickness(40.0d, 5.0d, 0.0d, 0.0d);
            Grid.SetRow(cancelPath, 5);
            Grid.SetColumn(cancelPath, 4);
            rootGrid.Children.Add(cancelPath);

            // Like Accept, Cancel gets no disabled image, since it is never disabled here.
            myCancelHandler = new SelnodexButtonHandler
            (
                cancelButton,
                PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogCancelEnabled.png")),
                PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogCancelPressed.png")),
                PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexConfigDialogCancelOver.png")),
                null,
                cancelPath,
                0.0d
            );

            myCancelHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnCancelClicked);
            // Cancel starts out showing its enabled image.
            cancelButton.Source = myCancelHandler.EnabledSource;

            // middle grid
            Grid middleGrid = new Grid();
            // Auto size lets the middle grid fill its spanned area in row 4, less its margin.
            middleGrid.Width = Double.NaN;
            middleGrid.Height = Double.NaN;
            middleGrid.ShowGridLines = false;
            Grid.SetRow(middleGrid, 4);
            Grid.SetColumn(middleGrid, 1);
            // Spanning columns 1 to 4 gives the middle grid 410 px, exactly the sum of its own
            // four columns (25 + 180 + 25 + 180).
            Grid.SetColumnSpan(middleGrid, 4);
            // The 10 px bottom margin leaves 157 - 10 = 147 px, so each of the seven star rows
            // gets 21 px.
            middleGrid.Margin = new Thickness(0.0d, 0.0d, 0.0d, 10.0d);
            // InitializeMiddleGrid fills the twelve switch handler fields that UpdateSwitches
            // reads next, so calling UpdateSwitches first would throw a NullReferenceException.
            // InitializeMiddleGrid also reads myLocalizationManager, which is assigned at the top
            // of the constructor.
            InitializeMiddleGrid(middleGrid);
            rootGrid.Children.Add(middleGrid);

            // update the switches to the current configuration
            UpdateSwitches();

            // we are done - add the root grid to the window
            this.Content = rootGrid;
        }

        // converts a PNG into an image source
        private static ImageSource PngUriToImageSource(Uri uri_in)
        {
            // PreservePixelFormat loads the image in the pixel format stored in the PNG, so its
            // alpha channel comes through to the transparent window. BitmapCacheOption.Default
            // leaves caching to WPF.
            PngBitmapDecoder decoder = new PngBitmapDecoder(uri_in, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            // A PNG holds one frame, so Frames[0] is the whole image. A BitmapFrame is an
            // ImageSource and can go straight into Image.Source or a button handler.
            return decoder.Frames[0];
        }
        #endregion

        #region Properties
        // Properties
        public bool SimulatedDialogResult
        {
            get
            {
                // True only after Accept; false by default and after Cancel. Read it after the
                // window has closed, because this class never sets Window.DialogResult.
                return mySimulatedDialogResult;
            }
        }

        // middle grid initialization
        private void InitializeMiddleGrid(Grid middleGrid_in)
        {
            // define the column sizes
            ColumnDefinition leftSwitchColumn = new ColumnDefinition();
            // Two switch-and-label pairs sit side by side, each a 25 px switch column followed by
            // a 180 px label column, for 410 px in total.
            leftSwitchColumn.Width = new GridLength(25.0d, GridUnitType.Pixel);
            ColumnDefinition leftLabelColumn = new ColumnDefinition();
            leftLabelColumn.Width = new GridLength(180.0d, GridUnitType.Pixel);
            ColumnDefinition rightSwitchColumn = new ColumnDefinition();
            rightSwitchColumn.Width = new GridLength(25.0d, GridUnitType.Pixel);
            ColumnDefinition rightLabelColumn = new ColumnDefinition();
            rightLabelColumn.Width = new GridLength(180.0d, GridUnitType.Pixel);
            middleGrid_in.ColumnDefinitions.Add(leftSwitchColumn);
            middleGrid_in.ColumnDefinitions.Add(leftLabelColumn);
            middleGrid_in.ColumnDefinitions.Add(rightSwitchColumn);
            middleGrid_in.ColumnDefinitions.Add(rightLabelColumn);

            // define the row sizes
            RowDefinition firstRow = new RowDefinition();
            // Seven equal star rows share the 147 px left after the bottom margin, 21 px each. The
            // left pair of columns uses all seven rows and the right pair uses rows 0 to 4.
            firstRow.Height = new GridLength(1.0d, GridUnitType.Star);
            RowDefinition secondRow = new RowDefinition();
            secondRow.Height = new GridLength(1.0d, GridUnitType.Star);
            RowDefinition thirdRow = new RowDefinition();
            thirdRow.Height = new GridLength(1.0d, GridUnitType.Star);
            RowDefinition fourthRow = new RowDefinition();
            fourthRow.Height = new GridLength(1.0d, GridUnitType.Star);
            RowDefinition fifthRow = new RowDefinition();
            fifthRow.Height = new GridLength(1.0d, GridUnitType.Star);
            RowDefinition sixthRow = new RowDefinition();
            sixthRow.Height = new GridLength(1.0d, GridUnitType.Star);
            RowDefinition seventhRow = new RowDefinition();
            seventhRow.Height = new GridLength(1.0d, GridUnitType.Star);
            // The Add order gives rows 0 to 6, the indices every Grid.SetRow call in this method
            // uses.
            middleGrid_in.RowDefinitions.Add(firstRow);
            middleGrid_in.RowDefinitions.Add(secondRow);
            middleGrid_in.RowDefinitions.Add(thirdRow);
            middleGrid_in.RowDefinitions.Add(fourthRow);
            middleGrid_in.RowDefinitions.Add(fifthRow);
            middleGrid_in.RowDefinitions.Add(sixthRow);
            middleGrid_in.RowDefinitions.Add(seventhRow);

            ////////////////////////
            TextBlock weatherTextBlock = new TextBlock();
            // Labels go in column 1 (left) or column 3 (right). Each has a switch in column 0 or 2
            // of the same row, added further down.
            Grid.SetRow(weatherTextBlock, 0);
            Grid.SetColumn(weatherTextBlock, 1);
            weatherTextBlock.Foreground = Brushes.White;
            weatherTextBlock.FontSize = 12.0d;
            weatherTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            weatherTextBlock.VerticalAlignment = VerticalAlignment.Center;
            weatherTextBlock.Padding = new Thickness(3.0d, 0.0d, 0.0d, 0.0d);
            // Label text is looked up by key in the localization manager. The entry names stored
            // in the configuration lists are separate strings, used in UpdateSwitches and
            // OnSwitchClicked.
            weatherTextBlock.Text = myLocalizationManager.GetLocalizedString("WEATHER");
            middleGrid_in.Children.Add(weatherTextBlock);

            // Left column, row 1, beside the WindDirection switch.
            TextBlock windDirectionTextBlock = new TextBlock();
            Grid.SetRow(windDirectionTextBlock, 1);
            Grid.SetColumn(windDirectionTextBlock, 1);
            windDirectionTextBlock.Foreground = Brushes.White;
            windDirectionTextBlock.FontSize = 12.0d;
            windDirectionTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            windDirectionTextBlock.VerticalAlignment = VerticalAlignment.Center;
            windDirectionTextBlock.Padding = new Thickness(3.0d, 0.0d, 0.0d, 0.0d);
            windDirectionTextBlock.Text = myLocalizationManager.GetLocalizedString("WIND_DIRECTION");
            middleGrid_in.Children.Add(windDirectionTextBlock);

            // Left column, row 2, beside the WindStrength switch.
            TextBlock windStrengthTextBlock = new TextBlock();
            Grid.SetRow(windStrengthTextBlock, 2);
            Grid.SetColumn(windStrengthTextBlock, 1);
            windStrengthTextBlock.Foreground = Brushes.White;
            windStrengthTextBlock.FontSize = 12.0d;
            windStrengthTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            windStrengthTextBlock.VerticalAlignment = VerticalAlignment.Center;
            windStrengthTextBlock.Padding = new Thickness(3.0d, 0.0d, 0.0d, 0.0d);
            windStrengthTextBlock.Text = myLocalizationManager.GetLocalizedString("WIND_STRENGTH");
            middleGrid_in.Children.Add(windStrengthTextBlock);

            // Left column, row 3, beside the Temperature switch.
            TextBlock temperatureTextBlock = new TextBlock();
            Grid.SetRow(temperatureTextBlock, 3);
            Grid.SetColumn(temperatureTextBlock, 1);
            temperatureTextBlock.Foreground = Brushes.White;
            temperatureTextBlock.FontSize = 12.0d;
            temperatureTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            temperatureTextBlock.VerticalAlignment = VerticalAlignment.Center;
            temperatureTextBlock.Padding = new Thickness(3.0d, 0.0d, 0.0d, 0.0d);
            temperatureTextBlock.Text = myLocalizationManager.GetLocalizedString("TEMPERATURE");
            middleGrid_in.Children.Add(temperatureTextBlock);

            // Left column, row 4, beside the HeartRate switch.
            TextBlock heartRateTextBlock = new TextBlock();
            Grid.SetRow(heartRateTextBlock, 4);
            Grid.SetColumn(heartRateTextBlock, 1);
            heartRateTextBlock.Foreground = Brushes.White;
            heartRateTextBlock.FontSize = 12.0d;
            heartRateTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            heartRateTextBlock.VerticalAlignment = VerticalAlignment.Center;
            heartRateTextBlock.Padding = new Thickness(3.0d, 0.0d, 0.0d, 0.0d);
            heartRateTextBlock.Text = myLocalizationManager.GetLocalizedString("HEART_RATE");
            middleGrid_in.Children.Add(heartRateTextBlock);

            // Left column, row 5, beside the MaximalSpeed switch.
            TextBlock maximalSpeedTextBlock = new TextBlock();
            Grid.SetRow(maximalSpeedTextBlock, 5);
            Grid.SetColumn(maximalSpeedTextBlock, 1);
            maximalSpeedTextBlock.Foreground = Brushes.White;
            maximalSpeedTextBlock.FontSize = 12.0d;
            maximalSpeedTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            maximalSpeedTextBlock.VerticalAlignment = VerticalAlignment.Center;
            maximalSpeedTextBlock.Padding = new Thickness(3.0d, 0.0d, 0.0d, 0.0d);
            maximalSpeedTextBlock.Text = myLocalizationManager.GetLocalizedString("MAXIMAL_SPEED");
            middleGrid_in.Children.Add(maximalSpeedTextBlock);

            // Left column, row 6, the last left row, beside the NumberOfPeople switch.
            TextBlock numberOfPeopleTextBlock = new TextBlock();
            Grid.SetRow(numberOfPeopleTextBlock, 6);
            Grid.SetColumn(numberOfPeopleTextBlock, 1);
            numberOfPeopleTextBlock.Foreground = Brushes.White;
            numberOfPeopleTextBlock.FontSize = 12.0d;
            numberOfPeopleTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            numberOfPeopleTextBlock.VerticalAlignment = VerticalAlignment.Center;
            numberOfPeopleTextBlock.Padding = new Thickness(3.0d, 0.0d, 0.0d, 0.0d);
            numberOfPeopleTextBlock.Text = myLocalizationManager.GetLocalizedString("NUMBER_OF_PEOPLE");
            middleGrid_in.Children.Add(numberOfPeopleTextBlock);

            // The right column starts again at row 0 and holds five labels, leaving rows 5 and 6
            // of columns 2 and 3 empty.
            TextBlock gainElevationTextBlock = new TextBlock();
            Grid.SetRow(gainElevationTextBlock, 0);
            Grid.SetColumn(gainElevationTextBlock, 3);
            gainElevationTextBlock.Foreground = Brushes.White;
            gainElevationTextBlock.FontSize = 12.0d;
            gainElevationTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            gainElevationTextBlock.VerticalAlignment = VerticalAlignment.Center;
            gainElevationTextBlock.Padding = new Thickness(3.0d, 0.0d, 0.0d, 0.0d);
            gainElevationTextBlock.Text = myLocalizationManager.GetLocalizedString("GAIN_ELEVATION");
            middleGrid_in.Children.Add(gainElevationTextBlock);

            // Right column, row 1, beside the Cadence switch.
            TextBlock cadenceTextBlock = new TextBlock();
            Grid.SetRow(cadenceTextBlock, 1);
            Grid.SetColumn(cadenceTextBlock, 3);
            cadenceTextBlock.Foreground = Brushes.White;
            cadenceTextBlock.FontSize = 12.0d;
            cadenceTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            cadenceTextBlock.VerticalAlignment = VerticalAlignment.Center;
            cadenceTextBlock.Padding = new Thickness(3.0d, 0.0d, 0.0d, 0.0d);
            cadenceTextBlock.Text = myLocalizationManager.GetLocalizedString("CADENCE");
            middleGrid_in.Children.Add(cadenceTextBlock);

            // Right column, row 2, beside the FeelingRating switch.
            TextBlock feelingRatingTextBlock = new TextBlock();
            Grid.SetRow(feelingRatingTextBlock, 2);
            Grid.SetColumn(feelingRatingTextBlock, 3);
            feelingRatingTextBlock.Foreground = Brushes.White;
            feelingRatingTextBlock.FontSize = 12.0d;
            feelingRatingTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            feelingRatingTextBlock.VerticalAlignment = VerticalAlignment.Center;
            feelingRatingTextBlock.Padding = new Thickness(3.0d, 0.0d, 0.0d, 0.0d);
            feelingRatingTextBlock.Text = myLocalizationManager.GetLocalizedString("FEELING_RATING");
            middleGrid_in.Children.Add(feelingRatingTextBlock);

            // Right column, row 3, beside the TypeIntensity switch.
            TextBlock typeIntensityTextBlock = new TextBlock();
            Grid.SetRow(typeIntensityTextBlock, 3);
            Grid.SetColumn(typeIntensityTextBlock, 3);
            typeIntensityTextBlock.Foreground = Brushes.White;
            typeIntensityTextBlock.FontSize = 12.0d;
            typeIntensityTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            typeIntensityTextBlock.VerticalAlignment = VerticalAlignment.Center;
            typeIntensityTextBlock.Padding = new Thickness(3.0d, 0.0d, 0.0d, 0.0d);
            typeIntensityTextBlock.Text = myLocalizationManager.GetLocalizedString("TYPE_INTENSITY");
            middleGrid_in.Children.Add(typeIntensityTextBlock);

            // Right column, row 4, the last right row, beside the DescriptionNotes switch.
            TextBlock descriptionNotesTextBlock = new TextBlock();
            Grid.SetRow(descriptionNotesTextBlock, 4);
            Grid.SetColumn(descriptionNotesTextBlock, 3);
            descriptionNotesTextBlock.Foreground = Brushes.White;
            descriptionNotesTextBlock.FontSize = 12.0d;
            descriptionNotesTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            descriptionNotesTextBlock.VerticalAlignment = VerticalAlignment.Center;
            descriptionNotesTextBlock.Padding = new Thickness(3.0d, 0.0d, 0.0d, 0.0d);
            descriptionNotesTextBlock.Text = myLocalizationManager.GetLocalizedString("DESCRIPTION_NOTES");
            middleGrid_in.Children.Add(descriptionNotesTextBlock);

            // drag dummy path
            mySwitchesTextDragPath.Stroke = null;
            mySwitchesTextDragPath.Fill = Brushes.Transparent;
            // The 410 by 157 rectangle spans all four columns, so a click anywhere over the switch
            // panel that no switch takes can drag the window.
            mySwitchesTextDragPath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 410.0d, 157.0d));
            Grid.SetRow(mySwitchesTextDragPath, 0);
            Grid.SetRowSpan(mySwitchesTextDragPath, 7);
            Grid.SetColumn(mySwitchesTextDragPath, 0);
            Grid.SetColumnSpan(mySwitchesTextDragPath, 4);
            // Added after the twelve labels, so clicks on label text drag the window. It comes
            // before the switch paths added below, so the switches still take their own clicks.
            middleGrid_in.Children.Add(mySwitchesTextDragPath);
            mySwitchesTextDragPath.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(myDragPath_MouseLeftButtonDown);

            // images for switches
            ImageSource switchOffEnabled = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexBottomMiddleSwitchOffEnabled.png"));
            ImageSource switchOffPressed = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexBottomMiddleSwitchOffPressed.png"));
            ImageSource switchOffOver = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexBottomMiddleSwitchOffOver.png"));
            ImageSource switchOnEnabled = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexBottomMiddleSwitchOnEnabled.png"));
            ImageSource switchOnPressed = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexBottomMiddleSwitchOnPressed.png"));
            ImageSource switchOnOver = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexBottomMiddleSwitchOnOver.png"));
            
            // SWITCH Weather
            Image weatherSwitch = new Image();
            // SnapsToDevicePixels aligns the 24 by 14 switch image's edges to device pixels when
            // it is centred in a 21 px row.
            weatherSwitch.SnapsToDevicePixels = true;
            weatherSwitch.Width = 24.0d;
            weatherSwitch.Height = 14.0d;
            Grid.SetRow(weatherSwitch, 0);
            Grid.SetColumn(weatherSwitch, 0);
            // Starts with the ON image. UpdateSwitches, called at the end of the constructor, then
            // sets the real state from the configuration.
            weatherSwitch.Source = switchOnEnabled;
            middleGrid_in.Children.Add(weatherSwitch);

            // SWITCH Weather Dummy Path
            Path weatherPath = new Path();
            weatherPath.Stroke = null;
            weatherPath.Fill = Brushes.Transparent;
            // A 24 by 30 hit rectangle in the same cell as the switch, added after the image, so
            // it receives the clicks meant for the switch.
            weatherPath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 24.0d, 30.0d));
            Grid.SetRow(weatherPath, 0);
            Grid.SetColumn(weatherPath, 0);
            middleGrid_in.Children.Add(weatherPath);

            // The last argument is the user value OnSwitchClicked branches on. 1 is Weather, and
            // the numbers run to 12 for DescriptionNotes in the order the switches are built here.
            myWeatherSwitchHandler = new SelnodexButtonHandler(weatherSwitch,
                                                              switchOnEnabled,
                                                              switchOnPressed,
                                                              switchOnOver,
                                                              null,
                                                              weatherPath,
                                                              1);
            // Every switch shares OnSwitchClicked, and only the user value tells them apart, so
            // each switch needs its own number from 1 to 12.
            myWeatherSwitchHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnSwitchClicked);
            // The OFF images go in as the second image set; the ON images went in through the
            // constructor.
            myWeatherSwitchHandler.EnabledSource2 = switchOffEnabled;
            myWeatherSwitchHandler.OverSource2 = switchOffOver;
            myWeatherSwitchHandler.PressedSource2 = switchOffPressed;

            // SWITCH Wind Direction
            Image windDirectionSwitch = new Image();
            windDirectionSwitch.SnapsToDevicePixels = true;
            windDirectionSwitch.Width = 24.0d;
            windDirectionSwitch.Height = 14.0d;
            Grid.SetRow(windDirectionSwitch, 1);
            Grid.SetColumn(windDirectionSwitch, 0);
            windDirectionSwitch.Source = switchOnEnabled;
            middleGrid_in.Children.Add(windDirectionSwitch);

            // SWITCH Wind Direction Dummy Path
            Path windDirectionPath = new Path();
            windDirectionPath.Stroke = null;
            windDirectionPath.Fill = Brushes.Transparent;
            windDirectionPath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 24.0d, 30.0d));
            Grid.SetRow(windDirectionPath, 1);
            Grid.SetColumn(windDirectionPath, 0);
            middleGrid_in.Children.Add(windDirectionPath);

            // User value 2 selects the WindDirection case in OnSwitchClicked.
            myWindDirectionSwitchHandler = new SelnodexButtonHandler(windDirectionSwitch,
                                                                    switchOnEnabled,
                                                                    switchOnPressed,
                                                                    switchOnOver,
                                                                    null,
                                                                    windDirectionPath,
                                                                    2);
            myWindDirectionSwitchHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnSwitchClicked);
            myWindDirectionSwitchHandler.EnabledSource2 = switchOffEnabled;
            myWindDirectionSwitchHandler.OverSource2 = switchOffOver;
            myWindDirectionSwitchHandler.PressedSource2 = switchOffPressed;

            // SWITCH Wind Strength
            Image windStrengthSwitch = new Image();
            windStrengthSwitch.SnapsToDevicePixels = true;
            windStrengthSwitch.Width = 24.0d;
            windStrengthSwitch.Height = 14.0d;
            Grid.SetRow(windStrengthSwitch, 2);
            Grid.SetColumn(windStrengthSwitch, 0);
            windStrengthSwitch.Source = switchOnEnabled;
            middleGrid_in.Children.Add(windStrengthSwitch);

            // SWITCH Wind Strength Dummy Path
            Path windStrengthPath = new Path();
            windStrengthPath.Stroke = null;
            windStrengthPath.Fill = Brushes.Transparent;
            windStrengthPath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 24.0d, 30.0d));
            Grid.SetRow(windStrengthPath, 2);
            Grid.SetColumn(windStrengthPath, 0);
            middleGrid_in.Children.Add(windStrengthPath);

            // User value 3 selects the WindStrength case in OnSwitchClicked.
            myWindStrengthSwitchHandler = new SelnodexButtonHandler(windStrengthSwitch,
                                                                   switchOnEnabled,
                                                                   switchOnPressed,
                                                                   switchOnOver,
                                                                   null,
                                                                   windStrengthPath,
                                                                   3);
            myWindStrengthSwitchHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnSwitchClicked);
            myWindStrengthSwitchHandler.EnabledSource2 = switchOffEnabled;
            myWindStrengthSwitchHandler.OverSource2 = switchOffOver;
            myWindStrengthSwitchHandler.PressedSource2 = switchOffPressed;

            // SWITCH Temperature
            Image temperatureSwitch = new Image();
            temperatureSwitch.SnapsToDevicePixels = true;
            temperatureSwitch.Width = 24.0d;
            temperatureSwitch.Height = 14.0d;
            Grid.SetRow(temperatureSwitch, 3);
            Grid.SetColumn(temperatureSwitch, 0);
            temperatureSwitch.Source = switchOnEnabled;
            middleGrid_in.Children.Add(temperatureSwitch);

            // SWITCH Temperature Dummy Path
            Path temperaturePath = new Path();
            temperaturePath.Stroke = null;
            temperaturePath.Fill = Brushes.Transparent;
            temperaturePath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 24.0d, 30.0d));
            Grid.SetRow(temperaturePath, 3);
            Grid.SetColumn(temperaturePath, 0);
            middleGrid_in.Children.Add(temperaturePath);

            // User value 4 selects the Temperature case in OnSwitchClicked.
            myTemperatureSwitchHandler = new SelnodexButtonHandler(temperatureSwitch,
                                                                  switchOnEnabled,
                                                                  switchOnPressed,
                                                                  switchOnOver,
                                                                  null,
                                                                  temperaturePath,
                                                                  4);
            myTemperatureSwitchHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnSwitchClicked);
            myTemperatureSwitchHandler.EnabledSource2 = switchOffEnabled;
            myTemperatureSwitchHandler.OverSource2 = switchOffOver;
            myTemperatureSwitchHandler.PressedSource2 = switchOffPressed;

            // SWITCH Heart Rate
            Image heartRateSwitch = new Image();
            heartRateSwitch.SnapsToDevicePixels = true;
            heartRateSwitch.Width = 24.0d;
            heartRateSwitch.Height = 14.0d;
            Grid.SetRow(heartRateSwitch, 4);
            Grid.SetColumn(heartRateSwitch, 0);
            heartRateSwitch.Source = switchOnEnabled;
            middleGrid_in.Children.Add(heartRateSwitch);

            // SWITCH Heart Rate Dummy Path
            Path heartRatePath = new Path();
            heartRatePath.Stroke = null;
            heartRatePath.Fill = Brushes.Transparent;
            heartRatePath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 24.0d, 30.0d));
            Grid.SetRow(heartRatePath, 4);
            Grid.SetColumn(heartRatePath, 0);
            middleGrid_in.Children.Add(heartRatePath);

            // User value 5 selects the HeartRate case in OnSwitchClicked.
            myHeartRateSwitchHandler = new SelnodexButtonHandler(heartRateSwitch,
                                                                switchOnEnabled,
                                                                switchOnPressed,
                                                                switchOnOver,
                                                                null,
                                                                heartRatePath,
                                                                5);
            myHeartRateSwitchHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnSwitchClicked);
            myHeartRateSwitchHandler.EnabledSource2 = switchOffEnabled;
            myHeartRateSwitchHandler.OverSource2 = switchOffOver;
            myHeartRateSwitchHandler.PressedSource2 = switchOffPressed;

            // SWITCH Maximum Speed
            Image maximalSpeedSwitch = new Image();
            maximalSpeedSwitch.SnapsToDevicePixels = true;
            maximalSpeedSwitch.Width = 24.0d;
            maximalSpeedSwitch.Height = 14.0d;
            Grid.SetRow(maximalSpeedSwitch, 5);
            Grid.SetColumn(maximalSpeedSwitch, 0);
            maximalSpeedSwitch.Source = switchOnEnabled;
            middleGrid_in.Children.Add(maximalSpeedSwitch);

            // SWITCH Maximum Speed Dummy Path
            Path maximalSpeedPath = new Path();
            maximalSpeedPath.Stroke = null;
            maximalSpeedPath.Fill = Brushes.Transparent;
            maximalSpeedPath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 24.0d, 30.0d));
            Grid.SetRow(maximalSpeedPath, 5);
            Grid.SetColumn(maximalSpeedPath, 0);
            middleGrid_in.Children.Add(maximalSpeedPath);

            // User value 6 selects the MaximalSpeed case in OnSwitchClicked.
            myMaximalSpeedSwitchHandler = new SelnodexButtonHandler(maximalSpeedSwitch,
                                                                   switchOnEnabled,
                                                                   switchOnPressed,
                                                                   switchOnOver,
                                                                   null,
                                                                   maximalSpeedPath,
                                                                   6);
            myMaximalSpeedSwitchHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnSwitchClicked);
            myMaximalSpeedSwitchHandler.EnabledSource2 = switchOffEnabled;
            myMaximalSpeedSwitchHandler.OverSource2 = switchOffOver;
            myMaximalSpeedSwitchHandler.PressedSource2 = switchOffPressed;

            // SWITCH Number of People
            Image numberOfPeopleSwitch = new Image();
            numberOfPeopleSwitch.SnapsToDevicePixels = true;
            numberOfPeopleSwitch.Width = 24.0d;
            numberOfPeopleSwitch.Height = 14.0d;
            Grid.SetRow(numberOfPeopleSwitch, 6);
            Grid.SetColumn(numberOfPeopleSwitch, 0);
            numberOfPeopleSwitch.Source = switchOnEnabled;
            middleGrid_in.Children.Add(numberOfPeopleSwitch);

            // SWITCH Number of People Dummy Path
            Path numberOfPeoplePath = new Path();
            numberOfPeoplePath.Stroke = null;
            numberOfPeoplePath.Fill = Brushes.Transparent;
            numberOfPeoplePath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 24.0d, 30.0d));
            Grid.SetRow(numberOfPeoplePath, 6);
            Grid.SetColumn(numberOfPeoplePath, 0);
            middleGrid_in.Children.Add(numberOfPeoplePath);

            // User value 7 selects the NumberOfPeople case, the last switch of the left column.
            myNumberOfPeopleSwitchHandler = new SelnodexButtonHandler(numberOfPeopleSwitch,
                                                                     switchOnEnabled,
                                                                     switchOnPressed,
                                                                     switchOnOver,
                                                                     null,
                                                                     numberOfPeoplePath,
                                                                     7);
            myNumberOfPeopleSwitchHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnSwitchClicked);
            myNumberOfPeopleSwitchHandler.EnabledSource2 = switchOffEnabled;
            myNumberOfPeopleSwitchHandler.OverSource2 = switchOffOver;
            myNumberOfPeopleSwitchHandler.PressedSource2 = switchOffPressed;

            // SWITCH Gain Elevation
            Image gainElevationSwitch = new Image();
            gainElevationSwitch.SnapsToDevicePixels = true;
            gainElevationSwitch.Width = 24.0d;
            gainElevationSwitch.Height = 14.0d;
            // The right column of switches uses column 2 and starts again at row 0.
            Grid.SetRow(gainElevationSwitch, 0);
            Grid.SetColumn(gainElevationSwitch, 2);
            gainElevationSwitch.Source = switchOnEnabled;
            middleGrid_in.Children.Add(gainElevationSwitch);

            // SWITCH Gain Elevation Dummy Path
            Path gainElevationPath = new Path();
            gainElevationPath.Stroke = null;
            gainElevationPath.Fill = Brushes.Transparent;
            gainElevationPath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 24.0d, 30.0d));
            Grid.SetRow(gainElevationPath, 0);
            Grid.SetColumn(gainElevationPath, 2);
            middleGrid_in.Children.Add(gainElevationPath);

            // User value 8 selects the GainElevation case in OnSwitchClicked.
            myGainElevationSwitchHandler = new SelnodexButtonHandler(gainElevationSwitch,
                                                                    switchOnEnabled,
                                                                    switchOnPressed,
                                                                    switchOnOver,
                                                                    null,
                                                                    gainElevationPath,
                                                                    8);
            myGainElevationSwitchHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnSwitchClicked);
            myGainElevationSwitchHandler.EnabledSource2 = switchOffEnabled;
            myGainElevationSwitchHandler.OverSource2 = switchOffOver;
            myGainElevationSwitchHandler.PressedSource2 = switchOffPressed;

            // SWITCH Cadence
            Image cadenceSwitch = new Image();
            cadenceSwitch.SnapsToDevicePixels = true;
            cadenceSwitch.Width = 24.0d;
            cadenceSwitch.Height = 14.0d;
            Grid.SetRow(cadenceSwitch, 1);
            Grid.SetColumn(cadenceSwitch, 2);
            cadenceSwitch.Source = switchOnEnabled;
            middleGrid_in.Children.Add(cadenceSwitch);

            // SWITCH Cadence Dummy Path
            Path cadencePath = new Path();
            cadencePath.Stroke = null;
            cadencePath.Fill = Brushes.Transparent;
            cadencePath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 24.0d, 30.0d));
            Grid.SetRow(cadencePath, 1);
            Grid.SetColumn(cadencePath, 2);
            middleGrid_in.Children.Add(cadencePath);

            // User value 9 selects the Cadence case in OnSwitchClicked.
            myCadenceSwitchHandler = new SelnodexButtonHandler(cadenceSwitch,
                                                              switchOnEnabled,
                                                              switchOnPressed,
                                                              switchOnOver,
                                                              null,
                                                              cadencePath,
                                                              9);
            myCadenceSwitchHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnSwitchClicked);
            myCadenceSwitchHandler.EnabledSource2 = switchOffEnabled;
            myCadenceSwitchHandler.OverSource2 = switchOffOver;
            myCadenceSwitchHandler.PressedSource2 = switchOffPressed;

            // SWITCH Feeling Rating
            Image feelingRatingSwitch = new Image();
            feelingRatingSwitch.SnapsToDevicePixels = true;
            feelingRatingSwitch.Width = 24.0d;
            feelingRatingSwitch.Height = 14.0d;
            Grid.SetRow(feelingRatingSwitch, 2);
            Grid.SetColumn(feelingRatingSwitch, 2);
            feelingRatingSwitch.Source = switchOnEnabled;
            middleGrid_in.Children.Add(feelingRatingSwitch);

            // SWITCH Feeling Rating Dummy Path
            Path feelingRatingPath = new Path();
            feelingRatingPath.Stroke = null;
            feelingRatingPath.Fill = Brushes.Transparent;
            feelingRatingPath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 24.0d, 30.0d));
            Grid.SetRow(feelingRatingPath, 2);
            Grid.SetColumn(feelingRatingPath, 2);
            middleGrid_in.Children.Add(feelingRatingPath);

            // User value 10 selects the FeelingRating case in OnSwitchClicked.
            myFeelingRatingSwitchHandler = new SelnodexButtonHandler(feelingRatingSwitch,
                                                                    switchOnEnabled,
                                                                    switchOnPressed,
                                                                    switchOnOver,
                                                                    null,
                                                                    feelingRatingPath,
                                                                    10);
            myFeelingRatingSwitchHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnSwitchClicked);
            myFeelingRatingSwitchHandler.EnabledSource2 = switchOffEnabled;
            myFeelingRatingSwitchHandler.OverSource2 = switchOffOver;
            myFeelingRatingSwitchHandler.PressedSource2 = switchOffPressed;

            // SWITCH Type Intensity
            Image typeIntensitySwitch = new Image();
            typeIntensitySwitch.SnapsToDevicePixels = true;
            typeIntensitySwitch.Width = 24.0d;
            typeIntensitySwitch.Height = 14.0d;
            Grid.SetRow(typeIntensitySwitch, 3);
            Grid.SetColumn(typeIntensitySwitch, 2);
            typeIntensitySwitch.Source = switchOnEnabled;
            middleGrid_in.Children.Add(typeIntensitySwitch);

            // SWITCH Type Intensity Dummy Path
            Path typeIntensityPath = new Path();
            typeIntensityPath.Stroke = null;
            typeIntensityPath.Fill = Brushes.Transparent;
            typeIntensityPath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 24.0d, 30.0d));
            Grid.SetRow(typeIntensityPath, 3);
            Grid.SetColumn(typeIntensityPath, 2);
            middleGrid_in.Children.Add(typeIntensityPath);

            // User value 11 selects the TypeIntensity case in OnSwitchClicked.
            myTypeIntensitySwitchHandler = new SelnodexButtonHandler(typeIntensitySwitch,
                                                                    switchOnEnabled,
                                                                    switchOnPressed,
                                                                    switchOnOver,
                                                                    null,
                                                                    typeIntensityPath,
                                                                    11);
            myTypeIntensitySwitchHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnSwitchClicked);
            myTypeIntensitySwitchHandler.EnabledSource2 = switchOffEnabled;
            myTypeIntensitySwitchHandler.OverSource2 = switchOffOver;
            myTypeIntensitySwitchHandler.PressedSource2 = switchOffPressed;

            // SWITCH Description Notes
            Image descriptionNotesSwitch = new Image();
            descriptionNotesSwitch.SnapsToDevicePixels = true;
            descriptionNotesSwitch.Width = 24.0d;
            descriptionNotesSwitch.Height = 14.0d;
            Grid.SetRow(descriptionNotesSwitch, 4);
            Grid.SetColumn(descriptionNotesSwitch, 2);
            descriptionNotesSwitch.Source = switchOnEnabled;
            middleGrid_in.Children.Add(descriptionNotesSwitch);

            // SWITCH Description Notes Dummy Path
            Path descriptionNotesPath = new Path();
            descriptionNotesPath.Stroke = null;
            descriptionNotesPath.Fill = Brushes.Transparent;
            descriptionNotesPath.Data = new RectangleGeometry(new Rect(0.0d, 0.0d, 24.0d, 30.0d));
            Grid.SetRow(descriptionNotesPath, 4);
            Grid.SetColumn(descriptionNotesPath, 2);
            middleGrid_in.Children.Add(descriptionNotesPath);

            // User value 12 selects DescriptionNotes, the last case in OnSwitchClicked.
            myDescriptionNotesSwitchHandler = new SelnodexButtonHandler(descriptionNotesSwitch,
                                                                       switchOnEnabled,
                                                                       switchOnPressed,
                                                                       switchOnOver,
                                                                       null,
                                                                       descriptionNotesPath,
                                                                       12);
            myDescriptionNotesSwitchHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnSwitchClicked);
            myDescriptionNotesSwitchHandler.EnabledSource2 = switchOffEnabled;
            myDescriptionNotesSwitchHandler.OverSource2 = switchOffOver;
            myDescriptionNotesSwitchHandler.PressedSource2 = switchOffPressed;
        }

        // event handler for OnKeyDown
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // no more alt f4 and other key combinations!
            if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt || e.Key == Key.System)
            {
                // While Alt is held, WPF reports Key.System in e.Key. This test therefore catches
                // presses made with Alt held, such as Alt+F4, as well as Alt itself, and marks
                // them handled. Other keys are left unhandled.
                e.Handled = true;
            }
        }
        #endregion

        #region Callbacks
        // Callbacks
        private void myDragPath_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // allow drag without a border or title!
            DragMove();
        }

        // update the switches to the currently selected sport in the configuration
        private void UpdateSwitches()
        {
            string activeSportString = "";
            // Maps myCurrentSport to its dictionary key. The caller's dictionary must hold all
            // three keys, "Running", "RoadCycling" and "MountainBikeCycling", each with a non-null
            // list, or the lookup that follows throws.
            switch (myCurrentSport)
            {
                // The enum-to-key mapping is written out by hand, both here and in
                // OnSwitchClicked. A new sport would need a case in both places, in
                // ActivateButton, and a button of its own.
                case SelnodexSportType.Running:
                    activeSportString = "Running";
                    break;
                case SelnodexSportType.RoadCycling:
                    activeSportString = "RoadCycling";
                    break;
                case SelnodexSportType.MountainBikeCycling:
                    activeSportString = "MountainBikeCycling";
                    break;
            }

            // get the active configuration list for the currently selected sport
            List<string> activeConfiguration = myConfigurationData[activeSportString];

            // Each switch mirrors whether its entry name is in the list: present means ON, absent
            // means OFF. List.Contains compares strings exactly, so "weather" in lower case would
            // leave the switch OFF.
            if (activeConfiguration.Contains("Weather"))
            {
                myWeatherSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
            }
            else
            {
                myWeatherSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
            }

            // Left column, row 1; the switch built with user value 2.
            if (activeConfiguration.Contains("WindDirection"))
            {
                myWindDirectionSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
            }
            else
            {
                myWindDirectionSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
            }

            // Left column, row 2; user value 3.
            if (activeConfiguration.Contains("WindStrength"))
            {
                myWindStrengthSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
            }
            else
            {
                myWindStrengthSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
            }

            // Left column, row 3; user value 4.
            if (activeConfiguration.Contains("Temperature"))
            {
                myTemperatureSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
            }
            else
            {
                myTemperatureSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
            }

            // Left column, row 4; user value 5.
            if (activeConfiguration.Contains("HeartRate"))
            {
                myHeartRateSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
            }
            else
            {
                myHeartRateSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
            }

            // Left column, row 5; user value 6.
            if (activeConfiguration.Contains("MaximalSpeed"))
            {
                myMaximalSpeedSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
            }
            else
            {
                myMaximalSpeedSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
            }

            // Left column, row 6; user value 7.
            if (activeConfiguration.Contains("NumberOfPeople"))
            {
                myNumberOfPeopleSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
            }
            else
            {
                myNumberOfPeopleSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
            }

            // Right column, row 0; user value 8.
            if (activeConfiguration.Contains("GainElevation"))
            {
                myGainElevationSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
            }
            else
            {
                myGainElevationSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
            }

            // Right column, row 1; user value 9.
            if (activeConfiguration.Contains("Cadence"))
            {
                myCadenceSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
            }
            else
            {
                myCadenceSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
            }

            // Right column, row 2; user value 10.
            if (activeConfiguration.Contains("FeelingRating"))
            {
                myFeelingRatingSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
            }
            else
            {
                myFeelingRatingSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
            }

            // Right column, row 3; user value 11.
            if (activeConfiguration.Contains("TypeIntensity"))
            {
                myTypeIntensitySwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
            }
            else
            {
                myTypeIntensitySwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
            }

            // Right column, row 4; user value 12. Each name tested here must match, letter for
            // letter, the name OnSwitchClicked adds and removes, or a toggled entry would show the
            // wrong state after switching sport.
            if (activeConfiguration.Contains("DescriptionNotes"))
            {
                myDescriptionNotesSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
            }
            else
            {
                myDescriptionNotesSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
            }
        }

        // switches callback
        private void OnSwitchClicked(object sender_in, SelnodexButtonEventArgs e_in)
        {
            // get the user data (what switch was clicked?)
            int userData = (int)e_in.UserValue;

            // Same sport-to-key mapping as UpdateSwitches. The two must stay in step, because the
            // list edited here has to be the list the switches were drawn from.
            string activeSportString = "";
            switch (myCurrentSport)
            {
                case SelnodexSportType.Running:
                    activeSportString = "Running";
                    break;
                case SelnodexSportType.RoadCycling:
                    activeSportString = "RoadCycling";
                    break;
                case SelnodexSportType.MountainBikeCycling:
                    activeSportString = "MountainBikeCycling";
                    break;
            }

            // get the active configuration list for the currently selected sport
            List<string> activeConfiguration = myConfigurationData[activeSportString];

            // The user value from the handler picks the entry, and the switch's current
            // ButtonState, not the list, decides whether to add or remove. For example, Weather
            // shows ON because "Weather" is in the list; a click sets it to OFF and removes
            // "Weather".
            switch (userData)
            {
                // Changes go straight into the list held in the caller's dictionary, so they
                // persist whether the dialog later closes through Accept or Cancel.
                case 1:
                    if (myWeatherSwitchHandler.ButtonState == SpordiaButtonOnOffState.ON)
                    {
                        // turn the button off
                        myWeatherSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
                        // List.Remove deletes only the first match. If the caller's list held
                        // "Weather" twice, one copy would remain, and the switch would show ON
                        // again the next time UpdateSwitches runs.
                        activeConfiguration.Remove("Weather");
                    }
                    else
                    {
                        // turn the button on
                        myWeatherSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
                        // Add is reached only when the switch is OFF, which UpdateSwitches sets
                        // only when the name is absent from this list, so toggling does not store
                        // a second copy.
                        activeConfiguration.Add("Weather");
                    }
                    break;
                case 2:
                    if (myWindDirectionSwitchHandler.ButtonState == SpordiaButtonOnOffState.ON)
                    {
                        // turn the button off
                        myWindDirectionSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
                        activeConfiguration.Remove("WindDirection");
                    }
                    else
                    {
                        // turn the button on
                        myWindDirectionSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
                        activeConfiguration.Add("WindDirection");
                    }
                    break;
                case 3:
                    if (myWindStrengthSwitchHandler.ButtonState == SpordiaButtonOnOffState.ON)
                    {
                        // turn the button off
                        myWindStrengthSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
                        activeConfiguration.Remove("WindStrength");
                    }
                    else
                    {
                        // turn the button on
                        myWindStrengthSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
                        activeConfiguration.Add("WindStrength");
                    }
                    break;
                case 4:
                    if (myTemperatureSwitchHandler.ButtonState == SpordiaButtonOnOffState.ON)
                    {
                        // turn the button off
                        myTemperatureSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
                        activeConfiguration.Remove("Temperature");
                    }
                    else
                    {
                        // turn the button on
                        myTemperatureSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
                        activeConfiguration.Add("Temperature");
                    }
                    break;
                case 5:
                    if (myHeartRateSwitchHandler.ButtonState == SpordiaButtonOnOffState.ON)
                    {
                        // turn the button off
                        myHeartRateSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
                        activeConfiguration.Remove("HeartRate");
                    }
                    else
                    {
                        // turn the button on
                        myHeartRateSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
                        activeConfiguration.Add("HeartRate");
                    }
                    break;
                case 6:
                    if (myMaximalSpeedSwitchHandler.ButtonState == SpordiaButtonOnOffState.ON)
                    {
                        // turn the button off
                        myMaximalSpeedSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
                        activeConfiguration.Remove("MaximalSpeed");
                    }
                    else
                    {
                        // turn the button on
                        myMaximalSpeedSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
                        activeConfiguration.Add("MaximalSpeed");
                    }
                    break;
                case 7:
                    if (myNumberOfPeopleSwitchHandler.ButtonState == SpordiaButtonOnOffState.ON)
                    {
                        // turn the button off
                        myNumberOfPeopleSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
                        activeConfiguration.Remove("NumberOfPeople");
                    }
                    else
                    {
                        // turn the button on
                        myNumberOfPeopleSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
                        activeConfiguration.Add("NumberOfPeople");
                    }
                    break;
                case 8:
                    if (myGainElevationSwitchHandler.ButtonState == SpordiaButtonOnOffState.ON)
                    {
                        // turn the button off
                        myGainElevationSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
                        activeConfiguration.Remove("GainElevation");
                    }
                    else
                    {
                        // turn the button on
                        myGainElevationSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
                        activeConfiguration.Add("GainElevation");
                    }
                    break;
                case 9:
                    if (myCadenceSwitchHandler.ButtonState == SpordiaButtonOnOffState.ON)
                    {
                        // turn the button off
                        myCadenceSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
                        activeConfiguration.Remove("Cadence");
                    }
                    else
                    {
                        // turn the button on
                        myCadenceSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
                        activeConfiguration.Add("Cadence");
                    }
                    break;
                case 10:
                    if (myFeelingRatingSwitchHandler.ButtonState == SpordiaButtonOnOffState.ON)
                    {
                        // turn the button off
                        myFeelingRatingSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
                        activeConfiguration.Remove("FeelingRating");
                    }
                    else
                    {
                        // turn the button on
                        myFeelingRatingSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
                        activeConfiguration.Add("FeelingRating");
                    }
                    break;
                case 11:
                    if (myTypeIntensitySwitchHandler.ButtonState == SpordiaButtonOnOffState.ON)
                    {
                        // turn the button off
                        myTypeIntensitySwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
                        activeConfiguration.Remove("TypeIntensity");
                    }
                    else
                    {
                        // turn the button on
                        myTypeIntensitySwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
                        activeConfiguration.Add("TypeIntensity");
                    }
                    break;
                case 12:
                    if (myDescriptionNotesSwitchHandler.ButtonState == SpordiaButtonOnOffState.ON)
                    {
                        // turn the button off
                        myDescriptionNotesSwitchHandler.ButtonState = SpordiaButtonOnOffState.OFF;
                        activeConfiguration.Remove("DescriptionNotes");
                    }
                    else
                    {
                        // turn the button on
                        myDescriptionNotesSwitchHandler.ButtonState = SpordiaButtonOnOffState.ON;
                        activeConfiguration.Add("DescriptionNotes");
                    }
                    break;
                // A user value outside 1 to 12 changes neither the switches nor the list.
                default:
                    break;
            }
        }

        // sport activation method
        private void ActivateButton(SelnodexSportType newButton_in)
        {
            // make the current one pickable again
            SelnodexSportType oldButton = myCurrentSport;
            // Runs before the click handler updates myCurrentSport, so oldButton is the sport
            // selected until now. Re-enabling it makes that sport pickable again.
            switch (oldButton)
            {
                case SelnodexSportType.Running:
                    {
                        myRunningHandler.Enabled = true;
                    }
                    break;
                case SelnodexSportType.RoadCycling:
                    {
                        myRoadCyclingHandler.Enabled = true;
                    }
                    break;
                case SelnodexSportType.MountainBikeCycling:
                    {
                        myMountainBikeCyclingHandler.Enabled = true;
                    }
                    break;
            }

            // make the new one unpickable
            switch (newButton_in)
            {
                // The newly chosen sport is disabled so it cannot be picked again while selected,
                // and the sport name text above the switches follows the selection.
                case SelnodexSportType.Running:
                    {
                        myRunningHandler.Enabled = false;
                        mySportTextBlock.Text = myLocalizationManager.GetLocalizedString("RUNNING");
                    }
                    break;
                case SelnodexSportType.RoadCycling:
                    {
                        myRoadCyclingHandler.Enabled = false;
                        mySportTextBlock.Text = myLocalizationManager.GetLocalizedString("ROAD_CYCLING");
                    }
                    break;
                case SelnodexSportType.MountainBikeCycling:
                    {
                        myMountainBikeCyclingHandler.Enabled = false;
                        mySportTextBlock.Text = myLocalizationManager.GetLocalizedString("MOUNTAIN_BIKE_CYCLING");
                    }
                    break;
            }
        }

        // click handlers
        private void OnRunningClicked(object sender_in, EventArgs e_in)
        {
            // ActivateButton must run before myCurrentSport changes, because it reads
            // myCurrentSport as the old sport. Reversing these two lines would disable the new
            // sport without re-enabling the previous one.
            ActivateButton(SelnodexSportType.Running);
            myCurrentSport = SelnodexSportType.Running;
            // UpdateSwitches then redraws all twelve switches from the newly selected sport's
            // list.
            UpdateSwitches();
        }

        /// <summary>
        /// The same three steps as OnRunningClicked, in the same order, for road cycling.
        /// </summary>
        private void OnRoadCyclingClicked(object sender_in, EventArgs e_in)
        {
            ActivateButton(SelnodexSportType.RoadCycling);
            myCurrentSport = SelnodexSportType.RoadCycling;
            UpdateSwitches();
        }

        /// <summary>
        /// The same three steps, in the same order, for mountain bike cycling.
        /// </summary>
        private void OnMountainBikeCyclingClicked(object sender_in, EventArgs e_in)
        {
            ActivateButton(SelnodexSportType.MountainBikeCycling);
            myCurrentSport = SelnodexSportType.MountainBikeCycling;
            UpdateSwitches();
        }

        /// <summary>
        /// Accept keeps the edits already made to the caller's lists and reports true through
        /// SimulatedDialogResult.
        /// </summary>
        private void OnAcceptClicked(object sender_in, EventArgs e_in)
        {
            // The flag is set before Close, so it is already true when OnClosed and any Closed
            // handlers run.
            mySimulatedDialogResult = true;
            Close();
        }

        /// <summary>
        /// Cancel reports false but does not undo switch changes, because OnSwitchClicked has
        /// already written them into the caller's lists.
        /// </summary>
        private void OnCancelClicked(object sender_in, EventArgs e_in)
        {
            mySimulatedDialogResult = false;
            Close();
        }
        #endregion

        #region Public Properties
        // Public Properties
        public Dictionary<string, List<string>> ConfigurationData
        {
            // Returns the same dictionary that was passed to the constructor, including every
            // switch change made in the dialog.
            get
            {
                return myConfigurationData;
            }
        }
        #endregion

        // private members
        private TextBlock mySportTextBlock = null;
        /// <summary>
        /// Declared by the interface, but the constructor always assigns a SelnodexButtonHandler.
        /// </summary>
        private ISelnodexButtonHandler myRunningHandler = null;
        /// <summary>
        /// The three sport handlers are enabled and disabled by ActivateButton as the selection
        /// moves between sports.
        /// </summary>
        private ISelnodexButtonHandler myRoadCyclingHandler = null;
        private ISelnodexButtonHandler myMountainBikeCyclingHandler = null;
        /// <summary>
        /// The Accept and Cancel handlers are detached and closed in OnClosed.
        /// </summary>
        private ISelnodexButtonHandler myAcceptHandler = null;
        private ISelnodexButtonHandler myCancelHandler = null;
        /// <summary>
        /// The twelve switch handlers are created in InitializeMiddleGrid, read by UpdateSwitches
        /// and OnSwitchClicked, and closed in OnClosed.
        /// </summary>
        private ISelnodexButtonHandler myWeatherSwitchHandler = null;
        private ISelnodexButtonHandler myWindDirectionSwitchHandler = null;
        private ISelnodexButtonHandler myWindStrengthSwitchHandler = null;
        private ISelnodexButtonHandler myTemperatureSwitchHandler = null;
        private ISelnodexButtonHandler myHeartRateSwitchHandler = null;
        private ISelnodexButtonHandler myMaximalSpeedSwitchHandler = null;
        private ISelnodexButtonHandler myNumberOfPeopleSwitchHandler = null;
        private ISelnodexButtonHandler myGainElevationSwitchHandler = null;
        private ISelnodexButtonHandler myCadenceSwitchHandler = null;
        private ISelnodexButtonHandler myFeelingRatingSwitchHandler = null;
        private ISelnodexButtonHandler myTypeIntensitySwitchHandler = null;
        private ISelnodexButtonHandler myDescriptionNotesSwitchHandler = null;
        /// <summary>
        /// Must agree with the starting UI: the constructor disables the Running button and shows
        /// the RUNNING text. The click handlers change this field only after ActivateButton has
        /// read the old value.
        /// </summary>
        private SelnodexSportType myCurrentSport = SelnodexSportType.Running;
        /// <summary>
        /// Stays false unless OnAcceptClicked runs.
        /// </summary>
        private bool mySimulatedDialogResult = false;
        /// <summary>
        /// Holds the caller's dictionary itself, not a copy. Keys are the sport names used in
        /// UpdateSwitches, and each list holds the entry names whose switches are ON.
        /// </summary>
        private Dictionary<string, List<string>> myConfigurationData = null;
        /// <summary>
        /// The three drag paths are created by field initializers, which run before the constructor
        /// body, so the constructor and InitializeMiddleGrid can set their properties directly.
        /// OnClosed detaches their handlers.
        /// </summary>
        private Path myDragPath = new System.Windows.Shapes.Path();
        private Path mySportIconsDragPath = new System.Windows.Shapes.Path();
        private Path mySwitchesTextDragPath = new System.Windows.Shapes.Path();
        /// <summary>
        /// Assigned from SpordiaLocalizationManager.Instance at the start of the constructor,
        /// before any text is looked up.
        /// </summary>
        private SpordiaLocalizationManager myLocalizationManager = null;

        // protected members
		protected override void OnClosed(EventArgs e)
		{
            // Window.OnClosed raises the Closed event, so Closed subscribers run before the
            // cleanup below; SimulatedDialogResult is already set by then.
            base.OnClosed(e);

            // cleanup
            if (myAcceptHandler != null)
            {
                // A new delegate for the same method and target compares equal to the one that was
                // added, so -= removes the original subscription.
                myAcceptHandler.Clicked -= new EventHandler<SelnodexButtonEventArgs>(OnAcceptClicked);
                myAcceptHandler.Close();
            }

            if (myCancelHandler != null)
            {
                myCancelHandler.Clicked -= new EventHandler<SelnodexButtonEventArgs>(OnCancelClicked);
                myCancelHandler.Close();
            }

            // switches button handlers
            myWeatherSwitchHandler.Close();
            // All twelve switch handlers are assigned in InitializeMiddleGrid during construction,
            // so they are non-null here.
            myWindDirectionSwitchHandler.Close();
            myWindStrengthSwitchHandler.Close();
            myTemperatureSwitchHandler.Close();
            myHeartRateSwitchHandler.Close();
            myMaximalSpeedSwitchHandler.Close();
            myNumberOfPeopleSwitchHandler.Close();
            myGainElevationSwitchHandler.Close();
            myCadenceSwitchHandler.Close();
            myFeelingRatingSwitchHandler.Close();
            myTypeIntensitySwitchHandler.Close();
            myDescriptionNotesSwitchHandler.Close();

            // Detaches the three drag handlers attached in the constructor and in
            // InitializeMiddleGrid, relying on the same delegate equality as above.
            myDragPath.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(myDragPath_MouseLeftButtonDown);
            mySportIconsDragPath.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(myDragPath_MouseLeftButtonDown);
            mySwitchesTextDragPath.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(myDragPath_MouseLeftButtonDown);
		}
	}
}
