/*
 * Holds the whole instance state of the plug-in panel and declares no logic of its own. The fields
 * fall into groups: data base and configuration manager references with language, distance unit
 * and culture; animation objects; start and stop month and year values with week and day counts;
 * per-sport flags and their switch handlers; graph type and time period selections with one image
 * source per choice; and the shapes, brushes, axis lines, labels and info windows of the chart.
 * Nothing here assigns them, so each reference starts as null, each number as zero and each flag
 * as false.
 */
using System.Globalization;

using SpordiaConfiguration;
using SpordiaDBManager;
using SpordiaPlugin;
using FenviNix;

using System.IO;
using System.IO.Ports;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Documents;

namespace LanvoVex
{
	public partial class LanvoVexPlugin : Grid, ISpordiaPlugin
	{
		/// <summary>
		/// Being a Grid, the plug-in is itself a WPF panel, and it also implements ISpordiaPlugin.
		/// All state below lives on that one instance.
		/// </summary>
		private ImageSource myPluginImageSource;
		private ISpordiaDataBaseManager myDBManager;
		private ISpordiaConfigurationManager myConfigManager;
		private int myDistanceUnit;
		private int myLanguage;
		/// <summary>
		/// Kept apart from myLanguage, so setting one field does not change the other; both have to
		/// be updated together to stay consistent.
		/// </summary>
		private CultureInfo myCultureInfo;
		private Image myCaptionImage;
        private SelnodexButtonHandler myPlanningTextHandler;
        private DoubleAnimation myShowingAnimation;
        private DoubleAnimation myHidingAnimation;
        private Storyboard myStoryboard;
        private int myAnimationState;
        private bool myStartMonthClicked;
        private bool myStartYearClicked;
        private int myStartMonth;
        private int myStopMonth;
        private int myStartYear;
        private int myStopYear;
        private int myNumberOfWeeks;
        private int myNumberOfDays;
        private string myShortDateFormat;
        private ToolTip myDateRangeToolTip;
        private SelnodexButtonHandler myDistanceUnitHandler;
        private Grid myPlanningGrid;
        private SelnodexButtonHandler myPlanningPeriodHandler;
        private Image myPlanningSportTypeImage;
        private Style myPlanningTextBoxStyle;
        private SpordiaPlanningValues myPlanSumValues;
        /// <summary>
        /// Dictionary keys are unique, so each sport type holds at most one flag, and reading a
        /// sport that was never added through the indexer throws KeyNotFoundException.
        /// </summary>
        private Dictionary<SelnodexSportType, bool> mySports;
        private SelnodexButtonHandler myRunningSwitchHandler;
        private SelnodexButtonHandler myCyclingSwitchHandler;
        private SelnodexButtonHandler myMtbSwitchHandler;
        private SelnodexButtonHandler myFilterSwitchHandler;
        private bool myWithFilteredFlag;
        private SelnodexButtonHandler myPlanningSwitchHandler;
        private bool myWithPlanningFlag;
        private Image myGraphTypeImage;
        private int myGraphType;
        private ImageSource myGraphDistanceImageSource;
        private ImageSource myGraphTimeImageSource;
        private ImageSource myGraphSpeedImageSource;
        private ImageSource myGraphAmountImageSource;
        private Image myGraphTimePeriodImage;
        private int myGraphTimePeriod;
        private ImageSource myGraphDayImageSource;
        private ImageSource myGraphWeekImageSource;
        private ImageSource myGraphMonthImageSource;
        /// <summary>
        /// Months and weeks are drawn as rectangles, while days use lines plus a filled polygon and
        /// a polyline outline, so each period keeps its own element list.
        /// </summary>
        private List<SpordiaSSTrainingRectangle> myMonthsRectangles;
        private List<SpordiaSSTrainingRectangle> myWeeksRectangles;
        private List<SpordiaSSTrainingLine> myDaysLines;
        private Polygon myDaysGraphPolygon;
        private Polyline myDaysGraphPolyline;
        private List<SpordiaSSPlanningLine> myDaysPlanningLines;
        private double myCurrentMaxValue;
        /// <summary>
        /// The brush sets run in parallel, with one brush per charted quantity (distance, time,
        /// speed, count) for bars, polygon fills and lines.
        /// </summary>
        private LinearGradientBrush myDistanceBrush;
        private LinearGradientBrush myTimeBrush;
        private LinearGradientBrush mySpeedBrush;
        private LinearGradientBrush myCountBrush;
        private LinearGradientBrush myDistancePolygonBrush;
        private LinearGradientBrush myTimePolygonBrush;
        private LinearGradientBrush mySpeedPolygonBrush;
        private LinearGradientBrush myCountPolygonBrush;
        private Brush myLineDistanceBrush;
        private Brush myLineTimeBrush;
        private Brush myLineSpeedBrush;
        private Brush myLineCountBrush;
        /// <summary>
        /// Typed as Shape, the shared base of Rectangle, Line, Polygon, Polyline and Path, so this
        /// one list can hold any kind of drawn chart element.
        /// </summary>
        private List<Shape> myGraphUIElements;
        private List<Rectangle> mySubscribedRectangles;
        private Line myXLine;
        private Line myYLine;
        private List<Line> myDottedLines;
        private List<TextBlock> myDottedTextBlocks;
        private List<Line> myMonthXAxisLines;
        private List<TextBlock> myMonthXAxisTextBlocks;
        /// <summary>
        /// The element type is UIElement so this list can mix shapes such as Line with TextBlock
        /// labels.
        /// </summary>
        private List<UIElement> myXAxisDescriptionElements;
        private Line myXAxisStartLine;
        private Line myXAxisMidleLine;
        private Line myXAxisEndLine;
        private SelnodexInfo2LineWindow myGraph2LineInfo;
        private SelnodexInfo3LineWindow myGraph3LineInfo;
		private SelnodexInfo4LineWindow myGraph4LineInfo;
        /// <summary>
        /// Written fully qualified because System.IO, which is also imported, has its own Path
        /// class, and the bare name would not compile as ambiguous.
        /// </summary>
        private System.Windows.Shapes.Path myLineGraphPath;
        private Line myLineGraphVerticalLine;
        private int myLineGraphVerticalLineDayOffset;
        private bool myIgnoreMouseEnter;
        private Button myFocusParking;
	}
}
