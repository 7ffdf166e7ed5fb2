/*
 * Builds the plugin's whole starting state: it reads shared settings, fills every missing plugin
 * key with a default written back into the configuration dictionary, and derives a twelve-month
 * start/stop range from the stored start month and year. It then subscribes to configuration and
 * database change events, lays out a five-row, three-column grid whose first column is hidden and
 * revealed by width animations, and fills the top row with the caption, clickable range texts and
 * view switches. The order matters: the culture, date format and range fields are set before
 * UpdateDateRangeText formats them, and Construction2 runs last.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.IO;
using System.Globalization;
using SpordiaPlugin;
using SpordiaConfiguration;
using FenviNix;
using SpordiaDBManager;


namespace LanvoVex
{
  public partial class LanvoVexPlugin : Grid, ISpordiaPlugin {
    #region Instance fields

    #region Range controls fields
    /// <summary>
    /// Thirteen entries because a DateTimeFormatInfo month-name array must have 13 elements; the
    /// trailing empty string fills the slot used only by thirteen-month calendars.
    /// </summary>
    private string[] mySlovakAbbreviatedMonthNames = {"Jan", "Feb", "Mar", "Apr", "Máj", "Jún", "Júl", "Aug", "Sep", "Okt", "Nov", "Dec", ""};
    private SolidColorBrush myRangeTextBrush = new SolidColorBrush(Color.FromRgb(47, 55, 68));
    private TextBlock myStartMonthRangeText = new TextBlock();
    private TextBlock myStartYearRangeText = new TextBlock();
    private TextBlock myStopMonthRangeText = new TextBlock();
    private TextBlock myStopYearRangeText = new TextBlock();
    #endregion

    #region Planning controls fields
    /// <summary>
    /// Default planning period; the constructor replaces it with the stored value, or 1 when the
    /// key is missing or unparsable.
    /// </summary>
    private int myPlanningPeriod = 1;
    private List<TextBlock> myPlanningDateBlocks = new List<TextBlock>();
    private List<Line> myPlanningLines = new List<Line>();
    private List<SpordiaNumericTextBox> myPlanningValueBoxes = new List<SpordiaNumericTextBox>();
    private SolidColorBrush myPlanningLineBrush = new SolidColorBrush(Color.FromRgb(150, 150, 150));
    /// <summary>
    /// Sport whose plan is edited; the constructor overwrites it from the stored setting.
    /// </summary>
    private SelnodexSportType myPlanningSportType = SelnodexSportType.RoadCycling;
    private List<ImageSource> myPlanningSportTypeImageSources = new List<ImageSource>();
    private TextBlock myPlanningSum = new TextBlock();
    #endregion

    #region Statistics fields
    /// <summary>
    /// Initial capacities of 12 months, 54 weeks and 366 days cover a full year, including a leap
    /// year and partial weeks at both ends. They only size the lists and impose no limit.
    /// </summary>
    private List<SpordiaPlanningPeriod> myMonthPlanning = new List<SpordiaPlanningPeriod>(12);
    private List<SpordiaPlanningPeriod> myWeekPlanning = new List<SpordiaPlanningPeriod>(54);
    private List<SpordiaPlanningPeriod> myDayPlanning = new List<SpordiaPlanningPeriod>(366);
    private TextBlock myFilterSwitchTextBlock = new TextBlock();
    private TextBlock myPlanningSwitchTextBlock = new TextBlock();
    #endregion

    #region Graph controls fields
    private Canvas myGraphCanvas = new Canvas();
    /// <summary>
    /// Alpha 100 of 255 makes this fill semi-transparent, so whatever is drawn beneath it stays
    /// visible.
    /// </summary>
    private SolidColorBrush myPlanningBrush = new SolidColorBrush(Color.FromArgb(100, 255, 0, 0));
    private TextBlock myValueGraphFirstText = new TextBlock();
    private TextBlock myValueGraphSecondText = new TextBlock();
    private TextBlock myMonthXAxisStartYearTextBlock = new TextBlock();
    private TextBlock myMonthXAxisEndYearTextBlock = new TextBlock();
    private TextBlock myXAxisStartTopTextBlock = new TextBlock();
    private TextBlock myXAxisStartBottomTextBlock = new TextBlock();
    private TextBlock myXAxisMidleTopTextBlock = new TextBlock();
    private TextBlock myXAxisMidleBottomTextBlock = new TextBlock();
    private TextBlock myXAxisEndTopTextBlock = new TextBlock();
    private TextBlock myXAxisEndBottomTextBlock = new TextBlock();
    #endregion

    #region Window graph info
    /// <summary>
    /// Starting line count for the graph info window, whose three text blocks follow.
    /// </summary>
    private int myInfoWindowNumberOfLines = 2;
    private TextBlock myGraphInfoDateTextBlock = new TextBlock();
    private TextBlock myGraphInfoValueTextBlock = new TextBlock();
    private TextBlock myGraphInfoPlanDiffTextBlock = new TextBlock();
    #endregion

    /// <summary>
    /// Interval and Tick handler are set in the constructor; starting and stopping happen
    /// elsewhere.
    /// </summary>
    private DispatcherTimer myIgnoreMouseEnterTimer = new DispatcherTimer();

    #endregion

    #region Public functions
    /// <summary>
    /// Initializes a new instance of LanvoVexPlugin
    /// </summary>
    public LanvoVexPlugin() {
      // Both managers are shared singletons, so the event subscriptions made below tie this plugin
      // to their lifetime.
      myConfigManager = SpordiaConfigurationManager.Instance;
      myDBManager = SpordiaDataBaseManager.Instance;

      // Used only for localized strings on the caption row.
      SpordiaLocalizationManager slm = SpordiaLocalizationManager.Instance;

      myLanguage = myConfigManager.Language;
      myDistanceUnit = myConfigManager.DistanceUnit;
      // A full month name ("MMMM") is shortened so dates stay compact: "d. MMMM yyyy" becomes "d.
      // MMM yyyy", while a format such as "dd.MM.yyyy" is used as it is.
      if (myConfigManager.DateFormat.Contains("MMMM")) {
        myShortDateFormat = "d. MMM yyyy";
      } else {
        myShortDateFormat = myConfigManager.DateFormat;
      }

      // useUserOverride is false, so user changes in the OS regional settings do not alter these
      // cultures. Any language not listed falls back to US English.
      switch (myLanguage) {
        case SpordiaLanguage.English:
          myCultureInfo = new CultureInfo("en-US", false);
          break;
        case SpordiaLanguage.BritishEnglish:
          myCultureInfo = new CultureInfo("en-GB", false);
          break;
        case SpordiaLanguage.Slovak:
          myCultureInfo = new CultureInfo("sk-SK", false);
          // The new CultureInfo is writable, so its abbreviated month names can be replaced with
          // the custom Slovak set, which is 13 entries long as the property demands.
          myCultureInfo.DateTimeFormat.AbbreviatedMonthNames = mySlovakAbbreviatedMonthNames;
          break;
        default:
          myCultureInfo = new CultureInfo("en-US", false);
          break;
      }

      // At 200 ms the timer gives a short window after which OnIgnoreMouseEnterTimer runs.
      myIgnoreMouseEnterTimer.Interval = TimeSpan.FromMilliseconds(200);
      myIgnoreMouseEnterTimer.Tick += new EventHandler(OnIgnoreMouseEnterTimer);

      // Every key missing from this dictionary is added with its default below, so the defaults
      // are persisted the next time the configuration is saved.
      Dictionary<string, string> config = myConfigManager.PluginConfig;

      // An unparsable month falls back to 1. A parsable value is taken as it is and not
      // range-checked here.
      if (config.ContainsKey("SSPluginStartMonth")) {
        try {
          myStartMonth = Convert.ToInt32(config["SSPluginStartMonth"], CultureInfo.InvariantCulture);
        } catch (FormatException) {
          myStartMonth = 1;
        }
      } else {
        myStartMonth = 1;
        config.Add("SSPluginStartMonth", "1");
      }

      if (config.ContainsKey("SSPluginStartYear")) {
        try {
          myStartYear = Convert.ToInt32(config["SSPluginStartYear"], CultureInfo.InvariantCulture);
        } catch (FormatException) {
          myStartYear = DateTime.Today.Year;
        }
      } else {
        // With no stored year, a path ending in the demo database name (case-insensitive) starts
        // at 2010; any other database starts at the current year.
        if (myConfigManager.DBPath.EndsWith("demo_data.ixtezo", StringComparison.InvariantCultureIgnoreCase)) {
          myStartYear = 2010;
        } else {
          myStartYear = DateTime.Today.Year;
        }
        config.Add("SSPluginStartYear", myStartYear.ToString(CultureInfo.InvariantCulture));
      }

      // The range always spans twelve months. Start 1/2020 gives stop 12/2020; start 4/2020 gives
      // stop 3/2021, one month before the start month in the following year.
      if (myStartMonth == 1) {
        myStopMonth = 12;
        myStopYear = myStartYear;
      } else {
        myStopMonth = myStartMonth - 1;
        myStopYear = myStartYear + 1;
      }

      // Called only after start and stop month and year are all assigned.
      CalculateNumberOfWeeksAndDays();

      if (config.ContainsKey("SSPluginPlanningPeriod")) {
        try {
          myPlanningPeriod = Convert.ToInt32(config["SSPluginPlanningPeriod"], CultureInfo.InvariantCulture);
        } catch (FormatException) {
          myPlanningPeriod = 1;
        }
      } else {
        myPlanningPeriod = 1;
        config.Add("SSPluginPlanningPeriod", "1");
      }

      if (config.ContainsKey("SSPluginPlanningSportType")) {
        // Exact, case-sensitive match: an unrecognized stored value maps to Running, while a
        // missing key defaults to RoadCycling and is stored as such.
        switch (config["SSPluginPlanningSportType"]) {
          case "RoadCycling":
            myPlanningSportType = SelnodexSportType.RoadCycling;
            break;
          case "MountainBikeCycling":
            myPlanningSportType = SelnodexSportType.MountainBikeCycling;
            break;
          case "Running":
            myPlanningSportType = SelnodexSportType.Running;
            break;
          default:
            myPlanningSportType = SelnodexSportType.Running;
            break;
        }
      } else {
        myPlanningSportType = SelnodexSportType.RoadCycling;
        config.Add("SSPluginPlanningSportType", "RoadCycling");
      }

      if (config.ContainsKey("SSPluginWithFilteredFlag")) {
        // Convert.ToBoolean accepts "True"/"False" in any case; this value has no try/catch,
        // unlike the numeric settings above.
        myWithFilteredFlag = Convert.ToBoolean(config["SSPluginWithFilteredFlag"], CultureInfo.InvariantCulture);
      } else {
        myWithFilteredFlag = false;
        config.Add("SSPluginWithFilteredFlag", myWithFilteredFlag.ToString(CultureInfo.InvariantCulture));
      }

      // One on/off switch per sport. Defaults are Running off, road cycling on and mountain biking
      // on, each written back as "True" or "False".
      mySports = new Dictionary<SelnodexSportType, bool>(3);
      if (config.ContainsKey("SSPluginRunningSwitch")) {
        mySports.Add(SelnodexSportType.Running, Convert.ToBoolean(config["SSPluginRunningSwitch"], CultureInfo.InvariantCulture));
      } else {
        mySports.Add(SelnodexSportType.Running, false);
        config.Add("SSPluginRunningSwitch", mySports[SelnodexSportType.Running].ToString(CultureInfo.InvariantCulture));
      }

      if (config.ContainsKey("SSPluginRoadCyclingSwitch")) {
        mySports.Add(SelnodexSportType.RoadCycling, Convert.ToBoolean(config["SSPluginRoadCyclingSwitch"], CultureInfo.InvariantCulture));
      } else {
        mySports.Add(SelnodexSportType.RoadCycling, true);
        config.Add("SSPluginRoadCyclingSwitch", mySports[SelnodexSportType.RoadCycling].ToString(CultureInfo.InvariantCulture));
      }

      if (config.ContainsKey("SSPluginMountainBikeCyclingSwitch")) {
        mySports.Add(SelnodexSportType.MountainBikeCycling, Convert.ToBoolean(config["SSPluginMountainBikeCyclingSwitch"], CultureInfo.InvariantCulture));
      } else {
        mySports.Add(SelnodexSportType.MountainBikeCycling, true);
        config.Add("SSPluginMountainBikeCyclingSwitch", mySports[SelnodexSportType.MountainBikeCycling].ToString(CultureInfo.InvariantCulture));
      }

      // The stored integer is cast into the graph time period; with no key the annual view is
      // used.
      if (config.ContainsKey("SSPluginGraphTimePeriod")) {
        myGraphTimePeriod = Convert.ToInt32(config["SSPluginGraphTimePeriod"], CultureInfo.InvariantCulture);
      } else {
        // Stored as the enum's integer value, so the enum order must not change or saved settings
        // will point to a different period.
        myGraphTimePeriod = (int)eSSTimePeriods.Annual;
        config.Add("SSPluginGraphTimePeriod", myGraphTimePeriod.ToString(CultureInfo.InvariantCulture));
      }

      if (config.ContainsKey("SSPluginGraphType")) {
        myGraphType = Convert.ToInt32(config["SSPluginGraphType"], CultureInfo.InvariantCulture);
      } else {
        myGraphType = (int)eSSStatisticType.Distance;
        config.Add("SSPluginGraphType", myGraphType.ToString(CultureInfo.InvariantCulture));
      }

      // Planning overlay defaults to on; the value also picks which image set the planning switch
      // shows further below.
      if (config.ContainsKey("SSPluginWithPlanningFlag")) {
        myWithPlanningFlag = Convert.ToBoolean(config["SSPluginWithPlanningFlag"], CultureInfo.InvariantCulture);
      } else {
        myWithPlanningFlag = true;
        config.Add("SSPluginWithPlanningFlag", myWithPlanningFlag.ToString(CultureInfo.InvariantCulture));
      }

      // Handlers for language, date format and unit changes, so the plugin can react when shared
      // settings change after construction.
      myConfigManager.LanguageChanged += new System.EventHandler(this.OnLanguageChanged);
      myConfigManager.DateFormatChanged += new EventHandler(this.OnDateFormatChanged);
      myConfigManager.DistanceUnitChanged += new EventHandler(this.OnDistanceUnitChanged);

      // Filter and data changes carry SpordiaDataChangedEventArgs; planning and record count
      // changes use plain EventArgs.
      myDBManager.PlanningChanged += new EventHandler(OnPlanningChanged);
      myDBManager.RecordCountChanged += new EventHandler(OnRecordCountChanged);
      myDBManager.FilterChanged += new System.EventHandler<SpordiaDataChangedEventArgs>(OnFilterChanged);
      myDBManager.DataChanged += new System.EventHandler<SpordiaDataChangedEventArgs>(OnDataChanged);

      // Pack URI into this plugin's resources; the file must be built as a resource of that
      // assembly or loading fails.
      myPluginImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/LanvoVex.png"));

      // Diagonal gradient from top-left to bottom-right, alternating tinted and white bands at 0,
      // 0.25, 0.75 and 1.
      LinearGradientBrush lgb = new LinearGradientBrush();
      lgb.StartPoint = new Point(0, 0);
      lgb.EndPoint = new Point(1, 1);
      lgb.GradientStops.Add(new GradientStop(Color.FromRgb(200, 200, 255), 0.0));
      lgb.GradientStops.Add(new GradientStop(Color.FromRgb(255, 255, 255), 0.25));
      lgb.GradientStops.Add(new GradientStop(Color.FromRgb(200, 200, 255), 0.75));
      lgb.GradientStops.Add(new GradientStop(Color.FromRgb(255, 255, 255), 1.00));
      Background = lgb;

      #region Grid initialization
      // A 9999-star width claims nearly all free space, but MaxWidth 0 keeps the column hidden.
      // The showing and hiding animations move MaxWidth between 0 and 150, so the column opens to
      // 150 pixels when space allows.
      ColumnDefinition c1width = new ColumnDefinition();
      c1width.Width = new GridLength(9999, GridUnitType.Star);
      c1width.MaxWidth = 0;

      // Fixed 20-pixel gap column between the animated side column and the main content column.
      ColumnDefinition c2width = new ColumnDefinition();
      c2width.Width = new GridLength(20, GridUnitType.Pixel);

      ColumnDefinition c3width = new ColumnDefinition();
      c3width.Width = new GridLength(1, GridUnitType.Star);

      ColumnDefinitions.Add(c1width);
      ColumnDefinitions.Add(c2width);
      ColumnDefinitions.Add(c3width);

      // Rows from top: 40 px caption, 20 px switches, 20 px statistics, content taking the rest,
      // and a 20 px bottom row. Row 0 holds the caption panel and the divider line.
      RowDefinition toprow = new RowDefinition();
      toprow.Height = new GridLength(40, GridUnitType.Pixel);

      RowDefinition switchrow = new RowDefinition();
      switchrow.Height = new GridLength(20, GridUnitType.Pixel);

      RowDefinition statisticsrow = new RowDefinition();
      statisticsrow.Height = new GridLength(20, GridUnitType.Pixel);

      RowDefinition contentrow = new RowDefinition();
      contentrow.Height = new GridLength(1, GridUnitType.Star);

      RowDefinition bottomrow = new RowDefinition();
      bottomrow.Height = new GridLength(20, GridUnitType.Pixel);

      RowDefinitions.Add(toprow);
      RowDefinitions.Add(switchrow);
      RowDefinitions.Add(statisticsrow);
      RowDefinitions.Add(contentrow);
      RowDefinitions.Add(bottomrow);
      #endregion

      #region Animation initialization
      // ColumnDefinition is not part of the visual tree, so the storyboard can only find it by
      // name once a NameScope is placed on this grid and the column is registered in it.
      NameScope.SetNameScope(this, new NameScope());
      RegisterName("ColumnDef1", c1width);

      // Opens the first column: MaxWidth goes from 0 to 150 in 0.1 s.
      myShowingAnimation = new DoubleAnimation();
      myShowingAnimation.From = 0;
      myShowingAnimation.To = 150;
      myShowingAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.1));
      Storyboard.SetTargetName(myShowingAnimation, "ColumnDef1");
      Storyboard.SetTargetProperty(myShowingAnimation, new PropertyPath(ColumnDefinition.MaxWidthProperty));

      // Reverses the showing animation: MaxWidth goes from 150 back to 0 in 0.1 s.
      myHidingAnimation = new DoubleAnimation();
      myHidingAnimation.From = 150;
      myHidingAnimation.To = 0;
      myHidingAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.1));
      Storyboard.SetTargetName(myHidingAnimation, "ColumnDef1");
      Storyboard.SetTargetProperty(myHidingAnimation, new PropertyPath(ColumnDefinition.MaxWidthProperty));

      // The storyboard starts with no children; its Completed handler is attached once here.
      myStoryboard = new Storyboard();
      myStoryboard.Completed += new EventHandler(myStoryboard_Completed);

      // Matches the starting MaxWidth of 0, so the column is initially hidden.
      myAnimationState = AnimationState.Hiding;

      #endregion

      #region Control caption row

      // Spans all three columns of row 0, so the caption stays full-width no matter how wide the
      // hidden first column grows.
      DockPanel captionPanel = new DockPanel();
      Grid.SetColumnSpan(captionPanel, 3);
      Grid.SetRow(captionPanel, 0);
      Grid.SetColumn(captionPanel, 0);

      InternalChildren.Add(captionPanel);

      myCaptionImage = new Image();
      myCaptionImage.SnapsToDevicePixels = true;
      // The localized image must load as a BitmapFrame, or the casts below throw
      // InvalidCastException. It is drawn at its pixel size.
      myCaptionImage.Source = GetLocalizedPngImageSource(@"SpordiaSSModulCaption");
      myCaptionImage.Width = ((BitmapFrame)myCaptionImage.Source).PixelWidth;
      myCaptionImage.Height = ((BitmapFrame)myCaptionImage.Source).PixelHeight;
      myCaptionImage.VerticalAlignment = VerticalAlignment.Top;
      myCaptionImage.Margin = new Thickness(10, 5, 0, 0);
      DockPanel.SetDock(myCaptionImage, Dock.Left);
      captionPanel.Children.Add(myCaptionImage);

      // One Thickness value shared by the four range texts and the dash, so they share one
      // baseline offset.
      Thickness rangeTextMargin = new Thickness(10, 11, 0, 0);
      myStartMonthRangeText.Height = 20;
      myStartMonthRangeText.Foreground = myRangeTextBrush;
      myStartMonthRangeText.FontSize = 16;
      myStartMonthRangeText.VerticalAlignment = VerticalAlignment.Top;
      myStartMonthRangeText.Margin = rangeTextMargin;
      DockPanel.SetDock(myStartMonthRangeText, Dock.Left);
      captionPanel.Children.Add(myStartMonthRangeText);
      // IsMouseOver is a read-only dependency property with no changed event, so a property
      // descriptor is used to get notified of its changes. The same descriptor serves all four
      // range texts.
      DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(TextBlock.IsMouseOverProperty, typeof(TextBlock));
      dpd.AddValueChanged(myStartMonthRangeText, new EventHandler(OnRangeTextIsMouseOverChanged));
      // Start and stop month texts share MonthRangeText_MouseDown; the year texts share
      // YearRangeText_MouseDown.
      myStartMonthRangeText.MouseDown += new MouseButtonEventHandler(MonthRangeText_MouseDown);

      myStartYearRangeText.Height = 20;
      myStartYearRangeText.Foreground = myRangeTextBrush;
      myStartYearRangeText.FontSize = 16;
      myStartYearRangeText.VerticalAlignment = VerticalAlignment.Top;
      myStartYearRangeText.Margin = rangeTextMargin;
      DockPanel.SetDock(myStartYearRangeText, Dock.Left);
      captionPanel.Children.Add(myStartYearRangeText);
      dpd.AddValueChanged(myStartYearRangeText, new EventHandler(OnRangeTextIsMouseOverChanged));
      myStartYearRangeText.MouseDown += new MouseButtonEventHandler(YearRangeText_MouseDown);

      // Plain dash between start and stop; it has no mouse handlers or tooltip.
      TextBlock tb;
      tb = new TextBlock();
      tb.Height = 20;
      tb.Foreground = myRangeTextBrush;
      tb.FontSize = 16;
      tb.VerticalAlignment = VerticalAlignment.Top;
      tb.Margin = rangeTextMargin;
      tb.Text = "-";
      DockPanel.SetDock(tb, Dock.Left);
      captionPanel.Children.Add(tb);

      myStopMonthRangeText.Height = 20;
      myStopMonthRangeText.Foreground = myRangeTextBrush;
      myStopMonthRangeText.FontSize = 16;
      myStopMonthRangeText.VerticalAlignment = VerticalAlignment.Top;
      myStopMonthRangeText.Margin = rangeTextMargin;
      DockPanel.SetDock(myStopMonthRangeText, Dock.Left);
      captionPanel.Children.Add(myStopMonthRangeText);
      dpd.AddValueChanged(myStopMonthRangeText, new EventHandler(OnRangeTextIsMouseOverChanged));
      myStopMonthRangeText.MouseDown += new MouseButtonEventHandler(MonthRangeText_MouseDown);

      myStopYearRangeText.Height = 20;
      myStopYearRangeText.Foreground = myRangeTextBrush;
      myStopYearRangeText.FontSize = 16;
      myStopYearRangeText.VerticalAlignment = VerticalAlignment.Top;
      myStopYearRangeText.Margin = rangeTextMargin;
      DockPanel.SetDock(myStopYearRangeText, Dock.Left);
      captionPanel.Children.Add(myStopYearRangeText);
      dpd.AddValueChanged(myStopYearRangeText, new EventHandler(OnRangeTextIsMouseOverChanged));
      myStopYearRangeText.MouseDown += new MouseButtonEventHandler(YearRangeText_MouseDown);

      // One tooltip instance is shared by all four range texts. It is transparent and borderless
      // so only the rounded Border drawn inside it shows.
      myDateRangeToolTip = new ToolTip();
      myDateRangeToolTip.Background = Brushes.Transparent;
      myDateRangeToolTip.HasDropShadow = false;
      myDateRangeToolTip.BorderThickness = new Thickness(0);

      // Horizontal gradient for the tooltip body; the same band positions as the window background
      // but running left to right.
      LinearGradientBrush lgb1 = new LinearGradientBrush();
      lgb1.StartPoint = new Point(0, 0.5);
      lgb1.EndPoint = new Point(1, 0.5);
      lgb1.GradientStops.Add(new GradientStop(Color.FromRgb(200, 255, 255), 0.0));
      lgb1.GradientStops.Add(new GradientStop(Color.FromRgb(255, 255, 255), 0.25));
      lgb1.GradientStops.Add(new GradientStop(Color.FromRgb(200, 255, 255), 0.75));
      lgb1.GradientStops.Add(new GradientStop(Color.FromRgb(255, 255, 255), 1.00));

      TextBlock toolTipTextBlock = new TextBlock();
      toolTipTextBlock.Background = Brushes.Transparent;
      Border b = new Border();
      b.Background = lgb1;
      b.BorderBrush = Brushes.Gray;
      b.BorderThickness = new Thickness(1);
      b.CornerRadius = new CornerRadius(25);
      b.Child = toolTipTextBlock;

      // Content must stay a Border holding a TextBlock, because the next two statements reach the
      // text through those casts. The localized text is padded with newlines and spaces so it
      // clears the 25-pixel corner radius.
      myDateRangeToolTip.Content = b;
      myDateRangeToolTip.FlowDirection = FlowDirection.LeftToRight;
      ((TextBlock)((Border)myDateRangeToolTip.Content).Child).Inlines.Clear();
      ((TextBlock)((Border)myDateRangeToolTip.Content).Child).Inlines.Add("\n " + slm.GetLocalizedString("DATE_RANGE_TOOL_TIP") + " \n");
      // Every range text uses a 500 ms first delay, 100 ms between tooltips and 20 s display time.
      myStartMonthRangeText.ToolTip = myDateRangeToolTip;
      ToolTipService.SetInitialShowDelay(myStartMonthRangeText, 500);
      ToolTipService.SetBetweenShowDelay(myStartMonthRangeText, 100);
      ToolTipService.SetShowDuration(myStartMonthRangeText, 20000);

      myStartYearRangeText.ToolTip = myDateRangeToolTip;
      ToolTipService.SetInitialShowDelay(myStartYearRangeText, 500);
      ToolTipService.SetBetweenShowDelay(myStartYearRangeText, 100);
      ToolTipService.SetShowDuration(myStartYearRangeText, 20000);

      myStopMonthRangeText.ToolTip = myDateRangeToolTip;
      ToolTipService.SetInitialShowDelay(myStopMonthRangeText, 500);
      ToolTipService.SetBetweenShowDelay(myStopMonthRangeText, 100);
      ToolTipService.SetShowDuration(myStopMonthRangeText, 20000);

      myStopYearRangeText.ToolTip = myDateRangeToolTip;
      ToolTipService.SetInitialShowDelay(myStopYearRangeText, 500);
      ToolTipService.SetBetweenShowDelay(myStopYearRangeText, 100);
      ToolTipService.SetShowDuration(myStopYearRangeText, 20000);

      // Needs the culture, short date format and range fields set above before it can fill the
      // range texts.
      UpdateDateRangeText();

      // Added after the left-docked items with no dock of its own, so it fills the rest of the
      // caption row. RightToLeft flow stacks its children from the right edge.
      StackPanel switchPanel = new StackPanel();
      switchPanel.Orientation = Orientation.Horizontal;
      switchPanel.FlowDirection = FlowDirection.RightToLeft;
      captionPanel.Children.Add(switchPanel);

      // The label is placed before the switch button; with RightToLeft flow it appears at the far
      // right.
      myPlanningSwitchTextBlock.FontSize = 12;
      myPlanningSwitchTextBlock.Foreground = new SolidColorBrush(Color.FromRgb(100, 100, 100));
      myPlanningSwitchTextBlock.TextAlignment = TextAlignment.Center;
      myPlanningSwitchTextBlock.Margin = new Thickness(5, 20, 0, 0);
      switchPanel.Children.Add(myPlanningSwitchTextBlock);
      myPlanningSwitchTextBlock.Text = slm.GetLocalizedString("PLANNING_TEXT");

      Image planningSwitchButton = new System.Windows.Controls.Image();
      planningSwitchButton.SnapsToDevicePixels = true;
      planningSwitchButton.Width = 29;
      planningSwitchButton.Height = 26;
      planningSwitchButton.Margin = new Thickness(0, 5, 0, 0);
      switchPanel.Children.Add(planningSwitchButton);

      // A transparent-filled rectangle is hit-testable, unlike one with a null fill. The -26 left
      // margin pulls it back over the 29 by 26 button, and it is handed to the button handler.
      System.Windows.Shapes.Path planningSwitchPath = new System.Windows.Shapes.Path();
      planningSwitchPath.Stroke = null;
      planningSwitchPath.Fill = Brushes.Transparent;
      planningSwitchPath.Data = new RectangleGeometry(new Rect(0, 0, 29, 26));
      planningSwitchPath.Margin = new Thickness(-26,5 , 0, 0);
      switchPanel.Children.Add(planningSwitchPath);

      // The first image set (enabled, pressed, over) is the planning-on look; the second set
      // assigned next is the planning-off look.
      myPlanningSwitchHandler = new SelnodexButtonHandler(planningSwitchButton
                                                         , PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SpordiaSSModulPlanOnEnabled.png"))
                                                         , PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SpordiaSSModulPlanOnPressed.png"))
                                                         , PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SpordiaSSModulPlanOnOver.png"))
                                                         , null
                                                         , planningSwitchPath
                                                         , 0);
      myPlanningSwitchHandler.EnabledSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SpordiaSSModulPlanOffEnabled.png"));
      myPlanningSwitchHandler.PressedSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SpordiaSSModulPlanOffPressed.png"));
      myPlanningSwitchHandler.OverSource2 = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SpordiaSSModulPlanOffOver.png"));
      myPlanningSwitchHandler.Clicked += new EventHandler<SelnodexButtonEventArgs>(OnPlanningSwitchClicked);
      myPlanningSwitchHandler.ToolTipString = slm.GetLocalizedString("PLANNING_SWITCH_TOOL_TIP");

      // The stored planning flag chooses which image set and button state the switch starts in:
      // the first set when planning is on, the second when it is off.
      if (myWithPlanningFlag) {
        planningSwitchButton.Source = myPlanningSwitchHandler.EnabledSource;
        myPlanningSwitchHandler.ButtonState = ButtonState.Enabled;
      } else {
        planningSwitchButton.Source = myPlanningSwitchHandler.EnabledSource2;
        myPlanningSwitchHandler.ButtonState = ButtonState.Enabled2;
      }


      // Shows which graph time period is active; the mouse-enter handler attached below reacts
      // when the pointer enters it.
      myGraphTimePeriodImage = new Image();
      myGraphTimePeriodImage.SnapsToDevicePixels = true;
      myGraphTimePeriodImage.Width = 32;
      myGraphTimePeriodImage.Height = 32;
      myGraphTimePeriodImage.Margin = new Thickness(10, 4, 10, 0);
      switchPanel.Children.Add(myGraphTimePeriodImage);

      myGraphDayImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SpordiaSSModulGraphDays.png"));
      myGraphWeekImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SpordiaSSModulGraphWeeks.png"));
      myGraphMonthImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eLanvoVex;Component/Resources/SpordiaSSModulGraphMonths.png"));
      // Annual shows the day image, Monthly the week image and Range the month image. Any other
      // stored value leaves the image without a source.
      if (myGraphTimePeriod == (int)eSSTimePeriods.Annual) {
        myGraphTimePeriodImage.Source = myGraphDayImageSource;
      } else if (myGraphTimePeriod == (int)eSSTimePeriods.Monthly) {
        myGraphTimePeriodImage.Source = myGraphWeekImageSource;
      } else if (myGraphTimePeriod == (int)eSSTimePeriods.Range) {
        myGraphTimePeriodImage.Source = myGraphMonthImageSource;
      }

      myGraphTimePeriodImage.MouseEnter += new MouseEventHandler(myGraphTimePeriodImage_MouseEnter);

      // A line from x 0 to 1 with Stretch.Fill stretches to the full width of the three spanned
      // columns. Aliased edges keep the one-pixel stroke sharp at the bottom of row 0.
      Line dividerline = new Line();
      dividerline.Stroke = myRangeTextBrush;
      dividerline.StrokeThickness = 1;
      RenderOptions.SetEdgeMode(dividerline, EdgeMode.Aliased);
      dividerline.X1 = 0;
      dividerline.Y1 = 1;
      dividerline.X2 = 1;
      dividerline.Y2 = 1;
      Grid.SetColumnSpan(dividerline, 3);
      Grid.SetRow(dividerline, 0);
      Grid.SetColumn(dividerline, 0);
      dividerline.Stretch = Stretch.Fill;
      dividerline.SnapsToDevicePixels = true;
      dividerline.VerticalAlignment = VerticalAlignment.Bottom;
      InternalChildren.Add(dividerline);
      #endregion

      #region Compiled functions
      // Construction continues here, after every field, the event subscriptions and the caption
      // row above are set up.
      Construction2();
      #endregion
    }
    #endregion
  }
}
