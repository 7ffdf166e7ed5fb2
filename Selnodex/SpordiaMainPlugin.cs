/*
 * Shows training records from the database manager singleton as a paged list with sortable column
 * headers and a scroll bar. Below the list sits a resizable panel with add, delete, configuration,
 * selection and filter buttons and an edit part for the focused record. Only as many row controls
 * as fit the height are created, in OnListGridSizeChanged and UpdateAll; scrolling rewrites their
 * contents through UpdateFilledRow instead of building new controls. Rows address records by list
 * position, which skips filtered records while they are hidden, and GetRealIndex,
 * GetNotFilteredIndex and GetNotFilteredRecord convert between positions and Records indices using
 * the cached filtered count. Database events refresh counts, button states and rows, configuration
 * events reformat cells and reach the edit part, and GoingDown saves column widths, bottom height
 * and the eye state.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Globalization;

namespace Selnodex
{
    // this plugin is just a Grid object
    public sealed class SpordiaMainPlugin : Grid, SpordiaPlugin.ISpordiaPlugin
    {
        // SOME MEMBERS RELATED TO TOP GRID PART
        private const double ourTopRowHeight = 30.0;
        /// <summary>
        /// The header row is 30 px and every data row 25 px. OnListGridSizeChanged divides heights
        /// by these to count rows, OnMouseLeftButtonDown divides click positions by them to find
        /// the clicked row, and the scroll bar grid reuses the header height. They must match the
        /// RowDefinitions built in InitTopGridPart, or clicks and row counts land on the wrong
        /// rows.
        /// </summary>
        private const double ourMiddleRowHeight = 25.0;
        /// <summary>
        /// Guards the scroll bar handler while code sets Value or Maximum itself.
        /// </summary>
        private bool myIgnoreScrollBar = false;
        /// <summary>
        /// True when filtered records are listed. When false, list positions count only the
        /// non-filtered records.
        /// </summary>
        private bool myFilteredVisibilityFlag = false;
        /// <summary>
        /// Set while several filter or selection events fire before a full rebuild; UpdateFilledRow
        /// does nothing while it is set.
        /// </summary>
        private bool myIgnoreUpdateRowFlag = false;
        /// <summary>
        /// Rows that fit the current height.
        /// </summary>
        private int myNumberOfVisibleRows = 0;
        /// <summary>
        /// Rows actually holding a record, never more than myNumberOfVisibleRows. Every myVisible
        /// list holds exactly this many entries.
        /// </summary>
        private int myNumberOfFilledRows = 0;
        /// <summary>
        /// List position shown in the first data row.
        /// </summary>
        private int myFirstVisibleRecord = 0;
        /// <summary>
        /// Page row of the focus, or -1 for none.
        /// </summary>
        private int myFocusRow = -1;
        /// <summary>
        /// Records index of the focused record, or -1. Setting it to -1 forces UpdateFocusRow to
        /// refresh the edit part.
        /// </summary>
        private int myFocusRecord = -1;
        /// <summary>
        /// Cached number of selected records, recomputed by UpdateAll and OnSelectionChanged.
        /// OnSelectionChanged compares the new count with this old one to detect a crossing of
        /// zero. OnDeleteClicked uses it to choose between deleting the selection and deleting the
        /// focused record, and OnMouseLeftButtonDown uses it to decide whether the focus becomes
        /// the shift anchor.
        /// </summary>
        private int myNumberOfSelectedRecords = 0;
        /// <summary>
        /// List position where the next shift-click range starts, or -1 when no anchor is set.
        /// </summary>
        private int myShiftSelectionStart = -1;
        /// <summary>
        /// Cached number of filtered records. All three position helpers take their shortcut when
        /// it is zero, so it has to hold the current count before they run. It is first counted in
        /// InitBottomGridPart and later rewritten by UpdateAll and OnFilterChanged; scrolling
        /// arithmetic in OnListGridSizeChanged and MoveFocusRowDown subtracts it from Records.Count
        /// while filtered records are hidden.
        /// </summary>
        private int myNumberOfFilteredRecords = 0;
        /// <summary>
        /// Holds the list grid in its star column 0 and the scroll bar grid in its fixed 20 px
        /// column 1. Its SizeChanged event, attached at the end of InitTopGridSecondPart, decides
        /// how many data rows exist.
        /// </summary>
        private Grid myTopGrid;
        /// <summary>
        /// Every header cell, row cell, selection rectangle, separator line and focus rectangle
        /// lives in this grid's Children. The focus rectangles are kept at the end of Children, and
        /// every other element is inserted before them.
        /// </summary>
        private Grid myListGrid;
        /// <summary>
        /// Value is always set to the list position of the first visible row, and ValueChanged
        /// moves the page in myScrollBar_ValueChanged unless myIgnoreScrollBar is set.
        /// </summary>
        private ScrollBar myScrollBar;
        /// <summary>
        /// Localized captions in the bottom panel. They are set in InitBottomGridPart and rewritten
        /// by OnLanguageChanged.
        /// </summary>
        private TextBlock myTrainingText;
        private TextBlock mySelectionText;
        private TextBlock myFilterText;
        /// <summary>
        /// Both count texts show the cached counts as invariant-culture numbers. Every place that
        /// changes a cached count also rewrites its text.
        /// </summary>
        private TextBlock myNumberOfSelectedRecordsText;
        private TextBlock myNumberOfFilteredRecordsText;
        /// <summary>
        /// Six arrow images per list, one per sort key, stored at index key - 1.
        /// InitTopGridSecondPart fills both lists. OnSortingClicked shows at most one arrow, and
        /// OnDataChanged and OnAddClicked hide them all.
        /// </summary>
        private List<Image> mySortingUpImages = new List<Image>();
        private List<Image> mySortingDownImages = new List<Image>();
        /// <summary>
        /// Seven rectangles on the focused row, one per even column, or an empty list when nothing
        /// has the focus. FillRow and the separator code subtract this count from Children.Count
        /// when inserting, so the count must stay in step with what is actually at the end of
        /// Children.
        /// </summary>
        private List<Rectangle> myFocusRectangles = new List<Rectangle>();
        /// <summary>
        /// Seven per filled row, in row order.
        /// </summary>
        private List<Rectangle> mySelectionRectangles = new List<Rectangle>();
        /// <summary>
        /// Index i in each of these lists is the cell on grid row i + 1, which shows list position
        /// myFirstVisibleRecord + i. FillRow appends to all of them, and UpdateAll and
        /// OnListGridSizeChanged trim them together, so they always hold myNumberOfFilledRows
        /// entries each.
        /// </summary>
        private List<TextBlock> myVisibleNumbers = new List<TextBlock>();
        private List<Image> myVisibleSportTypeImages = new List<Image>();
        private List<TextBlock> myVisibleDates = new List<TextBlock>();
        private List<TextBlock> myVisibleNames = new List<TextBlock>();
        private List<TextBlock> myVisibleLengths = new List<TextBlock>();
        private List<TextBlock> myVisibleTimes = new List<TextBlock>();
        private List<TextBlock> myVisibleSpeeds = new List<TextBlock>();
        /// <summary>
        /// 0 means unsorted, +k means sort key k descending and -k means ascending.
        /// </summary>
        private int myCurrentSorting = 0;
        /// <summary>
        /// Sport icons for normal and filtered records. FillRow and UpdateFilledRow choose one by
        /// Filtered and SportType; a SportType outside the three cases leaves the image unset in
        /// FillRow and unchanged in UpdateFilledRow. They are loaded at the end of the constructor.
        /// </summary>
        private ImageSource myRoadCyclingImageSource;
        private ImageSource myMountainBikeImageSource;
        private ImageSource myRunningImageSource;
        private ImageSource myRoadCyclingFilteredImageSource;
        private ImageSource myMountainBikeFilteredImageSource;
        private ImageSource myRunningFilteredImageSource;
        /// <summary>
        /// Header buttons kept as fields because OnLanguageChanged swaps their localized header
        /// images. The sport type header needs no localized image and stays a local in
        /// InitTopGridSecondPart.
        /// </summary>
        private FenviNix.SelnodexButtonHandler myDateHandler;
        private FenviNix.SelnodexButtonHandler myNameHandler;
        private FenviNix.SelnodexButtonHandler myDistanceHandler;
        private FenviNix.SelnodexButtonHandler myTimeHandler;
        private FenviNix.SelnodexButtonHandler mySpeedHandler;
        // some members related to bottom grid part
        private SpordiaDBManager.ISpordiaDataBaseManager myDBManager;
        /// <summary>
        /// Both managers are singletons read once in the constructor. The configuration manager
        /// supplies language, date format and units, the plugin layout dictionary and the edit part
        /// configuration, and raises the change events handled below.
        /// </summary>
        private SpordiaConfiguration.ISpordiaConfigurationManager myConfigManager;
        /// <summary>
        /// Enabled states follow the data: broom selection while something is selected, broom
        /// filter while something is filtered, plus while the selection has unfiltered records,
        /// minus while it has filtered ones, delete while a record has the focus, and add while at
        /// least one row fits.
        /// </summary>
        private FenviNix.SelnodexButtonHandler myAddHandler;
        private FenviNix.SelnodexButtonHandler myDeleteHandler;
        private FenviNix.SelnodexButtonHandler myConfigHandler;
        private FenviNix.SelnodexButtonHandler myBroomSelectionHandler;
        private FenviNix.SelnodexButtonHandler myBroomFilterHandler;
        private FenviNix.SelnodexButtonHandler myPlusFilterHandler;
        private FenviNix.SelnodexButtonHandler myMinusFilterHandler;
        private FenviNix.SelnodexButtonHandler myEyeFilterHandler;
        private Grid myBottomGrid;
        /// <summary>
        /// Shows the focused record in the bottom right panel. UpdateFocusRow calls DisplayRecord
        /// with a Records index or -1, and the language, unit, date format and configuration
        /// handlers pass their new values on to it.
        /// </summary>
        private SpordiaMainPluginEditPart myEditPart;
        /// <summary>
        /// Language 0 and 1 use the _EN header images and en-US or en-GB cultures, language 2 uses
        /// the _SK images and sk-SK. Any other value falls back to en-US for dates.
        /// </summary>
        private int myLanguage;
        /// <summary>
        /// Custom DateTime format string from configuration. When it contains MMM the text is
        /// formatted with myCultureInfo so month names follow the language; all other formats use
        /// the invariant culture.
        /// </summary>
        private string myDateFormat;
        /// <summary>
        /// Read in the constructor and refreshed on DistanceUnitChanged. FillRow, UpdateFilledRow
        /// and OnDistanceUnitChanged format lengths and speeds from it.
        /// </summary>
        private int myDistanceUnit;
        private int myTemperatureUnit;
        /// <summary>
        /// Culture for month names only. It is rebuilt from myLanguage in the constructor and in
        /// OnLanguageChanged, with Slovak month abbreviations replaced.
        /// </summary>
        private CultureInfo myCultureInfo;
        /// <summary>
        /// Taken from MainPluginEditConfig in the constructor and passed to the edit part.
        /// OnConfigClicked copies it for the dialog, writes accepted lists back into it and then
        /// asks the configuration manager to save.
        /// </summary>
        private Dictionary<string, List<string>> myEditPartConfig;
        /// <summary>
        /// Returned by PluginImageSource; loaded near the end of the constructor.
        /// </summary>
        private ImageSource myPluginImageSource;
        // rebuilding of SK language abbreviated month names
        string[] mySlovakAbbreviatedMonthNames = new string[] { "Jan", "Feb", "Mar", "Apr", "Máj", "Jún",
                                                               "Júl", "Aug", "Sep", "Okt", "Nov", "Dec", "" };
        // constructor
        public SpordiaMainPlugin()
        {
            // buidling of database manager
            myDBManager = SpordiaDBManager.SpordiaDataBaseManager.Instance;
            // The five database events drive every refresh. A count change rebuilds the page
            // through UpdateAll, sorting and bulk data changes rewrite all filled rows, and single
            // changes, selection and filter events update counts, buttons and one row or all rows.
            myDBManager.DataChanged += OnDataChanged;
            myDBManager.SelectionChanged += OnSelectionChanged;
            myDBManager.FilterChanged += OnFilterChanged;
            myDBManager.RecordCountChanged += OnRecordCountChanged;
            myDBManager.SortingChanged += OnSortingChanged;
            // building of configuration manager
            myConfigManager = SpordiaConfiguration.SpordiaConfigurationManager.Instance;
            // Cached copies of the configuration values; each is refreshed by its change event
            // before the rows are reformatted.
            myLanguage = myConfigManager.Language;
            myDateFormat = myConfigManager.DateFormat;
            myDistanceUnit = myConfigManager.DistanceUnit;
            myTemperatureUnit = myConfigManager.TemperatureUnit;
            // The same language-to-culture mapping is repeated in OnLanguageChanged, so both
            // switches have to change together.
            switch (myLanguage)
            {
                case 0:
                    // useUserOverride false keeps the user's regional settings from changing the
                    // formats.
                    myCultureInfo = new CultureInfo("en-US", false);
                    break;
                case 1:
                    myCultureInfo = new CultureInfo("en-GB", false);
                    break;
                case 2:
                    myCultureInfo = new CultureInfo("sk-SK", false);
                    // AbbreviatedMonthNames takes a 13-element array; the last, empty entry is the
                    // thirteenth month used by 13-month calendars. Setting it is allowed because a
                    // newly built CultureInfo is not read-only.
                    myCultureInfo.DateTimeFormat.AbbreviatedMonthNames = mySlovakAbbreviatedMonthNames;
                    break;
                default:
                    myCultureInfo = new CultureInfo("en-US", false);
                    break;
            }
            // The edit part configuration is read before InitBottomGridPart, which passes it to
            // the edit part constructor.
            myEditPartConfig = myConfigManager.MainPluginEditConfig;
            // GoingDown is where column widths, the bottom height and the eye state are written
            // into PluginConfig. The constructor and the two Init methods read them back on the
            // next start.
            myConfigManager.GoingDown += OnGoingDown;
            myConfigManager.DateFormatChanged += OnDateFormatChanged;
            myConfigManager.DistanceUnitChanged += OnDistanceUnitChanged;
            myConfigManager.LanguageChanged += OnLanguageChanged;
            myConfigManager.TemperatureUnitChanged += OnTemperatureUnitChanged;
            // including background of this plugin
            LinearGradientBrush BackgroundBrush = new LinearGradientBrush();
            BackgroundBrush.StartPoint = new Point(0.0, 0.0);
            BackgroundBrush.EndPoint = new Point(1.0, 1.0);
            BackgroundBrush.GradientStops.Add(new GradientStop(Color.FromRgb(200, 200, 255), 0.0));
            BackgroundBrush.GradientStops.Add(new GradientStop(Color.FromRgb(255, 255, 255), 0.25));
            BackgroundBrush.GradientStops.Add(new GradientStop(Color.FromRgb(200, 200, 255), 0.75));
            BackgroundBrush.GradientStops.Add(new GradientStop(Color.FromRgb(255, 255, 255), 1.0));
            Background = BackgroundBrush;
            // main grid of this plugin
            ShowGridLines = false;
            // row definition setting
            RowDefinition Row = new RowDefinition();
            Row.Height = new GridLength(1, GridUnitType.Star);
            Row.MinHeight = 30;
            RowDefinitions.Add(Row);
            Row = new RowDefinition();
            Row.Height = new GridLength(9, GridUnitType.Pixel);
            RowDefinitions.Add(Row);
            Row = new RowDefinition();
            double BottomHeight = 110.0;
            // PluginConfig also holds the column widths and the eye state, written by OnGoingDown.
            Dictionary<string, string> PluginConfig = myConfigManager.PluginConfig;
            if (PluginConfig.ContainsKey("MainPluginBottomHeight"))
            {
                // Saved in OnGoingDown as an invariant-culture number; without the key the bottom
                // panel is 110 px.
                BottomHeight = Convert.ToDouble(PluginConfig["MainPluginBottomHeight"], System.Globalization.CultureInfo.InvariantCulture);
            }        
            // Pixel height, so resizing the window changes only the list row and the bottom panel
            // keeps its size until the splitter is dragged.
            Row.Height = new GridLength(BottomHeight, GridUnitType.Pixel);
            RowDefinitions.Add(Row);
            // row splitter
            GridSplitter RowSplitter = new GridSplitter();
            // Row 1 is the 9 px strip between the list and the bottom panel.
            SetRow(RowSplitter, 1);
            SetColumn(RowSplitter, 0);
            RowSplitter.HorizontalAlignment = HorizontalAlignment.Stretch;
            RowSplitter.VerticalAlignment = VerticalAlignment.Stretch;
            RowSplitter.Background = Brushes.Transparent;
            // Without a preview the rows resize live while the splitter is dragged. Focusable
            // false keeps the splitter from taking keyboard focus.
            RowSplitter.ShowsPreview = false;
            RowSplitter.Focusable = false;
            // The default splitter look is replaced by a grid that stretches one image across the
            // whole strip and centres a 32 by 9 image on it. The centred image is appended second,
            // so it is drawn on top.
            ControlTemplate SplitterControlTemplate = new ControlTemplate(typeof(GridSplitter));
            FrameworkElementFactory SplitterChildImage = new FrameworkElementFactory(typeof(Image));
            SplitterChildImage.SetValue(Image.SourceProperty, PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulSplitterEyes.png")));
            SplitterChildImage.SetValue(Image.SnapsToDevicePixelsProperty, true);
            SplitterChildImage.SetValue(Image.WidthProperty, 32.0);
            SplitterChildImage.SetValue(Image.HeightProperty, 9.0);
            FrameworkElementFactory SplitterChildRectangle = new FrameworkElementFactory(typeof(Image));
            SplitterChildRectangle.SetValue(Image.SourceProperty, PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulSplitterBackground.png")));
            SplitterChildRectangle.SetValue(Image.SnapsToDevicePixelsProperty, true);
            SplitterChildRectangle.SetValue(Image.StretchProperty, Stretch.Fill);
            FrameworkElementFactory SplitterChildGrid = new FrameworkElementFactory(typeof(Grid));
            SplitterChildGrid.AppendChild(SplitterChildRectangle);
            SplitterChildGrid.AppendChild(SplitterChildImage);
            SplitterControlTemplate.VisualTree = SplitterChildGrid;
            // The template has no border or background of its own, so the transparent Background
            // set above does not show.
            RowSplitter.Template = SplitterControlTemplate;
            // The list (row 0) is a star row with a 30 px minimum, so the splitter cannot push the
            // header out of view.
            InternalChildren.Add(RowSplitter);
            // top grid
            InitTopGridPart();
            // bottom grid
            InitBottomGridPart();
            // FillRow and UpdateFilledRow read these sources. Rows are only filled from layout and
            // data events, not from inside this constructor.
            myPluginImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainPlugin.png"));
            myRoadCyclingImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulRoadCycling.png"));
            myMountainBikeImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulMountainBike.png"));
            myRunningImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulRunning.png"));
            myRoadCyclingFilteredImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulRoadCyclingFiltered.png"));
            myMountainBikeFilteredImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulMountainBikeFiltered.png"));
            myRunningFilteredImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulRunningFiltered.png"));
        }

        // PNG image load method
        private static ImageSource PngUriToImageSource(Uri uri_in)
        {
            // PreservePixelFormat keeps the file's own pixel format instead of converting it.
            // Every image in this class is loaded through this method or
            // GetLocalizedPngImageSource.
            var decoder = new PngBitmapDecoder(uri_in, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            // A PNG holds one frame, and the first frame is returned.
            return decoder.Frames[0];
        }

        // update whole gui
        private void UpdateAll()
        {
            // determine number of filtered and selected records
            int NumberOfFilteredRecords = 0;
            // One pass over Records gives both counts and whether the selection holds filtered
            // records, unfiltered ones or both; the plus and minus buttons depend on those two
            // flags.
            int NumberOfSelectedRecords = 0;
            bool SelectedNotFiltered = false;
            bool SelectedFiltered = false;
            foreach (SpordiaDBManager.SpordiaRecord Iterator in myDBManager.Records)
            {
                if (Iterator.Filtered) NumberOfFilteredRecords++;
                if (Iterator.Selected)
                {
                    NumberOfSelectedRecords++;
                    if (Iterator.Filtered) SelectedFiltered = true;
                    else SelectedNotFiltered = true;
                }
            }
            // Broom filter is enabled exactly while some record is filtered, whether or not
            // filtered records are shown.
            if (NumberOfFilteredRecords > 0) myBroomFilterHandler.Enabled = true;
            else myBroomFilterHandler.Enabled = false;
            // The focus rectangles are filled only while nothing is selected. With a selection
            // they show just their outline, so the selection shading stays visible under them.
            if (NumberOfSelectedRecords > 0)
            {
                myBroomSelectionHandler.Enabled = true;
                foreach (Rectangle Iterator in myFocusRectangles) Iterator.Fill = null;
            }
            else
            {
                myBroomSelectionHandler.Enabled = false;
                foreach (Rectangle Iterator in myFocusRectangles) Iterator.Fill = new SolidColorBrush(Color.FromArgb(150, 255, 200, 255));
            }
            if (SelectedFiltered) myMinusFilterHandler.Enabled = true;
            else myMinusFilterHandler.Enabled = false;
            if (SelectedNotFiltered) myPlusFilterHandler.Enabled = true;
            else myPlusFilterHandler.Enabled = false;
            // The cached counts are stored before the row code below, because the position helpers
            // read myNumberOfFilteredRecords and UpdateFocusRow reads myNumberOfSelectedRecords.
            myNumberOfSelectedRecords = NumberOfSelectedRecords;
            myNumberOfSelectedRecordsText.Text = myNumberOfSelectedRecords.ToString(CultureInfo.InvariantCulture);
            myNumberOfFilteredRecords = NumberOfFilteredRecords;
            myNumberOfFilteredRecordsText.Text = myNumberOfFilteredRecords.ToString(CultureInfo.InvariantCulture);
            // Counts and positions can change here, so the shift-click anchor is dropped.
            myShiftSelectionStart = -1;
            // top grid update
            myIgnoreScrollBar = true;
            // Rows counted for scrolling leave out filtered records unless they are shown.
            int RecordNumber = myDBManager.Records.Count;
            if (!myFilteredVisibilityFlag) RecordNumber -= NumberOfFilteredRecords;
            int VisibleRows = myNumberOfVisibleRows;
            // When every listed record fits on the page the scroll bar is disabled with Maximum 0.
            // Otherwise Maximum is the last possible first position: 50 listed records and 12 rows
            // give Maximum 38, with LargeChange and ViewportSize 12 so the thumb spans 12 of 50.
            if (myNumberOfVisibleRows >= RecordNumber)
            {
                VisibleRows = RecordNumber;
                myScrollBar.IsEnabled = false;
                myScrollBar.Maximum = 0.0;
            }
            else
            {
                myScrollBar.IsEnabled = true;
                // Maximum uses VisibleRows, which in this branch still equals
                // myNumberOfVisibleRows.
                myScrollBar.Maximum = RecordNumber - VisibleRows;
                myScrollBar.LargeChange = VisibleRows;
                myScrollBar.ViewportSize = VisibleRows;
            }
            int FirstVisibleRecord;
            // Clamps the first visible position so the last page stays full. Example: 20 records,
            // 10 rows and first position 15 give a first position of 10. With 5 records the result
            // would be negative and becomes 0.
            if (myFirstVisibleRecord + myNumberOfVisibleRows >= RecordNumber)
            {
                FirstVisibleRecord = RecordNumber - myNumberOfVisibleRows;
                if (FirstVisibleRecord < 0) FirstVisibleRecord = 0;
                myFirstVisibleRecord = FirstVisibleRecord;
            }
            // The scroll bar keeps Value within Minimum and Maximum; with the clamp above it is
            // already in range.
            myScrollBar.Value = myFirstVisibleRecord;
            // If the focus row is now beyond the rows that can be filled, it moves to the last
            // one. VisibleRows 0 gives -1, which removes the focus. Otherwise myFocusRecord is
            // cleared so the same row re-reads the record now under it and the edit part shows it.
            if (myFocusRow != -1)
            {
                if (VisibleRows <= myFocusRow) UpdateFocusRow(VisibleRows - 1);
                else
                {
                    myFocusRecord = -1;
                    UpdateFocusRow(myFocusRow);
                }
            }
            else if (VisibleRows > 0) UpdateFocusRow(0);
            // Brings the number of row controls in line with the records now listed; rows that
            // remain are rewritten by UpdateFilledRows below.
            if (VisibleRows != myNumberOfFilledRows)
            {
                if (VisibleRows < myNumberOfFilledRows)
                {
                    // Removes surplus rows from the bottom up. Each row owns seven text or image
                    // cells and seven selection rectangles, stored at i * 7 to i * 7 + 6.
                    for (int i = myNumberOfFilledRows - 1; i > VisibleRows - 1; i--)
                    {
                        myListGrid.Children.Remove(myVisibleNumbers[i]);
                        myListGrid.Children.Remove(myVisibleSportTypeImages[i]);
                        myListGrid.Children.Remove(myVisibleDates[i]);
                        myListGrid.Children.Remove(myVisibleNames[i]);
                        myListGrid.Children.Remove(myVisibleLengths[i]);
                        myListGrid.Children.Remove(myVisibleTimes[i]);
                        myListGrid.Children.Remove(myVisibleSpeeds[i]);
                        for (int j = 0; j < 7; j++) myListGrid.Children.Remove(mySelectionRectangles[i * 7 + j]);
                    }
                    // The cells were removed from Children in the loop above; the tracking lists
                    // are trimmed here so their length matches the new row count.
                    myVisibleNumbers.RemoveRange(VisibleRows, myNumberOfFilledRows - VisibleRows);
                    myVisibleSportTypeImages.RemoveRange(VisibleRows, myNumberOfFilledRows - VisibleRows);
                    myVisibleDates.RemoveRange(VisibleRows, myNumberOfFilledRows - VisibleRows);
                    myVisibleNames.RemoveRange(VisibleRows, myNumberOfFilledRows - VisibleRows);
                    myVisibleLengths.RemoveRange(VisibleRows, myNumberOfFilledRows - VisibleRows);
                    myVisibleTimes.RemoveRange(VisibleRows, myNumberOfFilledRows - VisibleRows);
                    myVisibleSpeeds.RemoveRange(VisibleRows, myNumberOfFilledRows - VisibleRows);
                    mySelectionRectangles.RemoveRange(VisibleRows * 7, (myNumberOfFilledRows - VisibleRows) * 7);
                }
                else
                {
                    // Grid row i + 1, because grid row 0 is the header.
                    for (int i = myNumberOfFilledRows; i < VisibleRows; i++) FillRow(i + 1, myFirstVisibleRecord + i);
                }
                // From here on myNumberOfFilledRows equals VisibleRows, which UpdateFilledRows
                // uses as its loop bound.
                myNumberOfFilledRows = VisibleRows;
            }
            // Every remaining row is rewritten because records may have been added, removed or
            // refiltered under it.
            UpdateFilledRows();
            myIgnoreScrollBar = false;
        }

        // PRIVATE METHODS TO HANDLE EVENTS FROM DATABASE MANAGER
        private void OnRecordCountChanged(Object sender, EventArgs e)
        {
            // Every change to the number of listed records goes through the full rebuild. The
            // filter and eye handlers also call this directly with null arguments after changing
            // flags.
            UpdateAll();
        }

        private void OnSortingChanged(Object sender, EventArgs e)
        {
            // The rows keep their controls but now show other records, so all are rewritten.
            // Clearing myFocusRecord then makes the unchanged focus row report its new record to
            // the edit part.
            UpdateFilledRows();
            myFocusRecord = -1;
            UpdateFocusRow(myFocusRow);
        }

        private void OnDataChanged(object sender, SpordiaDBManager.SpordiaDataChangedEventArgs e_in)
        {
            // Index -1 means all records may have changed. Every row is redrawn and the focus
            // record is re-read.
            if (e_in.Index == -1)
            {
                UpdateFilledRows();
                myFocusRecord = -1;
                UpdateFocusRow(myFocusRow);
                return;
            }
            // A single changed record: Index is a Records position, converted to a row of the
            // current page. UpdateFilledRow ignores rows that are not on the page.
            int VisibleIndex = GetNotFilteredIndex(e_in.Index) - myFirstVisibleRecord;
            UpdateFilledRow(VisibleIndex);
            // Edited data may no longer match the active order, so the sort arrows are cleared and
            // the sort state is reset to none.
            myCurrentSorting = 0;
            for (int i = 0; i < 6; i++)
            {
                mySortingUpImages[i].Visibility = Visibility.Hidden;
                mySortingDownImages[i].Visibility = Visibility.Hidden;
            }
        }

        private void OnFilterChanged(object sender, SpordiaDBManager.SpordiaDataChangedEventArgs e_in)
        {
            // Events with Index -10 or -100 are ignored here and leave the display unchanged.
            if (e_in.Index == -10 || e_in.Index == -100) return;
            // Recounted from Records rather than adjusted, so a single event or a bulk event both
            // leave an exact count.
            int NumberOfFilteredRecords = 0;
            foreach (SpordiaDBManager.SpordiaRecord Iterator in myDBManager.Records)
            {
                if (Iterator.Filtered) NumberOfFilteredRecords++;
            }
            // The broom only changes state when the filtered count crosses zero.
            if (myNumberOfFilteredRecords == 0 && NumberOfFilteredRecords > 0) myBroomFilterHandler.Enabled = true;
            else if (myNumberOfFilteredRecords > 0 && NumberOfFilteredRecords == 0) myBroomFilterHandler.Enabled = false;
            // Plus and minus are only re-evaluated while something is selected.
            if (myNumberOfSelectedRecords > 0)
            {
                Boolean SelectedNotFiltered = false;
                Boolean SelectedFiltered = false;
                foreach (SpordiaDBManager.SpordiaRecord Iterator in myDBManager.Records)
                {
                    if (Iterator.Selected)
                    {
                        if (Iterator.Filtered) SelectedFiltered = true;
                        else SelectedNotFiltered = true;
                    }
                }
                if (SelectedFiltered) myMinusFilterHandler.Enabled = true;
                else myMinusFilterHandler.Enabled = false;
                if (SelectedNotFiltered) myPlusFilterHandler.Enabled = true;
                else myPlusFilterHandler.Enabled = false;
            }
            // The cached count must be updated before GetNotFilteredIndex below, whose shortcut
            // reads it.
            myNumberOfFilteredRecords = NumberOfFilteredRecords;
            myNumberOfFilteredRecordsText.Text = myNumberOfFilteredRecords.ToString(CultureInfo.InvariantCulture);
            // Index -1 means many records may have changed their filter state, so all filled rows
            // are rewritten; otherwise only the row showing that record is.
            if (e_in.Index == -1)
            {
                UpdateFilledRows();
                return;
            }
            int VisibleIndex = GetNotFilteredIndex(e_in.Index) - myFirstVisibleRecord;
            UpdateFilledRow(VisibleIndex);
        }

        private void OnSelectionChanged(object sender, SpordiaDBManager.SpordiaDataChangedEventArgs e_in)
        {
            // Events with Index -10 or -100 are ignored here and leave the display unchanged.
            if (e_in.Index == -10 || e_in.Index == -100) return;
            // Counted from Records every time, so the cached count cannot drift when events are
            // suppressed and fired once afterwards.
            int NumberOfSelectedRecords = 0;
            Boolean SelectedNotFiltered = false;
            Boolean SelectedFiltered = false;
            foreach (SpordiaDBManager.SpordiaRecord Iterator in myDBManager.Records)
            {
                if (Iterator.Selected)
                {
                    NumberOfSelectedRecords++;
                    if (Iterator.Filtered) SelectedFiltered = true;
                    else SelectedNotFiltered = true;
                }
            }
            // Button and focus-fill changes happen only when the selected count crosses zero.
            if (myNumberOfSelectedRecords == 0 && NumberOfSelectedRecords > 0)
            {
                myBroomSelectionHandler.Enabled = true;
                foreach (Rectangle Iterator in myFocusRectangles) Iterator.Fill = null;
            }
            else if (myNumberOfSelectedRecords > 0 && NumberOfSelectedRecords == 0)
            {
                myBroomSelectionHandler.Enabled = false;
                foreach (Rectangle Iterator in myFocusRectangles) Iterator.Fill = new SolidColorBrush(Color.FromArgb(150, 255, 200, 255));
            }
            // Unlike the broom and the focus fill, plus and minus are re-evaluated on every event,
            // since the mix of filtered and unfiltered selected records can change without the
            // count crossing zero.
            if (SelectedFiltered) myMinusFilterHandler.Enabled = true;
            else myMinusFilterHandler.Enabled = false;
            if (SelectedNotFiltered) myPlusFilterHandler.Enabled = true;
            else myPlusFilterHandler.Enabled = false;
            myNumberOfSelectedRecords = NumberOfSelectedRecords;
            myNumberOfSelectedRecordsText.Text = myNumberOfSelectedRecords.ToString(CultureInfo.InvariantCulture);
            // Index -1 comes from bulk changes such as FireSelectionChanged after a loop; every
            // filled row then shows its new selection state.
            if (e_in.Index == -1)
            {
                UpdateFilledRows();
                return;
            }
            int VisibleIndex = GetNotFilteredIndex(e_in.Index) - myFirstVisibleRecord;
            UpdateFilledRow(VisibleIndex);
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            myLanguage = myConfigManager.Language;
            // GetLocalizedPngImageSource reads myLanguage, so it has to be updated first. Each
            // header gets new enabled and pressed images, and the visible icon is reset to the
            // enabled one.
            myDateHandler.FriendEnabledSource = GetLocalizedPngImageSource("SpordiaMainModulDateEnabled");
            myDateHandler.FriendPressedSource = GetLocalizedPngImageSource("SpordiaMainModulDatePressed");
            myDateHandler.FriendButtonImage.Source = myDateHandler.FriendEnabledSource;
            myNameHandler.FriendEnabledSource = GetLocalizedPngImageSource("SpordiaMainModulNameEnabled");
            myNameHandler.FriendPressedSource = GetLocalizedPngImageSource("SpordiaMainModulNamePressed");
            myNameHandler.FriendButtonImage.Source = myNameHandler.FriendEnabledSource;
            myDistanceHandler.FriendEnabledSource = GetLocalizedPngImageSource("SpordiaMainModulDistanceEnabled");
            myDistanceHandler.FriendPressedSource = GetLocalizedPngImageSource("SpordiaMainModulDistancePressed");
            myDistanceHandler.FriendButtonImage.Source = myDistanceHandler.FriendEnabledSource;
            myTimeHandler.FriendEnabledSource = GetLocalizedPngImageSource("SpordiaMainModulTimeEnabled");
            myTimeHandler.FriendPressedSource = GetLocalizedPngImageSource("SpordiaMainModulTimePressed");
            myTimeHandler.FriendButtonImage.Source = myTimeHandler.FriendEnabledSource;
            mySpeedHandler.FriendEnabledSource = GetLocalizedPngImageSource("SpordiaMainModulSpeedEnabled");
            mySpeedHandler.FriendPressedSource = GetLocalizedPngImageSource("SpordiaMainModulSpeedPressed");
            mySpeedHandler.FriendButtonImage.Source = mySpeedHandler.FriendEnabledSource;
            // Bottom panel tooltips and captions are looked up again in the new language.
            SpordiaLocalizationManager LocalizationManager = SpordiaLocalizationManager.Instance;
            myAddHandler.ToolTipString = LocalizationManager.GetLocalizedString("ADD_TOOL_TIP");
            myDeleteHandler.ToolTipString = LocalizationManager.GetLocalizedString("DELETE_TOOL_TIP");
            myConfigHandler.ToolTipString = LocalizationManager.GetLocalizedString("CONFIG_TOOL_TIP");
            myBroomSelectionHandler.ToolTipString = LocalizationManager.GetLocalizedString("BROOM_SELECTION_TOOL_TIP");
            myBroomFilterHandler.ToolTipString = LocalizationManager.GetLocalizedString("BROOM_FILTER_TOOL_TIP");
            myPlusFilterHandler.ToolTipString = LocalizationManager.GetLocalizedString("PLUS_FILTER_TOOL_TIP");
            myMinusFilterHandler.ToolTipString = LocalizationManager.GetLocalizedString("MINUS_FILTER_TOOL_TIP");
            myEyeFilterHandler.ToolTipString = LocalizationManager.GetLocalizedString("EYE_FILTER_TOOL_TIP");
            myTrainingText.Text = LocalizationManager.GetLocalizedString("TRAINING");
            mySelectionText.Text = LocalizationManager.GetLocalizedString("SELECTION");
            myFilterText.Text = LocalizationManager.GetLocalizedString("FILTER");
            // Each language change builds a new culture, so the Slovak month names are applied
            // again to the new object.
            switch (myLanguage)
            {
                case 0:
                    myCultureInfo = new CultureInfo("en-US", false);
                    break;
                case 1:
                    myCultureInfo = new CultureInfo("en-GB", false);
                    break;
                case 2:
                    myCultureInfo = new CultureInfo("sk-SK", false);
                    myCultureInfo.DateTimeFormat.AbbreviatedMonthNames = mySlovakAbbreviatedMonthNames;
                    break;
                default:
                    myCultureInfo = new CultureInfo("en-US", false);
                    break;
            }
            // Only dates depend on the culture; the other columns use invariant formatting and are
            // left as they are.
            for (int i = 0; i < myNumberOfFilledRows; i++)
            {
                SpordiaDBManager.SpordiaRecord RealRecord = GetNotFilteredRecord(myFirstVisibleRecord + i);
                // The culture is only used when the format contains month names ("MMM"); all other
                // formats use the invariant culture.
                if (RealRecord.TrainingDate.Ticks == 0) myVisibleDates[i].Text = "?";
                else if (myDateFormat.Contains("MMM")) myVisibleDates[i].Text = RealRecord.TrainingDate.ToString(myDateFormat, myCultureInfo);
                else myVisibleDates[i].Text = RealRecord.TrainingDate.ToString(myDateFormat, CultureInfo.InvariantCulture);
            }
            // The edit part is notified after the list has been redrawn.
            myEditPart.OnLanguageChanged(myLanguage);
        }

        private int GetRealIndex(int index_in)
        {
            // Converts a list position into a Records index, skipping filtered records while they
            // are hidden. Returns -1 when the position is past the last non-filtered record.
            // Example: with Records 0 and 2 filtered, position 1 gives index 3.
            if (myNumberOfFilteredRecords == 0 || myFilteredVisibilityFlag) return index_in;
            // The counter starts at -1 so that the first unfiltered record becomes position 0.
            int NotFilteredCounter = -1;
            for (int i = 0; i < myDBManager.Records.Count; i++)
            {
                if (myDBManager.Records[i].Filtered) continue;
                NotFilteredCounter++;
                if (index_in == NotFilteredCounter) return i;
            }
            return -1;
        }

        private int GetNotFilteredIndex(int index_in)
        {
            // Converts a Records index into a list position counting only non-filtered records. A
            // filtered record maps to the nearest non-filtered record before it, and to -1 if
            // none. Example: with Records 0 and 2 filtered, index 3 gives 1, index 2 gives 0 and
            // index 0 gives -1. The shortcut depends on myNumberOfFilteredRecords already holding
            // the current count.
            if (myNumberOfFilteredRecords == 0 || myFilteredVisibilityFlag) return index_in;
            int NotFilteredCounter = -1;
            // The loop reads Records up to and including index_in, so index_in must be a valid
            // Records index.
            for (int i = 0; i <= index_in; i++)
            {
                if (myDBManager.Records[i].Filtered) continue;
                NotFilteredCounter++;
            }
            // A result below myFirstVisibleRecord gives a negative row in the callers, which
            // UpdateFilledRow skips.
            return NotFilteredCounter;
        }

        private SpordiaDBManager.SpordiaRecord GetNotFilteredRecord(int index_in)
        {
            // Same mapping as GetRealIndex, but it returns the record itself, or null when the
            // position is past the last non-filtered record.
            if (myNumberOfFilteredRecords == 0 || myFilteredVisibilityFlag) return myDBManager.Records[index_in];
            // The scan walks Records from the start on every call, so each lookup costs up to one
            // pass over Records.
            int NotFilteredCounter = -1;
            for (int i = 0; i < myDBManager.Records.Count; i++)
            {
                if (myDBManager.Records[i].Filtered) continue;
                NotFilteredCounter++;
                if (index_in == NotFilteredCounter) return myDBManager.Records[i];
            }
            return null;
        }

        private void OnDistanceUnitChanged(object sender, EventArgs e)
        {
            myDistanceUnit = myConfigManager.DistanceUnit;
            // Only the length and speed texts of the filled rows depend on the unit and are
            // rewritten here.
            for (int i = 0; i < myNumberOfFilledRows; i++)
            {
                // Each row i shows list position myFirstVisibleRecord + i, the same mapping
                // FillRow used.
                SpordiaDBManager.SpordiaRecord RealRecord = GetNotFilteredRecord(myFirstVisibleRecord + i);
                // TrainingLength is in metres: 1000 per km, 1609.344 per mile. Example: 25000
                // gives "25.00 km" or "15.53 mi". A negative length is shown as "?".
                double Result = RealRecord.TrainingLength;
                if (Result >= 0.0)
                {
                    Double ConversionFactor = 1.0;
                    String SuffixString = "";
                    // Distance unit 0 means kilometres; any other value means miles.
                    if (myDistanceUnit == 0)
                    {
                        ConversionFactor = 1000.0;
                        SuffixString = " km";
                    }
                    else
                    {
                        ConversionFactor = 1609.344;
                        SuffixString = " mi";
                    }
                    myVisibleLengths[i].Text = (Result / ConversionFactor).ToString("0.00", CultureInfo.InvariantCulture) + SuffixString;
                }
                else
                {
                    if (myDistanceUnit == 0) myVisibleLengths[i].Text = "? km";
                    else myVisibleLengths[i].Text = "? mi";
                }
                Double RecordLength = RealRecord.TrainingLength;
                Double RecordTime = RealRecord.TrainingTime.TotalHours;
                // Speed needs a known length and a time above zero, which also prevents division
                // by zero. Example: 25000 m in 1.25 h gives "20.00 km/h" or "12.43 mph".
                if (RecordLength >= 0.0 && RecordTime > 0.0)
                {
                    Double ConversionFactor = 1.0;
                    String SuffixString = "";
                    if (myDistanceUnit == 0)
                    {
                        ConversionFactor = 1000.0 * RecordTime;
                        SuffixString = " km/h";
                    }
                    else
                    {
                        ConversionFactor = 1609.344 * RecordTime;
                        SuffixString = " mph";
                    }
                    myVisibleSpeeds[i].Text = (RecordLength / ConversionFactor).ToString("0.00", CultureInfo.InvariantCulture) + SuffixString;
                }
                else
                {
                    if (myDistanceUnit == 0) myVisibleSpeeds[i].Text = "? km/h";
                    else myVisibleSpeeds[i].Text = "? mph";
                }
            }
            // The edit part is told only after the list has been redrawn.
            myEditPart.OnDistanceUnitChanged(myDistanceUnit);
        }

        private void OnDateFormatChanged(object sender, EventArgs e)
        {
            myDateFormat = myConfigManager.DateFormat;
            // Every filled row date is rewritten; a zero date stays "?".
            for (int i = 0; i < myNumberOfFilledRows; i++)
            {
                SpordiaDBManager.SpordiaRecord RealRecord = GetNotFilteredRecord(myFirstVisibleRecord + i);
                if (RealRecord.TrainingDate.Ticks == 0) myVisibleDates[i].Text = "?";
                else if (myDateFormat.Contains("MMM")) myVisibleDates[i].Text = RealRecord.TrainingDate.ToString(myDateFormat, myCultureInfo);
                else myVisibleDates[i].Text = RealRecord.TrainingDate.ToString(myDateFormat, CultureInfo.InvariantCulture);
            }
            // Called after the list is redrawn, in the same order as the other configuration
            // handlers.
            myEditPart.OnDateFormatChanged(myDateFormat);
        }

        /// <summary>
        /// The list has no temperature column, so the value is only passed to the edit part.
        /// </summary>
        void OnTemperatureUnitChanged(object sender, EventArgs e)
        {
            // No cell in the list depends on temperature, so nothing else is redrawn.
            myTemperatureUnit = myConfigManager.TemperatureUnit;
            myEditPart.OnTemperatureUnitChanged(myTemperatureUnit);
        }

        private void OnGoingDown(object sender, EventArgs e)
        {
            // Values are saved as invariant-culture strings so that the Convert calls that read
            // them back parse the same text whatever the user's number format.
            Dictionary<string, string> PluginConfig = myConfigManager.PluginConfig;
            // Data columns sit at even indices 0 to 12, and odd indices are the splitter gaps.
            // Widths are stored as star weights and read back as star widths in InitTopGridPart.
            var w0 = myListGrid.ColumnDefinitions[0].Width.Value;
            var w1 = myListGrid.ColumnDefinitions[2].Width.Value;
            var w2 = myListGrid.ColumnDefinitions[4].Width.Value;
            var w3 = myListGrid.ColumnDefinitions[6].Width.Value;
            var w4 = myListGrid.ColumnDefinitions[8].Width.Value;
            var w5 = myListGrid.ColumnDefinitions[10].Width.Value;
            var w6 = myListGrid.ColumnDefinitions[12].Width.Value;

            // Each key is replaced when present and added otherwise; a star width is saved as its
            // weight, for example 50 for the default name column.
            if (PluginConfig.ContainsKey("MainPluginNumberStarWidth")) PluginConfig["MainPluginNumberStarWidth"] = w0.ToString(CultureInfo.InvariantCulture);
            else PluginConfig.Add("MainPluginNumberStarWidth", w0.ToString(CultureInfo.InvariantCulture));
            if (PluginConfig.ContainsKey("MainPluginTypeStarWidth")) PluginConfig["MainPluginTypeStarWidth"] = w1.ToString(CultureInfo.InvariantCulture);
            else PluginConfig.Add("MainPluginTypeStarWidth", w1.ToString(CultureInfo.InvariantCulture));
            if (PluginConfig.ContainsKey("MainPluginDateStarWidth")) PluginConfig["MainPluginDateStarWidth"] = w2.ToString(CultureInfo.InvariantCulture);
            else PluginConfig.Add("MainPluginDateStarWidth", w2.ToString(CultureInfo.InvariantCulture));
            if (PluginConfig.ContainsKey("MainPluginNameStarWidth")) PluginConfig["MainPluginNameStarWidth"] = w3.ToString(CultureInfo.InvariantCulture);
            else PluginConfig.Add("MainPluginNameStarWidth", w3.ToString(CultureInfo.InvariantCulture));
            if (PluginConfig.ContainsKey("MainPluginDistanceStarWidth")) PluginConfig["MainPluginDistanceStarWidth"] = w4.ToString(CultureInfo.InvariantCulture);
            else PluginConfig.Add("MainPluginDistanceStarWidth", w4.ToString(CultureInfo.InvariantCulture));
            if (PluginConfig.ContainsKey("MainPluginTimeStarWidth")) PluginConfig["MainPluginTimeStarWidth"] = w5.ToString(CultureInfo.InvariantCulture);
            else PluginConfig.Add("MainPluginTimeStarWidth", w5.ToString(CultureInfo.InvariantCulture));
            if (PluginConfig.ContainsKey("MainPluginSpeedStarWidth")) PluginConfig["MainPluginSpeedStarWidth"] = w6.ToString(CultureInfo.InvariantCulture);
            else PluginConfig.Add("MainPluginSpeedStarWidth", w6.ToString(CultureInfo.InvariantCulture));

            // Row 2 is the bottom panel; its height is read back as a pixel height in the
            // constructor.
            var h = RowDefinitions[2].Height.Value;
            // The pixel height is saved whatever the splitter has made it; the constructor reads
            // it back without checking its range.
            if (PluginConfig.ContainsKey("MainPluginBottomHeight")) PluginConfig["MainPluginBottomHeight"] = h.ToString(CultureInfo.InvariantCulture);
            else PluginConfig.Add("MainPluginBottomHeight", h.ToString(CultureInfo.InvariantCulture));

            // Boolean.ToString gives True or False, which Convert.ToBoolean in InitBottomGridPart
            // parses back.
            if (PluginConfig.ContainsKey("MainPluginFilteredVisibility")) PluginConfig["MainPluginFilteredVisibility"] = myFilteredVisibilityFlag.ToString(CultureInfo.InvariantCulture);
            else PluginConfig.Add("MainPluginFilteredVisibility", myFilteredVisibilityFlag.ToString(CultureInfo.InvariantCulture));
        }

        private void InitBottomGridPart()
        {
            // Builds row 2 of this grid: a white-to-black vertical gradient behind three columns,
            // with the buttons in the first two and the edit part in the third.
            myBottomGrid = new Grid();
            myBottomGrid.Width = double.NaN;
            myBottomGrid.Height = double.NaN;
            LinearGradientBrush BottomBrush = new LinearGradientBrush();
            BottomBrush.StartPoint = new Point(0.5, 0.0);
            BottomBrush.EndPoint = new Point(0.5, 1.0);
            BottomBrush.GradientStops.Add(new GradientStop(Color.FromRgb(255, 255, 255), 0.0));
            BottomBrush.GradientStops.Add(new GradientStop(Color.FromRgb(0, 0, 0), 1.0));
            myBottomGrid.Background = BottomBrush;
            myBottomGrid.ShowGridLines = false;
            SetRow(myBottomGrid, 2);
            SetColumn(myBottomGrid, 0);
            InternalChildren.Add(myBottomGrid);
            // column definitions
            ColumnDefinition Column = new ColumnDefinition();
            Column.Width = new GridLength(90, GridUnitType.Pixel);
            myBottomGrid.ColumnDefinitions.Add(Column);
            Column = new ColumnDefinition();
            Column.Width = new GridLength(110, GridUnitType.Pixel);
            myBottomGrid.ColumnDefinitions.Add(Column);
            Column = new ColumnDefinition();
            Column.Width = new GridLength(1, GridUnitType.Star);
            myBottomGrid.ColumnDefinitions.Add(Column);
            // logo / config grid
            Canvas LeftCanvas = new Canvas();
            LeftCanvas.ClipToBounds = true;
            LeftCanvas.Background = new SolidColorBrush(Color.FromRgb(47, 55, 68));
            LeftCanvas.Margin = new Thickness(3.0, 2.0, 0.0, 3.0);
            SetRow(LeftCanvas, 0);
            SetColumn(LeftCanvas, 0);
            myBottomGrid.Children.Add(LeftCanvas);
            // The localization manager is read once here for every tooltip and caption in the
            // bottom panel.
            SpordiaLocalizationManager LocalizationManager = SpordiaLocalizationManager.Instance;
            // add button
            var Icon = new Image { Width = 38, Height = 38 };
            Canvas.SetTop(Icon, 33);
            Canvas.SetLeft(Icon, 10);
            LeftCanvas.Children.Add(Icon);
            // A transparent Path over each icon is the hit area given to the button handler. A
            // Transparent fill receives mouse hits, while a null fill would not.
            var Area = new Path()
            {
                Stroke = null,
                Fill = Brushes.Transparent,
                Data = new RectangleGeometry(new Rect(0, 0, 38, 38))
            };
            Canvas.SetTop(Area, 33);
            Canvas.SetLeft(Area, 10);
            LeftCanvas.Children.Add(Area);
            // The handler receives the icon, enabled, pressed, over and disabled sources, the hit
            // area and a user value. In this file the user value is only read by OnSortingClicked,
            // so the bottom buttons pass 0.
            myAddHandler = new FenviNix.SelnodexButtonHandler(Icon,
                                                 PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulAddEnabled.png")),
                                                 PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulAddPressed.png")),
                                                 PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulAddOver.png")),
                                                 PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulAddDisabled.png")),
                                                 Area, 0.0);
            myAddHandler.Clicked += OnAddClicked;
            // The starting image is assigned explicitly after the handler is built.
            Icon.Source = myAddHandler.EnabledSource;
            myAddHandler.ToolTipString = LocalizationManager.GetLocalizedString("ADD_TOOL_TIP");
            // delete button
            Icon = new Image { Width = 23, Height = 23 };
            Canvas.SetTop(Icon, 28);
            Canvas.SetLeft(Icon, 55);
            LeftCanvas.Children.Add(Icon);
            Area = new Path()
            {
                Stroke = null,
                Fill = Brushes.Transparent,
                Data = new RectangleGeometry(new Rect(0, 0, 23, 23))
            };
            Canvas.SetTop(Area, 28);
            Canvas.SetLeft(Area, 55);
            LeftCanvas.Children.Add(Area);
            // Delete uses the same layout as add at 23 by 23 px; it is disabled at the end of this
            // method and enabled by UpdateFocusRow.
            myDeleteHandler = new FenviNix.SelnodexButtonHandler(Icon,
                                                 PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulDeleteEnabled.png")),
                                                 PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulDeletePressed.png")),
                                                 PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulDeleteOver.png")),
                                                 PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulDeleteDisabled.png")),
                                                 Area, 0.0);
            myDeleteHandler.Clicked += OnDeleteClicked;
            Icon.Source = myDeleteHandler.EnabledSource;
            myDeleteHandler.ToolTipString = LocalizationManager.GetLocalizedString("DELETE_TOOL_TIP");
            // configuration button
            Icon = new Image { Width = 23, Height = 23 };
            Canvas.SetTop(Icon, 53);
            Canvas.SetLeft(Icon, 55);
            LeftCanvas.Children.Add(Icon);
            Area = new Path()
            {
                Stroke = null,
                Fill = Brushes.Transparent,
                Data = new RectangleGeometry(new Rect(0, 0, 23, 23))
            };
            Canvas.SetTop(Area, 53);
            Canvas.SetLeft(Area, 55);
            LeftCanvas.Children.Add(Area);
            // No disabled image: this button is never disabled.
            myConfigHandler = new FenviNix.SelnodexButtonHandler(Icon,
                                                 PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulConfigEnabled.png")),
                                                 PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulConfigPressed.png")),
                                                 PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulConfigOver.png")),
                                                 null,
                                                 Area, 0.0);
            // Opens the dialog that edits the edit part configuration.
            myConfigHandler.Clicked += OnConfigClicked;
            Icon.Source = myConfigHandler.EnabledSource;
            myConfigHandler.ToolTipString = LocalizationManager.GetLocalizedString("CONFIG_TOOL_TIP");
            // tree title texts
            myTrainingText = new TextBlock();
            // Captions share the 12 pt white style and sit 8 px from the left edge of their
            // canvas.
            Canvas.SetTop(myTrainingText, 5.0);
            Canvas.SetLeft(myTrainingText, 8.0);
            LeftCanvas.Children.Add(myTrainingText);
            myTrainingText.Foreground = Brushes.White;
            myTrainingText.FontSize = 12;
            myTrainingText.Text = LocalizationManager.GetLocalizedString("TRAINING");
            // middle grid
            Grid MiddleGrid = new Grid();
            // The middle column splits into a 50 px selection part on top and a filter part that
            // takes the rest.
            MiddleGrid.Width = double.NaN;
            MiddleGrid.Height = double.NaN;
            MiddleGrid.ShowGridLines = false;
            MiddleGrid.ClipToBounds = true;
            MiddleGrid.Margin = new Thickness(1.0, 2.0, 2.0, 3.0);
            SetRow(MiddleGrid, 0);
            SetColumn(MiddleGrid, 1);
            myBottomGrid.Children.Add(MiddleGrid);
            // middle grid row definitions
            RowDefinition MiddleRow = new RowDefinition();
            // The selection part has a fixed height, so resizing the bottom row changes only the
            // filter part.
            MiddleRow.Height = new GridLength(50, GridUnitType.Pixel);
            MiddleGrid.RowDefinitions.Add(MiddleRow);
            MiddleRow = new RowDefinition();
            MiddleRow.Height = new GridLength(1, GridUnitType.Star);
            MiddleGrid.RowDefinitions.Add(MiddleRow);
            // selection part
            Canvas TopMidCanvas = new Canvas();
            // The same dark colour as the other panels; the 1 px margins between the panels let
            // the gradient behind them show as thin lines.
            TopMidCanvas.Background = new SolidColorBrush(Color.FromRgb(47, 55, 68));
            SetRow(TopMidCanvas, 0);
            SetColumn(TopMidCanvas, 0);
            MiddleGrid.Children.Add(TopMidCanvas);
            // broom icon
            Icon = new Image() { Width = 22, Height = 22 };
            // Both broom icons use the same 22 px position inside their own canvas.
            Canvas.SetTop(Icon, 22);
            Canvas.SetLeft(Icon, 8);
            TopMidCanvas.Children.Add(Icon);
            Area = new Path()
            {
                Stroke = null,
                Fill = Brushes.Transparent,
                Data = new RectangleGeometry(new Rect(0, 0, 22, 22))
            };
            Canvas.SetTop(Area, 22);
            Canvas.SetLeft(Area, 8);
            TopMidCanvas.Children.Add(Area);
            // The selection broom uses the same four images as the filter broom below.
            myBroomSelectionHandler = new FenviNix.SelnodexButtonHandler(Icon,
                                                         PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulBroomEnabled.png")),
                                                         PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulBroomPressed.png")),
                                                         PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulBroomOver.png")),
                                                         PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulBroomDisabled.png")),
                                                         Area, 0.0);
            // OnBroomSelectionClicked returns at once when nothing is selected, so a click on the
            // disabled image changes nothing.
            myBroomSelectionHandler.Clicked += OnBroomSelectionClicked;
            myBroomSelectionHandler.ToolTipString = LocalizationManager.GetLocalizedString("BROOM_SELECTION_TOOL_TIP");
            // Starts disabled; nothing is selected yet.
            myBroomSelectionHandler.Enabled = false;
            Icon.Source = myBroomSelectionHandler.DisabledSource;
            // selection text
            mySelectionText = new TextBlock();
            // Count text at 80 px sits on the same line as the caption.
            Canvas.SetTop(mySelectionText, 5.0);
            Canvas.SetLeft(mySelectionText, 8.0);
            TopMidCanvas.Children.Add(mySelectionText);
            mySelectionText.Foreground = Brushes.White;
            mySelectionText.FontSize = 12;
            mySelectionText.Text = LocalizationManager.GetLocalizedString("SELECTION");
            // number of selected records
            myNumberOfSelectedRecordsText = new TextBlock();
            // Shows the count next to the selection caption; UpdateAll and OnSelectionChanged
            // rewrite it.
            Canvas.SetTop(myNumberOfSelectedRecordsText, 5.0);
            Canvas.SetLeft(myNumberOfSelectedRecordsText, 80.0);
            TopMidCanvas.Children.Add(myNumberOfSelectedRecordsText);
            myNumberOfSelectedRecordsText.Foreground = Brushes.White;
            myNumberOfSelectedRecordsText.FontSize = 12;
            // Starts at the field's initial value of 0; the real count arrives with the first
            // selection event or UpdateAll.
            myNumberOfSelectedRecordsText.Text = myNumberOfSelectedRecords.ToString(CultureInfo.InvariantCulture);
            // filter part
            Canvas BottomMidCanvas = new Canvas();
            // The 1 px top margin separates the filter part from the selection part above.
            BottomMidCanvas.Background = new SolidColorBrush(Color.FromRgb(47, 55, 68));
            BottomMidCanvas.Margin = new Thickness(0.0, 1.0, 0.0, 0.0);
            SetRow(BottomMidCanvas, 1);
            SetColumn(BottomMidCanvas, 0);
            MiddleGrid.Children.Add(BottomMidCanvas);
            // broom icon
            Icon = new Image() { Width = 22, Height = 22 };
            Canvas.SetTop(Icon, 22);
            Canvas.SetLeft(Icon, 8);
            BottomMidCanvas.Children.Add(Icon);
            Area = new Path()
            {
                Stroke = null,
                Fill = Brushes.Transparent,
                Data = new RectangleGeometry(new Rect(0, 0, 22, 22))
            };
            Canvas.SetTop(Area, 22);
            Canvas.SetLeft(Area, 8);
            BottomMidCanvas.Children.Add(Area);
            myBroomFilterHandler = new FenviNix.SelnodexButtonHandler(Icon,
                                                         PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulBroomEnabled.png")),
                                                         PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulBroomPressed.png")),
                                                         PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulBroomOver.png")),
                                                         PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulBroomDisabled.png")),
                                                         Area, 0.0);
            // The filter broom starts with its enabled image; it is disabled further down once the
            // filtered records are counted and none are found.
            myBroomFilterHandler.Clicked += OnBroomFilterClicked;
            Icon.Source = myBroomFilterHandler.EnabledSource;
            myBroomFilterHandler.ToolTipString = LocalizationManager.GetLocalizedString("BROOM_FILTER_TOOL_TIP");
            // plus icon
            Icon = new Image() { Width = 17, Height = 15 };
            Canvas.SetTop(Icon, 26);
            Canvas.SetLeft(Icon, 35.0);
            BottomMidCanvas.Children.Add(Icon);
            Area = new Path()
            {
                Stroke = null,
                Fill = Brushes.Transparent,
                Data = new RectangleGeometry(new Rect(0, 0, 17, 15))
            };
            Canvas.SetTop(Area, 26);
            Canvas.SetLeft(Area, 35.0);
            BottomMidCanvas.Children.Add(Area);
            // Plus and minus have no over image, so they pass null for it.
            myPlusFilterHandler = new FenviNix.SelnodexButtonHandler(Icon,
                                                         PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulPlusEnabled.png")),
                                                         PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulPlusPressed.png")),
                                                         null,
                                                         PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulPlusDisabled.png")),
                                                         Area, 0.0);
            myPlusFilterHandler.Clicked += OnPlusFilterClicked;
            myPlusFilterHandler.ToolTipString = LocalizationManager.GetLocalizedString("PLUS_FILTER_TOOL_TIP");
            // Plus and minus start disabled; UpdateAll, OnSelectionChanged and OnFilterChanged
            // enable them once the selection contains unfiltered or filtered records.
            myPlusFilterHandler.Enabled = false;
            Icon.Source = myPlusFilterHandler.DisabledSource;
            // minus icon
            Icon = new Image() { Width = 17, Height = 15 };
            Canvas.SetTop(Icon, 26);
            Canvas.SetLeft(Icon, 55.0);
            BottomMidCanvas.Children.Add(Icon);
            Area = new Path()
            {
                Stroke = null,
                Fill = Brushes.Transparent,
                Data = new RectangleGeometry(new Rect(0, 0, 17, 15))
            };
            Canvas.SetTop(Area, 26);
            Canvas.SetLeft(Area, 55.0);
            BottomMidCanvas.Children.Add(Area);
            myMinusFilterHandler = new FenviNix.SelnodexButtonHandler(Icon,
                                                          PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulMinusEnabled.png")),
                                                          PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulMinusPressed.png")),
                                                          null,
                                                          PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulMinusDisabled.png")),
                                                          Area, 0.0);
            myMinusFilterHandler.Clicked += OnMinusFilterClicked;
            myMinusFilterHandler.ToolTipString = LocalizationManager.GetLocalizedString("MINUS_FILTER_TOOL_TIP");
            myMinusFilterHandler.Enabled = false;
            Icon.Source = myMinusFilterHandler.DisabledSource;
            // eye icon
            Icon = new Image() { Width = 22, Height = 15 };
            Canvas.SetTop(Icon, 26);
            Canvas.SetLeft(Icon, 78.0);
            BottomMidCanvas.Children.Add(Icon);
            Area = new Path()
            {
                Stroke = null,
                Fill = Brushes.Transparent,
                Data = new RectangleGeometry(new Rect(0, 0, 22, 15))
            };
            Canvas.SetTop(Area, 26);
            Canvas.SetLeft(Area, 78.0);
            BottomMidCanvas.Children.Add(Area);
            // The eye has no over and no disabled image. EnabledSource2 and PressedSource2 give it
            // a second pair of images, and ButtonState is set from myFilteredVisibilityFlag below.
            myEyeFilterHandler = new FenviNix.SelnodexButtonHandler(Icon,
                                                          PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEyeOpenEnabled.png")),
                                                          PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEyeOpenPressed.png")),
                                                          null,
                                                          null,
                                                          Area, 0.0);
            myEyeFilterHandler.EnabledSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEyeCloseEnabled.png"));
            myEyeFilterHandler.PressedSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEyeClosePressed.png"));
            myEyeFilterHandler.Clicked += OnEyeFilterClicked;
            myEyeFilterHandler.ToolTipString = LocalizationManager.GetLocalizedString("EYE_FILTER_TOOL_TIP");
            Icon.Source = myEyeFilterHandler.EnabledSource;
            // PluginConfig also supplies the saved bottom height and column widths.
            Dictionary<string, string> PluginConfig = myConfigManager.PluginConfig;
            // Read here, before the filtered records are counted, and written back in OnGoingDown.
            if (PluginConfig.ContainsKey("MainPluginFilteredVisibility")) myFilteredVisibilityFlag = Convert.ToBoolean(PluginConfig["MainPluginFilteredVisibility"], System.Globalization.CultureInfo.InvariantCulture);
            else myFilteredVisibilityFlag = false;
            // ON goes with myFilteredVisibilityFlag true and OFF with false; OnEyeFilterClicked
            // keeps both in step.
            if (myFilteredVisibilityFlag) myEyeFilterHandler.ButtonState = FenviNix.SpordiaButtonOnOffState.ON;
            else myEyeFilterHandler.ButtonState = FenviNix.SpordiaButtonOnOffState.OFF;
            // filter text
            myFilterText = new TextBlock();
            Canvas.SetTop(myFilterText, 5.0);
            Canvas.SetLeft(myFilterText, 8.0);
            BottomMidCanvas.Children.Add(myFilterText);
            myFilterText.Foreground = Brushes.White;
            myFilterText.FontSize = 12;
            myFilterText.Text = LocalizationManager.GetLocalizedString("FILTER");
            // number of filtered records
            myNumberOfFilteredRecordsText = new TextBlock();
            Canvas.SetTop(myNumberOfFilteredRecordsText, 5.0);
            Canvas.SetLeft(myNumberOfFilteredRecordsText, 80.0);
            BottomMidCanvas.Children.Add(myNumberOfFilteredRecordsText);
            myNumberOfFilteredRecordsText.Foreground = Brushes.White;
            myNumberOfFilteredRecordsText.FontSize = 12;
            // Counted once at start; later changes arrive through OnFilterChanged and UpdateAll.
            foreach (SpordiaDBManager.SpordiaRecord Iterator in myDBManager.Records) if (Iterator.Filtered) myNumberOfFilteredRecords++;
            // Disabling only when nothing is filtered pairs with the enabled image set above.
            if (myNumberOfFilteredRecords == 0) myBroomFilterHandler.Enabled = false;
            myNumberOfFilteredRecordsText.Text = myNumberOfFilteredRecords.ToString(CultureInfo.InvariantCulture);
            // edit detail grid
            WrapPanel RightDownWrapPanel = new WrapPanel();
            // Edit part controls flow left to right and wrap to new lines as the panel narrows;
            // ClipToBounds hides what does not fit.
            RightDownWrapPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
            RightDownWrapPanel.Background = new SolidColorBrush(Color.FromRgb(47, 55, 68));
            RightDownWrapPanel.Margin = new Thickness(1.0, 2.0, 3.0, 3.0);
            RightDownWrapPanel.ClipToBounds = true;
            SetRow(RightDownWrapPanel, 0);
            SetColumn(RightDownWrapPanel, 2);
            myBottomGrid.Children.Add(RightDownWrapPanel);
            // The edit part gets the wrap panel to fill, the configuration and the current
            // language, date format and units; delete is then disabled until UpdateFocusRow gives
            // a record the focus.
            myEditPart = new SpordiaMainPluginEditPart(RightDownWrapPanel, myEditPartConfig,
                                                              myLanguage, myDateFormat, myDistanceUnit, myTemperatureUnit);
            // finally disable delete button        
            myDeleteHandler.Enabled = false;
        }

        // PRIVATE METHODS TO PROCESS MOUSE CLICKS
        private void OnConfigClicked(Object sender, EventArgs e)
        {
            // A modal cover is shown over the main window and owns the dialog, and it is closed
            // once the dialog returns.
            Window mainWindow = Application.Current.MainWindow;
            FenviNix.SelnodexModalCover ModalCover = new FenviNix.SelnodexModalCover(mainWindow);
            ModalCover.Show();
            // The dialog edits a deep copy of the lists, so cancelling leaves the live
            // configuration untouched.
            Dictionary<string, List<string>> EditPartConfig = new Dictionary<string, List<string>>();
            // Each list is copied, so the dialog can change them without touching myEditPartConfig
            // unless the result is accepted.
            foreach (KeyValuePair<string, List<string>> Iterator in myEditPartConfig)
            {
                List<string> NewList = new List<string>(Iterator.Value);
                EditPartConfig.Add(Iterator.Key, NewList);
            }
            // The dialog receives the copy and hands back its edited lists through
            // ConfigurationData.
            SelnodexConfigDialog ConfigDialog = new SelnodexConfigDialog(EditPartConfig);
            // Left and Top of a maximized window hold its restored position, so the dialog is
            // centred from the screen origin instead.
            if (mainWindow.WindowState == WindowState.Maximized)
            {
                // Example: a maximized window 1920 wide and a dialog 600 wide give Left = 960 -
                // 300 = 660.
                ConfigDialog.Left = mainWindow.ActualWidth / 2.0 - ConfigDialog.Width / 2.0;
                ConfigDialog.Top = mainWindow.ActualHeight / 2.0 - ConfigDialog.Height / 2.0;
            }
            else
            {
                // For a normal window the centre is offset by the window's own position on screen.
                ConfigDialog.Left = mainWindow.Left + mainWindow.ActualWidth / 2.0 - ConfigDialog.Width / 2.0;
                ConfigDialog.Top = mainWindow.Top + mainWindow.ActualHeight / 2.0 - ConfigDialog.Height / 2.0;
            }
            // Owning the dialog with the cover keeps it above the cover while ShowDialog blocks.
            ConfigDialog.Owner = ModalCover;
            ConfigDialog.ShowDialog();
            // SimulatedDialogResult, not the value returned by ShowDialog, decides whether the
            // edit is applied.
            if (ConfigDialog.SimulatedDialogResult == true)
            {
                foreach (KeyValuePair<string, List<string>> Iterator in ConfigDialog.ConfigurationData)
                {
                    // Only keys that already exist are taken back from the dialog.
                    if (myEditPartConfig.ContainsKey(Iterator.Key))
                    {
                        // The dialog's list replaces the stored list for that key; keys the dialog
                        // adds are dropped.
                        myEditPartConfig[Iterator.Key] = Iterator.Value;
                    }
                }
                // The configuration is saved before the edit part rebuilds from it.
                myConfigManager.SaveMainPluginEditConfiguration();
                myEditPart.OnConfigChanged();
            }
            // The cover is closed only after the modal dialog has returned.
            ModalCover.Close();
        }

        private void OnDeleteClicked(Object sender, EventArgs e)
        {
            // Delete acts on the selection if there is one, otherwise on the focused record. With
            // neither, nothing happens.
            if (myNumberOfSelectedRecords == 0 && myFocusRecord == -1) return;
            // Same modal cover pattern as OnConfigClicked.
            Window mainWindow = Application.Current.MainWindow;
            FenviNix.SelnodexModalCover ModalCover = new FenviNix.SelnodexModalCover(mainWindow);
            ModalCover.Show();
            string QuestionString;
            SpordiaLocalizationManager LocalizationManager = SpordiaLocalizationManager.Instance;
            // Fewer than two selected, including zero when only the focused record is deleted,
            // uses the single-record question. Example: 5 selected fills "%" with 5.
            if (myNumberOfSelectedRecords < 2)
            {
                QuestionString = LocalizationManager.GetLocalizedString("DELETE_QUESTION_ONE");
            }
            else
            {
                QuestionString = LocalizationManager.GetLocalizedString("DELETE_QUESTION_MORE");
                // "%" in the localized text is replaced by the number of selected records.
                QuestionString = QuestionString.Replace("%", myNumberOfSelectedRecords.ToString(CultureInfo.InvariantCulture));
            }
            // The second argument is false here and true for the trial limit box in OnAddClicked.
            FenviNix.SelnodexQuestionBox QuestionBox = new FenviNix.SelnodexQuestionBox(QuestionString, false);
            // The question box is centred on the mouse pointer.
            QuestionBox.Left = PointToScreen(Mouse.GetPosition(this)).X - QuestionBox.Width / 2.0;
            QuestionBox.Top = PointToScreen(Mouse.GetPosition(this)).Y - QuestionBox.Height / 2.0;
            QuestionBox.Owner = ModalCover;
            QuestionBox.ShowDialog();
            // Nothing is deleted unless the question box reports a positive result.
            if (QuestionBox.SimulatedDialogResult == true)
            {
                // The selection takes priority over the focus. myFocusRecord holds the Records
                // index taken from GetRealIndex, not a list position.
                if (myNumberOfSelectedRecords != 0) myDBManager.DeleteSelectedRecords();
                else if (myFocusRecord != -1) myDBManager.DeleteRecord(myFocusRecord);
            }
            ModalCover.Close();
        }

        /// <summary>
        /// Adds a record dated today at Records position 0, taking its sport type from the most
        /// recent record.
        /// </summary>
        void OnAddClicked(object sender, EventArgs e)
        {
            if (myDBManager.Trial)
            {
                // In trial mode no record is added once 10 or more exist; a message box is shown
                // instead.
                if (myDBManager.Records.Count > 9)
                {
                    Window mainWindow = Application.Current.MainWindow;
                    FenviNix.SelnodexModalCover ModalCover = new FenviNix.SelnodexModalCover(mainWindow);
                    ModalCover.Show();
                    SpordiaLocalizationManager LocalizationManager = SpordiaLocalizationManager.Instance;
                    FenviNix.SelnodexQuestionBox ErrorBox = new FenviNix.SelnodexQuestionBox(
                                                                LocalizationManager.GetLocalizedString("TRIAL_LIMIT"), true);
                    ErrorBox.Left = PointToScreen(Mouse.GetPosition(this)).X - ErrorBox.Width / 2.0;
                    ErrorBox.Top = PointToScreen(Mouse.GetPosition(this)).Y - ErrorBox.Height / 2.0;
                    ErrorBox.Owner = ModalCover;
                    ErrorBox.ShowDialog();
                    ModalCover.Close();
                    return;
                }
            }
            // The new record is inserted at position 0, so the list is scrolled to the top with
            // the focus on the first row.
            if (myNumberOfFilledRows > 0)
            {
                // Only the first position and the focus row change here; UpdateFocusRow(0) then
                // reports the record at list position 0 to the edit part if it differs from the
                // current one.
                myFirstVisibleRecord = 0;
                UpdateFocusRow(0);
            }
            SpordiaDBManager.SpordiaRecord NewRecord = new SpordiaDBManager.SpordiaRecord();
            // Date is set before SameDayCheck receives the record.
            NewRecord.TrainingDate = System.DateTime.Today;
            myEditPart.SameDayCheck(NewRecord);
            FenviNix.SelnodexSportType NewRecordSportType = FenviNix.SelnodexSportType.RoadCycling;
            // The sport type is taken from the record with the latest TrainingDate. On equal dates
            // the earliest one in Records wins, because the comparison is strict. With no records,
            // or only dates of DateTime(0), RoadCycling is kept.
            DateTime LastTime = new DateTime(0L);
            foreach (SpordiaDBManager.SpordiaRecord Iterator in myDBManager.Records)
            {
                if (LastTime < Iterator.TrainingDate)
                {
                    LastTime = Iterator.TrainingDate;
                    NewRecordSportType = Iterator.SportType;
                }
            }
            NewRecord.SportType = NewRecordSportType;
            // Position 0 is a Records index, so the new record comes first in Records.
            myDBManager.InsertRecord(0, NewRecord);
            // A record inserted at the top breaks the active order, so the sort state and arrows
            // are reset.
            myCurrentSorting = 0;
            for (int i = 0; i < 6; i++)
            {
                mySortingUpImages[i].Visibility = Visibility.Hidden;
                mySortingDownImages[i].Visibility = Visibility.Hidden;
            }
        }

        void OnBroomSelectionClicked(object sender, EventArgs e)
        {
            // Without a selection there is nothing to clear and no event is fired.
            if (myNumberOfSelectedRecords == 0) return;
            // Per-record selection events are suppressed while the loop runs, and a single event
            // is fired afterwards.
            myDBManager.IgnoreSelectionChanged = true;
            // Selected is cleared on every record, filtered ones included.
            foreach (SpordiaDBManager.SpordiaRecord Iterator in myDBManager.Records) Iterator.Selected = false;
            myDBManager.IgnoreSelectionChanged = false;
            myDBManager.FireSelectionChanged();
        }

        void OnBroomFilterClicked(object sender, EventArgs e)
        {
            // Without filtered records there is nothing to clear and no event is fired.
            if (myNumberOfFilteredRecords == 0) return;
            // Per-record filter events are suppressed while the loop runs, and one event is fired
            // after it.
            myDBManager.IgnoreFilterChanged = true;
            foreach (SpordiaDBManager.SpordiaRecord Iterator in myDBManager.Records) Iterator.Filtered = false;
            myDBManager.IgnoreFilterChanged = false;
            // While filtered records are hidden, unfiltering changes how many records are listed.
            // Row updates are suppressed during the event and the list is rebuilt through
            // OnRecordCountChanged.
            if (!myFilteredVisibilityFlag)
            {
                // While the flag is set, UpdateFilledRow returns early, so rows are not rewritten
                // against positions that no longer match the listed records.
                myIgnoreUpdateRowFlag = true;
                myDBManager.FireFilterChanged();
                myIgnoreUpdateRowFlag = false;
                // UpdateAll runs after the flag is cleared, with the cached counts already updated
                // by OnFilterChanged.
                OnRecordCountChanged(null, null);
            }
            else
            {
                myDBManager.FireFilterChanged();
            }
        }

        void OnPlusFilterClicked(object sender, EventArgs e)
        {
            // Selected records become filtered and are deselected. Both events are suppressed
            // during the loop and fired once afterwards.
            myDBManager.IgnoreSelectionChanged = true;
            myDBManager.IgnoreFilterChanged = true;
            // Filtered and Selected change together, so no record ends up both filtered and
            // selected through this button.
            foreach (SpordiaDBManager.SpordiaRecord Iterator in myDBManager.Records)
            {
                if (Iterator.Selected)
                {
                    Iterator.Filtered = true;
                    Iterator.Selected = false;
                }
            }
            myDBManager.IgnoreSelectionChanged = false;
            myDBManager.IgnoreFilterChanged = false;
            // When filtered records are hidden, the number of listed records changes, so row
            // updates are suppressed and the list is rebuilt afterwards.
            if (!myFilteredVisibilityFlag)
            {
                // Both events fire under the row guard. OnFilterChanged runs first and leaves the
                // filtered count current for OnSelectionChanged.
                myIgnoreUpdateRowFlag = true;
                myDBManager.FireFilterChanged();
                myDBManager.FireSelectionChanged();
                myIgnoreUpdateRowFlag = false;
                // UpdateAll then recounts, resets the button states and rebuilds the page from the
                // new number of listed records.
                OnRecordCountChanged(null, null);
            }
            else
            {
                myDBManager.FireFilterChanged();
                myDBManager.FireSelectionChanged();
            }
        }

        void OnMinusFilterClicked(object sender, EventArgs e)
        {
            // Selected records are unfiltered and deselected; otherwise this follows the same
            // sequence as OnPlusFilterClicked.
            myDBManager.IgnoreSelectionChanged = true;
            // The same suppression as in OnPlusFilterClicked, so one filter event and one
            // selection event fire after the loop.
            myDBManager.IgnoreFilterChanged = true;
            foreach (SpordiaDBManager.SpordiaRecord Iterator in myDBManager.Records)
            {
                if (Iterator.Selected)
                {
                    Iterator.Filtered = false;
                    Iterator.Selected = false;
                }
            }
            myDBManager.IgnoreSelectionChanged = false;
            myDBManager.IgnoreFilterChanged = false;
            // With filtered records shown the number of listed records stays the same, so the two
            // events alone redraw the changed rows.
            if (!myFilteredVisibilityFlag)
            {
                myIgnoreUpdateRowFlag = true;
                myDBManager.FireFilterChanged();
                myDBManager.FireSelectionChanged();
                myIgnoreUpdateRowFlag = false;
                OnRecordCountChanged(null, null);
            }
            else
            {
                myDBManager.FireFilterChanged();
                myDBManager.FireSelectionChanged();
            }
        }

        void OnEyeFilterClicked(object sender, EventArgs e)
        {
            // ButtonState 1.0 means filtered records are shown and 2.0 means they are hidden,
            // matching the value restored from configuration.
            if (myFilteredVisibilityFlag)
            {
                myEyeFilterHandler.ButtonState = FenviNix.SpordiaButtonOnOffState.OFF;
                myFilteredVisibilityFlag = false;
                // With no filtered records, hiding them changes nothing on the page and the
                // rebuild is skipped.
                if (myNumberOfFilteredRecords > 0)
                {
                    // Filtered records never stay selected while they are hidden.
                    foreach (SpordiaDBManager.SpordiaRecord Iterator in myDBManager.Records)
                    {
                        if (Iterator.Filtered) Iterator.Selected = false;
                    }
                    // Selected flags are cleared before UpdateAll, so its counts and button states
                    // already reflect the deselection.
                    OnRecordCountChanged(null, null);
                }
            }
            else
            {
                // Showing filtered records keeps their selection flags as they are.
                myEyeFilterHandler.ButtonState = FenviNix.SpordiaButtonOnOffState.ON;
                myFilteredVisibilityFlag = true;
                // The list only needs rebuilding when some records are filtered.
                if (myNumberOfFilteredRecords > 0) OnRecordCountChanged(null, null);
            }
        }

        // PRIVATE METHODS TO BUILD TREE VIEW PART
        private void InitTopGridPart()
        {
            // Builds row 0 of this grid: a list grid with thirteen columns and 101 rows beside the
            // scroll bar column. The rows for records are added later by OnListGridSizeChanged
            // once a height is known; until then myNumberOfVisibleRows stays 0.
            myTopGrid = new Grid();
            myTopGrid.Width = double.NaN;
            myTopGrid.Height = double.NaN;
            myTopGrid.ShowGridLines = false;
            SetRow(myTopGrid, 0);
            SetColumn(myTopGrid, 0);
            // The top grid and the bottom grid are both children of this grid, in rows 0 and 2.
            InternalChildren.Add(myTopGrid);
            // top grid column definitions
            ColumnDefinition TopColumn = new ColumnDefinition();
            // The list takes the remaining width; the scroll bar has a fixed 20 px column.
            TopColumn.Width = new GridLength(1, GridUnitType.Star);
            myTopGrid.ColumnDefinitions.Add(TopColumn);
            TopColumn = new ColumnDefinition();
            // Fixed at 20 px to match the scroll bar's own Width.
            TopColumn.Width = new GridLength(20, GridUnitType.Pixel);
            myTopGrid.ColumnDefinitions.Add(TopColumn);
            // scroll bar grid
            Grid ScrollBarGrid = new Grid();
            ScrollBarGrid.Width = double.NaN;
            ScrollBarGrid.Height = double.NaN;
            ScrollBarGrid.ShowGridLines = false;
            SetRow(ScrollBarGrid, 0);
            SetColumn(ScrollBarGrid, 1);
            // right grid row definitions
            RowDefinition ScrollBarRow = new RowDefinition();
            // Scroll bar row 0 matches the 30 px list header, so the scroll bar starts level with
            // the data rows.
            ScrollBarRow.Height = new GridLength(ourTopRowHeight, GridUnitType.Pixel);
            ScrollBarGrid.RowDefinitions.Add(ScrollBarRow);
            ScrollBarRow = new RowDefinition();
            ScrollBarRow.Height = new GridLength(1, GridUnitType.Star);
            ScrollBarGrid.RowDefinitions.Add(ScrollBarRow);
            myTopGrid.Children.Add(ScrollBarGrid);
            // scroll bar
            myScrollBar = new ScrollBar();
            // Vertical orientation with Minimum 0 matches list positions counted from the top.
            myScrollBar.Orientation = Orientation.Vertical;
            myScrollBar.Width = 20;
            myScrollBar.HorizontalAlignment = HorizontalAlignment.Stretch;
            myScrollBar.VerticalAlignment = VerticalAlignment.Stretch;
            // Scroll bar row 1 is the star row below the header-high row 0.
            SetRow(myScrollBar, 1);
            SetColumn(myScrollBar, 0);
            ScrollBarGrid.Children.Add(myScrollBar);
            // Scroll bar Value is the first visible list position, moving one position per arrow
            // click.
            myScrollBar.Minimum = 0.0;
            // Maximum, LargeChange and ViewportSize depend on the record count and are set by
            // UpdateAll and OnListGridSizeChanged.
            myScrollBar.SmallChange = 1;
            myScrollBar.ValueChanged += myScrollBar_ValueChanged;
            // list grid
            myListGrid = new Grid();
            myListGrid.Width = double.NaN;
            myListGrid.Height = double.NaN;
            myListGrid.ShowGridLines = false;
            SetRow(myListGrid, 0);
            SetColumn(myListGrid, 0);
            myTopGrid.Children.Add(myListGrid);
            // list grid column definitions
            double NumberWidth = 5.0;
            // Star widths are relative shares: with the defaults the seven columns add up to 100,
            // so the name column gets half of the width left after the six 3 px gap columns (18
            // px).
            double TypeWidth = 5.0;
            double DateWidth = 10.0;
            double NameWidth = 50.0;
            double LengthWidth = 10.0;
            double TimeWidth = 10.0;
            double SpeedWidth = 10.0;
            // The same dictionary also holds the bottom height and the eye state.
            Dictionary<string, string> PluginConfig = myConfigManager.PluginConfig;
            // Saved widths are used only when all seven keys exist; otherwise the defaults 5, 5,
            // 10, 50, 10, 10 and 10 apply.
            if (PluginConfig.ContainsKey("MainPluginNumberStarWidth") &&
                PluginConfig.ContainsKey("MainPluginTypeStarWidth") &&
                PluginConfig.ContainsKey("MainPluginDateStarWidth") &&
                PluginConfig.ContainsKey("MainPluginNameStarWidth") &&
                PluginConfig.ContainsKey("MainPluginDistanceStarWidth") &&
                PluginConfig.ContainsKey("MainPluginTimeStarWidth") &&
                PluginConfig.ContainsKey("MainPluginSpeedStarWidth"))
            {
                NumberWidth = Convert.ToDouble(PluginConfig["MainPluginNumberStarWidth"], System.Globalization.CultureInfo.InvariantCulture);
                TypeWidth = Convert.ToDouble(PluginConfig["MainPluginTypeStarWidth"], System.Globalization.CultureInfo.InvariantCulture);
                DateWidth = Convert.ToDouble(PluginConfig["MainPluginDateStarWidth"], System.Globalization.CultureInfo.InvariantCulture);
                NameWidth = Convert.ToDouble(PluginConfig["MainPluginNameStarWidth"], System.Globalization.CultureInfo.InvariantCulture);
                LengthWidth = Convert.ToDouble(PluginConfig["MainPluginDistanceStarWidth"], System.Globalization.CultureInfo.InvariantCulture);
                TimeWidth = Convert.ToDouble(PluginConfig["MainPluginTimeStarWidth"], System.Globalization.CultureInfo.InvariantCulture);
                SpeedWidth = Convert.ToDouble(PluginConfig["MainPluginSpeedStarWidth"], System.Globalization.CultureInfo.InvariantCulture);
            }
            // Column indices: data columns at 0, 2, 4, 6, 8, 10 and 12, gaps at 1 to 11. FillRow,
            // the header cells and OnGoingDown all rely on these indices.
            ColumnDefinition ListColumn;
            ListColumn = new ColumnDefinition();
            ListColumn.Width = new GridLength(NumberWidth, GridUnitType.Star);
            myListGrid.ColumnDefinitions.Add(ListColumn);
            ListColumn = new ColumnDefinition();
            // Three-pixel gap columns at odd indices hold the column splitters and row separator
            // lines.
            ListColumn.Width = new GridLength(3, GridUnitType.Pixel);
            // Gap columns have a fixed width, so the column splitters move only the star columns
            // beside them.
            myListGrid.ColumnDefinitions.Add(ListColumn);
            ListColumn = new ColumnDefinition();
            ListColumn.Width = new GridLength(TypeWidth, GridUnitType.Star);
            myListGrid.ColumnDefinitions.Add(ListColumn);
            ListColumn = new ColumnDefinition();
            ListColumn.Width = new GridLength(3, GridUnitType.Pixel);
            myListGrid.ColumnDefinitions.Add(ListColumn);
            ListColumn = new ColumnDefinition();
            ListColumn.Width = new GridLength(DateWidth, GridUnitType.Star);
            myListGrid.ColumnDefinitions.Add(ListColumn);
            ListColumn = new ColumnDefinition();
            ListColumn.Width = new GridLength(3, GridUnitType.Pixel);
            myListGrid.ColumnDefinitions.Add(ListColumn);
            ListColumn = new ColumnDefinition();
            ListColumn.Width = new GridLength(NameWidth, GridUnitType.Star);
            myListGrid.ColumnDefinitions.Add(ListColumn);
            ListColumn = new ColumnDefinition();
            ListColumn.Width = new GridLength(3, GridUnitType.Pixel);
            myListGrid.ColumnDefinitions.Add(ListColumn);
            ListColumn = new ColumnDefinition();
            ListColumn.Width = new GridLength(LengthWidth, GridUnitType.Star);
            myListGrid.ColumnDefinitions.Add(ListColumn);
            ListColumn = new ColumnDefinition();
            ListColumn.Width = new GridLength(3, GridUnitType.Pixel);
            myListGrid.ColumnDefinitions.Add(ListColumn);
            ListColumn = new ColumnDefinition();
            ListColumn.Width = new GridLength(TimeWidth, GridUnitType.Star);
            myListGrid.ColumnDefinitions.Add(ListColumn);
            ListColumn = new ColumnDefinition();
            ListColumn.Width = new GridLength(3, GridUnitType.Pixel);
            myListGrid.ColumnDefinitions.Add(ListColumn);
            ListColumn = new ColumnDefinition();
            ListColumn.Width = new GridLength(SpeedWidth, GridUnitType.Star);
            myListGrid.ColumnDefinitions.Add(ListColumn);
            // top grid list row definitions
            RowDefinition ListRow = new RowDefinition();
            // Row 0 uses the same 30 px height as the scroll bar grid's first row.
            ListRow.Height = new GridLength(ourTopRowHeight, GridUnitType.Pixel);
            myListGrid.RowDefinitions.Add(ListRow);
            // Grid row 0 is the header and data rows use grid rows 1 to 100, each 25 px.
            for (int i = 0; i < 100; i++)
            {
                // These 100 rows bound how many data rows get a grid row of their own; Grid clamps
                // a larger row index to its last row.
                ListRow = new RowDefinition();
                ListRow.Height = new GridLength(ourMiddleRowHeight, GridUnitType.Pixel);
                myListGrid.RowDefinitions.Add(ListRow);
            }
            // second part - sorting icons
            InitTopGridSecondPart(ScrollBarGrid);
        }

        private void InitTopGridSecondPart(Grid scrollBarGrid_in)
        {
            // Every header cell shares these three background sources.
            ImageSource EnabledSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulTopEnabled.png"));
            ImageSource OverSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulTopOver.png"));
            ImageSource PressedSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulTopPressed.png"));
            // FIRST COLUMN
            Image Rectangle1 = new Image();
            // Header background for the scroll bar column, with a black line on its left edge; it
            // sits in row 0 of the scroll bar grid, above the scroll bar.
            Rectangle1.Source = EnabledSource;
            SetColumn(Rectangle1, 0);
            SetRow(Rectangle1, 0);
            Rectangle1.Stretch = Stretch.Fill;
            Rectangle1.HorizontalAlignment = HorizontalAlignment.Stretch;
            Rectangle1.VerticalAlignment = VerticalAlignment.Stretch;
            scrollBarGrid_in.Children.Add(Rectangle1);
            // X1 and X2 of 1 with Stretch Fill draw a vertical line the full header height at the
            // left of the cell.
            Line StrokeLine1 = new Line();
            StrokeLine1.Stroke = Brushes.Black;
            StrokeLine1.X1 = 1.0;
            StrokeLine1.X2 = 1.0;
            StrokeLine1.Y1 = 0.0;
            StrokeLine1.Y2 = 1.0;
            StrokeLine1.HorizontalAlignment = HorizontalAlignment.Left;
            StrokeLine1.VerticalAlignment = VerticalAlignment.Stretch;
            StrokeLine1.Stretch = Stretch.Fill;
            StrokeLine1.StrokeThickness = 1.0;
            SetRow(StrokeLine1, 0);
            SetColumn(StrokeLine1, 0);
            scrollBarGrid_in.Children.Add(StrokeLine1);
            // NUMBER COLUMN
            Image NumberRectangle = new Image();
            // The number column header has no button and no sort key.
            NumberRectangle.Source = EnabledSource;
            SetColumn(NumberRectangle, 0);
            SetRow(NumberRectangle, 0);
            NumberRectangle.Stretch = Stretch.Fill;
            NumberRectangle.HorizontalAlignment = HorizontalAlignment.Stretch;
            NumberRectangle.VerticalAlignment = VerticalAlignment.Stretch;
            myListGrid.Children.Add(NumberRectangle);
            // SECOND COLUMN
            Image Rectangle2 = new Image();
            Rectangle2.Source = EnabledSource;
            SetColumn(Rectangle2, 2);
            SetRow(Rectangle2, 0);
            Rectangle2.Stretch = Stretch.Fill;
            Rectangle2.HorizontalAlignment = HorizontalAlignment.Stretch;
            Rectangle2.VerticalAlignment = VerticalAlignment.Stretch;
            myListGrid.Children.Add(Rectangle2);
            // Centred icon drawn over the header background; the hit area added after it lies on
            // top of both.
            Image IconImage2 = new Image();
            IconImage2.SnapsToDevicePixels = true;
            SetColumn(IconImage2, 2);
            SetRow(IconImage2, 0);
            IconImage2.HorizontalAlignment = HorizontalAlignment.Center;
            IconImage2.VerticalAlignment = VerticalAlignment.Center;
            myListGrid.Children.Add(IconImage2);
            // Stretched over the whole header cell, so the full cell is clickable, not just the
            // icon.
            var IconArea2 = new Path()
            {
                Stroke = null,
                Fill = Brushes.Transparent,
                Data = new RectangleGeometry(new Rect(0, 0, 20, 30))
            };
            // Stretch Fill scales the 20 by 30 geometry to the whole cell, so its size only sets
            // the aspect before stretching.
            IconArea2.Stretch = Stretch.Fill;
            SetColumn(IconArea2, 2);
            SetRow(IconArea2, 0);
            IconArea2.HorizontalAlignment = HorizontalAlignment.Stretch;
            IconArea2.VerticalAlignment = VerticalAlignment.Stretch;
            myListGrid.Children.Add(IconArea2);
            // UserValue 1.0 to 6.0 becomes the sort key in OnSortingClicked and must match the
            // arrow image order.
            FenviNix.SelnodexButtonHandler ButtonHandler2 = new FenviNix.SelnodexButtonHandler(Rectangle2, EnabledSource, PressedSource, OverSource, null, IconArea2, 1.0);
            // All six header buttons share one click handler, which tells them apart by UserValue.
            ButtonHandler2.Clicked += OnSortingClicked;
            // The header icon is the handler's friend image. Only this header has an over image
            // for its icon; the localized headers set enabled and pressed images only.
            ButtonHandler2.FriendButtonImage = IconImage2;
            ButtonHandler2.FriendEnabledSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulSportsEnabled.png"));
            ButtonHandler2.FriendOverSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulSportsOver.png"));
            ButtonHandler2.FriendPressedSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulSportsPressed.png"));
            IconImage2.Source = ButtonHandler2.FriendEnabledSource;
            // THIRD COLUMN
            Image Rectangle3 = new Image();
            Rectangle3.Source = EnabledSource;
            SetColumn(Rectangle3, 4);
            SetRow(Rectangle3, 0);
            Rectangle3.Stretch = Stretch.Fill;
            Rectangle3.HorizontalAlignment = HorizontalAlignment.Stretch;
            Rectangle3.VerticalAlignment = VerticalAlignment.Stretch;
            myListGrid.Children.Add(Rectangle3);
            Image IconImage3 = new Image();
            IconImage3.SnapsToDevicePixels = true;
            SetColumn(IconImage3, 4);
            SetRow(IconImage3, 0);
            IconImage3.HorizontalAlignment = HorizontalAlignment.Center;
            IconImage3.VerticalAlignment = VerticalAlignment.Center;
            myListGrid.Children.Add(IconImage3);
            var IconArea3 = new Path()
            {
                Stroke = null,
                Fill = Brushes.Transparent,
                Data = new RectangleGeometry(new Rect(0, 0, 20, 30))
            };
            IconArea3.Stretch = Stretch.Fill;
            SetColumn(IconArea3, 4);
            SetRow(IconArea3, 0);
            IconArea3.HorizontalAlignment = HorizontalAlignment.Stretch;
            IconArea3.VerticalAlignment = VerticalAlignment.Stretch;
            myListGrid.Children.Add(IconArea3);
            // Key 2; its icon comes from GetLocalizedPngImageSource and is swapped again by
            // OnLanguageChanged.
            myDateHandler = new FenviNix.SelnodexButtonHandler(Rectangle3, EnabledSource, PressedSource, OverSource, null, IconArea3, 2.0);
            myDateHandler.Clicked += OnSortingClicked;
            myDateHandler.FriendButtonImage = IconImage3;
            myDateHandler.FriendEnabledSource = GetLocalizedPngImageSource("SpordiaMainModulDateEnabled");
            myDateHandler.FriendPressedSource = GetLocalizedPngImageSource("SpordiaMainModulDatePressed");
            IconImage3.Source = myDateHandler.FriendEnabledSource;
            // FOURTH COLUMN
            Image Rectangle4 = new Image();
            Rectangle4.Source = EnabledSource;
            SetColumn(Rectangle4, 6);
            SetRow(Rectangle4, 0);
            Rectangle4.Stretch = Stretch.Fill;
            Rectangle4.HorizontalAlignment = HorizontalAlignment.Stretch;
            Rectangle4.VerticalAlignment = VerticalAlignment.Stretch;
            myListGrid.Children.Add(Rectangle4);
            Image IconImage4 = new Image();
            IconImage4.SnapsToDevicePixels = true;
            SetColumn(IconImage4, 6);
            SetRow(IconImage4, 0);
            // The name icon is left aligned, unlike the centred icons of the other headers.
            IconImage4.HorizontalAlignment = HorizontalAlignment.Left;
            IconImage4.VerticalAlignment = VerticalAlignment.Center;
            myListGrid.Children.Add(IconImage4);
            var IconArea4 = new Path()
            {
                Stroke = null,
                Fill = Brushes.Transparent,
                Data = new RectangleGeometry(new Rect(0, 0, 20, 30))
            };
            IconArea4.Stretch = Stretch.Fill;
            SetColumn(IconArea4, 6);
            SetRow(IconArea4, 0);
            IconArea4.HorizontalAlignment = HorizontalAlignment.Stretch;
            IconArea4.VerticalAlignment = VerticalAlignment.Stretch;
            myListGrid.Children.Add(IconArea4);
            // Keys continue 3 for name, 4 for distance, 5 for time and 6 for speed, matching arrow
            // indices 2 to 5.
            myNameHandler = new FenviNix.SelnodexButtonHandler(Rectangle4, EnabledSource, PressedSource, OverSource, null, IconArea4, 3.0);
            myNameHandler.Clicked += OnSortingClicked;
            myNameHandler.FriendButtonImage = IconImage4;
            myNameHandler.FriendEnabledSource = GetLocalizedPngImageSource("SpordiaMainModulNameEnabled");
            myNameHandler.FriendPressedSource = GetLocalizedPngImageSource("SpordiaMainModulNamePressed");
            IconImage4.Source = myNameHandler.FriendEnabledSource;
            // FIFTH COLUMN
            Image Rectangle5 = new Image();
            Rectangle5.Source = EnabledSource;
            SetColumn(Rectangle5, 8);
            SetRow(Rectangle5, 0);
            Rectangle5.Stretch = Stretch.Fill;
            Rectangle5.HorizontalAlignment = HorizontalAlignment.Stretch;
            Rectangle5.VerticalAlignment = VerticalAlignment.Stretch;
            myListGrid.Children.Add(Rectangle5);
            Image IconImage5 = new Image();
            IconImage5.SnapsToDevicePixels = true;
            SetColumn(IconImage5, 8);
            SetRow(IconImage5, 0);
            IconImage5.HorizontalAlignment = HorizontalAlignment.Center;
            IconImage5.VerticalAlignment = VerticalAlignment.Center;
            myListGrid.Children.Add(IconImage5);
            var IconArea5 = new Path()
            {
                Stroke = null,
                Fill = Brushes.Transparent,
                Data = new RectangleGeometry(new Rect(0, 0, 20, 30))
            };
            IconArea5.Stretch = Stretch.Fill;
            SetColumn(IconArea5, 8);
            SetRow(IconArea5, 0);
            IconArea5.HorizontalAlignment = HorizontalAlignment.Stretch;
            IconArea5.VerticalAlignment = VerticalAlignment.Stretch;
            myListGrid.Children.Add(IconArea5);
            myDistanceHandler = new FenviNix.SelnodexButtonHandler(Rectangle5, EnabledSource, PressedSource, OverSource, null, IconArea5, 4.0);
            myDistanceHandler.Clicked += OnSortingClicked;
            myDistanceHandler.FriendButtonImage = IconImage5;
            myDistanceHandler.FriendEnabledSource = GetLocalizedPngImageSource("SpordiaMainModulDistanceEnabled");
            myDistanceHandler.FriendPressedSource = GetLocalizedPngImageSource("SpordiaMainModulDistancePressed");
            IconImage5.Source = myDistanceHandler.FriendEnabledSource;
            // SIXTH COLUMN
            Image Rectangle6 = new Image();
            Rectangle6.Source = EnabledSource;
            SetColumn(Rectangle6, 10);
            SetRow(Rectangle6, 0);
            Rectangle6.Stretch = Stretch.Fill;
            Rectangle6.HorizontalAlignment = HorizontalAlignment.Stretch;
            Rectangle6.VerticalAlignment = VerticalAlignment.Stretch;
            myListGrid.Children.Add(Rectangle6);
            Image IconImage6 = new Image();
            IconImage6.SnapsToDevicePixels = true;
            SetColumn(IconImage6, 10);
            SetRow(IconImage6, 0);
            IconImage6.HorizontalAlignment = HorizontalAlignment.Center;
            IconImage6.VerticalAlignment = VerticalAlignment.Center;
            myListGrid.Children.Add(IconImage6);
            var IconArea6 = new Path()
            {
                Stroke = null,
                Fill = Brushes.Transparent,
                Data = new RectangleGeometry(new Rect(0, 0, 20, 30))
            };
            IconArea6.Stretch = Stretch.Fill;
            SetColumn(IconArea6, 10);
            SetRow(IconArea6, 0);
            IconArea6.HorizontalAlignment = HorizontalAlignment.Stretch;
            IconArea6.VerticalAlignment = VerticalAlignment.Stretch;
            myListGrid.Children.Add(IconArea6);
            myTimeHandler = new FenviNix.SelnodexButtonHandler(Rectangle6, EnabledSource, PressedSource, OverSource, null, IconArea6, 5.0);
            myTimeHandler.Clicked += OnSortingClicked;
            myTimeHandler.FriendButtonImage = IconImage6;
            myTimeHandler.FriendEnabledSource = GetLocalizedPngImageSource("SpordiaMainModulTimeEnabled");
            myTimeHandler.FriendPressedSource = GetLocalizedPngImageSource("SpordiaMainModulTimePressed");
            IconImage6.Source = myTimeHandler.FriendEnabledSource;
            // SEVENTH COLUMN
            Image Rectangle7 = new Image();
            Rectangle7.Source = EnabledSource;
            SetColumn(Rectangle7, 12);
            SetRow(Rectangle7, 0);
            Rectangle7.Stretch = Stretch.Fill;
            Rectangle7.HorizontalAlignment = HorizontalAlignment.Stretch;
            Rectangle7.VerticalAlignment = VerticalAlignment.Stretch;
            myListGrid.Children.Add(Rectangle7);
            Image IconImage7 = new Image();
            IconImage7.SnapsToDevicePixels = true;
            SetColumn(IconImage7, 12);
            SetRow(IconImage7, 0);
            IconImage7.HorizontalAlignment = HorizontalAlignment.Center;
            IconImage7.VerticalAlignment = VerticalAlignment.Center;
            myListGrid.Children.Add(IconImage7);
            var IconArea7 = new Path()
            {
                Stroke = null,
                Fill = Brushes.Transparent,
                Data = new RectangleGeometry(new Rect(0, 0, 20, 30))
            };           
            IconArea7.Stretch = Stretch.Fill;
            SetColumn(IconArea7, 12);
            SetRow(IconArea7, 0);
            IconArea7.HorizontalAlignment = HorizontalAlignment.Stretch;
            IconArea7.VerticalAlignment = VerticalAlignment.Stretch;
            myListGrid.Children.Add(IconArea7);
            mySpeedHandler = new FenviNix.SelnodexButtonHandler(Rectangle7, EnabledSource, PressedSource, OverSource, null, IconArea7, 6.0);
            mySpeedHandler.Clicked += OnSortingClicked;
            mySpeedHandler.FriendButtonImage = IconImage7;
            mySpeedHandler.FriendEnabledSource = GetLocalizedPngImageSource("SpordiaMainModulSpeedEnabled");
            mySpeedHandler.FriendPressedSource = GetLocalizedPngImageSource("SpordiaMainModulSpeedPressed");
            IconImage7.Source = mySpeedHandler.FriendEnabledSource;
            // SORTING UP/DOWN ICONS
            ImageSource SortingUpImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulSortingUp.png"));
            // Up and down arrows share one pair of sources across all six columns.
            ImageSource SortingDownImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulSortingDown.png"));
            // Arrow pairs for sort keys 1 to 6 go into columns 2 to 12. Both start hidden, and at
            // most one arrow is shown at a time.
            for (int i = 1; i < 7; i++)
            {
                // Each arrow is 9 by 7 px in the bottom right corner of its header cell.
                Image IconImage = new Image();
                IconImage.SnapsToDevicePixels = true;
                IconImage.Width = 9;
                IconImage.Height = 7;
                IconImage.Source = SortingUpImageSource;
                // Key i sits in grid column i * 2, so key 1 (sport type) goes to column 2 and key
                // 6 (speed) to column 12.
                SetColumn(IconImage, i * 2);
                SetRow(IconImage, 0);
                IconImage.HorizontalAlignment = HorizontalAlignment.Right;
                IconImage.VerticalAlignment = VerticalAlignment.Bottom;
                IconImage.Visibility = Visibility.Hidden;
                myListGrid.Children.Add(IconImage);
                mySortingUpImages.Add(IconImage);
                IconImage = new Image();
                IconImage.SnapsToDevicePixels = true;
                IconImage.Width = 9;
                IconImage.Height = 7;
                IconImage.Source = SortingDownImageSource;
                SetColumn(IconImage, i * 2);
                SetRow(IconImage, 0);
                IconImage.HorizontalAlignment = HorizontalAlignment.Right;
                IconImage.VerticalAlignment = VerticalAlignment.Bottom;
                IconImage.Visibility = Visibility.Hidden;
                myListGrid.Children.Add(IconImage);
                mySortingDownImages.Add(IconImage);
            }
            // GRID SPLITTERS
            ImageSource ColumnSplitterImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulTopSplitter.png"));
            // One splitter per gap column, at 1, 3, 5, 7, 9 and 11. Each resizes the star columns
            // on either side of it.
            for (int i = 1; i < 12; i += 2)
            {
                // Splitters in header row 0 only; the gap columns of data rows hold the separator
                // lines instead.
                GridSplitter ColumnSplitter = new GridSplitter();
                SetColumn(ColumnSplitter, i);
                SetRow(ColumnSplitter, 0);
                ColumnSplitter.HorizontalAlignment = HorizontalAlignment.Stretch;
                ColumnSplitter.VerticalAlignment = VerticalAlignment.Stretch;
                ColumnSplitter.Background = new ImageBrush(ColumnSplitterImageSource);
                // With a preview the widths change only when the drag ends. OnGoingDown saves
                // whatever widths result.
                ColumnSplitter.ShowsPreview = true;
                ColumnSplitter.Focusable = false;
                myListGrid.Children.Add(ColumnSplitter);
            }
            // SIZE CHANGED EVENT HANDLER
            myTopGrid.SizeChanged += OnListGridSizeChanged;
        }

        private void OnSortingClicked(object source, FenviNix.SelnodexButtonEventArgs e)
        {
            // The anchor is dropped because after sorting the list positions point at other
            // records.
            myShiftSelectionStart = -1;
            for (int i = 0; i < 6; i++)
            {
                mySortingUpImages[i].Visibility = Visibility.Hidden;
                mySortingDownImages[i].Visibility = Visibility.Hidden;
            }
            // Sort key 1 to 6 comes from the header button UserValue (sport type, date, name,
            // distance, time, speed). myCurrentSorting is 0 for none, +k for column k descending
            // and -k for ascending.
            int Sorting = (int)e.UserValue;
            // Clicks on one header alternate: the first sorts descending (+k), the second
            // ascending (-k), the third descending again, because -k no longer equals k.
            if (myCurrentSorting == Sorting) // state change
            {
                // Arrow images are stored at index k - 1 for sort key k.
                mySortingUpImages[Sorting - 1].Visibility = Visibility.Visible;
                // Example: from +2 a second click on the date header shows the up arrow at index 1
                // and sets -2.
                myCurrentSorting *= -1;
            }
            else // default state - descending sorting
            {
                // Switching to another column always starts descending: from -2, clicking name
                // shows the down arrow at index 2 and sets 3.
                mySortingDownImages[Sorting - 1].Visibility = Visibility.Visible;
                myCurrentSorting = Sorting;
            }
            // The new sort state is passed to the database manager; the rows are not rewritten
            // here.
            myDBManager.SortRecords(myCurrentSorting);
        }

        private void myScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Set while code moves the scroll bar itself, so programmatic changes to Value or
            // Maximum do not move the focus or redraw a second time.
            if (myIgnoreScrollBar) return;
            // Without filled rows there is no focus row to keep, so the event is ignored.
            if (myNumberOfFilledRows == 0) return;
            // Keeps the same record focused while the list scrolls: the new focus row is the old
            // row plus the old first position minus the new one, clamped to the filled rows.
            // Example: focus row 2 with first position 10, scrolled to 12, gives 0. Scrolled to 5
            // it gives 7, and 7 is cut back to the last filled row if fewer rows are filled.
            int NewFocusRow = myFocusRow + myFirstVisibleRecord - (int)e.NewValue;
            // Clamping keeps the focus on a filled row when the focused record has scrolled out of
            // view.
            if (NewFocusRow < 0) NewFocusRow = 0;
            if (NewFocusRow > myNumberOfFilledRows - 1) NewFocusRow = myNumberOfFilledRows - 1;
            // The cast truncates a fractional Value from dragging the thumb, so 12.7 becomes
            // position 12.
            myFirstVisibleRecord = (int)e.NewValue;
            // The focus is updated first; it reads its Records index through GetRealIndex, which
            // does not depend on the row controls.
            UpdateFocusRow(NewFocusRow);
            UpdateFilledRows();
        }

        private void FillRow(int row_in, int record_in)
        {
            // record_in is a list position, not a Records index.
            SpordiaDBManager.SpordiaRecord NewRecord = GetNotFilteredRecord(record_in);
            // The record is used without a null check, so record_in must be below the number of
            // listed records; callers pass positions inside the clamped page.
            Brush ColumnBrush;
            // Filtered records draw in flat grey, the others with a black-to-magenta gradient from
            // top to bottom.
            if (NewRecord.Filtered)
            {
                ColumnBrush = new SolidColorBrush(Color.FromRgb(150, 150, 150));
            }
            else
            {
                ColumnBrush = new LinearGradientBrush()
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1),
                    GradientStops = { new GradientStop(Color.FromRgb(0, 0, 0), 0.0),
                                      new GradientStop(Color.FromRgb(255, 0, 255), 1.0) }
                };
            }
            // first column - number of record
            var Number = new TextBlock();
            // Cells are placed by column index in the list grid, matching the header cells above
            // them.
            Grid.SetColumn(Number, 0);
            Grid.SetRow(Number, row_in);
            Number.Foreground = ColumnBrush;
            Number.FontSize = 12;
            Number.TextAlignment = TextAlignment.Center;
            Number.HorizontalAlignment = HorizontalAlignment.Center;
            Number.VerticalAlignment = VerticalAlignment.Center;
            Number.Padding = new Thickness(0.0, 4.0, 0.0, 0.0);
            // Example: position 0 shows 1, and position 14 on a page starting at 10 shows 15.
            Number.Text = (record_in + 1).ToString(CultureInfo.InvariantCulture);
            // Every cell goes in just before the focus rectangles, so they stay last in Children
            // and are drawn on top of the row content. FillRow and the separator lines rely on
            // this ordering.
            myListGrid.Children.Insert(myListGrid.Children.Count - myFocusRectangles.Count, Number);
            myVisibleNumbers.Add(Number);
            // second column - sport type image
            var SportTypeImage = new Image();
            Grid.SetColumn(SportTypeImage, 2);
            Grid.SetRow(SportTypeImage, row_in);
            SportTypeImage.HorizontalAlignment = HorizontalAlignment.Center;
            SportTypeImage.VerticalAlignment = VerticalAlignment.Center;
            // Filtered records get the grey variant of the same sport icon.
            if (NewRecord.Filtered)
            {
                switch (NewRecord.SportType)
                {
                    case FenviNix.SelnodexSportType.RoadCycling:
                        SportTypeImage.Source = myRoadCyclingFilteredImageSource;
                        break;
                    case FenviNix.SelnodexSportType.MountainBikeCycling:
                        SportTypeImage.Source = myMountainBikeFilteredImageSource;
                        break;
                    case FenviNix.SelnodexSportType.Running:
                        SportTypeImage.Source = myRunningFilteredImageSource;
                        break;
                }
            }
            else
            {
                switch (NewRecord.SportType)
                {
                    case FenviNix.SelnodexSportType.RoadCycling:
                        SportTypeImage.Source = myRoadCyclingImageSource;
                        break;
                    case FenviNix.SelnodexSportType.MountainBikeCycling:
                        SportTypeImage.Source = myMountainBikeImageSource;
                        break;
                    case FenviNix.SelnodexSportType.Running:
                        SportTypeImage.Source = myRunningImageSource;
                        break;
                }
            }
            // Each cell is also appended to its tracking list, so list index and row stay aligned.
            myListGrid.Children.Insert(myListGrid.Children.Count - myFocusRectangles.Count, SportTypeImage);
            myVisibleSportTypeImages.Add(SportTypeImage);
            // third column - date
            var Date = new TextBlock();
            Grid.SetColumn(Date, 4);
            Grid.SetRow(Date, row_in);
            Date.Foreground = ColumnBrush;
            Date.FontSize = 12;
            Date.TextAlignment = TextAlignment.Center;
            Date.HorizontalAlignment = HorizontalAlignment.Center;
            Date.VerticalAlignment = VerticalAlignment.Center;
            Date.Padding = new Thickness(0.0, 4.0, 0.0, 0.0);
            // DateTime with zero ticks is treated as an unset date and shown as "?".
            if (NewRecord.TrainingDate.Ticks != 0)
            {
                // Example: a format containing MMM under language 2 uses the Slovak month
                // abbreviations set in the constructor.
                if (myDateFormat.Contains("MMM")) Date.Text = NewRecord.TrainingDate.ToString(myDateFormat, myCultureInfo);
                else Date.Text = NewRecord.TrainingDate.ToString(myDateFormat, CultureInfo.InvariantCulture);
            }
            else Date.Text = "?";
            myListGrid.Children.Insert(myListGrid.Children.Count - myFocusRectangles.Count, Date);
            myVisibleDates.Add(Date);
            // fourth column - name
            var Name = new TextBlock();
            Grid.SetColumn(Name, 6);
            Grid.SetRow(Name, row_in);
            Name.Foreground = ColumnBrush;
            Name.FontSize = 12;
            Name.TextAlignment = TextAlignment.Left;
            Name.HorizontalAlignment = HorizontalAlignment.Left;
            Name.VerticalAlignment = VerticalAlignment.Center;
            Name.Padding = new Thickness(10.0, 4.0, 0.0, 0.0);
            // An empty name is shown as "?".
            if (NewRecord.TrainingName.Length != 0) Name.Text = NewRecord.TrainingName;
            else Name.Text = "?";
            myListGrid.Children.Insert(myListGrid.Children.Count - myFocusRectangles.Count, Name);
            myVisibleNames.Add(Name);
            // fifth column - length
            var Length = new TextBlock();
            Grid.SetColumn(Length, 8);
            Grid.SetRow(Length, row_in);
            Length.Foreground = ColumnBrush;
            Length.FontSize = 12;
            Length.TextAlignment = TextAlignment.Center;
            Length.HorizontalAlignment = HorizontalAlignment.Center;
            Length.VerticalAlignment = VerticalAlignment.Center;
            Length.Padding = new Thickness(0.0, 4.0, 0.0, 0.0);
            // Lengths are in metres: 10000 gives "10.00 km" or "6.21 mi".
            double Result = NewRecord.TrainingLength;
            if (Result >= 0.0)
            {
                Double ConversionFactor = 1.0;
                String SuffixString = "";
                if (myDistanceUnit == 0)
                {
                    ConversionFactor = 1000.0;
                    SuffixString = " km";
                }
                else
                {
                    ConversionFactor = 1609.344;
                    SuffixString = " mi";
                }
                Length.Text = (Result / ConversionFactor).ToString("0.00", CultureInfo.InvariantCulture) + SuffixString;
            }
            else
            {
                if (myDistanceUnit == 0) Length.Text = "? km";
                else Length.Text = "? mi";
            }
            myListGrid.Children.Insert(myListGrid.Children.Count - myFocusRectangles.Count, Length);
            myVisibleLengths.Add(Length);
            // sixth column - time
            var Time = new TextBlock();
            Grid.SetColumn(Time, 10);
            Grid.SetRow(Time, row_in);
            Time.Foreground = ColumnBrush;
            Time.FontSize = 12;
            Time.TextAlignment = TextAlignment.Center;
            Time.HorizontalAlignment = HorizontalAlignment.Center;
            Time.VerticalAlignment = VerticalAlignment.Center;
            Time.Padding = new Thickness(0.0, 4.0, 0.0, 0.0);
            // TimeSpan.ToString gives "hh:mm:ss", and a leading zero is dropped. Example:
            // "01:30:00" becomes "1:30:00", "10:00:00" stays as it is, and a zero time shows
            // "0:00:00". Negative times are shown as "?".
            if (NewRecord.TrainingTime.Ticks >= 0)
            {
                // Example: 9 h 5 min formats as "09:05:00" and is shown as "9:05:00". A time of 25
                // h formats as "1.01:00:00", which does not start with 0 and is kept.
                string ResultString = NewRecord.TrainingTime.ToString();
                // A non-negative TimeSpan string always starts with a digit, so index 0 exists.
                if (ResultString[0] == '0')
                {
                    ResultString = ResultString.Remove(0, 1);
                }
                Time.Text = ResultString;
            }
            else Time.Text = "?";
            myListGrid.Children.Insert(myListGrid.Children.Count - myFocusRectangles.Count, Time);
            myVisibleTimes.Add(Time);
            // seventh column - speed
            var Speed = new TextBlock();
            Grid.SetColumn(Speed, 12);
            Grid.SetRow(Speed, row_in);
            Speed.Foreground = ColumnBrush;
            Speed.FontSize = 12;
            Speed.TextAlignment = TextAlignment.Center;
            Speed.HorizontalAlignment = HorizontalAlignment.Center;
            Speed.VerticalAlignment = VerticalAlignment.Center;
            Speed.Padding = new Thickness(0.0, 4.0, 0.0, 0.0);
            // Example: 42000 m in 2 h gives "21.00 km/h" or "13.05 mph".
            Double RecordLength = NewRecord.TrainingLength;
            Double RecordTime = NewRecord.TrainingTime.TotalHours;
            // A length of 0 with a positive time gives "0.00", while a zero time gives "?".
            if (RecordLength >= 0.0 && RecordTime > 0.0)
            {
                Double Result2;
                String SuffixString = "";
                if (myDistanceUnit == 0)
                {
                    Result2 = RecordLength / (1000.0 * RecordTime);
                    SuffixString = " km/h";
                }
                else
                {
                    Result2 = RecordLength / (1609.344 * RecordTime);
                    SuffixString = " mph";
                }
                Speed.Text = Result2.ToString("0.00", CultureInfo.InvariantCulture) + SuffixString;
            }
            else
            {
                if (myDistanceUnit == 0) Speed.Text = "? km/h";
                else Speed.Text = "? mph";
            }
            myListGrid.Children.Insert(myListGrid.Children.Count - myFocusRectangles.Count, Speed);
            myVisibleSpeeds.Add(Speed);
            // pridame bunky selekcie - zarovnane po stlpcoch bez upravy sirky
            Boolean RecordSelected = NewRecord.Selected;
            // Only even columns get a selection rectangle, so there are seven per row. Hidden
            // unless the record is selected.
            for (int i = 0; i < 13; i++)
            {
                // Even columns are the data columns; the gap columns get no rectangle.
                if ((i & 1) == 0)
                {
                    Rectangle OneColumn = new Rectangle();
                    // Fill alpha is 50 of 255, and since the rectangle is inserted after the row's
                    // cells it is drawn over them while they stay readable.
                    OneColumn.Fill = new SolidColorBrush(Color.FromArgb(50, 47, 55, 68));
                    Grid.SetColumn(OneColumn, i);
                    Grid.SetRow(OneColumn, row_in);
                    OneColumn.HorizontalAlignment = HorizontalAlignment.Stretch;
                    OneColumn.VerticalAlignment = VerticalAlignment.Stretch;
                    if (!RecordSelected)
                    {
                        OneColumn.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        OneColumn.Visibility = Visibility.Visible;
                    }
                    // The seven rectangles are appended in column order, so row r owns indices r *
                    // 7 to r * 7 + 6.
                    myListGrid.Children.Insert(myListGrid.Children.Count - myFocusRectangles.Count, OneColumn);
                    mySelectionRectangles.Add(OneColumn);
                }
            }
        }

        // focus rectangles
        private void UpdateFocusRow(int focusRow_in)
        {
            // The focus rectangles are created when the focus first appears, removed when it goes
            // to -1, and otherwise moved to the new row. Grid row focusRow + 1 skips the header.
            if (myFocusRow != focusRow_in)
            {
                // Coming from no focus, fresh rectangles are created on the new row and appended
                // at the end of Children.
                if (myFocusRow == -1)
                {
                    myFocusRectangles.Clear();
                    for (int i = 0; i < 13; i++)
                    {
                        if ((i & 1) == 0)
                        {
                            Rectangle OneColumn = new Rectangle();
                            OneColumn.Stroke = new SolidColorBrush(Color.FromRgb(255, 150, 255));
                            // A filled focus only while nothing is selected, matching UpdateAll
                            // and OnSelectionChanged.
                            if (myNumberOfSelectedRecords == 0) OneColumn.Fill = new SolidColorBrush(Color.FromArgb(150, 255, 200, 255));
                            Grid.SetColumn(OneColumn, i);
                            Grid.SetRow(OneColumn, focusRow_in + 1);
                            OneColumn.HorizontalAlignment = HorizontalAlignment.Stretch;
                            OneColumn.VerticalAlignment = VerticalAlignment.Stretch;
                            myListGrid.Children.Add(OneColumn);
                            myFocusRectangles.Add(OneColumn);
                        }
                    }
                }
                else if (focusRow_in == -1)
                {
                    // Removing the rectangles also brings their count to 0, so later inserts go to
                    // the end of Children.
                    foreach (Rectangle Iterator in myFocusRectangles) myListGrid.Children.Remove(Iterator);
                    myFocusRectangles.Clear();
                }
                else
                {
                    // Moving the existing rectangles keeps them at the end of Children.
                    foreach (Rectangle Iterator in myFocusRectangles) Grid.SetRow(Iterator, focusRow_in + 1);
                }
            }
            // The edit part and the delete button are updated only when the focused record
            // actually changes. Callers set myFocusRecord to -1 to force a refresh of the same
            // row.
            if (focusRow_in == -1)
            {
                // The edit part and the delete button change only if a record was focused before.
                if (myFocusRecord != -1)
                {
                    myFocusRecord = -1;
                    // The edit part receives -1 when no record has the focus.
                    myEditPart.DisplayRecord(myFocusRecord);
                    myDeleteHandler.Enabled = false;
                }
            }
            else
            {
                // The row is converted from a page row to a Records index.
                int FocusRecord = GetRealIndex(myFirstVisibleRecord + focusRow_in);
                // Example: focus row 3 on a page starting at position 20 looks up position 23,
                // then the Records index behind it.
                if (myFocusRecord != FocusRecord)
                {
                    myFocusRecord = FocusRecord;
                    myEditPart.DisplayRecord(myFocusRecord);
                    myDeleteHandler.Enabled = true;
                }
            }
            // Stored last, because the branches above compare against the previous row.
            myFocusRow = focusRow_in;
        }

        private void UpdateFilledRow(int index_in)
        {
            // Set while several events fire in a row and the list is rebuilt afterwards.
            // Row-by-row updates in between could map rows to the wrong records, or to positions
            // past the end, while the number of listed records changes.
            if (myIgnoreUpdateRowFlag) return;
            // Indices off the current page are skipped.
            if (index_in < 0 || index_in >= myNumberOfFilledRows) return;
            // RealRow starts as the list position used to fetch the record and becomes the 1-based
            // number below.
            int RealRow = myFirstVisibleRecord + index_in;
            SpordiaDBManager.SpordiaRecord RealRecord = GetNotFilteredRecord(RealRow);
            Brush ColumnBrush;
            // Each row rewrite creates new brushes, matching the grey or gradient choice in
            // FillRow.
            if (RealRecord.Filtered)
            {
                ColumnBrush = new SolidColorBrush(Color.FromRgb(150, 150, 150));
            }
            else
            {
                ColumnBrush = new LinearGradientBrush()
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1),
                    GradientStops = { new GradientStop(Color.FromRgb(0, 0, 0), 0.0),
                                      new GradientStop(Color.FromRgb(255, 0, 255), 1.0) }
                };
            }
            // The number column shows the 1-based list position, not the Records index.
            RealRow += 1;
            // The number cell is rewritten because the same row now shows a different position
            // after scrolling.
            myVisibleNumbers[index_in].Foreground = ColumnBrush;
            myVisibleNumbers[index_in].Text = RealRow.ToString(CultureInfo.InvariantCulture);
            // Same icon choice as FillRow.
            if (RealRecord.Filtered)
            {
                switch (RealRecord.SportType)
                {
                    case FenviNix.SelnodexSportType.RoadCycling:
                        myVisibleSportTypeImages[index_in].Source = myRoadCyclingFilteredImageSource;
                        break;
                    case FenviNix.SelnodexSportType.MountainBikeCycling:
                        myVisibleSportTypeImages[index_in].Source = myMountainBikeFilteredImageSource;
                        break;
                    case FenviNix.SelnodexSportType.Running:
                        myVisibleSportTypeImages[index_in].Source = myRunningFilteredImageSource;
                        break;
                }
            }
            else
            {
                switch (RealRecord.SportType)
                {
                    case FenviNix.SelnodexSportType.RoadCycling:
                        myVisibleSportTypeImages[index_in].Source = myRoadCyclingImageSource;
                        break;
                    case FenviNix.SelnodexSportType.MountainBikeCycling:
                        myVisibleSportTypeImages[index_in].Source = myMountainBikeImageSource;
                        break;
                    case FenviNix.SelnodexSportType.Running:
                        myVisibleSportTypeImages[index_in].Source = myRunningImageSource;
                        break;
                }
            }
            // Same zero-date and MMM rule as FillRow.
            myVisibleDates[index_in].Foreground = ColumnBrush;
            if (RealRecord.TrainingDate.Ticks != 0)
            {
                if (myDateFormat.Contains("MMM")) myVisibleDates[index_in].Text = RealRecord.TrainingDate.ToString(myDateFormat, myCultureInfo);
                else myVisibleDates[index_in].Text = RealRecord.TrainingDate.ToString(myDateFormat, CultureInfo.InvariantCulture);
            }
            else myVisibleDates[index_in].Text = "?";
            // An empty name shows "?", as in FillRow.
            myVisibleNames[index_in].Foreground = ColumnBrush;
            if (RealRecord.TrainingName.Length != 0) myVisibleNames[index_in].Text = RealRecord.TrainingName;
            else myVisibleNames[index_in].Text = "?";
            myVisibleLengths[index_in].Foreground = ColumnBrush;
            // Same metre conversion as FillRow and OnDistanceUnitChanged.
            double Result = RealRecord.TrainingLength;
            if (Result >= 0.0)
            {
                Double ConversionFactor = 1.0;
                String SuffixString = "";
                if (myDistanceUnit == 0)
                {
                    ConversionFactor = 1000.0;
                    SuffixString = " km";
                }
                else
                {
                    ConversionFactor = 1609.344;
                    SuffixString = " mi";
                }
                myVisibleLengths[index_in].Text = (Result / ConversionFactor).ToString("0.00", CultureInfo.InvariantCulture) + SuffixString;
            }
            else
            {
                if (myDistanceUnit == 0) myVisibleLengths[index_in].Text = "? km";
                else myVisibleLengths[index_in].Text = "? mi";
            }
            myVisibleTimes[index_in].Foreground = ColumnBrush;
            // A negative TrainingTime shows "?".
            if (RealRecord.TrainingTime.Ticks >= 0)
            {
                // Same leading-zero trim as FillRow: "00:45:00" becomes "0:45:00".
                string ResultString = RealRecord.TrainingTime.ToString();
                if (ResultString[0] == '0')
                {
                    ResultString = ResultString.Remove(0, 1);
                }
                myVisibleTimes[index_in].Text = ResultString;
            }
            else myVisibleTimes[index_in].Text = "?";
            myVisibleSpeeds[index_in].Foreground = ColumnBrush;
            // A zero or negative time shows "?" with the unit suffix.
            Double RecordLength = RealRecord.TrainingLength;
            Double RecordTime = RealRecord.TrainingTime.TotalHours;
            if (RecordLength >= 0.0 && RecordTime > 0.0)
            {
                Double Result2;
                String SuffixString = "";
                if (myDistanceUnit == 0)
                {
                    Result2 = RecordLength / (1000.0 * RecordTime);
                    SuffixString = " km/h";
                }
                else
                {
                    Result2 = RecordLength / (1609.344 * RecordTime);
                    SuffixString = " mph";
                }
                myVisibleSpeeds[index_in].Text = Result2.ToString("0.00", CultureInfo.InvariantCulture) + SuffixString;
            }
            else
            {
                if (myDistanceUnit == 0) myVisibleSpeeds[index_in].Text = "? km/h";
                else myVisibleSpeeds[index_in].Text = "? mph";
            }
            // Only visibility changes; the seven rectangles for this row stay in place.
            Boolean RecordSelected = RealRecord.Selected;
            // Seven selection rectangles belong to each filled row, at index_in * 7 onward.
            for (int i = 0; i < 7; i++)
            {
                if (!RecordSelected) mySelectionRectangles[index_in * 7 + i].Visibility = Visibility.Hidden;
                else mySelectionRectangles[index_in * 7 + i].Visibility = Visibility.Visible;
            }
        }

        private void UpdateFilledRows()
        {
            // Rows 0 to myNumberOfFilledRows - 1 are rewritten in place; no control is created or
            // removed.
            for (int i = 0; i < myNumberOfFilledRows; i++) UpdateFilledRow(i);
        }

        private void OnListGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only the height decides the row count; width changes are absorbed by the star
            // columns.
            if (!e.HeightChanged) return;
            // Number of whole data rows that fit below the 30 px header at 25 px each, rounding
            // partial rows up after taking one row off. Example: a height of 300 gives (300 - 30 -
            // 25) / 25 = 9.8, so 10 rows; the 270 px below the header would hold 10.8 rows.
            int NewVisibleRows = (int)Math.Ceiling((e.NewSize.Height - ourTopRowHeight - ourMiddleRowHeight) / ourMiddleRowHeight);
            // Example: 40 px gives Ceiling(-0.6) = 0, and 20 px gives -1, which is raised to 0.
            if (NewVisibleRows < 0) NewVisibleRows = 0;
            // An unchanged count needs no rebuild; the rows keep their content.
            if (NewVisibleRows == myNumberOfVisibleRows) return;
            // The guard stays set until the end, since Maximum and Value both change below.
            myIgnoreScrollBar = true;
            // Records counted for scrolling leave out filtered ones unless they are shown.
            int ConsideredRecordsNumber = myDBManager.Records.Count;
            if (!myFilteredVisibilityFlag) ConsideredRecordsNumber -= myNumberOfFilteredRecords;
            // The filled count never exceeds the listed records; example: 15 rows fit but 6
            // records are listed gives 6.
            int RealNumberOfVisibleRows = NewVisibleRows;
            if (NewVisibleRows >= ConsideredRecordsNumber)
            {
                RealNumberOfVisibleRows = ConsideredRecordsNumber;
                myScrollBar.IsEnabled = false;
                myScrollBar.Maximum = 0.0;
            }
            else
            {
                myScrollBar.IsEnabled = true;
                myScrollBar.Maximum = ConsideredRecordsNumber - RealNumberOfVisibleRows;
                myScrollBar.LargeChange = RealNumberOfVisibleRows;
                myScrollBar.ViewportSize = RealNumberOfVisibleRows;
            }
            // Shrinking: the focus is pulled back inside the remaining rows, then every child
            // placed below the new row count is removed, separator lines included.
            if (NewVisibleRows < myNumberOfVisibleRows)
            {
                if (RealNumberOfVisibleRows <= myFocusRow) UpdateFocusRow(RealNumberOfVisibleRows - 1);
                // With no rows left the page restarts at position 0.
                if (NewVisibleRows == 0) myFirstVisibleRecord = 0;
                // Elements are collected first and removed in a second loop, because Children must
                // not change while it is being enumerated.
                List<UIElement> RemovedElements = new List<UIElement>();
                foreach (UIElement Iterator in myListGrid.Children)
                {
                    // Grid row 0 is the header, so it is never removed here.
                    if (Grid.GetRow(Iterator) > NewVisibleRows) RemovedElements.Add(Iterator);
                }
                // The focus was moved first, so its rectangles sit in a kept row, or were removed
                // when no row is left.
                foreach (UIElement Iterator in RemovedElements) myListGrid.Children.Remove(Iterator);
                // The cells were already removed from Children by row number; only the tracking
                // lists are trimmed here, seven selection rectangles per row.
                if (RealNumberOfVisibleRows != myNumberOfFilledRows)
                {
                    myVisibleNumbers.RemoveRange(RealNumberOfVisibleRows, myNumberOfFilledRows - RealNumberOfVisibleRows);
                    myVisibleSportTypeImages.RemoveRange(RealNumberOfVisibleRows, myNumberOfFilledRows - RealNumberOfVisibleRows);
                    myVisibleDates.RemoveRange(RealNumberOfVisibleRows, myNumberOfFilledRows - RealNumberOfVisibleRows);
                    myVisibleNames.RemoveRange(RealNumberOfVisibleRows, myNumberOfFilledRows - RealNumberOfVisibleRows);
                    myVisibleLengths.RemoveRange(RealNumberOfVisibleRows, myNumberOfFilledRows - RealNumberOfVisibleRows);
                    myVisibleTimes.RemoveRange(RealNumberOfVisibleRows, myNumberOfFilledRows - RealNumberOfVisibleRows);
                    myVisibleSpeeds.RemoveRange(RealNumberOfVisibleRows, myNumberOfFilledRows - RealNumberOfVisibleRows);
                    mySelectionRectangles.RemoveRange(RealNumberOfVisibleRows * 7, (myNumberOfFilledRows - RealNumberOfVisibleRows) * 7);
                }
            }
            else
            {
                // Example: 40 listed records, first position 30 and a new count of 15 give first
                // position 25, and the focus row moves down by 5.
                int FirstVisibleRecord = myFirstVisibleRecord;
                // Growing near the end of the list scrolls back so the enlarged page stays full.
                // The focus row shifts by the same amount to stay on the same record.
                if (myFirstVisibleRecord + NewVisibleRows >= ConsideredRecordsNumber)
                {
                    FirstVisibleRecord = ConsideredRecordsNumber - NewVisibleRows;
                    if (FirstVisibleRecord < 0) FirstVisibleRecord = 0;
                }
                // Old rows are rewritten before new ones are filled, so each new row is built
                // straight from the shifted page.
                if (FirstVisibleRecord != myFirstVisibleRecord)
                {
                    int OldFirstVisibleRecord = myFirstVisibleRecord;
                    myFirstVisibleRecord = FirstVisibleRecord;
                    UpdateFocusRow(myFocusRow + OldFirstVisibleRecord - FirstVisibleRecord);
                    UpdateFilledRows();
                }
                // New rows are filled up to the number of listed records only; the remaining rows
                // stay empty but still get separator lines.
                if (RealNumberOfVisibleRows != myNumberOfFilledRows)
                {
                    for (int i = myNumberOfFilledRows; i < RealNumberOfVisibleRows; i++)
                    {
                        FillRow(i + 1, myFirstVisibleRecord + i);
                    }
                }
                // The first row gets the focus once one exists.
                if (myFocusRow == -1 && RealNumberOfVisibleRows != 0)
                {
                    UpdateFocusRow(0);
                }
                // Separator lines go into the three-pixel gap columns (odd j from 1 to 11) for
                // every new row. This happens even when no record fills the row.
                for (int i = myNumberOfVisibleRows; i < NewVisibleRows; i++)
                {
                    for (int j = 0; j < 12; j++)
                    {
                        if ((j & 1) != 0)
                        {
                            // Each gap column gets a grey line at its centre and a white line at
                            // its right edge.
                            Line MiddleLine = new Line();
                            MiddleLine.Stroke = Brushes.LightGray;
                            MiddleLine.X1 = 1.0;
                            MiddleLine.X2 = 1.0;
                            MiddleLine.Y1 = 0.0;
                            MiddleLine.Y2 = 1.0;
                            MiddleLine.HorizontalAlignment = HorizontalAlignment.Center;
                            MiddleLine.VerticalAlignment = VerticalAlignment.Stretch;
                            MiddleLine.Stretch = Stretch.Fill;
                            MiddleLine.StrokeThickness = 1.0;
                            SetRow(MiddleLine, i + 1);
                            SetColumn(MiddleLine, j);
                            // Inserted before the focus rectangles like the row cells, so the
                            // focus stays on top.
                            myListGrid.Children.Insert(myListGrid.Children.Count - myFocusRectangles.Count, MiddleLine);
                            Line RightLine = new Line();
                            RightLine.Stroke = Brushes.White;
                            RightLine.X1 = 1.0;
                            RightLine.X2 = 1.0;
                            RightLine.Y1 = 0.0;
                            RightLine.Y2 = 1.0;
                            RightLine.HorizontalAlignment = HorizontalAlignment.Right;
                            RightLine.VerticalAlignment = VerticalAlignment.Stretch;
                            RightLine.Stretch = Stretch.Fill;
                            RightLine.StrokeThickness = 1.0;
                            SetRow(RightLine, i + 1);
                            SetColumn(RightLine, j);
                            myListGrid.Children.Insert(myListGrid.Children.Count - myFocusRectangles.Count, RightLine);
                        }
                    }
                }
            }
            // Adding is allowed only while at least one row fits, because a new record is focused
            // at row 0.
            if (NewVisibleRows == 0) myAddHandler.Enabled = false;
            // Add is enabled again when rows return after the list had no room.
            if (myNumberOfVisibleRows == 0 && NewVisibleRows > 0) myAddHandler.Enabled = true;
            myNumberOfVisibleRows = NewVisibleRows;
            // myNumberOfVisibleRows is the number of rows that fit. myNumberOfFilledRows is that
            // count limited by the records available.
            myNumberOfFilledRows = RealNumberOfVisibleRows;
            // Set with the guard still on, so ValueChanged does not move the focus.
            myScrollBar.Value = myFirstVisibleRecord;
            myIgnoreScrollBar = false;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Positions are taken relative to the list grid, so header and data rows line up with
            // the grid rows.
            Point ListGridMousePosition = e.GetPosition(myListGrid);
            // Clicks at or right of the list grid width fall on the scroll bar column and are
            // ignored.
            if (ListGridMousePosition.X < myListGrid.ActualWidth)
            {
                // Maps the click to a 1-based data row below the 30 px header. Example: Y = 31
                // gives 1, Y = 55 gives 1 and Y = 55.1 gives 2. The header (Y <= 30) gives 0 or
                // less and is ignored.
                int ClickedRow = (int)Math.Ceiling((ListGridMousePosition.Y - ourTopRowHeight) / ourMiddleRowHeight);
                // Row 0 and below would be the header or above it.
                if (ClickedRow > 0)
                {
                    // Clicks below the last filled row are ignored.
                    if (myNumberOfFilledRows >= ClickedRow)
                    {
                        // Shift is checked before Control, so Shift with Control acts as a
                        // shift-click.
                        if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                        {
                            // With no selection, the focused record becomes the range anchor,
                            // converted to a list position.
                            if (myNumberOfSelectedRecords == 0 && myFocusRecord != -1)
                            {
                                myShiftSelectionStart = GetNotFilteredIndex(myFocusRecord);
                            }
                            // Otherwise the clicked row becomes the anchor, so the first
                            // shift-click selects that row alone. Later shift-clicks keep the same
                            // anchor, so the range is redrawn from the same start.
                            if (myShiftSelectionStart == -1)
                            {
                                myShiftSelectionStart = myFirstVisibleRecord + ClickedRow - 1;
                            }
                            // The whole range is rebuilt: every record is deselected, then
                            // positions from the anchor to the clicked row are selected
                            // inclusively, in either direction. A single selection event is fired
                            // at the end.
                            myDBManager.IgnoreSelectionChanged = true;
                            // Selection flags change while events are suppressed, so only the
                            // single event after the loop reaches OnSelectionChanged.
                            foreach (SpordiaDBManager.SpordiaRecord Iterator in myDBManager.Records) Iterator.Selected = false;
                            int step = 1;
                            // Example: anchor 12 and a click on position 8 give step -1 and select
                            // 12, 11, 10, 9 and 8.
                            if (myShiftSelectionStart > myFirstVisibleRecord + ClickedRow - 1) step = -1;
                            // Loop end is one step past the clicked position, so the clicked row
                            // is included whether the range runs up or down.
                            for (int i = myShiftSelectionStart; i != myFirstVisibleRecord + ClickedRow - 1 + step; i += step)
                            {
                                // The loop walks list positions, which GetNotFilteredRecord turns
                                // into records, so hidden filtered records are skipped.
                                GetNotFilteredRecord(i).Selected = true;
                            }
                            myDBManager.IgnoreSelectionChanged = false;
                            myDBManager.FireSelectionChanged();
                        }
                        else if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                        {
                            // Ctrl-click toggles the clicked record without clearing the others.
                            bool Selected = GetNotFilteredRecord(myFirstVisibleRecord + ClickedRow - 1).Selected;
                            GetNotFilteredRecord(myFirstVisibleRecord + ClickedRow - 1).Selected = !Selected;
                            // Only a Ctrl-click that selects a row makes it the anchor for the
                            // next shift-click.
                            if (!Selected)
                            {
                                myShiftSelectionStart = myFirstVisibleRecord + ClickedRow - 1;
                            }
                        }
                        // A click without modifiers only moves the focus and leaves the selection
                        // as it is.
                        if (myFocusRow != ClickedRow - 1) UpdateFocusRow(ClickedRow - 1);
                    }
                }
            }
        }

        private void MoveFocusRowUp()
        {
            // Above the top row the focus moves within the page; otherwise the page scrolls.
            if (myFocusRow > 0)
            {
                UpdateFocusRow(myFocusRow - 1);
                return;
            }
            // At the top row the page scrolls up by one instead. The scroll bar is moved with the
            // guard set so its handler does not move the focus again.
            if (myFocusRow == 0 && myFirstVisibleRecord > 0)
            {
                // Rows are rewritten before UpdateFocusRow, which with an unchanged row still
                // re-reads GetRealIndex and tells the edit part about the record now under it.
                myFirstVisibleRecord--;
                UpdateFilledRows();
                UpdateFocusRow(myFocusRow);
                myIgnoreScrollBar = true;
                myScrollBar.Value = myFirstVisibleRecord;
                myIgnoreScrollBar = false;
            }
        }

        private void MoveFocusRowDown()
        {
            // Counts the listed records, leaving out filtered ones while they are hidden.
            int ConsideredRecordsNumber = myDBManager.Records.Count;
            if (!myFilteredVisibilityFlag) ConsideredRecordsNumber -= myNumberOfFilteredRecords;
            // The focus moves within the page while it is above the last filled row.
            if (myFocusRow < myNumberOfFilledRows - 1)
            {
                UpdateFocusRow(myFocusRow + 1);
                return;
            }
            // At the bottom row the page scrolls down by one, but only while more listed records
            // follow.
            if (myFocusRow == myNumberOfFilledRows - 1 && myFirstVisibleRecord + myNumberOfFilledRows < ConsideredRecordsNumber)
            {
                // Same order as in MoveFocusRowUp: rows first, then the focus record, then the
                // scroll bar under the guard.
                myFirstVisibleRecord++;
                UpdateFilledRows();
                UpdateFocusRow(myFocusRow);
                myIgnoreScrollBar = true;
                myScrollBar.Value = myFirstVisibleRecord;
                myIgnoreScrollBar = false;
            }
        }

        private ImageSource GetLocalizedPngImageSource(string id_in)
        {
            // The id is a resource file name without suffix; the language decides the _EN or _SK
            // suffix.
            string PathString = @"pack://application:,,,/eSporDia;Component/Resources/" + id_in;
            // Languages 0 and 1 use the _EN images and language 2 uses the _SK images.
            if (myLanguage == 0 || myLanguage == 1) PathString += "_EN.png";
            else if (myLanguage == 2) PathString += "_SK.png";
            // Decoded the same way as in PngUriToImageSource, and the first frame is returned.
            Uri ImageUri = new Uri(PathString);
            var Decoder = new PngBitmapDecoder(ImageUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            return Decoder.Frames[0];
        }

        // key press overriden methods
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // With no rows there is no focus to move.
            if (myNumberOfFilledRows == 0) return;
            // Each wheel event moves the focus by one row, whatever the delta size.
            if (e.Delta > 0)
            {
                MoveFocusRowUp();
                return;
            }
            // A delta of 0 does nothing.
            if (e.Delta < 0)
            {
                MoveFocusRowDown();
                return;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // With no rows, Up and Down are left to other handlers.
            if (myNumberOfFilledRows == 0) return;
            // Only Up and Down are handled here; other keys pass through unhandled.
            if (e.Key == Key.Up)
            {
                MoveFocusRowUp();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Down)
            {
                MoveFocusRowDown();
                e.Handled = true;
                return;
            }
        }

        // ISpordiaPlugin implementations

        public string PluginName
        {
            // Fixed identifier, not localized.
            get
            {
                return "MainPlugin";
            }
        }

        public string PluginToolTip
        {
            get
            {
                // Looked up on every read, so it follows the current language.
                SpordiaLocalizationManager LocalizationManager = SpordiaLocalizationManager.Instance;
                return LocalizationManager.GetLocalizedString("MAIN_PLUGIN_TOOL_TIP");
            }
        }

        public ImageSource PluginImageSource
        {
            get
            {
                // Loaded once in the constructor.
                return myPluginImageSource;
            }
        }
    }
}
