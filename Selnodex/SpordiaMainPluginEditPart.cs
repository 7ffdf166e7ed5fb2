/*
 * Builds and drives the WPF edit strip for one training record. It has a mandatory area (sport
 * type, course name, distance, date, time, speed) and optional tiles for weather, wind,
 * temperature, heart rate, max speed, group size, elevation, cadence, feeling, intensity and
 * notes. The constructor creates every control once and hides it all. DisplayRecord binds a record
 * from the database manager's Records list, fills the controls and lays out the optional tiles for
 * that sport through RearrangeOptional. Text and combo handlers write edits straight into the
 * shown record in metric units. Icon popups write back when they close, and the public
 * On...Changed methods re-render after outside settings change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Selnodex
{
    /// <summary>
    /// myRecord is a reference to an entry of the database manager's Records list, so every edit
    /// lands in that shared record rather than in a copy held here. The public entry points are the
    /// constructor, DisplayRecord, SameDayCheck and the On...Changed notifications. Everything else
    /// is an event handler wired in the constructor. The handlers assume they run on the UI thread,
    /// because they touch controls and the DispatcherTimer directly.
    /// </summary>
    public sealed class SpordiaMainPluginEditPart
    {
        #region InstanceVariables

        // dbmanager component
        private SpordiaDBManager.ISpordiaDataBaseManager myDBManager;
        // config manager
        private SpordiaConfiguration.ISpordiaConfigurationManager myConfigManager;
        // actual displayed item
        private SpordiaDBManager.SpordiaRecord myRecord;

        /// <summary>
        /// Host panel passed in by the caller. The constructor appends four children to it in this
        /// order: the mandatory canvas, optional wrap panel 1, optional wrap panel 2 and optional
        /// canvas 3. Later code only changes their visibility and width, never their order.
        /// </summary>
        private WrapPanel myMainPanel;

        /// <summary>
        /// Custom DateTime format pattern for the date text. Whether it contains "MMM" decides
        /// which culture renders it (see DisplayRecord). It is replaced only through
        /// OnDateFormatChanged, which ignores null or empty input.
        /// </summary>
        private string myDateFormat;
        /// <summary>
        /// Distance unit code: 0 means kilometres, km/h and metres, and 1 means miles, mph and
        /// feet. Only the text shown changes with it. Record fields stay in metres and km/h
        /// whatever this value is, and the handlers convert on the way in and out.
        /// </summary>
        private int myDistanceUnit;
        /// <summary>
        /// Language code that selects myCultureInfo: 0 is en-US, 1 is en-GB and 2 is sk-SK. Any
        /// other value also falls back to en-US.
        /// </summary>
        private int myLanguage;
        /// <summary>
        /// Temperature unit code: 0 is Celsius and 1 is Fahrenheit. Records always hold Celsius, so
        /// Fahrenheit is applied only when values are displayed or read back from the temperature
        /// popup.
        /// </summary>
        private int myTemperatureUnit;
        /// <summary>
        /// Culture used for month and weekday names in the date text and handed to the date popups.
        /// It is rebuilt by the constructor and by OnLanguageChanged from the same switch on the
        /// language code.
        /// </summary>
        private CultureInfo myCultureInfo;

        /// <summary>
        /// Thirteen entries because DateTimeFormatInfo.AbbreviatedMonthNames must be given a
        /// 13-element array. The last slot belongs to calendars with a thirteenth month and is left
        /// empty here.
        /// </summary>
        private String[] mySlovakAbbreviatedMonthNames =
        {   "Jan",
            "Feb",
            "Mar",
            "Apr",
            "Máj",
            "Jún",
            "Júl",
            "Aug",
            "Sep",
            "Okt",
            "Nov",
            "Dec",
            ""}; // for mono...

        /// <summary>
        /// Maps a sport key ("Running", "RoadCycling", "MountainBikeCycling") to the names of the
        /// optional parameters to show, such as "Weather", "WindStrength", "GainElevation" or
        /// "DescriptionNotes". RearrangeOptional is its only reader, and it looks the key up
        /// directly, so each sport shown needs an entry.
        /// </summary>
        private Dictionary<string, List<string>> myEditPartConfig;

        /// <summary>
        /// Mandatory area, 300 by 102 and clipped to its bounds. It also hosts the focus-parking
        /// button, which sits just outside the clipped area.
        /// </summary>
        private Canvas myMandatoryCanvas;
        private Image mySportTypeImage;
        /// <summary>
        /// Sport-type icons in a fixed order: index 0 running, 1 road cycling and 2 mountain bike.
        /// DisplayRecord and aSTE_GoingToBeClosed choose an icon by this position.
        /// </summary>
        private List<ImageSource> mySportTypeImageSources = new List<ImageSource>();
        private ComboBox myCourseNameComboBox;
        /// <summary>
        /// Shows TrainingLength converted to km or miles with two decimals. User edits flow back
        /// through myDistanceTextBox_TextChanged.
        /// </summary>
        private FenviNix.SpordiaNumericTextBox myDistanceTextBox;
        private Image myDateImage;
        /// <summary>
        /// Date text; hovering turns it white and clicking it opens the date-format picker. Editing
        /// the date itself is done from myDateImage.
        /// </summary>
        private TextBlock myDateTextBlock = new TextBlock();
        private Image myTimeImage;
        private TextBlock myTimeTextBlock = new TextBlock();
        private TextBlock mySpeedTextBlock = new TextBlock();
        /// <summary>
        /// Two-state button for km and miles. It only reports clicks; the unit actually changes
        /// when OnDistanceUnitChanged is called.
        /// </summary>
        private FenviNix.SelnodexButtonHandler myDistanceUnitHandler;

        /// <summary>
        /// Vertical WrapPanel 102 high holding 34-high tiles, so one column holds three tiles. At
        /// width 280 it shows two columns (six tiles) and at 140 one column (three).
        /// RearrangeOptional sets the width.
        /// </summary>
        private WrapPanel myOptionalWrapPanel1;
        /// <summary>
        /// One-column overflow panel for at most three tiles. It only ever receives the elevation,
        /// cadence and feeling tiles, once six visible tiles already come before them.
        /// </summary>
        private WrapPanel myOptionalWrapPanel2;
        private Canvas myWeatherCanvas;
        private Image myWeatherImage;
        /// <summary>
        /// Eight weather icons. A TrainingWeather code from 1 to 8 selects index code - 1, and
        /// anything else shows myUndefinedWeatherImagesource.
        /// </summary>
        private List<ImageSource> myWeatherImageSources = new List<ImageSource>();
        private TextBlock myWeatherText;
        private Canvas myWindCanvas;
        private Image myWindDirectionImage;
        /// <summary>
        /// Nine wind-direction icons for codes 1 to 9, chosen by index code - 1.
        /// </summary>
        private List<ImageSource> myWindDirectionImageSources = new List<ImageSource>();
        /// <summary>
        /// Circular hit area over the wind-direction icon. RearrangeOptional hides and shows it
        /// together with the icon, so a hidden icon cannot open its popup.
        /// </summary>
        private System.Windows.Shapes.Path myWindDirectionPath;
        private Image myWindStrengthImage;
        /// <summary>
        /// Five wind-strength icons for codes 1 to 5, chosen by index code - 1.
        /// </summary>
        private List<ImageSource> myWindStrengthImageSources = new List<ImageSource>();
        /// <summary>
        /// Square hit area over the wind-strength icon. It moves with the icon when
        /// RearrangeOptional shifts the icon left.
        /// </summary>
        private System.Windows.Shapes.Path myWindStrengthPath;
        private TextBlock myWindText;
        private StackPanel myTemperaturePanel;
        private Image myTemperatureImage;
        private TextBlock myTemperatureTextBlock = new TextBlock();
        /// <summary>
        /// Two-state button for Celsius and Fahrenheit. It only reports clicks;
        /// OnTemperatureUnitChanged applies the new unit.
        /// </summary>
        private FenviNix.SelnodexButtonHandler myTemperatureUnitHandler;
        private Canvas myHeartRateCanvas;
        private Image myHeartRateImage;
        private TextBlock myHeartRateTextBlock = new TextBlock();
        private Canvas myMaxSpeedCanvas;
        private TextBlock myMaxText = new TextBlock();
        private TextBlock mySpeedText = new TextBlock();
        /// <summary>
        /// Shows TrainingMaxSpeed (stored in km/h) in km/h or mph with two decimals.
        /// </summary>
        private FenviNix.SpordiaNumericTextBox myMaxSpeedTextBox;
        private TextBlock myMaxSpeedUnitTextBlock = new TextBlock();
        private Canvas myNumberOfPeopleCanvas;
        private Image myNumberOfPeopleSoloImage;
        private Image myNumberOfPeoplePelotonImage;
        private Image myNumberOfPeoplePelotonTextImage;
        private Telerik.Windows.Controls.RadSlider myNumberOfPeopleSlider = new Telerik.Windows.Controls.RadSlider();
        private TextBlock myNumberOfPeopleTextBlock = new TextBlock();
        /// <summary>
        /// Solo and peloton icons in running and bike variants. RearrangeOptional picks the variant
        /// by sport type each time the layout is redone.
        /// </summary>
        private ImageSource myNumberOfPeopleSoloRunImageSource;
        private ImageSource myNumberOfPeopleSoloBikeImageSource;
        private ImageSource myNumberOfPeoplePelotonRunImageSource;
        private ImageSource myNumberOfPeoplePelotonBikeImageSource;

        /// <summary>
        /// Elevation, cadence and feeling tiles are the three movable tiles. RearrangeOptional
        /// detaches them and re-adds each to panel 1 or panel 2 depending on how many tiles are
        /// visible before it.
        /// </summary>
        private Canvas myGainElevationCanvas;
        private TextBlock myElevationFirstText = new TextBlock();
        private TextBlock myElevationSecondText = new TextBlock();
        private FenviNix.SpordiaNumericTextBox myElevationTextBox;
        private TextBlock myElevationUnitText = new TextBlock();
        private Canvas myCadenceCanvas;
        private TextBlock myCadenceText = new TextBlock();
        private FenviNix.SpordiaNumericTextBox myCadenceTextBox;
        private Canvas myFeelingCanvas;
        private TextBlock myFeelingText = new TextBlock();
        private Image myFeelingImage;
        /// <summary>
        /// Eight feeling icons for TrainingFeeling codes 1 to 8.
        /// </summary>
        private List<ImageSource> myFeelingImageSources = new List<ImageSource>();

        /// <summary>
        /// Right-hand area holding the intensity combo box above the notes box. Its own layout
        /// depends on which of the two is configured.
        /// </summary>
        private Canvas myOptionalCanvas3;
        private ComboBox myTypeIntensityComboBox;
        private TextBox myNotesTextBox;

        /// <summary>
        /// Placeholder icons shown by DisplayRecord when a stored code is outside the range of its
        /// icon list.
        /// </summary>
        private ImageSource myUndefinedWindStrengthImagesource;
        private ImageSource myUndefinedWindDirectionImagesource;
        private ImageSource myUndefinedFeelingImagesource;
        private ImageSource myUndefinedWeatherImagesource;

        /// <summary>
        /// One-shot suppression timer. Each popup close that commits a value starts it and sets
        /// myIgnoreMouseEnter, and its first Tick clears the flag and stops it. For about 200 ms
        /// after an edit, hovering another icon does not open a new popup.
        /// </summary>
        private DispatcherTimer myIgnoreMouseEnterTimer = new DispatcherTimer();

        /// <summary>
        /// Course-name text captured when the dropdown opens. It is compared on close to tell
        /// whether the user picked a different name.
        /// </summary>
        private string myCourseNameOnOpeningPopup;
        /// <summary>
        /// Orders records by TrainingDate, earliest first. SameDayCheck uses it to keep the
        /// existing order of same-day records when it renumbers them.
        /// </summary>
        private static Comparison<SpordiaDBManager.SpordiaRecord> cmp = delegate (SpordiaDBManager.SpordiaRecord r1, SpordiaDBManager.SpordiaRecord r2)
        {
            return r1.TrainingDate.CompareTo(r2.TrainingDate);
        };
        /// <summary>
        /// Intensity text captured when its dropdown opens, compared on close like
        /// myCourseNameOnOpeningPopup.
        /// </summary>
        private string myTypeIntensityOnOpeningPopup;

        /// <summary>
        /// These three flags are raised just before this class itself writes a rounded value into
        /// the matching text box. The next TextChanged then consumes the flag and returns, so the
        /// rounded display text is not parsed back into the record. Without it, 10000 m shown as
        /// "6.21" mi would be stored again as 9994.03 m.
        /// </summary>
        private bool myIgnoreDistanceTextChange = false;
        private bool myIgnoreSpeedTextChange = false;
        private bool myIgnoreElevationTextChange = false;
        /// <summary>
        /// While true, every icon MouseEnter handler returns at once without opening a popup. Only
        /// the timer's Tick resets it.
        /// </summary>
        private bool myIgnoreMouseEnter = false;

        /// <summary>
        /// Invisible button used as a place to put keyboard focus. Moving focus here ends typing in
        /// a text box or combo box before a popup opens or after Return is pressed.
        /// </summary>
        private Button myFocusParking;

        #endregion // InstanceVariables

        #region Constructor

        /// <summary>
        /// Needs Application.Current with a "NumericTextBox" style resource, which FindResource
        /// throws on if missing. The icons load from pack URIs in the eSporDia assembly. The
        /// database and configuration managers are taken from their singletons, not from
        /// parameters. All four areas end up collapsed, so nothing is visible until DisplayRecord
        /// is called with a valid index.
        /// </summary>
        public SpordiaMainPluginEditPart(WrapPanel mainPanel_in, Dictionary<string, List<string>> config_in,
                                         int language_in, String dateformat_in,
                                         int distanceunit_in, int temperatureunit_in)
        {
            myDBManager = SpordiaDBManager.SpordiaDataBaseManager.Instance;
            myConfigManager = SpordiaConfiguration.SpordiaConfigurationManager.Instance;
            SpordiaLocalizationManager myLocManager = SpordiaLocalizationManager.Instance;

            myMainPanel = mainPanel_in;
            myDateFormat = dateformat_in;
            myDistanceUnit = distanceunit_in;
            myLanguage = language_in;
            myTemperatureUnit = temperatureunit_in;
            myEditPartConfig = config_in;
            // CultureInfo(name, false) ignores the user's regional overrides, so names and formats
            // follow the culture's defaults. A culture built with the constructor is writable,
            // which is what allows the Slovak abbreviated month names to be swapped in.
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
                default: // making english by default
                    myCultureInfo = new CultureInfo("en-US", false);
                    break;
            }

            // Interval and Tick are set once here. Start is only called from the popup-close and
            // dropdown-close handlers.
            myIgnoreMouseEnterTimer.Interval = TimeSpan.FromMilliseconds(200);
            myIgnoreMouseEnterTimer.Tick += new EventHandler(OnIgnoreMouseEnterTimer);

            // OnDateIsMouseOverChanged restores the same colour.
            SolidColorBrush lightGreyBrush = new SolidColorBrush(Color.FromRgb(220, 220, 220));

            //  mandatory

            myMandatoryCanvas = new Canvas();
            // Fixed 300 by 102 box; every mandatory control is placed on it with absolute Canvas
            // coordinates.
            myMandatoryCanvas.Width = 300;
            myMandatoryCanvas.Height = 102;
            // A transparent background, unlike a null one, makes the empty parts of the canvas
            // respond to the mouse. The same choice is repeated for each optional tile.
            myMandatoryCanvas.Background = Brushes.Transparent;

            myMainPanel.Children.Add(myMandatoryCanvas);
            // Clipping at 300 px hides anything placed past the right edge, which includes the
            // focus-parking button at x = 305.
            myMandatoryCanvas.ClipToBounds = true;

            // The order of these three adds defines the indices 0, 1 and 2 used for running, road
            // cycling and mountain bike.
            mySportTypeImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaConfigDialogRunningEnabled.png")));
            mySportTypeImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaConfigDialogRoadCyclingEnabled.png")));
            mySportTypeImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaConfigDialogMountainBikeCyclingEnabled.png")));

            mySportTypeImage = new Image();
            mySportTypeImage.Width = 31;
            mySportTypeImage.Height = 28;
            Canvas.SetTop(mySportTypeImage, 5);
            Canvas.SetLeft(mySportTypeImage, 5);
            myMandatoryCanvas.Children.Add(mySportTypeImage);

            // Frame image drawn at the same 31 by 28 rectangle on top of the sport icon. It is
            // added after the icon so it paints above it.
            Image myFrameImage = new Image();
            myFrameImage.Width = 31;
            myFrameImage.Height = 28;
            Canvas.SetTop(myFrameImage, 5);
            Canvas.SetLeft(myFrameImage, 5);
            myFrameImage.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulSportTypeFrame.png"));
            myMandatoryCanvas.Children.Add(myFrameImage);

            // Transparent rectangle laid over both sport images as the hover target. A Transparent
            // fill is hit-tested while a null fill would not be. Because it is added last it sits
            // above the icon and frame, so it receives MouseEnter.
            System.Windows.Shapes.Path aSportTypePath = new System.Windows.Shapes.Path();
            aSportTypePath.Stroke = null;
            aSportTypePath.Fill = Brushes.Transparent;
            aSportTypePath.Data = new RectangleGeometry(new Rect(0, 0, 31, 28));
            Canvas.SetTop(aSportTypePath, 5);
            Canvas.SetLeft(aSportTypePath, 5);
            myMandatoryCanvas.Children.Add(aSportTypePath);
            aSportTypePath.MouseEnter += new System.Windows.Input.MouseEventHandler(aSportTypePath_MouseEnter);

            // Editable, so a new course name can be typed as well as picked. FillComboboxes fills
            // the list from all records.
            myCourseNameComboBox = new ComboBox();
            myCourseNameComboBox.IsEditable = true;
            myCourseNameComboBox.MaxDropDownHeight = 200;
            myCourseNameComboBox.Width = 200;
            myCourseNameComboBox.Height = 24;
            Canvas.SetLeft(myCourseNameComboBox, 5);
            Canvas.SetTop(myCourseNameComboBox, 39);
            myMandatoryCanvas.Children.Add(myCourseNameComboBox);
            // ComboBox has no TextChanged event, so changes to its Text property are observed
            // through this descriptor. The same descriptor object is reused later for the
            // intensity combo box.
            DependencyPropertyDescriptor myCourseNameComboBoxDpd = DependencyPropertyDescriptor.FromProperty(ComboBox.TextProperty, typeof(ComboBox));
            myCourseNameComboBoxDpd.AddValueChanged(myCourseNameComboBox, new EventHandler(OnCourseNameChanged));
            // Watching IsDropDownOpen lets the handler record the text when the list opens and
            // compare it when the list closes.
            DependencyPropertyDescriptor myIsDropDownCourseNameComboBoxDpd = DependencyPropertyDescriptor.FromProperty(ComboBox.IsDropDownOpenProperty, typeof(ComboBox));
            myIsDropDownCourseNameComboBoxDpd.AddValueChanged(myCourseNameComboBox, new EventHandler(OnIsDropDownCourseNameChanged));
            myCourseNameComboBox.KeyDown += new KeyEventHandler(handler_KeyDown);

            myDistanceTextBox = new FenviNix.SpordiaNumericTextBox(true);
            myDistanceTextBox.UndoLimit = 2;
            myDistanceTextBox.MaxLength = 7;
            // Throws if the application resources lack the "NumericTextBox" key.
            myDistanceTextBox.Style = (Style)Application.Current.FindResource("NumericTextBox");
            myDistanceTextBox.Width = 50;
            myDistanceTextBox.Height = 20;
            myDistanceTextBox.TextAlignment = TextAlignment.Center;
            Canvas.SetLeft(myDistanceTextBox, 210);
            Canvas.SetTop(myDistanceTextBox, 41);
            myMandatoryCanvas.Children.Add(myDistanceTextBox);
            myDistanceTextBox.TextChanged += new TextChangedEventHandler(myDistanceTextBox_TextChanged);
            myDistanceTextBox.KeyDown += new KeyEventHandler(handler_KeyDown);

            Image myDistanceUnitImage = new Image();
            myDistanceUnitImage.Width = 25;
            myDistanceUnitImage.Height = 22;
            Canvas.SetLeft(myDistanceUnitImage, 265);
            Canvas.SetTop(myDistanceUnitImage, 40);
            myMandatoryCanvas.Children.Add(myDistanceUnitImage);

            // Normal, pressed and hover images for both unit states. The km set goes to the
            // handler's primary sources and the mile set to its second sources.
            ImageSource myDistanceUnitKmEnabledSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditKmEnabled.png"));
            ImageSource myDistanceUnitKmPressedSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditKmPressed.png"));
            ImageSource myDistanceUnitKmOverSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditKmOver.png"));
            ImageSource myDistanceUnitMileEnabledSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditMileEnabled.png"));
            ImageSource myDistanceUnitMilePressedSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditMilePressed.png"));
            ImageSource myDistanceUnitMileOverSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditMileOver.png"));

            // Initial picture before the handler takes over; it matches the ButtonState set below.
            if (myDistanceUnit == 0)
            {
                myDistanceUnitImage.Source = myDistanceUnitKmEnabledSource;
            }
            else
            {
                myDistanceUnitImage.Source = myDistanceUnitMileEnabledSource;
            }

            // Transparent hit area the same size and position as the unit image, passed to the
            // handler as its mouse target.
            System.Windows.Shapes.Path myDistanceUnitImagepath = new System.Windows.Shapes.Path();
            myDistanceUnitImagepath.Stroke = null;
            myDistanceUnitImagepath.Fill = Brushes.Transparent;
            myDistanceUnitImagepath.Data = new RectangleGeometry(new Rect(0, 0, 25, 22));
            Canvas.SetLeft(myDistanceUnitImagepath, 265);
            Canvas.SetTop(myDistanceUnitImagepath, 40);
            myMandatoryCanvas.Children.Add(myDistanceUnitImagepath);

            // ButtonState ON stands for km and OFF for miles. OnDistanceUnitChanged uses the same
            // mapping when the unit later changes.
            myDistanceUnitHandler = new FenviNix.SelnodexButtonHandler(myDistanceUnitImage, myDistanceUnitKmEnabledSource, myDistanceUnitKmPressedSource, myDistanceUnitKmOverSource, null, myDistanceUnitImagepath, FenviNix.SpordiaButtonOnOffState.NONE);
            myDistanceUnitHandler.EnabledSource2 = myDistanceUnitMileEnabledSource;
            myDistanceUnitHandler.PressedSource2 = myDistanceUnitMilePressedSource;
            myDistanceUnitHandler.OverSource2 = myDistanceUnitMileOverSource;
            myDistanceUnitHandler.Clicked += new EventHandler<FenviNix.SelnodexButtonEventArgs>(OnDistanceUnitClicked);
            myDistanceUnitHandler.ToolTipString = myLocManager.GetLocalizedString("DISTANCE_UNIT_TOOL_TIP");
            if (myDistanceUnit == 0)
            {
                myDistanceUnitHandler.ButtonState = FenviNix.SpordiaButtonOnOffState.ON;
            }
            else
            {
                myDistanceUnitHandler.ButtonState = FenviNix.SpordiaButtonOnOffState.OFF;
            }

            // Hovering the calendar icon opens the date editor, while clicking the date text opens
            // the format picker. These are two separate entry points.
            myDateImage = new Image();
            myDateImage.Width = 22;
            myDateImage.Height = 22;
            Canvas.SetLeft(myDateImage, 51);
            Canvas.SetTop(myDateImage, 8);
            myDateImage.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditDate.png"));
            myMandatoryCanvas.Children.Add(myDateImage);
            myDateImage.MouseEnter += new System.Windows.Input.MouseEventHandler(myDateImage_MouseEnter);

            // Starts grey; OnDateIsMouseOverChanged switches it between white and the same grey.
            myDateTextBlock.MaxWidth = 212;
            myDateTextBlock.Height = 20;
            Canvas.SetLeft(myDateTextBlock, 78);
            Canvas.SetTop(myDateTextBlock, 13);
            myDateTextBlock.Foreground = lightGreyBrush;
            myDateTextBlock.FontSize = 12;
            myDateTextBlock.TextAlignment = TextAlignment.Left;
            myMandatoryCanvas.Children.Add(myDateTextBlock);
            // IsMouseOver has no change event of its own, so it is watched through a property
            // descriptor.
            DependencyPropertyDescriptor myDateTextBlockDpd = DependencyPropertyDescriptor.FromProperty(TextBlock.IsMouseOverProperty, typeof(TextBlock));
            myDateTextBlockDpd.AddValueChanged(myDateTextBlock, new EventHandler(OnDateIsMouseOverChanged));
            myDateTextBlock.MouseDown += new MouseButtonEventHandler(myDateTextBlock_MouseDown);

            // Only the clock icon reacts to hovering. The time text next to it is display only and
            // is set by DisplayRecord and aTE_GoingToBeClosed.
            myTimeImage = new Image();
            myTimeImage.Width = 21;
            myTimeImage.Height = 26;
            Canvas.SetLeft(myTimeImage, 5);
            Canvas.SetTop(myTimeImage, 74);
            myTimeImage.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditTime.png"));
            myMandatoryCanvas.Children.Add(myTimeImage);
            myTimeImage.MouseEnter += new System.Windows.Input.MouseEventHandler(myTimeImage_MouseEnter);

            myTimeTextBlock.MaxWidth = 50;
            myTimeTextBlock.Height = 20;
            Canvas.SetLeft(myTimeTextBlock, 31);
            Canvas.SetTop(myTimeTextBlock, 81);
            myTimeTextBlock.Foreground = lightGreyBrush;
            myTimeTextBlock.FontSize = 12;
            myTimeTextBlock.TextAlignment = TextAlignment.Left;
            myMandatoryCanvas.Children.Add(myTimeTextBlock);

            // Static speed icon. The text to its right is produced entirely by DisplaySpeed.
            Image mySpeedImage = new Image();
            mySpeedImage.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditSpeed.png"));
            mySpeedImage.Width = 23;
            mySpeedImage.Height = 23;
            Canvas.SetLeft(mySpeedImage, 91);
            Canvas.SetTop(mySpeedImage, 75);
            myMandatoryCanvas.Children.Add(mySpeedImage);

            mySpeedTextBlock.MaxWidth = 171;
            mySpeedTextBlock.Height = 22;
            Canvas.SetLeft(mySpeedTextBlock, 119);
            Canvas.SetTop(mySpeedTextBlock, 81);
            mySpeedTextBlock.Foreground = lightGreyBrush;
            mySpeedTextBlock.FontSize = 12;
            mySpeedTextBlock.TextAlignment = TextAlignment.Left;
            myMandatoryCanvas.Children.Add(mySpeedTextBlock);

            // Shown by DisplayRecord when a record's weather, wind or feeling code is out of
            // range.
            myUndefinedWindStrengthImagesource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditUndefinedWindStrength.png"));
            myUndefinedWindDirectionImagesource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditUndefinedWindDirection.png"));
            myUndefinedFeelingImagesource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditUndefinedFeeling.png"));
            myUndefinedWeatherImagesource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditUndefinedWeather.png"));

            // optional wrap panel 1
            myOptionalWrapPanel1 = new WrapPanel();
            // Starts at two columns; RearrangeOptional narrows it to 140 when three or fewer tiles
            // are visible.
            myOptionalWrapPanel1.Height = 102;
            myOptionalWrapPanel1.Width = 280;
            myOptionalWrapPanel1.Orientation = Orientation.Vertical;

            // optional wrap panel 1 added to main panel
            mainPanel_in.Children.Add(myOptionalWrapPanel1);

            // Dark separator colour. Each tile starts with a 1 px vertical line of it at x = 0,
            // full tile height.
            SolidColorBrush lineColor = new SolidColorBrush(Color.FromRgb(30, 40, 50));

            // Weather
            myWeatherCanvas = new Canvas();
            myWeatherCanvas.Width = 140;
            myWeatherCanvas.Height = 34;
            myWeatherCanvas.Background = Brushes.Transparent;

            myOptionalWrapPanel1.Children.Add(myWeatherCanvas);

            Line myWeatherLine = new Line();
            myWeatherLine.Stroke = lineColor;
            myWeatherLine.StrokeThickness = 1;
            myWeatherLine.X1 = 0; myWeatherLine.Y1 = 0;
            myWeatherLine.X2 = 0; myWeatherLine.Y2 = 34;
            myWeatherCanvas.Children.Add(myWeatherLine);

            // Label text comes from the localisation manager and is refreshed by
            // OnLanguageChanged.
            myWeatherText = new TextBlock();
            myWeatherText.Width = 50;
            myWeatherText.Height = 20;
            myWeatherText.Foreground = lightGreyBrush;
            myWeatherText.FontSize = 12;
            myWeatherText.TextAlignment = TextAlignment.Left;
            Canvas.SetLeft(myWeatherText, 10);
            Canvas.SetTop(myWeatherText, 13);
            myWeatherCanvas.Children.Add(myWeatherText);
            myWeatherText.Text = myLocManager.GetLocalizedString("WEATHER_EDIT");

            // The order of the eight adds is the code order 1 to 8.
            myWeatherImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWeather1.png")));
            myWeatherImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWeather2.png")));
            myWeatherImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWeather3.png")));
            myWeatherImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWeather4.png")));
            myWeatherImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWeather5.png")));
            myWeatherImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWeather6.png")));
            myWeatherImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWeather7.png")));
            myWeatherImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWeather8.png")));

            // Icon source is set per record in DisplayRecord and after a popup edit in
            // aWE_GoingToBeClosed.
            myWeatherImage = new Image();
            myWeatherImage.Width = 34;
            myWeatherImage.Height = 34;
            Canvas.SetLeft(myWeatherImage, 65);
            Canvas.SetTop(myWeatherImage, 0);
            myWeatherCanvas.Children.Add(myWeatherImage);

            // Transparent square over the weather icon that opens the weather popup on hover.
            System.Windows.Shapes.Path aWeatherPath = new System.Windows.Shapes.Path();
            aWeatherPath.Stroke = null;
            aWeatherPath.Fill = Brushes.Transparent;
            aWeatherPath.Data = new RectangleGeometry(new Rect(0, 0, 34, 34));
            Canvas.SetLeft(aWeatherPath, 65);
            Canvas.SetTop(aWeatherPath, 0);
            myWeatherCanvas.Children.Add(aWeatherPath);
            aWeatherPath.MouseEnter += new System.Windows.Input.MouseEventHandler(aWeatherPath_MouseEnter);

            // Wind
            myWindCanvas = new Canvas();
            myWindCanvas.Width = 140;
            myWindCanvas.Height = 34;
            myWindCanvas.Background = Brushes.Transparent;

            myOptionalWrapPanel1.Children.Add(myWindCanvas);

            Line myWindLine = new Line();
            myWindLine.Stroke = lineColor;
            myWindLine.StrokeThickness = 1;
            myWindLine.X1 = 0; myWindLine.Y1 = 0;
            myWindLine.X2 = 0; myWindLine.Y2 = 34;
            myWindCanvas.Children.Add(myWindLine);

            // Label text; refreshed by OnLanguageChanged.
            myWindText = new TextBlock();
            myWindText.Width = 35;
            myWindText.Height = 20;
            myWindText.Foreground = lightGreyBrush;
            myWindText.FontSize = 12;
            myWindText.TextAlignment = TextAlignment.Left;
            Canvas.SetLeft(myWindText, 10);
            Canvas.SetTop(myWindText, 13);
            myWindCanvas.Children.Add(myWindText);
            myWindText.Text = myLocManager.GetLocalizedString("WIND_EDIT");

            // The nine adds map codes 1 to 9.
            myWindDirectionImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWindDirection1.png")));
            myWindDirectionImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWindDirection2.png")));
            myWindDirectionImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWindDirection3.png")));
            myWindDirectionImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWindDirection4.png")));
            myWindDirectionImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWindDirection5.png")));
            myWindDirectionImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWindDirection6.png")));
            myWindDirectionImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWindDirection7.png")));
            myWindDirectionImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWindDirection8.png")));
            myWindDirectionImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWindDirection9.png")));

            // Direction icon at x = 70. The strength icon sits at x = 103 when both are shown.
            myWindDirectionImage = new Image();
            myWindDirectionImage.Width = 28;
            myWindDirectionImage.Height = 28;
            Canvas.SetLeft(myWindDirectionImage, 70);
            Canvas.SetTop(myWindDirectionImage, 5);
            myWindCanvas.Children.Add(myWindDirectionImage);

            // Ellipse hit area 23 across over a 28 by 28 icon, so only the round centre of the
            // icon reacts to the mouse.
            myWindDirectionPath = new System.Windows.Shapes.Path();
            myWindDirectionPath.Stroke = null;
            myWindDirectionPath.Fill = Brushes.Transparent;
            myWindDirectionPath.Data = new EllipseGeometry(new Rect(0, 0, 23, 23));
            Canvas.SetLeft(myWindDirectionPath, 70);
            Canvas.SetTop(myWindDirectionPath, 5);
            myWindCanvas.Children.Add(myWindDirectionPath);
            myWindDirectionPath.MouseEnter += new System.Windows.Input.MouseEventHandler(myWindDirectionPath_MouseEnter);

            // The five adds map strength codes 1 to 5.
            myWindStrengthImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWindStrength1.png")));
            myWindStrengthImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWindStrength2.png")));
            myWindStrengthImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWindStrength3.png")));
            myWindStrengthImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWindStrength4.png")));
            myWindStrengthImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulWindStrength5.png")));

            myWindStrengthImage = new Image();
            myWindStrengthImage.Width = 28;
            myWindStrengthImage.Height = 28;
            Canvas.SetLeft(myWindStrengthImage, 103);
            Canvas.SetTop(myWindStrengthImage, 3);
            myWindCanvas.Children.Add(myWindStrengthImage);

            // When direction is not configured, RearrangeOptional moves this path and the strength
            // icon to x = 68, the direction icon's place.
            myWindStrengthPath = new System.Windows.Shapes.Path();
            myWindStrengthPath.Stroke = null;
            myWindStrengthPath.Fill = Brushes.Transparent;
            myWindStrengthPath.Data = new RectangleGeometry(new Rect(0, 0, 28, 28));
            Canvas.SetLeft(myWindStrengthPath, 103);
            Canvas.SetTop(myWindStrengthPath, 3);
            myWindCanvas.Children.Add(myWindStrengthPath);
            myWindStrengthPath.MouseEnter += new System.Windows.Input.MouseEventHandler(myWindStrengthPath_MouseEnter);

            // TemperaturePanel
            myTemperaturePanel = new StackPanel();
            // A horizontal StackPanel flows its children left to right, so each child is
            // positioned with Margin instead of Canvas coordinates.
            myTemperaturePanel.Orientation = Orientation.Horizontal;
            myTemperaturePanel.Width = 140;
            myTemperaturePanel.Height = 34;
            myTemperaturePanel.Background = Brushes.Transparent;

            myOptionalWrapPanel1.Children.Add(myTemperaturePanel);

            Line myTemperatureLine = new Line();
            myTemperatureLine.Stroke = lineColor;
            myTemperatureLine.StrokeThickness = 1;
            myTemperatureLine.X1 = 0; myTemperatureLine.Y1 = 0;
            myTemperatureLine.X2 = 0; myTemperatureLine.Y2 = 34;
            myTemperaturePanel.Children.Add(myTemperatureLine);

            // Hovering the thermometer opens the temperature popup.
            myTemperatureImage = new Image();
            myTemperatureImage.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditTemperature.png"));
            myTemperatureImage.Width = 22;
            myTemperatureImage.Height = 30;
            myTemperatureImage.Margin = new Thickness(10, 2, 0, 0);
            myTemperaturePanel.Children.Add(myTemperatureImage);
            myTemperatureImage.MouseEnter += new System.Windows.Input.MouseEventHandler(myTemperatureImage_MouseEnter);

            // Holds the text from DisplayTemperature, such as "20" or "18 ~ 23".
            myTemperatureTextBlock.MaxWidth = 60;
            myTemperatureTextBlock.Height = 20;
            myTemperatureTextBlock.Foreground = lightGreyBrush;
            myTemperatureTextBlock.FontSize = 12;
            myTemperatureTextBlock.TextAlignment = TextAlignment.Left;
            myTemperatureTextBlock.Margin = new Thickness(10, 11, 0, 0);
            myTemperaturePanel.Children.Add(myTemperatureTextBlock);

            Image myTemperatureUnitImage = new Image();
            myTemperatureUnitImage.Width = 23;
            myTemperatureUnitImage.Height = 25;
            myTemperatureUnitImage.Margin = new Thickness(5, 7, 0, 0);
            myTemperaturePanel.Children.Add(myTemperatureUnitImage);

            // Normal, pressed and hover images; the C set is primary and the F set second, as with
            // the distance button.
            ImageSource myTempUnitCEnabledSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditCEnabled.png"));
            ImageSource myTempUnitCPressedSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditCPressed.png"));
            ImageSource myTempUnitCOverSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditCOver.png"));
            ImageSource myTempUnitFEnabledSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditFEnabled.png"));
            ImageSource myTempUnitFPressedSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditFPressed.png"));
            ImageSource myTempUnitFOverSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditFOver.png"));

            // Initial picture matching the ButtonState set below.
            if (myTemperatureUnit == 0)
            {
                myTemperatureUnitImage.Source = myTempUnitCEnabledSource;
            }
            else
            {
                myTemperatureUnitImage.Source = myTempUnitFEnabledSource;
            }

            System.Windows.Shapes.Path myTempUnitImagepath = new System.Windows.Shapes.Path();
            // In a StackPanel the path would follow the unit image. A left margin of -23, the
            // image's width, pulls it back so it lies exactly over the image.
            myTempUnitImagepath.Margin = new Thickness(-23, 7, 0, 0);
            myTempUnitImagepath.Stroke = null;
            myTempUnitImagepath.Fill = Brushes.Transparent;
            myTempUnitImagepath.Data = new RectangleGeometry(new Rect(0, 0, 23, 25));
            myTemperaturePanel.Children.Add(myTempUnitImagepath);

            // ButtonState ON stands for Celsius and OFF for Fahrenheit; OnTemperatureUnitChanged
            // uses the same mapping.
            myTemperatureUnitHandler = new FenviNix.SelnodexButtonHandler(myTemperatureUnitImage, myTempUnitCEnabledSource, myTempUnitCPressedSource, myTempUnitCOverSource, null, myTempUnitImagepath, FenviNix.SpordiaButtonOnOffState.NONE);
            myTemperatureUnitHandler.EnabledSource2 = myTempUnitFEnabledSource;
            myTemperatureUnitHandler.PressedSource2 = myTempUnitFPressedSource;
            myTemperatureUnitHandler.OverSource2 = myTempUnitFOverSource;
            myTemperatureUnitHandler.Clicked += new EventHandler<FenviNix.SelnodexButtonEventArgs>(OnTemperatureUnitClicked);
            myTemperatureUnitHandler.ToolTipString = myLocManager.GetLocalizedString("TEMPERATURE_UNIT_TOOL_TIP");
            if (myTemperatureUnit == 0)
            {
                myTemperatureUnitHandler.ButtonState = FenviNix.SpordiaButtonOnOffState.ON;
            }
            else
            {
                myTemperatureUnitHandler.ButtonState = FenviNix.SpordiaButtonOnOffState.OFF;
            }

            myHeartRateCanvas = new Canvas();
            myHeartRateCanvas.Width = 140;
            myHeartRateCanvas.Height = 34;
            myHeartRateCanvas.Background = Brushes.Transparent;

            myOptionalWrapPanel1.Children.Add(myHeartRateCanvas);

            Line myHeartRateLine = new Line();
            myHeartRateLine.Stroke = lineColor;
            myHeartRateLine.StrokeThickness = 1;
            myHeartRateLine.X1 = 0; myHeartRateLine.Y1 = 0;
            myHeartRateLine.X2 = 0; myHeartRateLine.Y2 = 34;
            myHeartRateCanvas.Children.Add(myHeartRateLine);

            // Hovering the heart opens the heart-rate popup through the ellipse below.
            myHeartRateImage = new Image();
            myHeartRateImage.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditHeart.png"));
            myHeartRateImage.Width = 29;
            myHeartRateImage.Height = 25;
            Canvas.SetLeft(myHeartRateImage, 10);
            Canvas.SetTop(myHeartRateImage, 5);
            myHeartRateCanvas.Children.Add(myHeartRateImage);

            // Ellipse over the 29 by 25 heart icon as the hover target.
            System.Windows.Shapes.Path aHeartPath = new System.Windows.Shapes.Path();
            aHeartPath.Stroke = null;
            aHeartPath.Fill = Brushes.Transparent;
            aHeartPath.Data = new EllipseGeometry(new Rect(0, 0, 29, 25));
            Canvas.SetLeft(aHeartPath, 10);
            Canvas.SetTop(aHeartPath, 5);
            myHeartRateCanvas.Children.Add(aHeartPath);
            aHeartPath.MouseEnter += new System.Windows.Input.MouseEventHandler(aHeartPath_MouseEnter);

            // Holds "150 bpm", "140 ~ 165 bpm" or "??? bpm", set by DisplayRecord and
            // aHRE_GoingToBeClosed.
            myHeartRateTextBlock.Width = 90;
            myHeartRateTextBlock.Height = 20;
            myHeartRateTextBlock.Foreground = lightGreyBrush;
            myHeartRateTextBlock.FontSize = 12;
            myHeartRateTextBlock.TextAlignment = TextAlignment.Left;
            Canvas.SetLeft(myHeartRateTextBlock, 49);
            Canvas.SetTop(myHeartRateTextBlock, 13);
            myHeartRateCanvas.Children.Add(myHeartRateTextBlock);

            // Max-speed tile with a two-line label, a numeric box and a unit label.
            myMaxSpeedCanvas = new Canvas();
            myMaxSpeedCanvas.Width = 140;
            myMaxSpeedCanvas.Height = 34;
            myMaxSpeedCanvas.Background = Brushes.Transparent;

            myOptionalWrapPanel1.Children.Add(myMaxSpeedCanvas);

            Line myMaxSpeedLine = new Line();
            myMaxSpeedLine.Stroke = lineColor;
            myMaxSpeedLine.StrokeThickness = 1;
            myMaxSpeedLine.X1 = 0; myMaxSpeedLine.Y1 = 0;
            myMaxSpeedLine.X2 = 0; myMaxSpeedLine.Y2 = 34;
            myMaxSpeedCanvas.Children.Add(myMaxSpeedLine);

            // Two 15-high labels at y = 4 and y = 16 stack into the two-line caption.
            myMaxText.Height = 15;
            myMaxText.Foreground = lightGreyBrush;
            myMaxText.FontSize = 12;
            myMaxText.TextAlignment = TextAlignment.Left;
            Canvas.SetLeft(myMaxText, 10);
            Canvas.SetTop(myMaxText, 4);
            myMaxSpeedCanvas.Children.Add(myMaxText);
            myMaxText.Text = myLocManager.GetLocalizedString("MAX_EDIT");

            mySpeedText.Height = 15;
            mySpeedText.Foreground = lightGreyBrush;
            mySpeedText.FontSize = 12;
            mySpeedText.TextAlignment = TextAlignment.Left;
            Canvas.SetLeft(mySpeedText, 10);
            Canvas.SetTop(mySpeedText, 16);
            myMaxSpeedCanvas.Children.Add(mySpeedText);
            mySpeedText.Text = myLocManager.GetLocalizedString("SPEED_EDIT");

            // Value in km/h or mph with two decimals, at most six characters such as "123.45".
            myMaxSpeedTextBox = new FenviNix.SpordiaNumericTextBox(true);
            myMaxSpeedTextBox.UndoLimit = 2;
            myMaxSpeedTextBox.MaxLength = 6;
            myMaxSpeedTextBox.Style = (Style)Application.Current.FindResource("NumericTextBox");
            myMaxSpeedTextBox.Width = 38;
            myMaxSpeedTextBox.Height = 20;
            myMaxSpeedTextBox.TextAlignment = TextAlignment.Center;
            Canvas.SetLeft(myMaxSpeedTextBox, 62);
            Canvas.SetTop(myMaxSpeedTextBox, 7);
            myMaxSpeedCanvas.Children.Add(myMaxSpeedTextBox);
            myMaxSpeedTextBox.TextChanged += new TextChangedEventHandler(myMaxSpeedTextBox_TextChanged);
            myMaxSpeedTextBox.KeyDown += new KeyEventHandler(handler_KeyDown);

            myMaxSpeedUnitTextBlock.Height = 20;
            myMaxSpeedUnitTextBlock.Foreground = lightGreyBrush;
            myMaxSpeedUnitTextBlock.FontSize = 12;
            myMaxSpeedUnitTextBlock.TextAlignment = TextAlignment.Left;
            Canvas.SetLeft(myMaxSpeedUnitTextBlock, 106);
            Canvas.SetTop(myMaxSpeedUnitTextBlock, 13);
            myMaxSpeedCanvas.Children.Add(myMaxSpeedUnitTextBlock);
            // The unit label is set here and again in OnDistanceUnitChanged; DisplayRecord does
            // not touch it.
            if (myDistanceUnit == 0)
            {
                myMaxSpeedUnitTextBlock.Text = "km/h";
            }
            else
            {
                myMaxSpeedUnitTextBlock.Text = "mph";
            }

            // Group-size tile: solo icon, slider, peloton icon, then a count label or the peloton
            // text image.
            myNumberOfPeopleCanvas = new Canvas();
            myNumberOfPeopleCanvas.Width = 140;
            myNumberOfPeopleCanvas.Height = 34;
            myNumberOfPeopleCanvas.Background = Brushes.Transparent;

            myOptionalWrapPanel1.Children.Add(myNumberOfPeopleCanvas);

            Line myNumberOfPeopleLine = new Line();
            myNumberOfPeopleLine.Stroke = lineColor;
            myNumberOfPeopleLine.StrokeThickness = 1;
            myNumberOfPeopleLine.X1 = 0; myNumberOfPeopleLine.Y1 = 0;
            myNumberOfPeopleLine.X2 = 0; myNumberOfPeopleLine.Y2 = 34;
            myNumberOfPeopleCanvas.Children.Add(myNumberOfPeopleLine);

            myNumberOfPeopleSoloImage = new Image();
            myNumberOfPeopleSoloRunImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditSoloRun.png"));
            myNumberOfPeopleSoloBikeImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditSoloBike.png"));
            myNumberOfPeopleSoloImage.Width = 19;
            myNumberOfPeopleSoloImage.Height = 23;
            Canvas.SetLeft(myNumberOfPeopleSoloImage, 10);
            Canvas.SetTop(myNumberOfPeopleSoloImage, 7);
            myNumberOfPeopleCanvas.Children.Add(myNumberOfPeopleSoloImage);

            // With snapping, tick frequency 1 and range 1 to 10, the value is always an integer.
            // Focusable is false so dragging never takes focus from the parked button.
            myNumberOfPeopleSlider = new Telerik.Windows.Controls.RadSlider();
            myNumberOfPeopleSlider.IsSnapToTickEnabled = true;
            myNumberOfPeopleSlider.TickPlacement = Telerik.Windows.Controls.TickPlacement.None;
            myNumberOfPeopleSlider.TickFrequency = 1;
            myNumberOfPeopleSlider.Focusable = false;
            myNumberOfPeopleSlider.IsSelectionRangeEnabled = false;
            myNumberOfPeopleSlider.Width = 34;
            myNumberOfPeopleSlider.Minimum = 1;
            myNumberOfPeopleSlider.Maximum = 10;
            Canvas.SetLeft(myNumberOfPeopleSlider, 29);
            Canvas.SetTop(myNumberOfPeopleSlider, 7);
            // Value 5 is set before ValueChanged is attached, so this initial value does not reach
            // the handler.
            myNumberOfPeopleSlider.Value = 5;
            myNumberOfPeopleCanvas.Children.Add(myNumberOfPeopleSlider);
            myNumberOfPeopleSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(myNumberOfPeopleSlider_ValueChanged);

            myNumberOfPeoplePelotonImage = new Image();
            myNumberOfPeoplePelotonRunImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditPelotonRun.png"));
            myNumberOfPeoplePelotonBikeImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditPelotonBike.png"));
            myNumberOfPeoplePelotonImage.Width = 31;
            myNumberOfPeoplePelotonImage.Height = 26;
            Canvas.SetLeft(myNumberOfPeoplePelotonImage, 63);
            Canvas.SetTop(myNumberOfPeoplePelotonImage, 4);
            myNumberOfPeopleCanvas.Children.Add(myNumberOfPeoplePelotonImage);

            myNumberOfPeopleTextBlock.Width = 45;
            myNumberOfPeopleTextBlock.Height = 20;
            myNumberOfPeopleTextBlock.Foreground = lightGreyBrush;
            myNumberOfPeopleTextBlock.FontSize = 12;
            myNumberOfPeopleTextBlock.TextAlignment = TextAlignment.Center;
            Canvas.SetLeft(myNumberOfPeopleTextBlock, 95);
            Canvas.SetTop(myNumberOfPeopleTextBlock, 13);
            myNumberOfPeopleCanvas.Children.Add(myNumberOfPeopleTextBlock);

            // Shown instead of the numeric label when the count is 10; collapsed for 1 to 9.
            myNumberOfPeoplePelotonTextImage = new Image();
            myNumberOfPeoplePelotonTextImage.Source = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulEditPelotonText.png"));
            myNumberOfPeoplePelotonTextImage.Width = 32;
            myNumberOfPeoplePelotonTextImage.Height = 33;
            Canvas.SetLeft(myNumberOfPeoplePelotonTextImage, 100);
            Canvas.SetTop(myNumberOfPeoplePelotonTextImage, 1);
            myNumberOfPeoplePelotonTextImage.Visibility = Visibility.Collapsed;
            myNumberOfPeopleCanvas.Children.Add(myNumberOfPeoplePelotonTextImage);

            // optional wrap panel 2
            myOptionalWrapPanel2 = new WrapPanel();
            // Same 102 height as panel 1, but one 140 column, so it holds three tiles.
            myOptionalWrapPanel2.Height = 102;
            myOptionalWrapPanel2.Width = 140;
            myOptionalWrapPanel2.Orientation = Orientation.Vertical;

            // optional wrap panel 2 added to main panel
            mainPanel_in.Children.Add(myOptionalWrapPanel2);

            // Starts in panel 2. RearrangeOptional relies on each movable tile always having a
            // Panel parent when it detaches it.
            myGainElevationCanvas = new Canvas();
            myGainElevationCanvas.Width = 140;
            myGainElevationCanvas.Height = 34;
            myGainElevationCanvas.Background = Brushes.Transparent;

            myOptionalWrapPanel2.Children.Add(myGainElevationCanvas);

            Line myGainElevationLine = new Line();
            myGainElevationLine.Stroke = lineColor;
            myGainElevationLine.StrokeThickness = 1;
            myGainElevationLine.X1 = 0; myGainElevationLine.Y1 = 0;
            myGainElevationLine.X2 = 0; myGainElevationLine.Y2 = 34;
            myGainElevationCanvas.Children.Add(myGainElevationLine);

            // Two stacked labels form the elevation caption, as in the max-speed tile.
            myElevationFirstText.Height = 15;
            myElevationFirstText.Foreground = lightGreyBrush;
            myElevationFirstText.FontSize = 12;
            myElevationFirstText.TextAlignment = TextAlignment.Left;
            Canvas.SetLeft(myElevationFirstText, 10);
            Canvas.SetTop(myElevationFirstText, 4);
            myGainElevationCanvas.Children.Add(myElevationFirstText);
            myElevationFirstText.Text = myLocManager.GetLocalizedString("ELEVATION1_EDIT");

            myElevationSecondText.Height = 15;
            myElevationSecondText.Foreground = lightGreyBrush;
            myElevationSecondText.FontSize = 12;
            myElevationSecondText.TextAlignment = TextAlignment.Left;
            Canvas.SetLeft(myElevationSecondText, 10);
            Canvas.SetTop(myElevationSecondText, 16);
            myGainElevationCanvas.Children.Add(myElevationSecondText);
            myElevationSecondText.Text = myLocManager.GetLocalizedString("ELEVATION2_EDIT");

            // Whole metres or feet, up to five digits.
            myElevationTextBox = new FenviNix.SpordiaNumericTextBox(false);
            myElevationTextBox.UndoLimit = 2;
            myElevationTextBox.MaxLength = 5;
            myElevationTextBox.Style = (Style)Application.Current.FindResource("NumericTextBox");
            myElevationTextBox.Width = 40;
            myElevationTextBox.Height = 20;
            myElevationTextBox.TextAlignment = TextAlignment.Center;
            Canvas.SetLeft(myElevationTextBox, 70);
            Canvas.SetTop(myElevationTextBox, 7);
            myGainElevationCanvas.Children.Add(myElevationTextBox);
            myElevationTextBox.TextChanged += new TextChangedEventHandler(myElevationTextBox_TextChanged);
            myElevationTextBox.KeyDown += new KeyEventHandler(handler_KeyDown);

            // "m" or "ft"; set here and in OnDistanceUnitChanged.
            myElevationUnitText.Height = 20;
            myElevationUnitText.Foreground = lightGreyBrush;
            myElevationUnitText.FontSize = 12;
            myElevationUnitText.TextAlignment = TextAlignment.Left;
            Canvas.SetLeft(myElevationUnitText, 115);
            Canvas.SetTop(myElevationUnitText, 13);
            myGainElevationCanvas.Children.Add(myElevationUnitText);
            if (myDistanceUnit == 0)
            {
                myElevationUnitText.Text = "m";
            }
            else
            {
                myElevationUnitText.Text = "ft";
            }

            // Cadence tile; its unit label is fixed as "rpm" and does not follow the distance
            // unit.
            myCadenceCanvas = new Canvas();
            myCadenceCanvas.Width = 140;
            myCadenceCanvas.Height = 34;
            myCadenceCanvas.Background = Brushes.Transparent;

            myOptionalWrapPanel2.Children.Add(myCadenceCanvas);

            Line myCadenceLine = new Line();
            myCadenceLine.Stroke = lineColor;
            myCadenceLine.StrokeThickness = 1;
            myCadenceLine.X1 = 0; myCadenceLine.Y1 = 0;
            myCadenceLine.X2 = 0; myCadenceLine.Y2 = 34;
            myCadenceCanvas.Children.Add(myCadenceLine);

            myCadenceText.Width = 60;
            myCadenceText.Height = 20;
            myCadenceText.Foreground = lightGreyBrush;
            myCadenceText.FontSize = 12;
            myCadenceText.TextAlignment = TextAlignment.Left;
            Canvas.SetLeft(myCadenceText, 10);
            Canvas.SetTop(myCadenceText, 13);
            myCadenceCanvas.Children.Add(myCadenceText);
            myCadenceText.Text = myLocManager.GetLocalizedString("CADENCE_EDIT");

            // Integer cadence of up to three digits. Its TextChanged handler has no ignore flag
            // because the integer round trip is exact.
            myCadenceTextBox = new FenviNix.SpordiaNumericTextBox(false);
            myCadenceTextBox.UndoLimit = 2;
            myCadenceTextBox.MaxLength = 3;
            myCadenceTextBox.Style = (Style)Application.Current.FindResource("NumericTextBox");
            myCadenceTextBox.Width = 30;
            myCadenceTextBox.Height = 20;
            myCadenceTextBox.TextAlignment = TextAlignment.Center;
            Canvas.SetLeft(myCadenceTextBox, 70);
            Canvas.SetTop(myCadenceTextBox, 7);
            myCadenceCanvas.Children.Add(myCadenceTextBox);
            myCadenceTextBox.TextChanged += new TextChangedEventHandler(myCadenceTextBox_TextChanged);
            myCadenceTextBox.KeyDown += new KeyEventHandler(handler_KeyDown);

            TextBlock myCadenceUnitText = new TextBlock();
            myCadenceUnitText.Height = 20;
            myCadenceUnitText.Foreground = lightGreyBrush;
            myCadenceUnitText.FontSize = 12;
            myCadenceUnitText.TextAlignment = TextAlignment.Left;
            Canvas.SetLeft(myCadenceUnitText, 105);
            Canvas.SetTop(myCadenceUnitText, 13);
            myCadenceCanvas.Children.Add(myCadenceUnitText);
            myCadenceUnitText.Text = "rpm";

            // Feeling tile; the icon opens the feeling popup on hover.
            myFeelingCanvas = new Canvas();
            myFeelingCanvas.Width = 140;
            myFeelingCanvas.Height = 34;
            myFeelingCanvas.Background = Brushes.Transparent;

            myOptionalWrapPanel2.Children.Add(myFeelingCanvas);

            Line myFeelingLine = new Line();
            myFeelingLine.Stroke = lineColor;
            myFeelingLine.StrokeThickness = 1;
            myFeelingLine.X1 = 0; myFeelingLine.Y1 = 0;
            myFeelingLine.X2 = 0; myFeelingLine.Y2 = 34;
            myFeelingCanvas.Children.Add(myFeelingLine);

            myFeelingText.Width = 50;
            myFeelingText.Height = 20;
            myFeelingText.Foreground = lightGreyBrush;
            myFeelingText.FontSize = 12;
            myFeelingText.TextAlignment = TextAlignment.Left;
            Canvas.SetLeft(myFeelingText, 10);
            Canvas.SetTop(myFeelingText, 13);
            myFeelingCanvas.Children.Add(myFeelingText);
            myFeelingText.Text = myLocManager.GetLocalizedString("FEELING_EDIT");

            // The eight adds map feeling codes 1 to 8.
            myFeelingImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulFeeling1.png")));
            myFeelingImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulFeeling2.png")));
            myFeelingImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulFeeling3.png")));
            myFeelingImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulFeeling4.png")));
            myFeelingImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulFeeling5.png")));
            myFeelingImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulFeeling6.png")));
            myFeelingImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulFeeling7.png")));
            myFeelingImageSources.Add(PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaMainModulFeeling8.png")));

            myFeelingImage = new Image();
            myFeelingImage.Width = 32;
            myFeelingImage.Height = 32;
            Canvas.SetLeft(myFeelingImage, 66);
            Canvas.SetTop(myFeelingImage, 1);
            myFeelingCanvas.Children.Add(myFeelingImage);

            // Transparent square over the feeling icon as its hover target.
            System.Windows.Shapes.Path aFeelingPath = new System.Windows.Shapes.Path();
            aFeelingPath.Stroke = null;
            aFeelingPath.Fill = Brushes.Transparent;
            aFeelingPath.Data = new RectangleGeometry(new Rect(0, 0, 32, 32));
            Canvas.SetLeft(aFeelingPath, 66);
            Canvas.SetTop(aFeelingPath, 1);
            myFeelingCanvas.Children.Add(aFeelingPath);
            aFeelingPath.MouseEnter += new System.Windows.Input.MouseEventHandler(aFeelingPath_MouseEnter);

            // Right-hand area, full height 102, holding the intensity combo box and the notes box.
            myOptionalCanvas3 = new Canvas();
            myOptionalCanvas3.Height = 102;
            myOptionalCanvas3.Width = 140;

            // optional canvas 3 added to main panel
            mainPanel_in.Children.Add(myOptionalCanvas3);

            // Single separator line over the full 102 height, since this area is not split into
            // tiles.
            Line begLine = new Line();
            begLine.Stroke = lineColor;
            begLine.StrokeThickness = 1;
            begLine.X1 = 0; begLine.Y1 = 0;
            begLine.X2 = 0; begLine.Y2 = 102;
            myOptionalCanvas3.Children.Add(begLine);

            // Editable intensity combo box. Its list is rebuilt by FillComboboxes on every
            // DisplayRecord.
            myTypeIntensityComboBox = new ComboBox();
            myTypeIntensityComboBox.IsEditable = true;
            myTypeIntensityComboBox.MaxDropDownHeight = 200;
            myTypeIntensityComboBox.Width = 130;
            myTypeIntensityComboBox.Height = 24;
            Canvas.SetLeft(myTypeIntensityComboBox, 10);
            Canvas.SetTop(myTypeIntensityComboBox, 6);
            myOptionalCanvas3.Children.Add(myTypeIntensityComboBox);
            // These are the descriptors created for the course-name box, for ComboBox.Text and
            // ComboBox.IsDropDownOpen, registered here on the intensity box.
            myCourseNameComboBoxDpd.AddValueChanged(myTypeIntensityComboBox, new EventHandler(OnTypeIntensityChanged));
            myIsDropDownCourseNameComboBoxDpd.AddValueChanged(myTypeIntensityComboBox, new EventHandler(OnIsDropDownTypeIntensityChanged));
            myTypeIntensityComboBox.KeyDown += new KeyEventHandler(handler_KeyDown);

            // AcceptsReturn lets Return insert a line break, which is why the notes box is not
            // wired to handler_KeyDown.
            myNotesTextBox = new TextBox();
            myNotesTextBox.UndoLimit = 2;
            myNotesTextBox.TextWrapping = TextWrapping.Wrap;
            myNotesTextBox.AcceptsReturn = true;
            myNotesTextBox.FontSize = 12;
            myNotesTextBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            myNotesTextBox.Width = 130;
            myNotesTextBox.Height = 62;
            Canvas.SetLeft(myNotesTextBox, 10);
            Canvas.SetTop(myNotesTextBox, 40);
            myOptionalCanvas3.Children.Add(myNotesTextBox);
            myNotesTextBox.TextChanged += new TextChangedEventHandler(myNotesTextBox_TextChanged);

            // Sits at x = 305 on a 300-wide clipped canvas, so it is out of view yet can still
            // take focus.
            myFocusParking = new Button();
            Canvas.SetLeft(myFocusParking, 305);
            Canvas.SetTop(myFocusParking, 1);
            myMandatoryCanvas.Children.Add(myFocusParking);

            // Everything stays hidden until DisplayRecord shows a record; RearrangeOptional then
            // decides which optional parts appear.
            myMandatoryCanvas.Visibility = Visibility.Collapsed;
            myOptionalWrapPanel1.Visibility = Visibility.Collapsed;
            myOptionalWrapPanel2.Visibility = Visibility.Collapsed;
            myOptionalCanvas3.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region HelperFunctions

        /// <summary>
        /// Decodes the PNG at the given pack URI and returns its first frame. Every icon in the
        /// constructor is loaded through this helper.
        /// </summary>
        private static ImageSource PngUriToImageSource(Uri uri_in)
        {
            PngBitmapDecoder result = new PngBitmapDecoder(uri_in, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            return result.Frames[0];
        }

        /// <summary>
        /// Writes the slider value into TrainingNumberOfPeople and updates the label. The label
        /// becomes "solo" for 1, the digit for 2 to 9, and the peloton text image for 10.
        /// DisplayRecord repeats the same three-way rule after setting the slider.
        /// </summary>
        private void myNumberOfPeopleSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (myRecord != null)
            {
                // The (int) cast is exact because snapping keeps Value on whole numbers.
                int value = (int)myNumberOfPeopleSlider.Value;
                if (myRecord.TrainingNumberOfPeople != value)
                {
                    myRecord.TrainingNumberOfPeople = value;
                }

                if (myRecord.TrainingNumberOfPeople == 1)
                {
                    myNumberOfPeopleTextBlock.Text = "solo";
                    myNumberOfPeoplePelotonTextImage.Visibility = Visibility.Collapsed;
                }
                else if (myRecord.TrainingNumberOfPeople < 10)
                {
                    myNumberOfPeopleTextBlock.Text = (myRecord.TrainingNumberOfPeople).ToString(CultureInfo.InvariantCulture);
                    myNumberOfPeoplePelotonTextImage.Visibility = Visibility.Collapsed;
                }
                else
                {
                    myNumberOfPeopleTextBlock.Text = "";
                    myNumberOfPeoplePelotonTextImage.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Lays out the optional tiles for the current record's sport using myEditPartConfig. It
        /// needs myRecord to be non-null. It is run from DisplayRecord when the sport type changes,
        /// from aSTE_GoingToBeClosed after a sport edit, and from OnConfigChanged. It only changes
        /// visibility, position and parent panel, never record data.
        /// </summary>
        private void RearrangeOptional()
        {
            // Translates the sport enum into the dictionary key; only these three sport types have
            // a key.
            string type = "";
            switch (myRecord.SportType)
            {
                case FenviNix.SelnodexSportType.Running:
                    type = "Running";
                    break;
                case FenviNix.SelnodexSportType.RoadCycling:
                    type = "RoadCycling";
                    break;
                case FenviNix.SelnodexSportType.MountainBikeCycling:
                    type = "MountainBikeCycling";
                    break;
            }

            List<string> targetParms = myEditPartConfig[type];

            // Counts the tiles made visible so far. The first six fixed tiles always live in panel
            // 1, and this count decides where the three movable tiles go and how wide panel 1
            // becomes.
            int number = 0;

            if (targetParms.Contains("Weather"))
            {
                myWeatherCanvas.Visibility = Visibility.Visible;
                number++;
            }
            else
                myWeatherCanvas.Visibility = Visibility.Collapsed;

            // The wind tile counts as one tile whether it shows direction, strength or both.
            if (targetParms.Contains("WindDirection") || targetParms.Contains("WindStrength"))
            {
                myWindCanvas.Visibility = Visibility.Visible;
                number++;

                // With both parts the strength icon stays at x = 103. With only direction,
                // strength is hidden. With only strength, strength moves left to x = 68 so the
                // tile has no gap where the direction icon was.
                if (targetParms.Contains("WindDirection") && targetParms.Contains("WindStrength"))
                {
                    myWindDirectionImage.Visibility = Visibility.Visible;
                    myWindDirectionPath.Visibility = Visibility.Visible;
                    myWindStrengthImage.Visibility = Visibility.Visible;
                    myWindStrengthPath.Visibility = Visibility.Visible;
                    Canvas.SetLeft(myWindStrengthImage, 103);
                    Canvas.SetLeft(myWindStrengthPath, 103);
                }
                else
                {
                    if (targetParms.Contains("WindDirection"))
                    {
                        myWindDirectionImage.Visibility = Visibility.Visible;
                        myWindDirectionPath.Visibility = Visibility.Visible;
                        myWindStrengthImage.Visibility = Visibility.Collapsed;
                        myWindStrengthPath.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        myWindDirectionImage.Visibility = Visibility.Collapsed;
                        myWindDirectionPath.Visibility = Visibility.Collapsed;
                        myWindStrengthImage.Visibility = Visibility.Visible;
                        myWindStrengthPath.Visibility = Visibility.Visible;
                        Canvas.SetLeft(myWindStrengthImage, 68);
                        Canvas.SetLeft(myWindStrengthPath, 68);
                    }
                }
            }
            else
                myWindCanvas.Visibility = Visibility.Collapsed;

            // The temperature panel is a StackPanel rather than a Canvas, but it counts as a tile
            // like the others.
            if (targetParms.Contains("Temperature"))
            {
                myTemperaturePanel.Visibility = Visibility.Visible;
                number++;
            }
            else
                myTemperaturePanel.Visibility = Visibility.Collapsed;

            if (targetParms.Contains("HeartRate"))
            {
                myHeartRateCanvas.Visibility = Visibility.Visible;
                number++;
            }
            else
                myHeartRateCanvas.Visibility = Visibility.Collapsed;

            if (targetParms.Contains("MaximalSpeed"))
            {
                myMaxSpeedCanvas.Visibility = Visibility.Visible;
                number++;
            }
            else
                myMaxSpeedCanvas.Visibility = Visibility.Collapsed;

            if (targetParms.Contains("NumberOfPeople"))
            {
                myNumberOfPeopleCanvas.Visibility = Visibility.Visible;
                number++;
            }
            else
                myNumberOfPeopleCanvas.Visibility = Visibility.Collapsed;

            // The solo and peloton icons follow the sport: running images for Running, bike images
            // for both cycling types.
            if (this.myRecord.SportType == FenviNix.SelnodexSportType.Running)
            {
                // Both the image sources and the tile's visibility are reset here, so a sport
                // change is fully reflected.
                myNumberOfPeopleSoloImage.Source = myNumberOfPeopleSoloRunImageSource;
                myNumberOfPeoplePelotonImage.Source = myNumberOfPeoplePelotonRunImageSource;
            }
            else
            {
                myNumberOfPeopleSoloImage.Source = myNumberOfPeopleSoloBikeImageSource;
                myNumberOfPeoplePelotonImage.Source = myNumberOfPeoplePelotonBikeImageSource;
            }

            // gain elevation
            ((Panel)myGainElevationCanvas.Parent).Children.Remove(myGainElevationCanvas);
            ((Panel)myCadenceCanvas.Parent).Children.Remove(myCadenceCanvas);
            ((Panel)myFeelingCanvas.Parent).Children.Remove(myFeelingCanvas);

            // Elevation, cadence and feeling are removed from their current panels, then each is
            // appended to panel 1 if fewer than six visible tiles precede it, otherwise to panel
            // 2. Appending keeps their order. For example, with weather, heart rate, elevation and
            // feeling on, elevation sees 2, cadence (hidden) sees 3, feeling sees 3, and all go to
            // panel 1. Hidden tiles take no space wherever they land.
            if (number < 6)
            {
                myOptionalWrapPanel1.Children.Add(myGainElevationCanvas);
            }
            else
            {
                myOptionalWrapPanel2.Children.Add(myGainElevationCanvas);
            }

            // The count is raised after placement, so the decision for the next tile includes this
            // one.
            if (targetParms.Contains("GainElevation"))
            {
                myGainElevationCanvas.Visibility = Visibility.Visible;
                number++;
            }
            else
                myGainElevationCanvas.Visibility = Visibility.Collapsed;

            //cadence
            if (number < 6)
            {
                myOptionalWrapPanel1.Children.Add(myCadenceCanvas);
            }
            else
            {
                myOptionalWrapPanel2.Children.Add(myCadenceCanvas);
            }

            if (targetParms.Contains("Cadence"))
            {
                myCadenceCanvas.Visibility = Visibility.Visible;
                number++;
            }
            else
                myCadenceCanvas.Visibility = Visibility.Collapsed;
            //feeling
            if (number < 6)
            {
                myOptionalWrapPanel1.Children.Add(myFeelingCanvas);
            }
            else
            {
                myOptionalWrapPanel2.Children.Add(myFeelingCanvas);
            }

            if (targetParms.Contains("FeelingRating"))
            {
                myFeelingCanvas.Visibility = Visibility.Visible;
                number++;
            }
            else
                myFeelingCanvas.Visibility = Visibility.Collapsed;

            // check
            if (number == 0)
            {
                // 0 visible tiles hide both panels. 1 to 3 show one 140-wide column and 4 to 6 two
                // columns. 7 to 9 also show panel 2. For example, five visible tiles give panel 1
                // at width 280 with panel 2 collapsed.
                myOptionalWrapPanel1.Visibility = Visibility.Collapsed;
                myOptionalWrapPanel2.Visibility = Visibility.Collapsed;
            }
            else if (number < 4)
            {
                // At this point at most three tiles are visible, all in panel 1, so one column
                // suffices.
                myOptionalWrapPanel1.Visibility = Visibility.Visible;
                myOptionalWrapPanel2.Visibility = Visibility.Collapsed;
                myOptionalWrapPanel1.Width = 140;
            }
            else if (number < 7)
            {
                myOptionalWrapPanel1.Visibility = Visibility.Visible;
                myOptionalWrapPanel2.Visibility = Visibility.Collapsed;
                myOptionalWrapPanel1.Width = 280;
            }
            else
            {
                // Seven or more visible tiles means at least one movable tile landed in panel 2.
                myOptionalWrapPanel1.Visibility = Visibility.Visible;
                myOptionalWrapPanel2.Visibility = Visibility.Visible;
                myOptionalWrapPanel1.Width = 280;
            }

            // TypeIntensity or DescriptionNotes notes
            if (targetParms.Contains("TypeIntensity") || targetParms.Contains("DescriptionNotes"))
            {
                // The area is visible if either part is configured.
                myOptionalCanvas3.Visibility = Visibility.Visible;

                if (targetParms.Contains("TypeIntensity"))
                {
                    myTypeIntensityComboBox.Visibility = Visibility.Visible;

                    // With both parts the notes box sits below the 24-high combo box, from y = 40
                    // with height 62, ending at the area's 102 bottom.
                    if (targetParms.Contains("DescriptionNotes"))
                    {
                        myNotesTextBox.Visibility = Visibility.Visible;
                        myNotesTextBox.Height = 62;
                        Canvas.SetTop(myNotesTextBox, 40);
                    }
                    else
                        myNotesTextBox.Visibility = Visibility.Collapsed;
                }
                else
                {
                    myTypeIntensityComboBox.Visibility = Visibility.Collapsed;

                    // Without the combo box the notes box takes its place and grows to 96 high
                    // from y = 6, filling the area down to 102.
                    if (targetParms.Contains("DescriptionNotes"))
                    {
                        myNotesTextBox.Visibility = Visibility.Visible;
                        myNotesTextBox.Height = 96;
                        Canvas.SetTop(myNotesTextBox, 6);
                    }
                    else
                        myNotesTextBox.Visibility = Visibility.Collapsed;
                }
            }
            else
                myOptionalCanvas3.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Clicking the date text opens the date-format picker centred on the mouse pointer. The
        /// picker starts on the record's calendar day, or today if the date is unset. Its Mini
        /// rectangle is set to its own position and size. Unlike the icon handlers, this one
        /// ignores myIgnoreMouseEnter.
        /// </summary>
        private void myDateTextBlock_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            myFocusParking.Focus();

            DateTime pickedDate;
            // Ticks of 0 is the default DateTime, meaning no date has been stored yet.
            if (myRecord != null && myRecord.TrainingDate.Ticks != 0)
            {
                pickedDate = new DateTime(myRecord.TrainingDate.Year, myRecord.TrainingDate.Month, myRecord.TrainingDate.Day);
            }
            else
            {
                pickedDate = DateTime.Today;
            }

            FenviNix.SelnodexDateFormatEdit myDFE = new FenviNix.SelnodexDateFormatEdit(pickedDate, myCultureInfo);

            // Converts the mouse position inside the canvas to screen coordinates, which the popup
            // offsets use.
            Point myPosition = myMandatoryCanvas.PointToScreen(Mouse.GetPosition(myMandatoryCanvas));

            // Centres the popup on the point, then clamps it into the virtual screen (all monitors
            // together). For a virtual screen 1920 wide and a popup 300 wide, a point at x = 1850
            // gives left 1700. Since 1700 + 300 exceeds 1920, left becomes 1620.
            double left = myPosition.X - myDFE.Width / 2;
            double top = myPosition.Y - myDFE.Height / 2;
            double maxRight = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;
            double maxBottom = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;

            if (left < SystemParameters.VirtualScreenLeft)
                left = SystemParameters.VirtualScreenLeft;
            if (top < SystemParameters.VirtualScreenTop)
                top = SystemParameters.VirtualScreenTop;
            if (left + myDFE.Width > maxRight)
                left = maxRight - myDFE.Width;
            if (top + myDFE.Height > maxBottom)
                top = maxBottom - myDFE.Height;

            myDFE.HorizontalOffset = left;
            myDFE.VerticalOffset = top;

            myDFE.MiniLeft = left;
            myDFE.MiniTop = top;
            myDFE.MiniWidth = myDFE.Width;
            myDFE.MiniHeight = myDFE.Height;

            // The application's main window is passed to the popup through SetOwner.
            Window owner = Application.Current.MainWindow;
            myDFE.SetOwner(owner);

            myDFE.GoingToBeClosed += new EventHandler(aDFE_GoingToBeClosed);
            myDFE.Start();
        }

        /// <summary>
        /// Commits the chosen date format to the configuration manager only when it differs from
        /// the current one. The date text is not refreshed here; OnDateFormatChanged re-renders it
        /// when it is called with the new format.
        /// </summary>
        void aDFE_GoingToBeClosed(object sender, EventArgs e)
        {
            FenviNix.SelnodexDateFormatEdit myDFE = (FenviNix.SelnodexDateFormatEdit)sender;
            if (myDFE.SimulatedDialogResult == true)
            {
                // A committed popup starts the 200 ms hover suppression before anything else
                // happens.
                myIgnoreMouseEnterTimer.Start();
                myIgnoreMouseEnter = true;

                if (myConfigManager.DateFormat != myDFE.SelectedDateFormat)
                {
                    myConfigManager.DateFormat = myDFE.SelectedDateFormat;
                }
            }
        }

        /// <summary>
        /// First tick ends the suppression window; stopping the timer makes it one-shot until the
        /// next Start.
        /// </summary>
        private void OnIgnoreMouseEnterTimer(object sender_in, EventArgs e_in)
        {
            myIgnoreMouseEnter = false;
            myIgnoreMouseEnterTimer.Stop();
        }

        /// <summary>
        /// Only writes the opposite unit into the configuration. myTemperatureUnit and the display
        /// change only when OnTemperatureUnitChanged is called.
        /// </summary>
        private void OnTemperatureUnitClicked(object sender, EventArgs e)
        {
            if (myTemperatureUnit == 0)
            {
                myConfigManager.TemperatureUnit = 1;
            }
            else
            {
                myConfigManager.TemperatureUnit = 0;
            }
        }

        /// <summary>
        /// Same pattern for distance: the configuration is changed here, and OnDistanceUnitChanged
        /// updates the fields and text.
        /// </summary>
        private void OnDistanceUnitClicked(object sender, EventArgs e)
        {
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
        /// White while the pointer is over the date text and the grey 220,220,220 otherwise,
        /// signalling that the text is clickable.
        /// </summary>
        private void OnDateIsMouseOverChanged(object sender, EventArgs args)
        {
            if (myDateTextBlock.IsMouseOver)
            {
                myDateTextBlock.Foreground = Brushes.White;
            }
            else
            {
                myDateTextBlock.Foreground = new SolidColorBrush(Color.FromRgb(220, 220, 220));
            }
        }

        /// <summary>
        /// Return in any numeric box or combo box moves focus to the parked button. The value was
        /// already written by the TextChanged or Text handlers, so this only ends editing.
        /// </summary>
        private void handler_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                myFocusParking.Focus();
            }
        }

        /// <summary>
        /// On open it remembers the text. On close it parks focus and, if the text changed, starts
        /// the 200 ms hover suppression.
        /// </summary>
        private void OnIsDropDownTypeIntensityChanged(object sender, EventArgs args)
        {
            if (myTypeIntensityComboBox.IsDropDownOpen == false)
            {
                myFocusParking.Focus();
                if (string.Compare(myTypeIntensityOnOpeningPopup, myTypeIntensityComboBox.Text, StringComparison.Ordinal) != 0)
                {
                    myIgnoreMouseEnterTimer.Start();
                    myIgnoreMouseEnter = true;
                }
            }
            else
            {
                myTypeIntensityOnOpeningPopup = myTypeIntensityComboBox.Text;
            }
        }

        /// <summary>
        /// On close it parks focus and, if the name changed, starts the hover suppression. If the
        /// record has no distance yet it copies the distance from another record with the same
        /// name. On open it only remembers the current text for that comparison.
        /// </summary>
        private void OnIsDropDownCourseNameChanged(object sender, EventArgs args)
        {
            if (myCourseNameComboBox.IsDropDownOpen == false)
            {
                myFocusParking.Focus();

                if (string.Compare(myCourseNameOnOpeningPopup, myCourseNameComboBox.Text, StringComparison.Ordinal) != 0)
                {
                    myIgnoreMouseEnterTimer.Start();
                    myIgnoreMouseEnter = true;
                }

                // The fill-in happens only when both conditions hold: the record has no usable
                // distance (length at most 0 or an empty box) and the user picked a different
                // name.
                if ((myRecord.TrainingLength <= 0 || myDistanceTextBox.Text == null || myDistanceTextBox.Text.Length == 0) && string.Compare(myCourseNameOnOpeningPopup, myCourseNameComboBox.Text, StringComparison.Ordinal) != 0)
                {
                    String distanceString;
                    double startValue;
                    // Takes the first other record in Records order whose name matches exactly
                    // (ordinal); both branches below end the search at that match.
                    foreach (SpordiaDBManager.SpordiaRecord aRecord in myDBManager.Records)
                    {
                        if (string.Compare(aRecord.TrainingName, myCourseNameComboBox.Text, StringComparison.Ordinal) == 0 && aRecord != myRecord)
                        {
                            startValue = aRecord.TrainingLength;

                            // Converts the matched record's metres to the current unit with two
                            // decimals. For example, 15000 m gives "15.00" km, or "9.32" mi, which
                            // is stored back as 14999.08 m.
                            if (myDistanceUnit == 0)
                            {
                                startValue /= 1000;
                            }
                            else
                            {
                                startValue /= 1609.344;
                            }
                            distanceString = startValue.ToString("0.00", CultureInfo.InvariantCulture);
                            if (string.Compare(myDistanceTextBox.Text, distanceString, StringComparison.Ordinal) == 0)
                            {
                                break;
                            }
                            else
                            {
                                // No ignore flag is set, on purpose in effect:
                                // myDistanceTextBox_TextChanged then stores the copied distance in
                                // this record and refreshes the speed text.
                                myDistanceTextBox.Text = distanceString;
                                break;
                            }
                        }
                    }
                }

            }
            else
            {
                myCourseNameOnOpeningPopup = myCourseNameComboBox.Text;
            }
        }

        /// <summary>
        /// Copies the notes text into the record on every keystroke. The ordinal comparison skips
        /// writes when nothing changed, for example when DisplayRecord loads the same text.
        /// </summary>
        private void myNotesTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (myRecord != null && string.Compare(myRecord.TrainingNotes, myNotesTextBox.Text, StringComparison.Ordinal) != 0)
            {
                myRecord.TrainingNotes = myNotesTextBox.Text;
            }
        }

        /// <summary>
        /// Parses whole metres or feet into TrainingElevation in metres. Non-numeric text stores
        /// -1, which DisplayRecord later shows as an empty box because it is below 0. An empty box
        /// returns early and leaves the stored value as it was.
        /// </summary>
        private void myElevationTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A flag raised by DisplayRecord or OnDistanceUnitChanged swallows exactly one change
            // event and is cleared here.
            if (myIgnoreElevationTextChange == true)
            {
                myIgnoreElevationTextChange = false;
                return;
            }

            if (myElevationTextBox.Text == null || myElevationTextBox.Text.Length == 0)
                return;

            if (myRecord != null)
            {
                double value = 0;
                try
                {
                    value = Convert.ToInt32(myElevationTextBox.Text, CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    value = -1;
                }
                // Feet to metres: 328 ft typed gives 99.97 m stored. Only unit code 1 converts;
                // every other code treats the input as metres.
                if (myDistanceUnit == 1)//ft!
                {
                    value *= 0.3048;
                }

                if (myRecord.TrainingElevation != value)
                {
                    myRecord.TrainingElevation = value;
                }
            }
        }

        /// <summary>
        /// Parses the integer cadence into TrainingCadence, storing -1 for non-numeric text. An
        /// empty box keeps the previous value. Unlike the other numeric boxes there is no ignore
        /// flag, since displaying an integer and parsing it back yields the same value.
        /// </summary>
        private void myCadenceTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (myCadenceTextBox.Text == null || myCadenceTextBox.Text.Length == 0)
                return;

            if (myRecord != null)
            {
                int value = 0;
                try
                {
                    value = Convert.ToInt32(myCadenceTextBox.Text, CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    value = -1;
                }

                if (myRecord.TrainingCadence != value)
                {
                    myRecord.TrainingCadence = value;
                }
            }
        }

        /// <summary>
        /// Parses max speed into TrainingMaxSpeed in km/h. Non-numeric text stores -1, and an empty
        /// box keeps the old value. Only unit code 1 converts: 25 mph becomes 40.23 km/h.
        /// </summary>
        private void myMaxSpeedTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (myIgnoreSpeedTextChange == true)
            {
                myIgnoreSpeedTextChange = false;
                return;
            }

            if (myMaxSpeedTextBox.Text == null || myMaxSpeedTextBox.Text.Length == 0)
                return;

            if (myRecord != null)
            {
                double value = 0;
                try
                {
                    value = Convert.ToDouble(myMaxSpeedTextBox.Text, CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    value = -1;
                }
                if (myDistanceUnit == 1)//mph!
                {
                    value *= 1.609344; //km
                }

                if (myRecord.TrainingMaxSpeed != value)
                {
                    myRecord.TrainingMaxSpeed = value;
                }
            }
        }

        /// <summary>
        /// Parses distance into TrainingLength in metres and refreshes the speed text when the
        /// length changed. Non-numeric text counts as 0, and an empty box leaves the old length.
        /// The km branch multiplies by 1000, and any other unit code multiplies by 1609.344, so 6.2
        /// mi gives 9977.93 m.
        /// </summary>
        private void myDistanceTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (myIgnoreDistanceTextChange == true)
            {
                myIgnoreDistanceTextChange = false;
                return;
            }

            if (myDistanceTextBox.Text == null || myDistanceTextBox.Text.Length == 0)
                return;

            if (myRecord != null)
            {
                double value = 0;
                try
                {
                    value = Convert.ToDouble(myDistanceTextBox.Text, CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    value = 0;
                }
                if (myDistanceUnit == 0)//km!
                {
                    value *= 1000; //m
                }
                else//mile
                {
                    value *= 1609.344; //m
                }

                if (myRecord.TrainingLength != value)
                {
                    myRecord.TrainingLength = value;
                    DisplaySpeed();
                }
            }
        }

        /// <summary>
        /// Writes the intensity text into the record. Empty text is ignored, so clearing the box
        /// does not clear the stored value.
        /// </summary>
        private void OnTypeIntensityChanged(object sender, EventArgs args)
        {
            if (myTypeIntensityComboBox.Text == null || myTypeIntensityComboBox.Text.Length == 0)
                return;

            if (myRecord != null && string.Compare(myRecord.TrainingTypeIntensity, myTypeIntensityComboBox.Text, StringComparison.Ordinal) != 0)
            {
                myRecord.TrainingTypeIntensity = myTypeIntensityComboBox.Text;
            }
        }

        /// <summary>
        /// Writes the course name into the record; empty text is ignored, as with intensity.
        /// </summary>
        private void OnCourseNameChanged(object sender, EventArgs args)
        {
            if (myCourseNameComboBox.Text == null || myCourseNameComboBox.Text.Length == 0)
                return;

            if (myRecord != null && string.Compare(myRecord.TrainingName, myCourseNameComboBox.Text, StringComparison.Ordinal) != 0)
            {
                myRecord.TrainingName = myCourseNameComboBox.Text;
            }
        }

        /// <summary>
        /// Rebuilds both drop-down lists from all records. Each list holds distinct, non-empty
        /// values, sorted with the default string comparer (current culture). Each entry is wrapped
        /// in a ComboBoxItem with black text.
        /// </summary>
        private void FillComboboxes()
        {
            myCourseNameComboBox.Items.Clear();
            myTypeIntensityComboBox.Items.Clear();

            List<String> courseNameComboboxCollection = new List<string>();
            List<String> typeIntensityComboboxCollection = new List<string>();

            foreach (SpordiaDBManager.SpordiaRecord aRecord in myDBManager.Records)
            {
                if (courseNameComboboxCollection.Contains(aRecord.TrainingName) == false && aRecord.TrainingName.Length != 0)
                {
                    courseNameComboboxCollection.Add(aRecord.TrainingName);
                }

                if (typeIntensityComboboxCollection.Contains(aRecord.TrainingTypeIntensity) == false && aRecord.TrainingTypeIntensity.Length != 0)
                {
                    typeIntensityComboboxCollection.Add(aRecord.TrainingTypeIntensity);
                }
            }

            // Only when the records supply fewer than six intensities are the six built-in
            // suggestions added, skipping any already present. If that pushes the list past nine
            // entries, all six suggestions are removed again, even one that came from a record.
            // For example, 3 custom values plus 6 gives 9, which is kept. 4 custom values plus 6
            // gives 10, which is cut back to the 4.
            if (typeIntensityComboboxCollection.Count < 6)
            {
                if (typeIntensityComboboxCollection.Contains("Easy Workout") == false)
                {
                    typeIntensityComboboxCollection.Add("Easy Workout");
                }

                if (typeIntensityComboboxCollection.Contains("Fartlek") == false)
                {
                    typeIntensityComboboxCollection.Add("Fartlek");
                }

                if (typeIntensityComboboxCollection.Contains("Intervals") == false)
                {
                    typeIntensityComboboxCollection.Add("Intervals");
                }

                if (typeIntensityComboboxCollection.Contains("Long Slow Tempo") == false)
                {
                    typeIntensityComboboxCollection.Add("Long Slow Tempo");
                }

                if (typeIntensityComboboxCollection.Contains("Max Intensity") == false)
                {
                    typeIntensityComboboxCollection.Add("Max Intensity");
                }

                if (typeIntensityComboboxCollection.Contains("Mountains") == false)
                {
                    typeIntensityComboboxCollection.Add("Mountains");
                }

                if (typeIntensityComboboxCollection.Count > 9)
                {
                    typeIntensityComboboxCollection.Remove("Easy Workout");
                    typeIntensityComboboxCollection.Remove("Fartlek");
                    typeIntensityComboboxCollection.Remove("Intervals");
                    typeIntensityComboboxCollection.Remove("Long Slow Tempo");
                    typeIntensityComboboxCollection.Remove("Max Intensity");
                    typeIntensityComboboxCollection.Remove("Mountains");
                }
            }

            // Both lists are sorted after the suggestions are merged, so the suggestions appear in
            // alphabetical order among the record values.
            courseNameComboboxCollection.Sort();
            typeIntensityComboboxCollection.Sort();

            foreach (String aString in courseNameComboboxCollection)
            {
                ComboBoxItem newCourseName = new ComboBoxItem();
                newCourseName.Foreground = Brushes.Black;
                newCourseName.Content = aString;
                myCourseNameComboBox.Items.Add(newCourseName);
            }

            foreach (String aString in typeIntensityComboboxCollection)
            {
                ComboBoxItem newTypeIntensity = new ComboBoxItem();
                newTypeIntensity.Foreground = Brushes.Black;
                newTypeIntensity.Content = aString;
                myTypeIntensityComboBox.Items.Add(newTypeIntensity);
            }
        }

        /// <summary>
        /// Opens the time editor centred on the clock icon and clamped to the virtual screen. Its
        /// Mini rectangle is the icon's screen bounds plus one pixel in each size. The handler does
        /// nothing during the 200 ms suppression window.
        /// </summary>
        private void myTimeImage_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (myIgnoreMouseEnter == true)
            {
                return;
            }

            myFocusParking.Focus();

            FenviNix.SelnodexTimeEdit myTE = new FenviNix.SelnodexTimeEdit();

            // Top-left corner of the icon in screen coordinates, used for the Mini rectangle; the
            // centre is computed separately below.
            Point myPosition = myTimeImage.PointToScreen(new Point(0, 0));
            myTE.MiniLeft = myPosition.X;
            myTE.MiniTop = myPosition.Y;
            myTE.MiniWidth = myTimeImage.ActualWidth + 1;
            myTE.MiniHeight = myTimeImage.ActualHeight + 1;

            myPosition = myTimeImage.PointToScreen(new Point(myTimeImage.ActualWidth / 2, myTimeImage.ActualHeight / 2));

            double left = myPosition.X - myTE.Width / 2;
            double top = myPosition.Y - myTE.Height / 2;
            double maxRight = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;
            double maxBottom = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;

            if (left < SystemParameters.VirtualScreenLeft)
                left = SystemParameters.VirtualScreenLeft;
            if (top < SystemParameters.VirtualScreenTop)
                top = SystemParameters.VirtualScreenTop;
            if (left + myTE.Width > maxRight)
                left = maxRight - myTE.Width;
            if (top + myTE.Height > maxBottom)
                top = maxBottom - myTE.Height;

            myTE.HorizontalOffset = left;
            myTE.VerticalOffset = top;

            Window owner = Application.Current.MainWindow;
            myTE.SetOwner(owner);

            myTE.GoingToBeClosed += new EventHandler(aTE_GoingToBeClosed);
            myTE.Start();
        }

        /// <summary>
        /// On commit it builds a TimeSpan from the popup's hour, minute and second and stores it if
        /// different. It then shows the time without a leading zero, so "01:30:00" becomes
        /// "1:30:00" while "10:00:00" stays, and recomputes the speed.
        /// </summary>
        void aTE_GoingToBeClosed(object sender, EventArgs e)
        {
            FenviNix.SelnodexTimeEdit myTE = (FenviNix.SelnodexTimeEdit)sender;
            if (myTE.SimulatedDialogResult == true)
            {
                myIgnoreMouseEnterTimer.Start();
                myIgnoreMouseEnter = true;

                if (myRecord != null)
                {
                    TimeSpan newTime = new TimeSpan(myTE.Hour, myTE.Minute, myTE.Second);
                    if (myRecord.TrainingTime != newTime)
                    {
                        myRecord.TrainingTime = newTime;
                        string displayTime = myRecord.TrainingTime.ToString();
                        if (displayTime[0] == '0')
                        {
                            displayTime = displayTime.Remove(0, 1);
                        }
                        myTimeTextBlock.Text = displayTime;
                        DisplaySpeed();
                    }
                }
            }
        }

        /// <summary>
        /// Opens the date editor on the record's calendar day, or with no preselected day (null)
        /// when the date is unset. Its top edge is placed 20 px above the icon's centre rather than
        /// centring the whole popup vertically, and it is then clamped to the virtual screen.
        /// </summary>
        private void myDateImage_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (myIgnoreMouseEnter == true)
            {
                return;
            }

            myFocusParking.Focus();

            DateTime? pickedDate = null;
            if (myRecord != null && myRecord.TrainingDate.Ticks != 0)
            {
                pickedDate = new DateTime(myRecord.TrainingDate.Year, myRecord.TrainingDate.Month, myRecord.TrainingDate.Day);
            }

            FenviNix.SelnodexDateEdit myDE = new FenviNix.SelnodexDateEdit(pickedDate, myCultureInfo, 0);

            Point myPosition = myDateImage.PointToScreen(new Point(0, 0));
            myDE.MiniLeft = myPosition.X;
            myDE.MiniTop = myPosition.Y;
            myDE.MiniWidth = myDateImage.ActualWidth + 1;
            myDE.MiniHeight = myDateImage.ActualHeight + 1;

            myPosition = myDateImage.PointToScreen(new Point(myDateImage.ActualWidth / 2, myDateImage.ActualHeight / 2));

            double left = myPosition.X - myDE.Width / 2;
            double top = myPosition.Y - 20;
            double maxRight = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;
            double maxBottom = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;

            if (left < SystemParameters.VirtualScreenLeft)
                left = SystemParameters.VirtualScreenLeft;
            if (top < SystemParameters.VirtualScreenTop)
                top = SystemParameters.VirtualScreenTop;
            if (left + myDE.Width > maxRight)
                left = maxRight - myDE.Width;
            if (top + myDE.Height > maxBottom)
                top = maxBottom - myDE.Height;

            myDE.HorizontalOffset = left;
            myDE.VerticalOffset = top;

            Window owner = Application.Current.MainWindow;
            myDE.SetOwner(owner);

            myDE.GoingToBeClosed += new EventHandler(aDE_GoingToBeClosed);
            myDE.Start();
        }

        /// <summary>
        /// On commit it stores the chosen day at midnight if it differs. SameDayCheck then gives it
        /// a minute slot after the other records of that day, and the date text is re-rendered with
        /// the same culture rule as DisplayRecord.
        /// </summary>
        void aDE_GoingToBeClosed(object sender, EventArgs e)
        {
            FenviNix.SelnodexDateEdit myDE = (FenviNix.SelnodexDateEdit)sender;
            if (myDE.SimulatedDialogResult == true)
            {
                myIgnoreMouseEnterTimer.Start();
                myIgnoreMouseEnter = true;

                if (myRecord != null)
                {
                    DateTime newDate = new DateTime(myDE.SelectedDate.Year, myDE.SelectedDate.Month, myDE.SelectedDate.Day);
                    if (myRecord.TrainingDate != newDate)
                    {
                        myRecord.TrainingDate = newDate;
                        SameDayCheck(myRecord);
                        if (this.myDateFormat.Contains("MMM"))
                        {
                            myDateTextBlock.Text = myRecord.TrainingDate.ToString(myDateFormat, myCultureInfo) + " (" + myRecord.TrainingDate.ToString("dddd", myCultureInfo) + ")";
                        }
                        else
                        {
                            myDateTextBlock.Text = myRecord.TrainingDate.ToString(myDateFormat, CultureInfo.InvariantCulture) + " (" + myRecord.TrainingDate.ToString("dddd", myCultureInfo) + ")";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renumbers all records that share record_in's calendar day. The others, in their current
        /// date order, get midnight plus 0, 1, 2 ... minutes, and record_in gets the next minute.
        /// For example, others at 00:00 and 00:05 become 00:00 and 00:01, and record_in becomes
        /// 00:02. Any other time of day on those records is replaced. If no other record shares the
        /// day, nothing changes.
        /// </summary>
        public void SameDayCheck(SpordiaDBManager.SpordiaRecord record_in)
        {
            DateTime sameDayDateTime = new DateTime(record_in.TrainingDate.Year, record_in.TrainingDate.Month, record_in.TrainingDate.Day);
            List<SpordiaDBManager.SpordiaRecord> sameDayRecords = new List<SpordiaDBManager.SpordiaRecord>();
            foreach (SpordiaDBManager.SpordiaRecord aRecord in myDBManager.Records)
            {
                if (aRecord.TrainingDate.Day == record_in.TrainingDate.Day && aRecord.TrainingDate.Month == record_in.TrainingDate.Month && aRecord.TrainingDate.Year == record_in.TrainingDate.Year && record_in != aRecord)
                {
                    sameDayRecords.Add(aRecord);
                }
            }

            if (sameDayRecords.Count != 0)
            {
                sameDayRecords.Sort(cmp);
                for (int i = 0; i < sameDayRecords.Count; i++)
                {
                    DateTime newDateTime = sameDayDateTime.AddMinutes(i);
                    if (sameDayRecords[i].TrainingDate != newDateTime)
                    {
                        sameDayRecords[i].TrainingDate = newDateTime;
                    }
                }
                record_in.TrainingDate = sameDayDateTime.AddMinutes(sameDayRecords.Count);
            }
        }

        /// <summary>
        /// Opens the sport-type picker centred on the sport icon. Unlike the date, time,
        /// temperature and heart-rate popups, its position is not clamped to the screen.
        /// </summary>
        private void aSportTypePath_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (myIgnoreMouseEnter == true)
            {
                return;
            }

            myFocusParking.Focus();

            FenviNix.SelnodexSportTypeEdit mySTE = new FenviNix.SelnodexSportTypeEdit();

            Point myPosition = mySportTypeImage.PointToScreen(new Point(0, 0));
            mySTE.MiniLeft = myPosition.X;
            mySTE.MiniTop = myPosition.Y;
            mySTE.MiniWidth = mySportTypeImage.ActualWidth + 1;
            mySTE.MiniHeight = mySportTypeImage.ActualHeight + 1;

            myPosition = mySportTypeImage.PointToScreen(new Point(mySportTypeImage.ActualWidth / 2, mySportTypeImage.ActualHeight / 2));

            mySTE.HorizontalOffset = myPosition.X - mySTE.Width / 2;
            mySTE.VerticalOffset = myPosition.Y - mySTE.Height / 2;

            Window owner = Application.Current.MainWindow;
            mySTE.SetOwner(owner);

            mySTE.GoingToBeClosed += new EventHandler(aSTE_GoingToBeClosed);
            mySTE.Start();
        }

        /// <summary>
        /// On commit it stores a new sport type if different, swaps the icon by the fixed index
        /// order, and reruns RearrangeOptional because the set of optional tiles depends on the
        /// sport.
        /// </summary>
        void aSTE_GoingToBeClosed(object sender, EventArgs e)
        {
            FenviNix.SelnodexSportTypeEdit mySTE = (FenviNix.SelnodexSportTypeEdit)sender;
            if (mySTE.SimulatedDialogResult == true)
            {
                myIgnoreMouseEnterTimer.Start();
                myIgnoreMouseEnter = true;

                if (myRecord != null && myRecord.SportType != mySTE.SelectedSportType)
                {
                    myRecord.SportType = mySTE.SelectedSportType;
                    switch (myRecord.SportType)
                    {
                        case FenviNix.SelnodexSportType.Running:
                            mySportTypeImage.Source = mySportTypeImageSources[0];
                            break;
                        case FenviNix.SelnodexSportType.RoadCycling:
                            mySportTypeImage.Source = mySportTypeImageSources[1];
                            break;
                        case FenviNix.SelnodexSportType.MountainBikeCycling:
                            mySportTypeImage.Source = mySportTypeImageSources[2];
                            break;
                        default:
                            mySportTypeImage.Source = null;
                            break;
                    }

                    RearrangeOptional();
                }
            }
        }

        /// <summary>
        /// Opens the wind-direction picker centred on the direction icon; there is no screen
        /// clamping.
        /// </summary>
        private void myWindDirectionPath_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (myIgnoreMouseEnter == true)
            {
                return;
            }

            myFocusParking.Focus();

            FenviNix.SelnodexWindDirectionEdit myWDE = new FenviNix.SelnodexWindDirectionEdit();

            Point myPosition = myWindDirectionImage.PointToScreen(new Point(0, 0));
            myWDE.MiniLeft = myPosition.X;
            myWDE.MiniTop = myPosition.Y;
            myWDE.MiniWidth = myWindDirectionImage.ActualWidth + 1;
            myWDE.MiniHeight = myWindDirectionImage.ActualHeight + 1;

            myPosition = myWindDirectionImage.PointToScreen(new Point(myWindDirectionImage.ActualWidth / 2, myWindDirectionImage.ActualHeight / 2));

            myWDE.HorizontalOffset = myPosition.X - myWDE.Width / 2;
            myWDE.VerticalOffset = myPosition.Y - myWDE.Height / 2;

            Window owner = Application.Current.MainWindow;
            myWDE.SetOwner(owner);

            myWDE.GoingToBeClosed += new EventHandler(aWDE_GoingToBeClosed);
            myWDE.Start();
        }

        /// <summary>
        /// On commit it stores the new direction and picks icon index code - 1. This assumes the
        /// popup returns a code from 1 to 9.
        /// </summary>
        void aWDE_GoingToBeClosed(object sender, EventArgs e)
        {
            FenviNix.SelnodexWindDirectionEdit myWDE = (FenviNix.SelnodexWindDirectionEdit)sender;
            if (myWDE.SimulatedDialogResult == true)
            {
                myIgnoreMouseEnterTimer.Start();
                myIgnoreMouseEnter = true;

                if (myRecord != null && myRecord.TrainingWindDirection != myWDE.SelectedWindDirection)
                {
                    myRecord.TrainingWindDirection = myWDE.SelectedWindDirection;
                    myWindDirectionImage.Source = myWindDirectionImageSources[myRecord.TrainingWindDirection - 1];
                }
            }
        }

        /// <summary>
        /// Opens the wind-strength picker with its top 50 px above the icon's centre, horizontally
        /// centred and not clamped.
        /// </summary>
        private void myWindStrengthPath_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (myIgnoreMouseEnter == true)
            {
                return;
            }

            myFocusParking.Focus();

            FenviNix.SpordiaWindStrengthEdit myWSE = new FenviNix.SpordiaWindStrengthEdit();

            Point myPosition = myWindStrengthImage.PointToScreen(new Point(0, 0));
            myWSE.MiniLeft = myPosition.X;
            myWSE.MiniTop = myPosition.Y;
            myWSE.MiniWidth = myWindStrengthImage.ActualWidth + 1;
            myWSE.MiniHeight = myWindStrengthImage.ActualHeight + 1;

            myPosition = myWindStrengthImage.PointToScreen(new Point(myWindStrengthImage.ActualWidth / 2, myWindStrengthImage.ActualHeight / 2));

            myWSE.HorizontalOffset = myPosition.X - myWSE.Width / 2;
            myWSE.VerticalOffset = myPosition.Y - 50;

            Window owner = Application.Current.MainWindow;
            myWSE.SetOwner(owner);

            myWSE.GoingToBeClosed += new EventHandler(aWSE_GoingToBeClosed);
            myWSE.Start();
        }

        /// <summary>
        /// On commit it stores the new strength and shows icon index code - 1, for codes 1 to 5.
        /// </summary>
        void aWSE_GoingToBeClosed(object sender, EventArgs e)
        {
            FenviNix.SpordiaWindStrengthEdit myWSE = (FenviNix.SpordiaWindStrengthEdit)sender;
            if (myWSE.SimulatedDialogResult == true)
            {
                myIgnoreMouseEnterTimer.Start();
                myIgnoreMouseEnter = true;

                if (myRecord != null && myRecord.TrainingWindStrength != myWSE.SelectedWindStrength)
                {
                    myRecord.TrainingWindStrength = myWSE.SelectedWindStrength;
                    myWindStrengthImage.Source = myWindStrengthImageSources[myRecord.TrainingWindStrength - 1];
                }
            }
        }

        /// <summary>
        /// Opens the feeling picker centred on the feeling icon; there is no clamping.
        /// </summary>
        private void aFeelingPath_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (myIgnoreMouseEnter == true)
            {
                return;
            }

            myFocusParking.Focus();

            FenviNix.SelnodexFeelingEdit myFE = new FenviNix.SelnodexFeelingEdit();

            Point myPosition = myFeelingImage.PointToScreen(new Point(0, 0));
            myFE.MiniLeft = myPosition.X;
            myFE.MiniTop = myPosition.Y;
            myFE.MiniWidth = myFeelingImage.ActualWidth + 1;
            myFE.MiniHeight = myFeelingImage.ActualHeight + 1;

            myPosition = myFeelingImage.PointToScreen(new Point(myFeelingImage.ActualWidth / 2, myFeelingImage.ActualHeight / 2));

            myFE.HorizontalOffset = myPosition.X - myFE.Width / 2;
            myFE.VerticalOffset = myPosition.Y - myFE.Height / 2;

            Window owner = Application.Current.MainWindow;
            myFE.SetOwner(owner);

            myFE.GoingToBeClosed += new EventHandler(aFE_GoingToBeClosed);
            myFE.Start();
        }

        /// <summary>
        /// On commit it stores the feeling and shows icon index code - 1, for codes 1 to 8.
        /// </summary>
        void aFE_GoingToBeClosed(object sender, EventArgs e)
        {
            FenviNix.SelnodexFeelingEdit myFE = (FenviNix.SelnodexFeelingEdit)sender;
            if (myFE.SimulatedDialogResult == true)
            {
                myIgnoreMouseEnterTimer.Start();
                myIgnoreMouseEnter = true;

                if (myRecord != null && myRecord.TrainingFeeling != myFE.SelectedFeeling)
                {
                    myRecord.TrainingFeeling = myFE.SelectedFeeling;
                    myFeelingImage.Source = myFeelingImageSources[myRecord.TrainingFeeling - 1];
                }
            }
        }

        /// <summary>
        /// Opens the temperature popup with starting values converted to the shown unit. A stored
        /// value counts as valid only above -31 °C. With a valid start, the record's own values are
        /// used and flagged as old. Otherwise the newest other record with a valid start, of any
        /// sport, supplies them. For example, 20.4 °C in Fahrenheit mode starts the popup at 69.
        /// </summary>
        private void myTemperatureImage_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (myIgnoreMouseEnter == true)
            {
                return;
            }

            myFocusParking.Focus();

            double tempLow = -31;
            double tempHigh = -31;
            bool isOldTemperature;

            if (myRecord.TrainingTemperatureStart > -31) //valid start
            {
                tempLow = myRecord.TrainingTemperatureStart;
                isOldTemperature = true;

                if (myRecord.TrainingTemperatureEnd > -31) //valid end
                {
                    tempHigh = myRecord.TrainingTemperatureEnd;
                }
            }
            else//invalid start
            {
                isOldTemperature = false;

                DateTime recordDateTime = new DateTime(0);
                foreach (SpordiaDBManager.SpordiaRecord aRecord in myDBManager.Records)
                {
                    // Strictly later dates win, so among records with equal dates the first one in
                    // Records order is kept.
                    if (recordDateTime < aRecord.TrainingDate && aRecord.TrainingTemperatureStart > -31 && myRecord != aRecord)
                    {
                        recordDateTime = aRecord.TrainingDate;
                        tempLow = aRecord.TrainingTemperatureStart;
                        tempHigh = aRecord.TrainingTemperatureEnd;
                    }
                }
            }

            // Fallback values 20 and 23 are used when neither this record nor any other has a
            // valid start; they are passed unconverted. highEnabled becomes false when a start
            // exists but its end is not above -31.
            bool highEnabled = true;
            int tempLowRounded = 20;
            int tempHighRounded = 23;
            if (tempLow > -31)
            {
                if (myTemperatureUnit == 1)
                {
                    tempLow = tempLow * 9 / 5 + 32;
                }
                tempLowRounded = (int)Math.Round(tempLow);

                if (tempHigh > -31)
                {
                    if (myTemperatureUnit == 1)
                    {
                        tempHigh = tempHigh * 9 / 5 + 32;
                    }
                    tempHighRounded = (int)Math.Round(tempHigh);

                    highEnabled = true;
                }
                else
                    highEnabled = false;
            }

            FenviNix.SelnodexTemperatureEdit myTempE = new FenviNix.SelnodexTemperatureEdit(myTemperatureUnit, highEnabled, tempLowRounded, tempHighRounded, isOldTemperature);

            Point myPosition = myTemperatureImage.PointToScreen(new Point(0, 0));
            myTempE.MiniLeft = myPosition.X;
            myTempE.MiniTop = myPosition.Y;
            myTempE.MiniWidth = myTemperatureImage.ActualWidth + 1;
            myTempE.MiniHeight = myTemperatureImage.ActualHeight + 1;

            myPosition = myTemperatureImage.PointToScreen(new Point(myTemperatureImage.ActualWidth / 2, myTemperatureImage.ActualHeight / 2));

            double left = myPosition.X - myTempE.Width / 2;
            double top = myPosition.Y - myTempE.Height / 2;
            double maxRight = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;
            double maxBottom = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;

            if (left < SystemParameters.VirtualScreenLeft)
                left = SystemParameters.VirtualScreenLeft;
            if (top < SystemParameters.VirtualScreenTop)
                top = SystemParameters.VirtualScreenTop;
            if (left + myTempE.Width > maxRight)
                left = maxRight - myTempE.Width;
            if (top + myTempE.Height > maxBottom)
                top = maxBottom - myTempE.Height;

            myTempE.HorizontalOffset = left;
            myTempE.VerticalOffset = top;

            // The range-switch tooltip is fetched here, when the popup opens, so it follows the
            // current language.
            SpordiaLocalizationManager myLocManager = SpordiaLocalizationManager.Instance;
            myTempE.TemperatureSwitchToolTip = myLocManager.GetLocalizedString("TEMPERATURE_RANGE_SWITCH_TOOL_TIP");

            Window owner = Application.Current.MainWindow;
            myTempE.SetOwner(owner);

            myTempE.GoingToBeClosed += new EventHandler(aTempE_GoingToBeClosed);
            myTempE.Start();
        }

        /// <summary>
        /// On commit it converts the chosen values back to Celsius, so 68 °F becomes 20 °C. A range
        /// stores start and end. A single value stores end -100, which is below the -31 threshold,
        /// so DisplayTemperature shows only the start. Suppression and the display refresh happen
        /// only when the stored pair actually changes.
        /// </summary>
        void aTempE_GoingToBeClosed(object sender, EventArgs e)
        {
            FenviNix.SelnodexTemperatureEdit myTempE = (FenviNix.SelnodexTemperatureEdit)sender;
            if (myTempE.SimulatedDialogResult == true && myRecord != null)
            {
                if (myTempE.SelectedRange)
                {
                    double newTemperatureStart = myTempE.SelectedTemperatureStart;
                    double newTemperatureEnd = myTempE.SelectedTemperatureEnd;
                    // Conversion follows the unit the popup reports, not myTemperatureUnit.
                    if (myTempE.TemperatureUnit == 1)
                    {
                        newTemperatureStart = (newTemperatureStart - 32) * 5 / 9;
                        newTemperatureEnd = (newTemperatureEnd - 32) * 5 / 9;
                    }
                    if (myRecord.TrainingTemperatureStart != newTemperatureStart || myRecord.TrainingTemperatureEnd != newTemperatureEnd)
                    {
                        myIgnoreMouseEnterTimer.Start();
                        myIgnoreMouseEnter = true;

                        myRecord.SetTrainingTemperature(newTemperatureStart, newTemperatureEnd);

                        DisplayTemperature();
                    }
                }
                else
                {
                    double newTemperatureStart = myTempE.SelectedTemperatureValue;
                    if (myTempE.TemperatureUnit == 1)
                    {
                        newTemperatureStart = (newTemperatureStart - 32) * 5 / 9;
                    }
                    if (myRecord.TrainingTemperatureStart != newTemperatureStart || myRecord.TrainingTemperatureEnd != -100)
                    {
                        myIgnoreMouseEnterTimer.Start();
                        myIgnoreMouseEnter = true;

                        myRecord.SetTrainingTemperature(newTemperatureStart, -100);

                        DisplayTemperature();
                    }
                }
            }
        }

        /// <summary>
        /// Opens the heart-rate popup. A start above 0 is the record's own value, flagged as old,
        /// and also a range if its end is above 0. Otherwise the newest other record of the same
        /// sport with a start above 0 supplies the values. With no such record the defaults 150 and
        /// -1 give a single value of 150.
        /// </summary>
        private void aHeartPath_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (myIgnoreMouseEnter == true)
            {
                return;
            }

            myFocusParking.Focus();

            bool isRange = false;
            int heartRateLow = 150;
            int heartRateHigh = -1;
            bool isOldHeartRate;

            if (myRecord.TrainingHeartRateStart > 0) //good start
            {
                heartRateLow = myRecord.TrainingHeartRateStart;
                isOldHeartRate = true;

                if (myRecord.TrainingHeartRateEnd > 0) //good end
                {
                    heartRateHigh = myRecord.TrainingHeartRateEnd;
                    isRange = true;
                }
                else
                {
                    isRange = false;
                }
            }
            else//bad start
            {
                isOldHeartRate = false;

                DateTime recordDateTime = new DateTime(0);
                FenviNix.SelnodexSportType sportType = myRecord.SportType;
                foreach (SpordiaDBManager.SpordiaRecord aRecord in myDBManager.Records)
                {
                    if (recordDateTime < aRecord.TrainingDate && sportType == aRecord.SportType && aRecord.TrainingHeartRateStart > 0 && myRecord != aRecord)
                    {
                        recordDateTime = aRecord.TrainingDate;
                        heartRateLow = aRecord.TrainingHeartRateStart;
                        heartRateHigh = aRecord.TrainingHeartRateEnd;
                    }
                }
                if (heartRateHigh > 0)
                {
                    isRange = true;
                }
                else
                {
                    isRange = false;
                }
            }

            FenviNix.SelnodexHeartRateEdit myHRE = new FenviNix.SelnodexHeartRateEdit(isRange, heartRateLow, heartRateHigh, isOldHeartRate);

            Point myPosition = myHeartRateImage.PointToScreen(new Point(0, 0));
            myHRE.MiniLeft = myPosition.X;
            myHRE.MiniTop = myPosition.Y;
            myHRE.MiniWidth = myHeartRateImage.ActualWidth + 1;
            myHRE.MiniHeight = myHeartRateImage.ActualHeight + 1;

            myPosition = myHeartRateImage.PointToScreen(new Point(myHeartRateImage.ActualWidth / 2, myHeartRateImage.ActualHeight / 2));

            double left = myPosition.X - myHRE.Width / 2;
            double top = myPosition.Y - myHRE.Height / 2;
            double maxRight = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;
            double maxBottom = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;

            if (left < SystemParameters.VirtualScreenLeft)
                left = SystemParameters.VirtualScreenLeft;
            if (top < SystemParameters.VirtualScreenTop)
                top = SystemParameters.VirtualScreenTop;
            if (left + myHRE.Width > maxRight)
                left = maxRight - myHRE.Width;
            if (top + myHRE.Height > maxBottom)
                top = maxBottom - myHRE.Height;

            myHRE.HorizontalOffset = left;
            myHRE.VerticalOffset = top;

            SpordiaLocalizationManager myLocManager = SpordiaLocalizationManager.Instance;
            myHRE.HeartRateSwitchToolTip = myLocManager.GetLocalizedString("HR_RANGE_SWITCH_TOOL_TIP");

            Window owner = Application.Current.MainWindow;
            myHRE.SetOwner(owner);

            myHRE.GoingToBeClosed += new EventHandler(aHRE_GoingToBeClosed);
            myHRE.Start();
        }

        /// <summary>
        /// On commit a range stores start and end and shows "start ~ end bpm". A single value
        /// stores end -1 and shows "value bpm". Suppression starts only when the stored pair
        /// actually changes.
        /// </summary>
        void aHRE_GoingToBeClosed(object sender, EventArgs e)
        {
            FenviNix.SelnodexHeartRateEdit myHRE = (FenviNix.SelnodexHeartRateEdit)sender;
            if (myHRE.SimulatedDialogResult == true && myRecord != null)
            {
                if (myHRE.SelectedRange)
                {
                    int newHeartRateStart = myHRE.SelectedHeartRateStart;
                    int newHeartRateEnd = myHRE.SelectedHeartRateEnd;
                    if (myRecord.TrainingHeartRateStart != newHeartRateStart || myRecord.TrainingHeartRateEnd != newHeartRateEnd)
                    {
                        myIgnoreMouseEnterTimer.Start();
                        myIgnoreMouseEnter = true;

                        myRecord.SetTrainingHeartRate(newHeartRateStart, newHeartRateEnd);

                        myHeartRateTextBlock.Text = newHeartRateStart.ToString(CultureInfo.InvariantCulture) + " ~ " + newHeartRateEnd.ToString(CultureInfo.InvariantCulture) + " bpm";
                    }
                }
                else
                {
                    int newHeartRateStart = myHRE.SelectedHeartRateValue;
                    if (myRecord.TrainingHeartRateStart != newHeartRateStart || myRecord.TrainingHeartRateEnd != -1)
                    {
                        myIgnoreMouseEnterTimer.Start();
                        myIgnoreMouseEnter = true;

                        myRecord.SetTrainingHeartRate(newHeartRateStart, -1);

                        myHeartRateTextBlock.Text = newHeartRateStart.ToString(CultureInfo.InvariantCulture) + " bpm";
                    }
                }
            }
        }

        /// <summary>
        /// Opens the weather picker centred on the weather icon; there is no clamping.
        /// </summary>
        private void aWeatherPath_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (myIgnoreMouseEnter == true)
            {
                return;
            }

            myFocusParking.Focus();

            FenviNix.SpordiaWeatherEdit myWE = new FenviNix.SpordiaWeatherEdit();

            Point myPosition = myWeatherImage.PointToScreen(new Point(0, 0));
            myWE.MiniLeft = myPosition.X;
            myWE.MiniTop = myPosition.Y;
            myWE.MiniWidth = myWeatherImage.ActualWidth + 1;
            myWE.MiniHeight = myWeatherImage.ActualHeight + 1;

            myPosition = myWeatherImage.PointToScreen(new Point(myWeatherImage.ActualWidth / 2, myWeatherImage.ActualHeight / 2));

            myWE.HorizontalOffset = myPosition.X - myWE.Width / 2;
            myWE.VerticalOffset = myPosition.Y - myWE.Height / 2;

            Window owner = Application.Current.MainWindow;
            myWE.SetOwner(owner);

            myWE.GoingToBeClosed += new EventHandler(aWE_GoingToBeClosed);
            myWE.Start();
        }

        /// <summary>
        /// On commit it stores the weather code and shows icon index code - 1, for codes 1 to 8.
        /// </summary>
        void aWE_GoingToBeClosed(object sender, EventArgs e)
        {
            FenviNix.SpordiaWeatherEdit myWE = (FenviNix.SpordiaWeatherEdit)sender;
            if (myWE.SimulatedDialogResult == true)
            {
                myIgnoreMouseEnterTimer.Start();
                myIgnoreMouseEnter = true;

                if (myRecord != null && myRecord.TrainingWeather != myWE.SelectedWeather)
                {
                    myRecord.TrainingWeather = myWE.SelectedWeather;
                    myWeatherImage.Source = myWeatherImageSources[myRecord.TrainingWeather - 1];
                }
            }
        }

        /// <summary>
        /// Writes average speed and pace from TrainingLength (m) and TrainingTime. It only does so
        /// when the speed in metres per hour is above one mile per hour and below 999990; otherwise
        /// it shows "avs: ?". For example, 10000 m in 0.5 h gives "avs: 20.00 km/h , 3:00 /km". The
        /// lower bound keeps pace under 60 min per mile (about 37 min per km), so the Minutes
        /// component alone is enough.
        /// </summary>
        private void DisplaySpeed()
        {
            double distance = myRecord.TrainingLength;
            double time = myRecord.TrainingTime.TotalHours;
            if (distance > 0 && time > 0 && distance / time < 999990 && distance / time > 1609.344)
            {
                double totalMinutes = myRecord.TrainingTime.TotalMinutes;
                string speedUnit = "";
                string paceUnit = "";
                double speed;
                double pace;
                if (myDistanceUnit == 0)
                {
                    speed = distance / (1000 * time);
                    speedUnit = " km/h";
                    pace = totalMinutes * 1000 / distance;
                    paceUnit = " /km";
                }
                else
                {
                    speed = distance / (1609.344 * time);
                    speedUnit = " mph";
                    pace = totalMinutes * 1609.344 / distance;
                    paceUnit = " /mi";
                }

                // The pace in minutes becomes minutes and seconds, with seconds zero-padded: 4.5
                // minutes shows as "4:30".
                TimeSpan paceTime = TimeSpan.FromMinutes(pace);
                string paceMinSec = paceTime.Minutes.ToString(CultureInfo.InvariantCulture) + ":" + paceTime.Seconds.ToString("00", CultureInfo.InvariantCulture);
                mySpeedTextBlock.Text = "avs: " + speed.ToString("0.00", CultureInfo.InvariantCulture) + speedUnit + " , " + paceMinSec + paceUnit;
            }
            else
            {
                mySpeedTextBlock.Text = "avs: ?";
            }
        }

        /// <summary>
        /// Shows the stored Celsius start, and " ~ end" when the end is also above -31, rounded to
        /// whole degrees in the current unit. Any start at or below -31 shows "???". For example,
        /// start 20.4 with end -100 in Fahrenheit mode shows "69".
        /// </summary>
        private void DisplayTemperature()
        {
            if (myRecord.TrainingTemperatureStart > -31)
            {
                double start = myRecord.TrainingTemperatureStart;
                if (myTemperatureUnit == 1)
                {
                    start = start * 9 / 5 + 32;
                }
                int startInt = (int)Math.Round(start);

                string finalString = startInt.ToString(CultureInfo.InvariantCulture);

                if (myRecord.TrainingTemperatureEnd > -31)
                {
                    double end = myRecord.TrainingTemperatureEnd;
                    if (myTemperatureUnit == 1)
                    {
                        end = end * 9 / 5 + 32;
                    }
                    int endInt = (int)Math.Round(end);

                    finalString += " ~ " + endInt.ToString(CultureInfo.InvariantCulture);
                }

                myTemperatureTextBlock.Text = finalString;
            }
            else
            {
                myTemperatureTextBlock.Text = "???";
            }
        }


        /// <summary>
        /// Shows the record at index_in of the database Records list, or with -1 hides all areas
        /// and drops the current record. An index at or beyond the list's end returns and leaves
        /// the current display unchanged. Each call refills both combo lists and every control. The
        /// optional layout is rerun only when the sport type differs from the record shown before.
        /// </summary>
        public void DisplayRecord(int index_in)
        {
            if (index_in == -1)
            {
                if (myRecord != null)
                {
                    myMandatoryCanvas.Visibility = Visibility.Collapsed;
                    myOptionalWrapPanel1.Visibility = Visibility.Collapsed;
                    myOptionalWrapPanel2.Visibility = Visibility.Collapsed;
                    myOptionalCanvas3.Visibility = Visibility.Collapsed;

                    myRecord = null;
                }
                return;
            }

            // Out-of-range indices, including any index when the list is empty, return without
            // touching the display.
            if (myDBManager.Records.Count <= index_in)
                return;

            // The layout depends only on sport type and config, so it is redone only when the
            // sport type differs from the previous record's. With no previous record the backup
            // stays Unknown, so any defined sport type forces a layout pass.
            FenviNix.SelnodexSportType sportTypeBackup = FenviNix.SelnodexSportType.Unknown;
            // Coming from an empty display, all four areas are made visible first;
            // RearrangeOptional then hides the unneeded ones.
            if (myRecord == null)
            {
                myMandatoryCanvas.Visibility = Visibility.Visible;
                myOptionalWrapPanel1.Visibility = Visibility.Visible;
                myOptionalWrapPanel2.Visibility = Visibility.Visible;
                myOptionalCanvas3.Visibility = Visibility.Visible;
            }
            else
            {
                sportTypeBackup = myRecord.SportType;
            }

            myRecord = myDBManager.Records[index_in];

            if (myRecord.SportType != sportTypeBackup)
            {
                RearrangeOptional();
            }

            switch (myRecord.SportType)
            {
                case FenviNix.SelnodexSportType.Running:
                    mySportTypeImage.Source = mySportTypeImageSources[0];
                    break;
                case FenviNix.SelnodexSportType.RoadCycling:
                    mySportTypeImage.Source = mySportTypeImageSources[1];
                    break;
                case FenviNix.SelnodexSportType.MountainBikeCycling:
                    mySportTypeImage.Source = mySportTypeImageSources[2];
                    break;
                default:
                    mySportTypeImage.Source = null;
                    break;
            }

            // The lists must be rebuilt before setting Text, so the record's own name and
            // intensity appear among the choices.
            FillComboboxes();

            // Setting Text raises OnCourseNameChanged and OnTypeIntensityChanged. They find the
            // same text already stored and write nothing.
            myCourseNameComboBox.Text = myRecord.TrainingName;
            myTypeIntensityComboBox.Text = myRecord.TrainingTypeIntensity;

            // Distance appears in km or miles with two decimals, and only when it changed. When
            // the text differs, the ignore flag stops the rounded text from being written back.
            // The flag is raised only for a real change because unchanged text raises no
            // TextChanged and would leave the flag set. A negative length empties the box, and the
            // handler skips empty text.
            double distance = myRecord.TrainingLength;
            if (distance >= 0)
            {
                if (myDistanceUnit == 0)
                {
                    distance /= 1000;
                }
                else
                {
                    distance /= 1609.344;
                }
                string distanceString = distance.ToString("0.00", CultureInfo.InvariantCulture);
                if (string.Compare(myDistanceTextBox.Text, distanceString, StringComparison.Ordinal) != 0)
                {
                    myIgnoreDistanceTextChange = true;
                    myDistanceTextBox.Text = distanceString;
                }
            }
            else
                myDistanceTextBox.Text = "";

            if (myRecord.TrainingDate.Ticks != 0)
            {
                // A format containing "MMM" uses month names, so it is rendered with myCultureInfo
                // (including the Slovak abbreviations). Other formats are rendered with the
                // invariant culture. The weekday in parentheses always uses myCultureInfo.
                if (this.myDateFormat.Contains("MMM"))
                {
                    myDateTextBlock.Text = myRecord.TrainingDate.ToString(myDateFormat, myCultureInfo) + " (" + myRecord.TrainingDate.ToString("dddd", myCultureInfo) + ")";
                }
                else
                {
                    myDateTextBlock.Text = myRecord.TrainingDate.ToString(myDateFormat, CultureInfo.InvariantCulture) + " (" + myRecord.TrainingDate.ToString("dddd", myCultureInfo) + ")";
                }
            }
            else
                myDateTextBlock.Text = "?";

            // Same leading-zero trim as aTE_GoingToBeClosed. A negative duration shows "?".
            if (myRecord.TrainingTime.Ticks >= 0)
            {
                string displayTime = myRecord.TrainingTime.ToString();
                if (displayTime[0] == '0')
                {
                    displayTime = displayTime.Remove(0, 1);
                }
                myTimeTextBlock.Text = displayTime;
            }
            else
                myTimeTextBlock.Text = "?";

            DisplaySpeed();

            // Each coded field picks its icon only inside its list's range: weather and feeling 1
            // to 8, wind direction 1 to 9, strength 1 to 5. Codes such as 0 for unset show the
            // placeholder icon.
            if (myRecord.TrainingWeather > 0 && myRecord.TrainingWeather < 9)
            {
                myWeatherImage.Source = myWeatherImageSources[myRecord.TrainingWeather - 1];
            }
            else
            {
                myWeatherImage.Source = myUndefinedWeatherImagesource;
            }

            if (myRecord.TrainingWindDirection > 0 && myRecord.TrainingWindDirection < 10)
            {
                myWindDirectionImage.Source = myWindDirectionImageSources[myRecord.TrainingWindDirection - 1];
            }
            else
            {
                myWindDirectionImage.Source = myUndefinedWindDirectionImagesource;
            }

            if (myRecord.TrainingWindStrength > 0 && myRecord.TrainingWindStrength < 6)
            {
                myWindStrengthImage.Source = myWindStrengthImageSources[myRecord.TrainingWindStrength - 1];
            }
            else
            {
                myWindStrengthImage.Source = myUndefinedWindStrengthImagesource;
            }

            if (myRecord.TrainingFeeling > 0 && myRecord.TrainingFeeling < 9)
            {
                myFeelingImage.Source = myFeelingImageSources[myRecord.TrainingFeeling - 1];
            }
            else
            {
                myFeelingImage.Source = myUndefinedFeelingImagesource;
            }


            DisplayTemperature();

            // Heart rate shows "start bpm" or "start ~ end bpm" when the start is above 0,
            // otherwise "??? bpm".
            if (myRecord.TrainingHeartRateStart > 0)
            {
                string displayHR;
                displayHR = myRecord.TrainingHeartRateStart.ToString(CultureInfo.InvariantCulture);
                if (myRecord.TrainingHeartRateEnd > 0)
                {
                    displayHR += " ~ " + myRecord.TrainingHeartRateEnd.ToString(CultureInfo.InvariantCulture);
                }
                displayHR += " bpm"; ;

                myHeartRateTextBlock.Text = displayHR;
            }
            else
            {
                myHeartRateTextBlock.Text = "??? bpm";
            }

            // An out-of-range group size is written back into the record as 1 before display, so
            // the slider's 1 to 10 range always holds the stored value.
            if (myRecord.TrainingNumberOfPeople < 1 || myRecord.TrainingNumberOfPeople > 10)
            {
                myRecord.TrainingNumberOfPeople = 1;
            }

            // Setting the slider raises myNumberOfPeopleSlider_ValueChanged, which writes the same
            // value and sets the same label as the branch below.
            myNumberOfPeopleSlider.Value = myRecord.TrainingNumberOfPeople;
            if (myRecord.TrainingNumberOfPeople == 1)
            {
                myNumberOfPeopleTextBlock.Text = "solo";
                myNumberOfPeoplePelotonTextImage.Visibility = Visibility.Collapsed;
            }
            else if (myRecord.TrainingNumberOfPeople < 10)
            {
                myNumberOfPeopleTextBlock.Text = (myRecord.TrainingNumberOfPeople).ToString(CultureInfo.InvariantCulture);
                myNumberOfPeoplePelotonTextImage.Visibility = Visibility.Collapsed;
            }
            else
            {
                myNumberOfPeopleTextBlock.Text = "";
                myNumberOfPeoplePelotonTextImage.Visibility = Visibility.Visible;
            }

            // Max speed is stored in km/h and shown divided by 1.609344 in mph mode. Values at or
            // below 0 empty the box, for example 40 km/h shows "24.85". The ignore flag keeps
            // 24.85 mph from being stored back as 39.99 km/h.
            double max = myRecord.TrainingMaxSpeed;
            if (max > 0)
            {
                if (myDistanceUnit == 1)
                {
                    max /= 1.609344;
                }

                string maxString = max.ToString("0.00", CultureInfo.InvariantCulture);
                if (string.Compare(myMaxSpeedTextBox.Text, maxString, StringComparison.Ordinal) != 0)
                {
                    myIgnoreSpeedTextChange = true;
                    myMaxSpeedTextBox.Text = maxString;
                }
            }
            else
                myMaxSpeedTextBox.Text = "";

            if (myRecord.TrainingCadence > 0)
            {
                myCadenceTextBox.Text = (myRecord.TrainingCadence).ToString(CultureInfo.InvariantCulture);
            }
            else
                myCadenceTextBox.Text = "";

            // Elevation is shown in whole metres or feet, so 100 m shows "328" in feet mode. The
            // flag stops 328 ft from being written back as 99.97 m. A negative value empties the
            // box.
            double elev = myRecord.TrainingElevation;
            if (elev >= 0)
            {
                if (myDistanceUnit == 1)
                {
                    elev /= 0.3048;
                }

                string elevString = ((int)Math.Round(elev)).ToString(CultureInfo.InvariantCulture);
                if (string.Compare(myElevationTextBox.Text, elevString, StringComparison.Ordinal) != 0)
                {
                    myIgnoreElevationTextChange = true;
                    myElevationTextBox.Text = elevString;
                }
            }
            else
                myElevationTextBox.Text = "";

            // A null note is normalised to an empty string in the record itself before it is
            // shown.
            if (myRecord.TrainingNotes == null)
            {
                myRecord.TrainingNotes = "";
            }
            myNotesTextBox.Text = myRecord.TrainingNotes;

            // Parks focus so no text box of the previous record keeps keyboard focus into the new
            // one.
            myFocusParking.Focus();
        }

        /// <summary>
        /// RearrangeOptional reads the dictionary given to the constructor, so changes made to that
        /// same dictionary take effect when this is called. With no record shown there is nothing
        /// to lay out.
        /// </summary>
        public void OnConfigChanged()
        {
            if (myRecord != null)
            {
                RearrangeOptional();
            }
        }

        /// <summary>
        /// Rebuilds the culture with the same mapping as the constructor, re-renders the date text
        /// with the current rule, and refreshes the tooltips and tile labels from the localisation
        /// manager. The number-of-people and unit texts are not localised and stay as they are.
        /// </summary>
        public void OnLanguageChanged(int language_in)
        {
            myLanguage = language_in;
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
                default: // making english by default
                    myCultureInfo = new CultureInfo("en-US", false);
                    break;
            }

            if (myRecord != null && myRecord.TrainingDate.Ticks != 0)
            {
                if (this.myDateFormat.Contains("MMM"))
                {
                    myDateTextBlock.Text = myRecord.TrainingDate.ToString(myDateFormat, myCultureInfo) + " (" + myRecord.TrainingDate.ToString("dddd", myCultureInfo) + ")";
                }
                else
                {
                    myDateTextBlock.Text = myRecord.TrainingDate.ToString(myDateFormat, CultureInfo.InvariantCulture) + " (" + myRecord.TrainingDate.ToString("dddd", myCultureInfo) + ")";
                }
            }

            SpordiaLocalizationManager myLocManager = SpordiaLocalizationManager.Instance;
            myDistanceUnitHandler.ToolTipString = myLocManager.GetLocalizedString("DISTANCE_UNIT_TOOL_TIP");
            myTemperatureUnitHandler.ToolTipString = myLocManager.GetLocalizedString("TEMPERATURE_UNIT_TOOL_TIP");
            myWeatherText.Text = myLocManager.GetLocalizedString("WEATHER_EDIT");
            myWindText.Text = myLocManager.GetLocalizedString("WIND_EDIT");
            myFeelingText.Text = myLocManager.GetLocalizedString("FEELING_EDIT");
            myMaxText.Text = myLocManager.GetLocalizedString("MAX_EDIT");
            mySpeedText.Text = myLocManager.GetLocalizedString("SPEED_EDIT");
            myCadenceText.Text = myLocManager.GetLocalizedString("CADENCE_EDIT");
            myElevationFirstText.Text = myLocManager.GetLocalizedString("ELEVATION1_EDIT");
            myElevationSecondText.Text = myLocManager.GetLocalizedString("ELEVATION2_EDIT");
        }

        /// <summary>
        /// Null or empty formats are ignored. Otherwise the date text is re-rendered with the new
        /// pattern when a record with a stored date is shown.
        /// </summary>
        public void OnDateFormatChanged(String dateFormat_in)
        {
            if (dateFormat_in == null || dateFormat_in.Length == 0)
                return;

            myDateFormat = dateFormat_in;
            if (myRecord != null && myRecord.TrainingDate.Ticks != 0)
            {
                if (this.myDateFormat.Contains("MMM"))
                {
                    myDateTextBlock.Text = myRecord.TrainingDate.ToString(myDateFormat, myCultureInfo) + " (" + myRecord.TrainingDate.ToString("dddd", myCultureInfo) + ")";
                }
                else
                {
                    myDateTextBlock.Text = myRecord.TrainingDate.ToString(myDateFormat, CultureInfo.InvariantCulture) + " (" + myRecord.TrainingDate.ToString("dddd", myCultureInfo) + ")";
                }
            }
        }

        /// <summary>
        /// Stores the new unit. With a record shown, it re-renders distance, speed, max speed and
        /// elevation in that unit, sets the button state and updates the "km/h"/"mph" and "m"/"ft"
        /// labels. Each box rewrite raises its ignore flag first. With no record shown, only
        /// myDistanceUnit changes.
        /// </summary>
        public void OnDistanceUnitChanged(int distanceUnit_in)
        {
            myDistanceUnit = distanceUnit_in;
            if (myRecord != null)
            {
                double distance = myRecord.TrainingLength;
                if (distance >= 0)
                {
                    if (myDistanceUnit == 0)
                    {
                        distance /= 1000;
                    }
                    else
                    {
                        distance /= 1609.344;
                    }
                    // Same two-decimal rendering as DisplayRecord: 10000 m shows "10.00" km or
                    // "6.21" mi.
                    string distanceString = distance.ToString("0.00", CultureInfo.InvariantCulture);
                    if (string.Compare(myDistanceTextBox.Text, distanceString, StringComparison.Ordinal) != 0)
                    {
                        myIgnoreDistanceTextChange = true;
                        myDistanceTextBox.Text = distanceString;
                    }
                }

                if (myDistanceUnit == 0)//km
                {
                    myDistanceUnitHandler.ButtonState = FenviNix.SpordiaButtonOnOffState.ON;
                }
                else//mile
                {
                    myDistanceUnitHandler.ButtonState = FenviNix.SpordiaButtonOnOffState.OFF;
                }

                DisplaySpeed();
                double max = myRecord.TrainingMaxSpeed;
                if (max > 0)
                {
                    if (myDistanceUnit == 1)
                    {
                        max /= 1.609344;
                    }


                    string maxString = max.ToString("0.00", CultureInfo.InvariantCulture);
                    if (string.Compare(myMaxSpeedTextBox.Text, maxString, StringComparison.Ordinal) != 0)
                    {
                        myIgnoreSpeedTextChange = true;
                        myMaxSpeedTextBox.Text = maxString;
                    }
                }

                if (myDistanceUnit == 0)
                {
                    myMaxSpeedUnitTextBlock.Text = "km/h";
                }
                else
                {
                    myMaxSpeedUnitTextBlock.Text = "mph";
                }

                double elev = myRecord.TrainingElevation;
                if (elev >= 0)
                {
                    if (myDistanceUnit == 1)
                    {
                        elev /= 0.3048;
                    }
                    string elevString = ((int)Math.Round(elev)).ToString(CultureInfo.InvariantCulture);
                    if (string.Compare(myElevationTextBox.Text, elevString, StringComparison.Ordinal) != 0)
                    {
                        myIgnoreElevationTextChange = true;
                        myElevationTextBox.Text = elevString;
                    }

                }
                if (myDistanceUnit == 0)
                {
                    myElevationUnitText.Text = "m";
                }
                else
                {
                    myElevationUnitText.Text = "ft";
                }
            }
        }

        /// <summary>
        /// Stores the new unit and, with a record shown, re-renders the temperature text and sets
        /// the button state: ON for Celsius, OFF for Fahrenheit.
        /// </summary>
        public void OnTemperatureUnitChanged(int temperatureUnit_in)
        {
            myTemperatureUnit = temperatureUnit_in;
            if (myRecord != null)
            {
                DisplayTemperature();

                if (myTemperatureUnit == 0)//celsius
                {
                    myTemperatureUnitHandler.ButtonState = FenviNix.SpordiaButtonOnOffState.ON;
                }
                else//fahrenheit
                {
                    myTemperatureUnitHandler.ButtonState = FenviNix.SpordiaButtonOnOffState.OFF;
                }
            }
        }

        #endregion

    }
}
