/*
 * Builds and runs the main window: a standard or borderless window whose top area holds a nested
 * split layout of plugin panels read from configuration XML, and whose 40 pixel bottom bar carries
 * the file buttons, a scrolling row of plugin on/off switches, summary texts and window controls.
 * Init must run first. It builds the bottom bar before the layout so that loading moduls can
 * switch their bottom buttons on, and it subscribes to database and configuration events that mark
 * data unsaved and refresh the summary. Moduls can be dragged between layout slots:
 * StartDragSelnodexModul removes a modul and captures the mouse, mouse moves animate a translucent
 * preview window toward a drop target through a timer, and losing capture reinserts the modul.
 * Save, open and close share checks of the save button state and the demo data path, and OnClosed
 * detaches the subscriptions that tie the window to the long-lived managers.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

using System.Xml;

using System.ComponentModel;

using System.IO;

using Microsoft.Win32;

using FenviNix;
using SpordiaConfiguration;
using SpordiaDBManager;
using SpordiaPlugin;

namespace Selnodex {
  /// <summary>
  /// This is the main window
  /// </summary>
  public sealed class SelnodexMainWindow : Window {
    #region private/protected member variables
    // managers
    ISpordiaConfigurationManager myConfigManager                = null;
    // event handlers
    ISelnodexButtonHandler        myInfoHandler                  = null;
    /// <summary>
    /// Its Enabled flag doubles as the unsaved-changes marker. Database events set it, a successful
    /// save or load clears it, and close, open and the about box read it.
    /// </summary>
    ISelnodexButtonHandler        mySaveHandler                  = null;
    ISelnodexButtonHandler        myOpenHandler                  = null;
    /// <summary>
    /// The two arrow handlers scroll the plugin switch row; DrawPluginIcons enables each one only
    /// when plugins are hidden on its side.
    /// </summary>
    ISelnodexButtonHandler        myLeftArrowHandler             = null;
    ISelnodexButtonHandler        myCloseHandler                 = null;
    /// <summary>
    /// Its three image sources are swapped between the maximize set and the restore set each time
    /// the window state toggles.
    /// </summary>
    ISelnodexButtonHandler        myMaximizeHandler              = null;
    ISelnodexButtonHandler        myMinimizeHandler              = null;
    ISelnodexButtonHandler        myRightArrowHandler            = null;
    // images
    ImageSource                  myMaximizeEnabledImageSource   = null;
    /// <summary>
    /// Kept as fields, unlike the other button images, because OnMaximizeRestoreClicked swaps them
    /// into the maximize handler at run time.
    /// </summary>
    ImageSource                  myMaximizeOverImageSource      = null;
    ImageSource                  myMaximizePressedImageSource   = null;
    ImageSource                  myRestoreEnabledImageSource    = null;
    ImageSource                  myRestoreOverImageSource       = null;
    ImageSource                  myRestorePressedImageSource    = null;
    // bottom middle
    int                          myBottomPluginPosition         = 0;
    /// <summary>
    /// Pixel shift of the first visible plugin slot from the canvas left edge; together with the
    /// index of the first visible plugin above it, this is recomputed by DrawPluginIcons, which
    /// also pulls the index back so the visible run never passes the end of the list.
    /// </summary>
    int                          myBottomPluginOffset           = 0;
    // file name
    ToolTip                      myFileNameToolTip              = null;
    /// <summary>
    /// Normal and hover foregrounds of the file name text; the hover brush is also the fixed
    /// foreground of the two summary texts.
    /// </summary>
    LinearGradientBrush          myMiddleBottomTextOverBrush    = null;
    LinearGradientBrush          myMiddleBottomTextBrush        = null;
    // maximize and restore
    SpordiaModul                 myMaximizedModul               = null;
    // number of trainings and length
    SpordiaGrid                  myTopSelnodexGrid               = null;
    // the close and position timer for the close button window
    DispatcherTimer              myCloseButtonWindowTimer       = new DispatcherTimer();
    // trick to get the close button to stay over everything
    Window                       myCloseButtonWindow            = new Window();
    // and the drag stuff
    bool                         myDragRunning                  = false;
    /// <summary>
    /// Pointer position inside the dragged modul at drag start; subtracting it from the screen
    /// pointer keeps the preview window anchored to the same spot under the cursor.
    /// </summary>
    Point                        myDragMouseOffset              = new Point();
    /// <summary>
    /// Where the modul sat before the drag, as its neighbour, side and split ratio, used to
    /// reinsert it unchanged when the release finds no drop target.
    /// </summary>
    UIElement                    myDragOriginalPartner          = null;
    SpordiaPosition              myDragOriginalPosition         = SpordiaPosition.Unknown;
    double                       myDragOriginalDivision         = 0;
    SpordiaModul                 myDragModul                    = null;
    /// <summary>
    /// Current drop target and side, recomputed on every mouse move during a drag; a non-null
    /// partner together with a known position means the release inserts the modul there.
    /// </summary>
    UIElement                    myDropPartner                  = null;
    SpordiaPosition              myDropPosition                 = SpordiaPosition.Unknown;
    /// <summary>
    /// Borderless translucent preview of the dragged modul; it takes the dropped brush while over a
    /// valid target and the floating brush otherwise.
    /// </summary>
    Window                       myDragWin                      = new Window();
    SolidColorBrush              myDroppedDragWinBrush          = new SolidColorBrush(Color.FromArgb(255, 100, 255, 100));
    SolidColorBrush              myFloatingDragWinBrush         = new SolidColorBrush(Color.FromArgb(255, 100, 100, 255));
    /// <summary>
    /// Drives the fade-out, resize, fade-in animation of the preview at render priority; Init sets
    /// a 1 ms interval so ticks come as fast as the dispatcher allows.
    /// </summary>
    DispatcherTimer              myDragResizeTimer              = new DispatcherTimer(DispatcherPriority.Render);
    double                       myCurrentDragWindowOpacity     = 0.5;
    /// <summary>
    /// Target brush and bounds the preview should take on; OnMouseMove writes them and
    /// OnDragResizeTick applies them at the bottom of the fade.
    /// </summary>
    SolidColorBrush              myNewDragWindowBrush           = null;
    double                       myNewDragWindowWidth           = 0;
    double                       myNewDragWindowHeight          = 0;
    double                       myNewDragWindowLeft            = 0;
    double                       myNewDragWindowTop             = 0;
    /// <summary>
    /// Resizing is true while an animation runs; OpacityGoingDown is true during the fade-out half,
    /// before the target is applied, and false during the fade-in half.
    /// </summary>
    bool                         myNewDragWindowResizing        = false;
    bool                         myNewDragWindowOpacityGoingDown = false;
    // the bottom middle canvas
    Canvas                       myBottomMiddleCanvas           = new Canvas();
    // the bottom plugin elements
    List<BottomPluginElement>    myPluginElements               = new List<BottomPluginElement>();
    /// <summary>
    /// Width in pixels of one plugin slot, between 24 and 72 as DrawPluginIcons sets it.
    /// </summary>
    int                          myBottomPluginWidth            = 24;
    // the file name textblock
    TextBlock                    myFileNameTextBlock            = new TextBlock();
    /// <summary>
    /// Summary texts for the record count and the total distance, rebuilt by
    /// UpdateSummaryInfoTexts.
    /// </summary>
    TextBlock                    myNumberOfTrainingsTextBlock   = new TextBlock();
    TextBlock                    myCompleteDistanceTextBlock    = new TextBlock();
    // the window move list for dragging it
    List<UIElement>              myDragMoveList                 = new List<UIElement>();
    // flag for update check
    bool                         myUpdateCheckDone              = false;
    #endregion
    #region public member functions
    /// <summary>
    /// Constructor
    /// </summary>
    public SelnodexMainWindow() {
    }

    /// <summary>
    /// Initializes the window
    /// </summary>
    public void Init() {
      // get the configuration manager
      myConfigManager = SpordiaConfigurationManager.Instance;
      // set the title
      Title = "ixteZo";
      // Normal window or style none window
      if (myConfigManager.UseNormalWindow) {
        // The standard style keeps the system frame; the else branch removes it and allows
        // transparency so only the image frame built in the init methods is seen.
        WindowStyle = WindowStyle.SingleBorderWindow;
      } else {
        WindowStyle = WindowStyle.None;                        // the window style
        AllowsTransparency = true;                             // the window is allowed to be transparent
        // With no system border, resizing relies on the grip in the lower right corner.
        ResizeMode = ResizeMode.CanResizeWithGrip;             // standard resize, grip on the lower right one which is not visible
      }
      // layout rounding
      UseLayoutRounding = true;
      // set the icon
      Uri iconUri = new Uri("pack://application:,,,/eSporDia;Component/Resources/Selnodex.ico", UriKind.RelativeOrAbsolute);
      // Decodes the embedded icon resource and uses its first frame as the window icon.
      IconBitmapDecoder ibd =
          new IconBitmapDecoder(iconUri, BitmapCreateOptions.None, BitmapCacheOption.Default);
      Icon = ibd.Frames[0];
      // the min size of the window is 250 (base element position = 50) * 50 % = 125
      MinWidth = 254; // account for the grips
      MinHeight = 250; // account for the grips
      // set the size and position
      double myLeft   = myConfigManager.WindowPositionLeft;
      double myTop    = myConfigManager.WindowPositionTop;
      double myWidth  = myConfigManager.WindowPositionWidth;
      double myHeight = myConfigManager.WindowPositionHeight;
      double myRight  = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;
      double myBottom = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;
      if (myLeft < SystemParameters.VirtualScreenLeft) {
        myLeft = SystemParameters.VirtualScreenLeft;
      }
      if (myTop < SystemParameters.VirtualScreenTop) {
        myTop = SystemParameters.VirtualScreenTop;
      }
      if (myWidth < 250.0) {
        myWidth = 250.0;
      }
      if (myHeight < MinHeight) {
        myHeight = MinHeight;
      }
      if (myLeft + myWidth > myRight) {
        myLeft = myRight - myWidth;
      }
      if (myTop + myHeight > myBottom) {
        myTop = myBottom - myHeight;
      }
      // After the shifts above, left or top can fall before the virtual screen start only when the
      // window is larger than the virtual screen; then the saved bounds are dropped for a centred
      // window. Example on a 1920 by 1080 primary screen: about 1645.7 by 925.7 at 137.1, 77.1,
      // leaving a 1/14 margin on each side.
      if (myLeft < SystemParameters.VirtualScreenLeft || myTop < SystemParameters.VirtualScreenTop) {
        // 6/7 percent of the main screen
        myWidth  = (SystemParameters.PrimaryScreenWidth * 6) / 7;
        myHeight = (SystemParameters.PrimaryScreenHeight * 6) / 7;
        // begin 1/14 of the size
        myLeft   = SystemParameters.PrimaryScreenWidth / 14;
        myTop    = SystemParameters.PrimaryScreenHeight / 14;
      }
      Left   = myLeft;
      Top    = myTop;
      Width  = myWidth;
      Height = myHeight;
      // set the background
      GradientStopCollection gsc = new GradientStopCollection(4);
      gsc.Add(new GradientStop(Color.FromRgb(100, 100, 100), 0.0));
      gsc.Add(new GradientStop(Color.FromRgb(100, 100, 100), 0.96));
      gsc.Add(new GradientStop(Color.FromArgb(1, 100, 100, 100), 0.96));
      gsc.Add(new GradientStop(Color.FromArgb(1, 100, 100, 100), 1.0));
      Background = new LinearGradientBrush(gsc, new Point(0.0, 0.0), new Point(0.0, 1.0));
      // create the main grid
      Grid mainGrid = new Grid();
      mainGrid.Width = double.NaN;
      mainGrid.Height = double.NaN;
      mainGrid.ShowGridLines = false;
      // RowDefinitions
      RowDefinition rd = new RowDefinition();
      rd.Height = new GridLength(1.0, GridUnitType.Star);
      mainGrid.RowDefinitions.Add(rd);
      rd = new RowDefinition();
      rd.Height = new GridLength(40.0, GridUnitType.Pixel);
      mainGrid.RowDefinitions.Add(rd);
      // init bottom part
      InitBottomPart(mainGrid);
      // init top part
      InitTopGridPart(mainGrid);
      // The bottom part is built before the top part on purpose. Building the layout calls
      // SetPluginState, which searches myPluginElements, and only the bottom middle part fills
      // that list; in the other order the loaded plugins would keep their switches OFF and
      // PluginState false.
      Content = mainGrid;
      // init the drag win
      myDragWin.AllowsTransparency = true;
      // The preview window is borderless, transparent-capable and kept out of the taskbar; its
      // owner is set only in OnLoaded.
      myDragWin.WindowStyle = WindowStyle.None;
      myDragWin.ShowInTaskbar = false;
      // timer init
      myDragResizeTimer.Interval = TimeSpan.FromMilliseconds(1.0);
      // Every tick runs the preview fade; the timer is started only by OnMouseMove during a drag.
      myDragResizeTimer.Tick += OnDragResizeTick;
      // window events
      Loaded += OnLoaded;
      // database events
      ISpordiaDataBaseManager myDBManager = SpordiaDataBaseManager.Instance;
      // The database manager is a singleton that outlives this window, so each subscription here
      // is matched by an unsubscription in OnClosed.
      myDBManager.DataChanged        += OnDataChanged;
      myDBManager.FilterChanged      += OnFilterChanged;
      myDBManager.RecordCountChanged += OnRecordCountChanged;
      myDBManager.PlanningChanged    += OnPlanningChanged;
      // language manager events
      myConfigManager.LanguageChanged += OnLanguageChanged;
      // conversion events
      myConfigManager.DistanceUnitChanged += OnDistanceUnitChanged;
      // number of trainings and length init info label
      UpdateSummaryInfoTexts();
    }

    /// <summary>
    /// Accessor for the top selnodex grid
    /// </summary>
    public SpordiaGrid TopSelnodexGrid {
      // Root of the split layout, set by InitTopGridPart and used for hit tests and searches
      // during drags and plugin switching.
      get { return myTopSelnodexGrid; }
      set { myTopSelnodexGrid = value; }
    }

    /// <summary>
    /// Start a selnodex modul drag
    /// </summary>
    /// <param name="modul_in">The modul to drag</param>
    /// <param name="offsetToMouse_in">The offset to the mouse</param>
    public void StartDragSelnodexModul(SpordiaModul modul_in, Point offsetToMouse_in) {
      // A null modul is ignored and leaves no drag state behind.
      if (modul_in == null) {
        return;
      }
      // set data
      myDragMouseOffset        = offsetToMouse_in;
      // Records the modul's neighbour, side and split ratio so OnLostMouseCapture can put it back
      // exactly if the drop lands nowhere; the division is read from the parent grid before the
      // modul is removed.
      myDragOriginalPartner    = modul_in.GetPartner();
      myDragOriginalPosition   = modul_in.Position;
      myDragModul              = modul_in;
      myDragOriginalDivision   = modul_in.ParentGrid.GetDivision(modul_in.Position);
      // A null partner leaves no neighbour to reinsert next to, so the drag is abandoned before
      // anything is removed.
      if (myDragOriginalPartner == null) {
        myDragModul = null;
        return;
      }
      // drag win
      myDragWin.Background = myFloatingDragWinBrush;
      myDragWin.Opacity    = 0.5;
      myDragWin.Width      = modul_in.ActualWidth;
      myDragWin.Height     = modul_in.ActualHeight;
      myDragWin.Left       = PointToScreen(Mouse.GetPosition(this)).X - offsetToMouse_in.X;
      myDragWin.Top        = PointToScreen(Mouse.GetPosition(this)).Y - offsetToMouse_in.Y;
      // remove modul
      modul_in.RemoveSpordiaModul(true);
      // show
      myDragWin.Show();
      // do not forget to Release mouse capture
      CaptureMouse();
      // The flag set last switches OnMouseMove, OnMouseLeftButtonUp and OnLostMouseCapture into
      // drag mode; the capture taken just before routes all moves and the release to this window.
      myDragRunning = true;
    }
    #endregion
    #region protected member functions
    /// <summary>
    /// Mouse move, do the selnodex modul dragging
    /// </summary>
    /// <param name="e">The mouse event args</param>
    protected override void OnMouseMove(MouseEventArgs e) {
      // DRAG
      if (myDragRunning) {
        // point is in win coords (which is == screen coords known as myDragWin.Left and myDragWin.Top
        Point pWin_mouseScreenPos = PointToScreen(e.GetPosition(this));
        // find out where we could drop the data and with which partner
        SpordiaModul dropCandidateModul = myTopSelnodexGrid.FindSpordiaModulWithPoint(pWin_mouseScreenPos);
        // The target is reset on every move so one from an earlier move is never reused; only a
        // modul under the pointer can supply a new partner and side.
        myDropPartner = null;
        myDropPosition = SpordiaPosition.Unknown;
        if (dropCandidateModul != null) {
          myDropPosition = dropCandidateModul.GetDropData(pWin_mouseScreenPos, ref myDropPartner);
        }
        //----------------partner ok---------------
        if (myDropPartner != null && myDropPosition != SpordiaPosition.Unknown) {
          // get the windows new position and size
          double newLeft = 0.0, newTop = 0.0, newWidth = 0.0, newHeight = 0.0;
          ((ISpordiaContentElement) myDropPartner).GetDropWindowPosition(myDropPosition, ref newLeft, ref newTop, ref newWidth, ref newHeight);
          // check if the new size/position is different from the old, if yes resize the window
          if (myDragWin.Width != newWidth   ||
              myDragWin.Height != newHeight ||
              myDragWin.Left != newLeft     ||
              myDragWin.Top != newTop       ||
              // if the color of the window is bad OR we are currently resizing and the new dimension is by chance again the correct one
              myDragWin.Background != myDroppedDragWinBrush ||
              (myNewDragWindowResizing && myNewDragWindowOpacityGoingDown &&
               (myNewDragWindowWidth != newWidth     ||
                myNewDragWindowHeight != newHeight   ||
                myNewDragWindowLeft != newLeft       ||
                myNewDragWindowTop != newTop         ||
                myNewDragWindowBrush != myDroppedDragWinBrush
               )
              )) {
            // The test above fires when the preview differs from the target, or when a fade-out is
            // pending whose stored target differs; the second case covers the pointer moving back
            // to bounds equal to the preview's current ones, where the stale pending target would
            // otherwise be applied. The target is stored and, unless an animation already runs,
            // opacity restarts at 0.5 and the timer starts.
            myNewDragWindowOpacityGoingDown = true;
            myNewDragWindowBrush = myDroppedDragWinBrush;
            myNewDragWindowWidth = newWidth;
            myNewDragWindowHeight = newHeight;
            myNewDragWindowLeft = newLeft;
            myNewDragWindowTop = newTop;
            if (!myNewDragWindowResizing) {
              myNewDragWindowResizing = true;
              myCurrentDragWindowOpacity = 0.5;
              myDragResizeTimer.Start();
            }
          }
        //---------------- no partner -----------------
        } else {
          // check if the window needs to be streched and moved
          if (myDragWin.Width != myDragModul.ActualWidth ||
              myDragWin.Height != myDragModul.ActualHeight ||
              // if the color of the window is bad OR we are currently resizing and the new dimension is by chance again the correct one
              myDragWin.Background != myFloatingDragWinBrush ||
              (myNewDragWindowResizing && myNewDragWindowOpacityGoingDown &&
               (myNewDragWindowWidth != myDragModul.ActualWidth     ||
                myNewDragWindowHeight != myDragModul.ActualHeight   ||
                myNewDragWindowBrush != myFloatingDragWinBrush
               )
              )) {
            // Without a target the preview animates back to the modul's own size, placed at the
            // pointer minus the drag offset, through the same stored target and timer as above.
            myNewDragWindowOpacityGoingDown = true;
            myNewDragWindowBrush = myFloatingDragWinBrush;
            myNewDragWindowWidth = myDragModul.ActualWidth;
            myNewDragWindowHeight = myDragModul.ActualHeight;
            myNewDragWindowLeft = pWin_mouseScreenPos.X - myDragMouseOffset.X;
            myNewDragWindowTop = pWin_mouseScreenPos.Y - myDragMouseOffset.Y;
            if (!myNewDragWindowResizing) {
              myNewDragWindowResizing = true;
              myCurrentDragWindowOpacity = 0.5;
              myDragResizeTimer.Start();
            }
          } else {
            // move the window
            myDragWin.Left = pWin_mouseScreenPos.X  - myDragMouseOffset.X;
            myNewDragWindowLeft = pWin_mouseScreenPos.X - myDragMouseOffset.X;
            myDragWin.Top = pWin_mouseScreenPos.Y - myDragMouseOffset.Y;
            myNewDragWindowTop = pWin_mouseScreenPos.Y - myDragMouseOffset.Y;
          }
        }
      // OTHER THINGS, like resizing
      } else {
        // Outside a drag, moves go to the default handling.
        base.OnMouseMove(e);
      }
    }

    /// <summary>
    /// Mouse left button up
    /// </summary>
    /// <param name="e">The mouse event</param>
    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
      // DRAG
      if (myDragRunning) {
        // release the mouse capture
        ReleaseMouseCapture();
      } else {
        // During a drag the release only gives up capture; that raises LostMouseCapture, and
        // OnLostMouseCapture performs the drop. The base handler runs only for releases outside a
        // drag.
        base.OnMouseLeftButtonUp(e);
      }
    }
    
    /// <summary>
    /// Lost the mouse capture
    /// </summary>
    /// <param name="e">The mouse event args</param>
    protected override void OnLostMouseCapture(MouseEventArgs e) {
      base.OnLostMouseCapture(e);
      // DRAG
      if (myDragRunning) {
        // Clearing the flag first returns mouse handling to normal; the preview is hidden before
        // the modul is reinserted.
        myDragRunning = false;
        // hide the win
        myDragWin.Hide();
        // check if we have a partner
        if (myDropPartner != null && myDropPosition != SpordiaPosition.Unknown) {
          ((ISpordiaContentElement) myDropPartner).InsertSpordiaModul(myDragModul, myDropPosition, 0.5);
        } else {
          ((ISpordiaContentElement) myDragOriginalPartner).InsertSpordiaModul(myDragModul, myDragOriginalPosition, myDragOriginalDivision);
        }
        // A valid target receives the modul with an even 0.5 split; otherwise it returns to its
        // original neighbour, side and ratio. Both partners are cast to ISpordiaContentElement, so
        // they must implement it. The references are cleared afterwards, while the drop and
        // original positions are rewritten at the next move or drag start.
        myDragModul            = null;
        myDropPartner          = null;
        myDragOriginalPartner  = null;
      }
    }

    /// <summary>
    /// Key down, the alt keys are swallowed
    /// </summary>
    /// <param name="e">The key event args</param>
    protected override void OnKeyDown(KeyEventArgs e) {
      // Alt keys and Key.System, which WPF reports for keys handled as system keys such as Alt
      // combinations, are marked handled; no other key is touched, and the base handler is not
      // called for any key.
      if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt || e.Key == Key.System) {
        e.Handled = true;
      }
    }

    /// <summary>
    /// content rendered event
    /// </summary>
    /// <param name="e">The event args</param>
    protected override void OnContentRendered(EventArgs e) {
      // The flag makes the update check run at most once per window, on the first completed
      // render.
      if (myUpdateCheckDone) {
        return;
      }
      myUpdateCheckDone = true;
      // A period of 255 turns the check off. Otherwise it runs once the whole days since the last
      // check reach the period. Example: period 7 and a last check 8 days ago give 8 >= 7, so it
      // runs; 6 days would not.
      if (myConfigManager.UpdateCheckPeriod != 255) {
        if ((DateTime.Today - myConfigManager.LastUpdateCheck).Days >= myConfigManager.UpdateCheckPeriod) {
          BraraVior checker = new BraraVior();
          bool checkResult;
          int mainVersion, subVersion;
          // GetLatestVersion is static and reports through its return value whether the server
          // answered; the instance created above is used only for the IsThisNewer comparison.
          checkResult = BraraVior.GetLatestVersion(out mainVersion, out subVersion);
          // if the server was not reachable we do not bug the user and do not updat the check date
          if (checkResult) {
            // update the time of the last update
            myConfigManager.LastUpdateCheck = DateTime.Today;
            if (checker.IsThisNewer(mainVersion, subVersion)) {
              // we got a new update ask to update
              SpordiaLocalizationManager localizationManager = SpordiaLocalizationManager.Instance;
              string question = localizationManager.GetLocalizedString("DO_UPDATE_QUESTION");
              // Every % in the localized question becomes the offered version as main.sub with
              // invariant digits; main 3 and sub 12 read 3.12.
              question = question.Replace("%", mainVersion.ToString(CultureInfo.InvariantCulture) + "." + subVersion.ToString(CultureInfo.InvariantCulture));
              SelnodexQuestionBox msgBox = new SelnodexQuestionBox(question, false);
              // The question box is centred on this window and owned by it, and ShowDialog blocks
              // until it closes.
              msgBox.Left = Left + ((this.ActualWidth / 2) - (msgBox.Width / 2));
              msgBox.Top = Top + ((this.ActualHeight / 2) - (msgBox.Height / 2));
              msgBox.Owner = this;
              msgBox.ShowDialog();
              // modal cover selnodex main window
              if (msgBox.SimulatedDialogResult == true) {
                // On yes, a cover is laid over this window while the about dialog runs modally in
                // update mode with the offered version; the using block disposes the dialog before
                // the cover closes.
                SelnodexModalCover cover = new SelnodexModalCover(this);
                cover.Show();
                using (SpordiaAboutBoxDialog about = new SpordiaAboutBoxDialog(false)) {
                  about.UpdateFlag = true;
                  about.UpdateMainVersion = mainVersion;
                  about.UpdateSubVersion = subVersion;
                  about.Left = Left + ((this.ActualWidth / 2) - (about.Width / 2));
                  about.Top = Top + ((this.ActualHeight / 2) - (about.Height / 2));
                  about.Owner = cover;
                  about.ShowDialog();
                }
                cover.Close();
              }
            }
          }
        }
      }
    }
    #endregion
    #region private member functions
    /// <summary>
    /// Window loaded, sets up the drag window owner and the close button window
    /// </summary>
    /// <param name="sender">The window</param>
    /// <param name="e">The routed event args</param>
    private void OnLoaded(object sender, RoutedEventArgs e) {
      // the drag window belongs to this window
      myDragWin.Owner = this;
      // The drag window's owner is set here and not in Init because WPF refuses an owner window
      // that has not been shown yet. The floating close button is built only for the borderless
      // style, since the standard frame has its own close box.
      if (!myConfigManager.UseNormalWindow) {
        // the close button window
        myCloseButtonWindow.WindowStyle = WindowStyle.None;
        myCloseButtonWindow.ShowInTaskbar = false;
        myCloseButtonWindow.AllowsTransparency = true;
        myCloseButtonWindow.Background = null;
        // A 24 by 24 transparent window with no background shows only the close image, and being
        // owned keeps it above this window.
        myCloseButtonWindow.Width = 24.0;
        myCloseButtonWindow.Height = 24.0;
        myCloseButtonWindow.Owner = this;
        // the close image
        System.Windows.Controls.Image closeImage = new System.Windows.Controls.Image();
        closeImage.Width = 24.0;
        closeImage.Height = 24.0;
        myCloseButtonWindow.Content = closeImage;
        // images
        Uri u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexMiniWindowClosePressed.png", UriKind.RelativeOrAbsolute);
        // Only the pressed and over images are loaded; the pressed image fills both of the first
        // two image slots, and the over image is what shows at rest.
        ImageSource closePressedSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
        u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexMiniWindowCloseOver.png", UriKind.RelativeOrAbsolute);
        ImageSource closeOverSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
        closeImage.Source = closeOverSource;
        // the close handler
        SelnodexButtonHandler closeHandler = new SelnodexButtonHandler(closeImage, closePressedSource, closePressedSource,
                                                                     closeOverSource, null, null, 0.0);
        // Shares OnCloseClicked with the bottom bar close button, so both go through the same
        // unsaved-changes check.
        closeHandler.Clicked += OnCloseClicked;
        myCloseButtonWindow.MouseLeave += CloseButtonWindowMouseLeave;
        // timer
        myCloseButtonWindowTimer.Interval = TimeSpan.FromMilliseconds(200.0);
        myCloseButtonWindowTimer.Tick += OnCloseButtonWindowTimer;
      }
    }

    /// <summary>
    /// Selnodex modul moved
    /// </summary>
    /// <param name="sender">The selnodex modul</param>
    /// <param name="e">The event args</param>
    private void SelnodexModulRemoved(object sender, EventArgs e) {
      // Expects a SpordiaModul sender. After detaching, its bottom switch is turned OFF and its
      // PluginState cleared, so the next click on that switch creates a new modul for the plugin.
      SpordiaModul modul = sender as SpordiaModul;
      // Handlers are detached here. Each modul created later in CreatixteZoGrid or
      // OnPluginSwitchClicked is subscribed afresh.
      modul.Removed -= SelnodexModulRemoved;
      modul.Maximized -= SelnodexModulMaximized;
      modul.Restored -= SelnodexModulRestored;
      modul.CloseDisabled -= SelnodexModulCloseDisabled;
      modul.CloseEnabled -= SelnodexModulCloseEnabled;
      // change the plugin state and the corresponding button state
      SetPluginState(modul.Identifier, false);
    }

    /// <summary>
    /// Selnodex modul maximized
    /// </summary>
    /// <param name="sender">The selnodex modul</param>
    /// <param name="e">The event args</param>
    private void SelnodexModulMaximized(object sender, EventArgs e) {
      // Only one maximized modul is tracked; CloseApplication and OnPluginSwitchClicked restore it
      // before changing anything.
      myMaximizedModul = sender as SpordiaModul;
    }

    /// <summary>
    /// Selnodex modul restored
    /// </summary>
    /// <param name="sender">The selnodex modul</param>
    /// <param name="e">The event args</param>
    private void SelnodexModulRestored(object sender, EventArgs e) {
      // Restoring clears the tracked modul whichever modul sent the event.
      myMaximizedModul = null;
    }

    /// <summary>
    /// Selnodex modul close disabled
    /// </summary>
    /// <param name="sender">The selnodex modul</param>
    /// <param name="e">The event args</param>
    private void SelnodexModulCloseDisabled(object sender, EventArgs e) {
      // disable the plugin switch button
      SpordiaModul modul = sender as SpordiaModul;
      // Disables the first switch whose plugin id matches the modul identifier, so the switch
      // mirrors the modul's own close state; an unknown identifier changes nothing.
      foreach (BottomPluginElement element in myPluginElements) {
        if (element.PluginId == modul.Identifier) {
          element.ButtonHandler.Enabled = false;
          break;
        }
      }
    }

    /// <summary>
    /// Selnodex modul close enabled
    /// </summary>
    /// <param name="sender">The selnodex modul</param>
    /// <param name="e">The event args</param>
    private void SelnodexModulCloseEnabled(object sender, EventArgs e) {
      // enable the plugin switch button
      SpordiaModul modul = sender as SpordiaModul;
      // Mirror of the handler above: re-enables the first matching switch.
      foreach (BottomPluginElement element in myPluginElements) {
        if (element.PluginId == modul.Identifier) {
          element.ButtonHandler.Enabled = true;
          break;
        }
      }
    }

    /// <summary>
    /// Initializes the part of the grid containing the editing grid
    /// </summary>
    /// <param name="mainGrid_in">The main grid which belongs to our window</param>
    private void InitTopGridPart(Grid mainGrid_in) {
      // create this grid and put it in the mainGrid
      Grid topGrid = new Grid();
      // A 3 by 2 grid frames the layout: 6 pixel side columns and a 6 pixel top row hold border
      // images, and the centre cell holds the layout; there is no bottom border row because the
      // bottom bar follows in the main grid.
      topGrid.Width = double.NaN;
      topGrid.Height = double.NaN;
      topGrid.ShowGridLines = false;
      Grid.SetRow(topGrid, 0);
      Grid.SetColumn(topGrid, 0);
      mainGrid_in.Children.Add(topGrid);
      // Column definitions
      ColumnDefinition cd = new ColumnDefinition();
      cd.Width = new GridLength(6.0, GridUnitType.Pixel);
      topGrid.ColumnDefinitions.Add(cd);
      cd = new ColumnDefinition();
      cd.Width = new GridLength(1.0, GridUnitType.Star);    
      topGrid.ColumnDefinitions.Add(cd);
      cd = new ColumnDefinition();
      cd.Width = new GridLength(6.0, GridUnitType.Pixel);
      topGrid.ColumnDefinitions.Add(cd);
      // Row definitions
      RowDefinition rd = new RowDefinition();
      rd.Height = new GridLength(6.0, GridUnitType.Pixel);
      topGrid.RowDefinitions.Add(rd);
      rd = new RowDefinition();
      rd.Height = new GridLength(1.0, GridUnitType.Star);
      topGrid.RowDefinitions.Add(rd);
      #region init top left
      // create top left image
      System.Windows.Controls.Image topLeftImage = new System.Windows.Controls.Image();
      // Each border piece is a drag handle for the whole window and is recorded in myDragMoveList
      // so OnClosed can detach it.
      topLeftImage.Width = 6.0;
      topLeftImage.Height = 6.0;
      Uri u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexTopLeft.png", UriKind.RelativeOrAbsolute);
      PngBitmapDecoder png1 = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      ImageSource normalImageSource = png1.Frames[0];
      topLeftImage.Source = normalImageSource;
      Grid.SetColumn(topLeftImage, 0);
      Grid.SetRow(topLeftImage, 0);
      topGrid.Children.Add(topLeftImage);
      topLeftImage.MouseLeftButtonDown += DragMove_MouseLeftButtonDown;
      myDragMoveList.Add(topLeftImage);
      #endregion
      #region init top middle
      // create top middle image
      System.Windows.Controls.Image topMiddleImage = new System.Windows.Controls.Image();
      topMiddleImage.Width = double.NaN;
      topMiddleImage.Height = 6.0;
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexTopMiddle.png", UriKind.RelativeOrAbsolute);
      PngBitmapDecoder png2 = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      ImageSource topMiddleImageSource = png2.Frames[0];
      topMiddleImage.Source = topMiddleImageSource;
      Grid.SetColumn(topMiddleImage, 1);
      Grid.SetRow(topMiddleImage, 0);
      // Fill stretches the 6 pixel high strip across the full width of the star column.
      topMiddleImage.Stretch = Stretch.Fill;
      topGrid.Children.Add(topMiddleImage);
      topMiddleImage.MouseLeftButtonDown += DragMove_MouseLeftButtonDown;
      myDragMoveList.Add(topMiddleImage);
      #endregion
      #region init top right     
      // create top right image
      System.Windows.Controls.Image topRightImage = new System.Windows.Controls.Image();
      topRightImage.Width = 6.0;
      topRightImage.Height = 6.0;
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexTopRight.png", UriKind.RelativeOrAbsolute);
      PngBitmapDecoder png3 = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      ImageSource topRightImageSource = png3.Frames[0];
      topRightImage.Source = topRightImageSource;
      Grid.SetColumn(topRightImage, 2);
      Grid.SetRow(topRightImage, 0);
      topGrid.Children.Add(topRightImage);
      // The top right corner is a drag handle only for the standard window; in borderless mode
      // hovering it pops up the floating close button.
      if (myConfigManager.UseNormalWindow) {
        topRightImage.MouseLeftButtonDown += DragMove_MouseLeftButtonDown;
        myDragMoveList.Add(topRightImage);
      } else {
        // close Button for MouseEnter event
        topRightImage.MouseEnter += TopRightMouseEnter;
      }
      #endregion    
      #region init top left/mid/right sides
      // create top left side
      System.Windows.Controls.Image topLeftSideImage = new System.Windows.Controls.Image();
      System.Windows.Controls.Image topRightSideImage = new System.Windows.Controls.Image();
      topLeftSideImage.Width = 6.0;
      topLeftSideImage.Height = double.NaN;
      topRightSideImage.Width = 6.0;
      topRightSideImage.Height = double.NaN;
      // One side line image serves both vertical edges, each stretched to the row height.
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexSideLine.png", UriKind.RelativeOrAbsolute);
      PngBitmapDecoder png4 = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      ImageSource sideLinesSource = png4.Frames[0];
      topLeftSideImage.Source = sideLinesSource;
      topRightSideImage.Source = sideLinesSource;
      Grid.SetColumn(topLeftSideImage, 0);
      Grid.SetRow(topLeftSideImage, 1);
      topLeftSideImage.Stretch = Stretch.Fill;
      topGrid.Children.Add(topLeftSideImage);
      Grid.SetColumn(topRightSideImage, 2);
      Grid.SetRow(topRightSideImage, 1);
      topRightSideImage.Stretch = Stretch.Fill;
      topGrid.Children.Add(topRightSideImage);
      topLeftSideImage.MouseLeftButtonDown += DragMove_MouseLeftButtonDown;
      topRightSideImage.MouseLeftButtonDown += DragMove_MouseLeftButtonDown;
      myDragMoveList.Add(topLeftSideImage);
      myDragMoveList.Add(topRightSideImage);
      #endregion
      #region init top middle
      // create the top selnodex grid
      SpordiaGrid topSG = CreatixteZoGrid(myConfigManager.TopXmlGrid);
      Grid.SetRow(topSG, 1);
      Grid.SetColumn(topSG, 1);
      topSG.Position = SpordiaPosition.Unknown;
      topSG.ParentGrid = null;
      topGrid.Children.Add(topSG);
      this.myTopSelnodexGrid = topSG;
      #endregion
    }

    /// <summary>
    /// Places the 24 pixel close window so it straddles the top right corner, 9 pixels above the
    /// top edge and 9 past the right edge (24 - 15), then starts the hide timer.
    /// </summary>
    private void TopRightMouseEnter(object sender, MouseEventArgs e) {
      // positioning
      myCloseButtonWindow.Left = Left + ActualWidth - 15.0;
      myCloseButtonWindow.Top = Top - 9.0;
      myCloseButtonWindow.Show();
      myCloseButtonWindowTimer.Start();
    }

    /// <summary>
    /// One-shot: the timer stops itself, then hides the popup unless the pointer has moved onto it;
    /// in that case only the popup's MouseLeave hides it later.
    /// </summary>
    private void OnCloseButtonWindowTimer(object sender_in, EventArgs e_in) {
      myCloseButtonWindowTimer.Stop();
      if (myCloseButtonWindow.IsMouseOver == false) {
        myCloseButtonWindow.Hide();
      }
    }

    /// <summary>
    /// Leaving the popup hides it at once and cancels a pending tick so that tick cannot fire later
    /// for this appearance.
    /// </summary>
    private void CloseButtonWindowMouseLeave(object sender, MouseEventArgs e) {
      if (myCloseButtonWindowTimer.IsEnabled) {
        myCloseButtonWindowTimer.Stop();
      }
      myCloseButtonWindow.Hide();
    }
        
    
    /// <summary>
    /// Gets the XML from a selnodex grid
    /// </summary>
    /// <param name="xmlDoc_in">The XML document</param>
    /// <param name="selnodexGrid_in">The selnodex grid</param>
    /// <returns>The XML node of the grid</returns>
    public XmlNode CreateXmlGrid(XmlDocument xmlDoc_in, SpordiaGrid selnodexGrid_in) {
      // Writes the grid tree in the format read by CreatixteZoGrid. Orientation is written with
      // ToString, so Horizontal and Vertical come back unchanged, and Unknown marks a single-modul
      // grid.
      XmlElement XmlChildTag = xmlDoc_in.CreateElement("Grid");
      // create attributes
      XmlAttribute orientation = xmlDoc_in.CreateAttribute("Orientation");
      orientation.Value = selnodexGrid_in.GetOrientation().ToString();
      XmlAttribute division = xmlDoc_in.CreateAttribute("Division");
      division.Value = selnodexGrid_in.GetDivision().ToString(CultureInfo.InvariantCulture);
      XmlChildTag.SetAttributeNode(orientation);
      XmlChildTag.SetAttributeNode(division);
      // create data
      if (selnodexGrid_in.GetOrientation() == SpordiaOrientation.Unknown) {
        // single frame only
        string identifier = ((SpordiaModul) selnodexGrid_in.GetElement(SpordiaPosition.Unknown)).Identifier;
        XmlElement modulElement = xmlDoc_in.CreateElement("Modul");
        XmlAttribute attrID = xmlDoc_in.CreateAttribute("Id");
        attrID.Value = identifier;
        modulElement.SetAttributeNode(attrID);
        XmlChildTag.AppendChild(modulElement);
      } else {
        // 2 sub frames -> recursion
        UIElement uiFirst = null, uiSecond = null;
        // Horizontal splits give Top then Bottom, vertical ones Left then Right, and this order is
        // what the reader maps back to first and second child. Example: a vertical grid holding
        // modul A and a horizontal grid of B over C writes Grid Vertical with Modul A and Grid
        // Horizontal, the latter holding Modul B and Modul C.
        if (selnodexGrid_in.GetOrientation() == SpordiaOrientation.Horizontal) {
          uiFirst  = selnodexGrid_in.GetElement(SpordiaPosition.Top);
          uiSecond = selnodexGrid_in.GetElement(SpordiaPosition.Bottom);
        } else { 
          uiFirst  = selnodexGrid_in.GetElement(SpordiaPosition.Left);
          uiSecond = selnodexGrid_in.GetElement(SpordiaPosition.Right);
        }
        XmlNode xmlFrst = null;
        XmlNode xmlSecnd = null;
        // Each side recurses for a nested grid or writes a bare Modul element with its Id; a side
        // that is neither grid nor modul stays null.
        SpordiaGrid tmpGrid = uiFirst as SpordiaGrid;
        if (tmpGrid != null) {
          xmlFrst = CreateXmlGrid(xmlDoc_in, tmpGrid);
        } else {
          SpordiaModul tmpModul = uiFirst as SpordiaModul;
          if (tmpModul != null) {
            string identifier = tmpModul.Identifier;
            XmlElement modulElement = xmlDoc_in.CreateElement("Modul");
            XmlAttribute attrID = xmlDoc_in.CreateAttribute("Id");
            attrID.Value = identifier;
            modulElement.SetAttributeNode(attrID);
            xmlFrst = modulElement;
          }
        }
        tmpGrid = uiSecond as SpordiaGrid;
        if (tmpGrid != null) {
          xmlSecnd = CreateXmlGrid(xmlDoc_in, tmpGrid);
        } else {
          SpordiaModul tmpModul = uiSecond as SpordiaModul;
          if (tmpModul != null) {
            string identifier = tmpModul.Identifier;
            XmlElement modulElement = xmlDoc_in.CreateElement("Modul");
            XmlAttribute attrID = xmlDoc_in.CreateAttribute("Id");
            attrID.Value = identifier;
            modulElement.SetAttributeNode(attrID);
            xmlSecnd = modulElement;
          }
        }
        // Children are appended in first, second order so reading restores them to the same sides.
        XmlChildTag.AppendChild(xmlFrst);
        XmlChildTag.AppendChild(xmlSecnd);
      }
      return XmlChildTag;
    }

    /// <summary>
    /// Creates a SpordiaGrid by XML data
    /// </summary>
    /// <param name="xmlGrid_in">The xml node containing data</param>
    /// <returns>The created selnodex grid</returns>
    private SpordiaGrid CreatixteZoGrid(XmlNode xmlGrid_in) {
      // Accepts the casing written by CreateXmlGrid and an all-caps form; any other value, Unknown
      // included, gives Unknown orientation. A missing Orientation or Division attribute makes the
      // indexer return null, so the Value access throws.
      SpordiaOrientation orient = SpordiaOrientation.Unknown;
      switch (xmlGrid_in.Attributes["Orientation"].Value) {
        case "Horizontal":
        case "HORIZONTAL":
          orient = SpordiaOrientation.Horizontal;
          break;
        case "Vertical":
        case "VERTICAL":
          orient = SpordiaOrientation.Vertical;
          break;
        default:
          orient = SpordiaOrientation.Unknown;
          break;
      }
      // XmlConvert parses independently of culture, so 0.5 reads the same under any system locale.
      double division = XmlConvert.ToDouble(xmlGrid_in.Attributes["Division"].Value);
      XmlNodeList childNodes = xmlGrid_in.ChildNodes;

      // One child must be a Modul and yields a single-modul grid; two children build a split; any
      // other count, zero included, falls through to the final throw.
      if (childNodes.Count == 1) {
        if (childNodes[0].Name != "Modul") {
          throw new ConfigurationErrorsException("Invalid Layout configuration.");
        }
        string identifier = childNodes[0].Attributes["Id"].Value;
        // An Id missing from the configured plugins throws, naming the id in the message.
        if (!myConfigManager.Plugins.ContainsKey(identifier)) {
          throw new ConfigurationErrorsException("Invalid configuration, plugin not found: " + identifier);
        }
        ISpordiaPlugin tmpPlugin = myConfigManager.Plugins[identifier];
        SpordiaModul tmpModul = new SpordiaModul(tmpPlugin.PluginName, (Panel) tmpPlugin);
        // Marks the plugin as open so its bottom switch shows ON, which relies on the bottom bar
        // having been built first; the five subscriptions that follow are removed again in
        // SelnodexModulRemoved.
        SetPluginState(tmpPlugin.PluginName, true);
        tmpModul.Removed += SelnodexModulRemoved;
        tmpModul.Maximized += SelnodexModulMaximized;
        tmpModul.Restored += SelnodexModulRestored;
        tmpModul.CloseDisabled += SelnodexModulCloseDisabled;
        tmpModul.CloseEnabled += SelnodexModulCloseEnabled;
        return new SpordiaGrid(tmpModul);
      } else if (childNodes.Count == 2) {
        UIElement uiFirst = null, uiSecond = null;
        // Each child is either a nested grid, built by recursion, or a modul handled as in the
        // single case; any other element name throws. Both sides are therefore set when the split
        // is built with the parsed orientation and division.
        if (childNodes[0].Name == "Grid") {
          uiFirst = CreatixteZoGrid(childNodes[0]);
        } else if (childNodes[0].Name == "Modul") {
          string identifier = childNodes[0].Attributes["Id"].Value;
          if (!myConfigManager.Plugins.ContainsKey(identifier)) {
            throw new ConfigurationErrorsException("Invalid configuration, plugin not found: " + identifier);
          }
          ISpordiaPlugin tmpPlugin = myConfigManager.Plugins[identifier];
          SpordiaModul tmpModul = new SpordiaModul(tmpPlugin.PluginName, (Panel) tmpPlugin);
          SetPluginState(tmpPlugin.PluginName, true);
          tmpModul.Removed += SelnodexModulRemoved;
          tmpModul.Maximized += SelnodexModulMaximized;
          tmpModul.Restored += SelnodexModulRestored;
          tmpModul.CloseDisabled += SelnodexModulCloseDisabled;
          tmpModul.CloseEnabled += SelnodexModulCloseEnabled;
          uiFirst = tmpModul;
        } else {
          throw new ConfigurationErrorsException("Invalid Layout configuration.");
        }
        if (childNodes[1].Name == "Grid") {
          uiSecond = CreatixteZoGrid(childNodes[1]);
        } else if (childNodes[1].Name == "Modul") {
          string identifier = childNodes[1].Attributes["Id"].Value;
          if (!myConfigManager.Plugins.ContainsKey(identifier)) {
            throw new ConfigurationErrorsException("Invalid configuration, plugin not found: " + identifier);
          }
          ISpordiaPlugin tmpPlugin = myConfigManager.Plugins[identifier];
          SpordiaModul tmpModul = new SpordiaModul(tmpPlugin.PluginName, (Panel) tmpPlugin);
          SetPluginState(tmpPlugin.PluginName, true);
          tmpModul.Removed += SelnodexModulRemoved;
          tmpModul.Maximized += SelnodexModulMaximized;
          tmpModul.Restored += SelnodexModulRestored;
          tmpModul.CloseDisabled += SelnodexModulCloseDisabled;
          tmpModul.CloseEnabled += SelnodexModulCloseEnabled;
          uiSecond = tmpModul;
        } else {
          throw new ConfigurationErrorsException("Invalid Layout configuration.");
        }
        if (uiFirst != null && uiSecond != null) {
          return new SpordiaGrid(null, uiFirst, uiSecond, orient, division);
        }
      }
      throw new ConfigurationErrorsException("Invalid Layout configuration.");
    }

    /// <summary>
    /// Initializes the bottom part of the grid
    /// </summary>
    /// <param name="mainGrid_in">The main grid</param>
    private void InitBottomPart(Grid mainGrid_in) {
      // create this grid and put it in the mainGrid
      Grid bottomGrid = new Grid();
      // Three columns match the bottom bar images: a fixed 128 pixel left part, a stretching
      // middle and a fixed 115 pixel right part, all in one row that fills the 40 pixel main row.
      bottomGrid.Width = double.NaN;
      bottomGrid.Height = double.NaN;
      bottomGrid.ShowGridLines = false;
      Grid.SetRow(bottomGrid, 1);
      Grid.SetColumn(bottomGrid, 0);
      mainGrid_in.Children.Add(bottomGrid);
      // Column definitions
      ColumnDefinition cd = new ColumnDefinition();
      cd.Width = new GridLength(128.0, GridUnitType.Pixel);
      bottomGrid.ColumnDefinitions.Add(cd);
      cd = new ColumnDefinition();
      cd.Width = new GridLength(1.0, GridUnitType.Star);
      bottomGrid.ColumnDefinitions.Add(cd);
      cd = new ColumnDefinition();
      cd.Width = new GridLength(115.0, GridUnitType.Pixel);
      bottomGrid.ColumnDefinitions.Add(cd);
      // Row
      RowDefinition rd = new RowDefinition();
      rd.Height = new GridLength(1.0, GridUnitType.Star);
      bottomGrid.RowDefinitions.Add(rd);
      // init left part
      InitBottomLeftPart(bottomGrid);
      // init middle part (canvas)
      InitBottomMiddlePart(bottomGrid);
      // init right part
      InitBottomRightPart(bottomGrid);
    }

    /// <summary>
    /// Initializes the left part of the bottom grid
    /// </summary>
    /// <param name="bottomGrid_in">The bottom grid which belongs to our window</param>
    private void InitBottomLeftPart(Grid bottomGrid_in) {
      // localization
      SpordiaLocalizationManager manager = SpordiaLocalizationManager.Instance;
      // create this canvas and put it in the bottomGrid
      Canvas leftCanvas = new Canvas();
      // The canvas uses absolute coordinates over the 128 by 40 background image, so every button
      // position below is tied to that artwork.
      Grid.SetColumn(leftCanvas, 0);
      Grid.SetRow(leftCanvas, 0);
      bottomGrid_in.Children.Add(leftCanvas);
      // create this image and put it in the canvas (backpart)
      System.Windows.Controls.Image leftImage = new System.Windows.Controls.Image();
      leftImage.Width = 128.0;
      leftImage.Height = 40.0;
      Uri u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexBottomLeft.png", UriKind.RelativeOrAbsolute);
      PngBitmapDecoder png = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      ImageSource imageSource = png.Frames[0];
      leftImage.Source = imageSource;
      Canvas.SetTop(leftImage, 0.0);
      Canvas.SetLeft(leftImage, 0.0);
      leftCanvas.Children.Add(leftImage);
      // create info button
      System.Windows.Controls.Image infoButton = new System.Windows.Controls.Image();
      // Buttons are plain images; their clicks come through the handlers built further down.
      infoButton.Width = 7.0;
      infoButton.Height = 14.0;
      Canvas.SetTop(infoButton, 14.0);
      Canvas.SetLeft(infoButton, 48.0);
      leftCanvas.Children.Add(infoButton);
      // create save button
      System.Windows.Controls.Image saveButton = new System.Windows.Controls.Image();
      saveButton.Width = 22.0;
      saveButton.Height = 22.0;
      Canvas.SetTop(saveButton, 11.0);
      Canvas.SetLeft(saveButton, 63.0);
      leftCanvas.Children.Add(saveButton);
      // create open button
      System.Windows.Controls.Image openButton = new System.Windows.Controls.Image();
      openButton.Width = 24.0;
      openButton.Height = 22.0;
      Canvas.SetTop(openButton, 11.0);
      Canvas.SetLeft(openButton, 82.0);
      leftCanvas.Children.Add(openButton);
      // create left arrow button
      System.Windows.Controls.Image leftArrowButton = new System.Windows.Controls.Image();
      leftArrowButton.Width = 12.0;
      leftArrowButton.Height = 14.0;
      Canvas.SetTop(leftArrowButton, 11.0);
      Canvas.SetLeft(leftArrowButton, 114.0);
      leftCanvas.Children.Add(leftArrowButton);
      // and the dragger for our window
      System.Windows.Shapes.Path leftDragPath = new System.Windows.Shapes.Path();
      // The transparent rectangle covers the whole left part and is added after the button images
      // but before their hit shapes, so it lies above the images and below the hit shapes: clicks
      // on a hit shape reach the button and clicks elsewhere drag the window. A Transparent fill,
      // unlike a null fill, is hit-testable.
      leftDragPath.Stroke = null;
      leftDragPath.Fill = Brushes.Transparent;
      leftDragPath.Data = new RectangleGeometry(new Rect(0.0, 0.0, 128.0, 40.0));
      Canvas.SetTop(leftDragPath, 0.0);
      Canvas.SetLeft(leftDragPath, 0.0);
      leftCanvas.Children.Add(leftDragPath);
      leftDragPath.MouseLeftButtonDown += DragMove_MouseLeftButtonDown;
      myDragMoveList.Add(leftDragPath);
      //--------------------mouse over effects------------
      // create shape for info button and set border tooltip
      System.Windows.Shapes.Path infoButtonActive = new System.Windows.Shapes.Path();
      // Each button gets a transparent hit shape slightly inset from its image, here 5 by 12 at
      // 49, 15 inside the 7 by 14 info image at 48, 14; it is passed to the handler as the
      // button's active area.
      infoButtonActive.Stroke = null;
      infoButtonActive.Fill = Brushes.Transparent;
      infoButtonActive.Data = new RectangleGeometry(new Rect(0.0, 0.0, 5.0, 12.0));
      Canvas.SetTop(infoButtonActive, 15.0);
      Canvas.SetLeft(infoButtonActive, 49.0);
      leftCanvas.Children.Add(infoButtonActive);
      // images
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexInfoEnabled.png", UriKind.RelativeOrAbsolute);
      ImageSource infoEnabledSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexInfoPressed.png", UriKind.RelativeOrAbsolute);
      ImageSource infoPressedSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexInfoOver.png", UriKind.RelativeOrAbsolute);
      ImageSource infoOverSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      // The info image starts in its enabled state; its handler gets no disabled image.
      infoButton.Source = infoEnabledSource;
      //--------------
      // the infoHandler
      myInfoHandler = new SelnodexButtonHandler(infoButton, infoEnabledSource, infoPressedSource, infoOverSource,
                                               null, infoButtonActive, 0.0);
      myInfoHandler.Clicked += OnInfoClicked;
      // set the tooltip
      myInfoHandler.ToolTipString = manager.GetLocalizedString("INFO_TOOL_TIP");
      //--------------
      // create shape for save button and set border tooltip
      System.Windows.Shapes.Path saveButtonActive = new System.Windows.Shapes.Path();
      saveButtonActive.Stroke = null;
      saveButtonActive.Fill = Brushes.Transparent;
      saveButtonActive.Data = new RectangleGeometry(new Rect(0.0, 0.0, 14.0, 14.0));
      Canvas.SetTop(saveButtonActive, 15.0);
      Canvas.SetLeft(saveButtonActive, 67.0);
      leftCanvas.Children.Add(saveButtonActive);
      // images
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexSaveEnabled.png", UriKind.RelativeOrAbsolute);
      ImageSource saveEnabledSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexSavePressed.png", UriKind.RelativeOrAbsolute);
      ImageSource savePressedSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexSaveOver.png", UriKind.RelativeOrAbsolute);
      ImageSource saveOverSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexSaveDisabled.png", UriKind.RelativeOrAbsolute);
      ImageSource saveDisabledSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      // Save starts disabled with its disabled image because nothing is unsaved yet; the database
      // change handlers enable it.
      saveButton.Source = saveDisabledSource;
      //------------------
      mySaveHandler = new SelnodexButtonHandler(saveButton, saveEnabledSource, savePressedSource,
                                               saveOverSource, saveDisabledSource, saveButtonActive, 0.0);
      mySaveHandler.Clicked += OnSaveClicked;
      mySaveHandler.Enabled = false;
      // set the tooltip
      mySaveHandler.ToolTipString = manager.GetLocalizedString("SAVE_TOOL_TIP");
      //-------------
      // create shape for open button and set border tooltip
      System.Windows.Shapes.Path openButtonActive = new System.Windows.Shapes.Path();
      openButtonActive.Stroke = null;
      openButtonActive.Fill = Brushes.Transparent;
      openButtonActive.Data = new RectangleGeometry(new Rect(0.0, 0.0, 16.0, 14.0));
      Canvas.SetTop(openButtonActive, 15.0);
      Canvas.SetLeft(openButtonActive, 86.0);
      leftCanvas.Children.Add(openButtonActive);
      // images
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexOpenEnabled.png", UriKind.RelativeOrAbsolute);
      ImageSource openEnabledSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexOpenPressed.png", UriKind.RelativeOrAbsolute);
      ImageSource openPressedSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexOpenOver.png", UriKind.RelativeOrAbsolute);
      ImageSource openOverSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      openButton.Source = openEnabledSource;
      //------------------
      myOpenHandler = new SelnodexButtonHandler(openButton, openEnabledSource, openPressedSource,
                                               openOverSource, null, openButtonActive, 0.0);
      myOpenHandler.Clicked += OnOpenClicked;
      // set the tooltip
      myOpenHandler.ToolTipString = manager.GetLocalizedString("OPEN_TOOL_TIP");
      //-------------
      // create shape for left arrow button
      System.Windows.Shapes.Path leftArrowButtonActive = new System.Windows.Shapes.Path();
      leftArrowButtonActive.Stroke = null;
      leftArrowButtonActive.Fill = Brushes.Transparent;
      leftArrowButtonActive.Data = new RectangleGeometry(new Rect(0.0, 0.0, 12.0, 14.0));
      Canvas.SetTop(leftArrowButtonActive, 11.0);
      Canvas.SetLeft(leftArrowButtonActive, 114.0);
      leftCanvas.Children.Add(leftArrowButtonActive);
      // images
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexLeftArrowEnabled.png", UriKind.RelativeOrAbsolute);
      ImageSource leftArrowEnabledSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexLeftArrowPressed.png", UriKind.RelativeOrAbsolute);
      ImageSource leftArrowPressedSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexLeftArrowOver.png", UriKind.RelativeOrAbsolute);
      ImageSource leftArrowOverSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexLeftArrowDisabled.png", UriKind.RelativeOrAbsolute);
      ImageSource leftArrowDisabledSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      // The left arrow starts with its disabled image but Enabled true; DrawPluginIcons sets the
      // real state once the plugin canvas gets its size.
      leftArrowButton.Source = leftArrowDisabledSource;
      //--------------------
      myLeftArrowHandler = new SelnodexButtonHandler(leftArrowButton, leftArrowEnabledSource, leftArrowPressedSource,
                                                    leftArrowOverSource, leftArrowDisabledSource, leftArrowButtonActive, 0.0);
      myLeftArrowHandler.Clicked += OnLeftArrowClicked;
      myLeftArrowHandler.Enabled = true;
    }

    /// <summary>
    /// Updates info texts
    /// </summary>
    private void UpdateSummaryInfoTexts() {
      // Both summary texts are recomputed from the full record collection on every call.
      double totalDistance = 0.0;
      ISpordiaDataBaseManager myDBManager = SpordiaDataBaseManager.Instance;
      int totalNumberOfTrainings = myDBManager.Records.Count;
      foreach (SpordiaRecord rec in myDBManager.Records) {
        totalDistance += rec.TrainingLength;
      }
      SpordiaLocalizationManager manager = SpordiaLocalizationManager.Instance;
      // Picks one of three localized word forms by count: 1 uses the singular key, 2 to 4 the 2_4
      // key, and 0 or 5 and above the 5_MAX key. Example: 3 gives 3 plus the 2_4 word, and 0 gives
      // 0 plus the 5_MAX word.
      if (totalNumberOfTrainings > 4 || totalNumberOfTrainings < 1) {
        myNumberOfTrainingsTextBlock.Text = totalNumberOfTrainings.ToString(CultureInfo.InvariantCulture) + " " + manager.GetLocalizedString("TRAININGS_5_MAX");
      }
      else if (totalNumberOfTrainings > 1) {
        myNumberOfTrainingsTextBlock.Text = totalNumberOfTrainings.ToString(CultureInfo.InvariantCulture) + " " + manager.GetLocalizedString("TRAININGS_2_4");
      }
      else {
        myNumberOfTrainingsTextBlock.Text = totalNumberOfTrainings.ToString(CultureInfo.InvariantCulture) + " " + manager.GetLocalizedString("TRAININGS_1");
      }
      // Unit 0 divides the summed lengths by 1000 and labels km; any other unit divides by
      // 1609.344, the metres in a statute mile, and labels mi. Both round to whole numbers.
      // Example: 42195 shows 42 km or 26 mi.
      if (myConfigManager.DistanceUnit == 0) {
        totalDistance = totalDistance / 1000.0;
        myCompleteDistanceTextBlock.Text = totalDistance.ToString("0", CultureInfo.InvariantCulture) + " km";
      } else {
        totalDistance = totalDistance / 1609.344;
        myCompleteDistanceTextBlock.Text = totalDistance.ToString("0", CultureInfo.InvariantCulture) + " mi";
      }
    }

    /// <summary>
    /// Initializes the middle part of the bottom grid
    /// </summary>
    /// <param name="bottomGrid_in">The bottom grid</param>
    private void InitBottomMiddlePart(Grid bottomGrid_in) {
      // create the middle canvas
      Canvas middleCanvas = new Canvas();
      // The middle background canvas stretches with its grid column, and its image brush fills
      // whatever size the canvas gets.
      middleCanvas.ClipToBounds = true;
      middleCanvas.Width = double.NaN;
      middleCanvas.Height = double.NaN;
      Grid.SetColumn(middleCanvas, 1);
      Grid.SetRow(middleCanvas, 0);
      bottomGrid_in.Children.Add(middleCanvas);
      // create back image
      Uri u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexBottomMiddle.png", UriKind.RelativeOrAbsolute);
      PngBitmapDecoder png = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      ImageSource backImage = png.Frames[0];
      middleCanvas.Background = new ImageBrush(backImage);
      // and the dragger for our window
      System.Windows.Shapes.Path middleLine = new System.Windows.Shapes.Path();
      middleLine.VerticalAlignment = VerticalAlignment.Center;
      middleLine.ClipToBounds = true;
      middleLine.Stroke = null;
      middleLine.Fill = Brushes.Transparent;
      // The drag rectangle is as wide as the virtual screen and 40 high, so it covers the middle
      // strip at any window width; the canvas clips the excess.
      middleLine.Data = new RectangleGeometry(new Rect(0.0, 0.0, SystemParameters.VirtualScreenWidth, 40.0));
      Canvas.SetTop(middleLine, 0.0);
      Canvas.SetLeft(middleLine, 0.0);
      middleCanvas.Children.Add(middleLine);
      middleLine.MouseLeftButtonDown += DragMove_MouseLeftButtonDown;
      myDragMoveList.Add(middleLine);
      // create the midle texts
      Grid middleTextGrid = new Grid();
      // A second grid in the same column lies over the canvas and holds the file name, the plugin
      // switches and the summary texts.
      Grid.SetColumn(middleTextGrid, 1);
      Grid.SetRow(middleTextGrid, 0);
      bottomGrid_in.Children.Add(middleTextGrid);
      // definitions
      ColumnDefinition cd = new ColumnDefinition();
      // Outer columns weigh 9999 against 1 for the centre, so they take nearly all the space until
      // each reaches its 125 pixel cap, and the centre gets the rest but never less than 24.
      // Example: 600 pixels give 125, 350, 125; 200 pixels give about 88, 24, 88.
      cd.Width = new GridLength(9999.0, GridUnitType.Star);
      cd.MaxWidth = 125;
      middleTextGrid.ColumnDefinitions.Add(cd);
      cd = new ColumnDefinition();
      cd.Width = new GridLength(1.0, GridUnitType.Star);
      cd.MinWidth = 24.0;
      middleTextGrid.ColumnDefinitions.Add(cd);
      cd = new ColumnDefinition();
      cd.Width = new GridLength(9999.0, GridUnitType.Star);
      cd.MaxWidth = 125;
      middleTextGrid.ColumnDefinitions.Add(cd);
      RowDefinition rd = new RowDefinition();
      rd.Height = new GridLength(1.0, GridUnitType.Star);
      middleTextGrid.RowDefinitions.Add(rd);
      // brushes
      myMiddleBottomTextBrush = new LinearGradientBrush();
      myMiddleBottomTextBrush.StartPoint = new Point(0.0, 0.0);
      myMiddleBottomTextBrush.EndPoint = new Point(0.0, 1.0);
      myMiddleBottomTextBrush.GradientStops.Add(new GradientStop(Color.FromRgb(255, 255, 255), 0.0));
      myMiddleBottomTextBrush.GradientStops.Add(new GradientStop(Color.FromRgb(55, 55, 55), 1.0));
      myMiddleBottomTextOverBrush = new LinearGradientBrush();
      myMiddleBottomTextOverBrush.StartPoint = new Point(0.0, 0.0);
      myMiddleBottomTextOverBrush.EndPoint = new Point(0.0, 1.0);
      myMiddleBottomTextOverBrush.GradientStops.Add(new GradientStop(Color.FromRgb(155, 155, 255), 0.0));
      myMiddleBottomTextOverBrush.GradientStops.Add(new GradientStop(Color.FromRgb(255, 255, 255), 1.0));
      // -----------------same for each text---------
      // the file name text block
      myFileNameTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
      myFileNameTextBlock.VerticalAlignment = VerticalAlignment.Center;
      myFileNameTextBlock.Margin = new Thickness(0.0, 4.0, 0.0, 0.0);
      myFileNameTextBlock.ClipToBounds = true;
      myFileNameTextBlock.Foreground = myMiddleBottomTextBrush;
      myFileNameTextBlock.FontSize = 12.0;
      Grid.SetColumn(myFileNameTextBlock, 0);
      Grid.SetRow(myFileNameTextBlock, 0);
      middleTextGrid.Children.Add(myFileNameTextBlock);
      // config tool tip
      myFileNameToolTip = new ToolTip();
      myFileNameToolTip.Background = Brushes.Transparent;
      myFileNameToolTip.HasDropShadow = false;
      myFileNameToolTip.BorderThickness = new Thickness(0.0);
      // create gradient for the border
      LinearGradientBrush borderGradient = new LinearGradientBrush();
      borderGradient.StartPoint = new Point(0.0, 0.5);
      borderGradient.EndPoint   = new Point(1.0, 0.5);
      borderGradient.GradientStops.Add(new GradientStop(Color.FromRgb(200, 255, 255), 0.0));
      borderGradient.GradientStops.Add(new GradientStop(Color.FromRgb(255, 255, 255), 0.25));
      borderGradient.GradientStops.Add(new GradientStop(Color.FromRgb(200, 255, 255), 0.75));
      borderGradient.GradientStops.Add(new GradientStop(Color.FromRgb(255, 255, 255), 1.0));
      // create textblock
      TextBlock toolTipTextBlock = new TextBlock();
      toolTipTextBlock.Background = Brushes.Transparent;
      // final border and textblock
      Border toolTipBorder = new Border();
      toolTipBorder.Background = borderGradient;
      toolTipBorder.BorderBrush = Brushes.Gray;
      toolTipBorder.BorderThickness = new Thickness(1.0);
      toolTipBorder.CornerRadius = new CornerRadius(25);
      toolTipBorder.Child = toolTipTextBlock;
      myFileNameToolTip.Content = toolTipBorder;
      myFileNameToolTip.FlowDirection = FlowDirection.LeftToRight;
      myFileNameTextBlock.ToolTip = myFileNameToolTip;
      // The tooltip opens after 500 ms, reopens after 100 ms when moving between tooltips, and
      // stays up to 20 seconds.
      ToolTipService.SetInitialShowDelay(myFileNameTextBlock, 500);
      ToolTipService.SetBetweenShowDelay(myFileNameTextBlock, 100);
      ToolTipService.SetShowDuration(myFileNameTextBlock, 20000);
      // An empty stored path shows a fixed placeholder and leaves the tooltip text empty;
      // otherwise only the file name part of the path is shown, shortened by SetFileNameText.
      if (String.IsNullOrEmpty(myConfigManager.DBPath)) {
        myFileNameTextBlock.Text = "< SaveAs >";
      } else {
        SetFileNameText(System.IO.Path.GetFileName(myConfigManager.DBPath));
      }
      // TextBlock has no IsMouseOver changed event, so a property descriptor watches the
      // dependency property and swaps the hover brush.
      DependencyPropertyDescriptor descr
          = DependencyPropertyDescriptor.FromProperty(UIElement.IsMouseOverProperty, typeof(TextBlock));
      descr.AddValueChanged(myFileNameTextBlock, OnFileNameIsMouseOverChanged);
      // Any mouse button pressed on the file name starts save as.
      myFileNameTextBlock.MouseDown += myFileNameTextBlock_MouseDown;
      //-------------
      Grid.SetColumn(myNumberOfTrainingsTextBlock, 2);
      Grid.SetRow(myNumberOfTrainingsTextBlock, 0);
      myNumberOfTrainingsTextBlock.ClipToBounds = true;
      myNumberOfTrainingsTextBlock.Foreground = myMiddleBottomTextOverBrush;
      myNumberOfTrainingsTextBlock.FontSize = 12.0;
      myNumberOfTrainingsTextBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
      myNumberOfTrainingsTextBlock.VerticalAlignment = VerticalAlignment.Top;
      myNumberOfTrainingsTextBlock.Margin = new Thickness(0.0, 7.0, 0.0, 0.0);
      middleTextGrid.Children.Add(myNumberOfTrainingsTextBlock);
      Grid.SetColumn(myCompleteDistanceTextBlock, 2);
      Grid.SetRow(myCompleteDistanceTextBlock, 0);
      myCompleteDistanceTextBlock.ClipToBounds = true;
      myCompleteDistanceTextBlock.Foreground = myMiddleBottomTextOverBrush;
      myCompleteDistanceTextBlock.FontSize = 12.0;
      myCompleteDistanceTextBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
      myCompleteDistanceTextBlock.VerticalAlignment = VerticalAlignment.Bottom;
      myCompleteDistanceTextBlock.Margin = new Thickness(0.0, 0.0, 0.0, 2.0);
      middleTextGrid.Children.Add(myCompleteDistanceTextBlock);
      myNumberOfTrainingsTextBlock.MouseLeftButtonDown += DragMove_MouseLeftButtonDown;
      myCompleteDistanceTextBlock.MouseLeftButtonDown += DragMove_MouseLeftButtonDown;
      myDragMoveList.Add(myNumberOfTrainingsTextBlock);
      myDragMoveList.Add(myCompleteDistanceTextBlock);
      //---------------------------------------------
      // this one is for plugins
      myBottomMiddleCanvas.ClipToBounds = true;
      myBottomMiddleCanvas.Width = double.NaN;
      myBottomMiddleCanvas.Height = double.NaN;
      Grid.SetColumn(myBottomMiddleCanvas, 1);
      Grid.SetRow(myBottomMiddleCanvas, 0);
      middleTextGrid.Children.Add(myBottomMiddleCanvas);
      // PLUGIN BUTTON IMAGES AND INIT -------------------
      //-------------
      // images
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexBottomMiddleSwitchOffEnabled.png", UriKind.RelativeOrAbsolute);
      ImageSource switchOffEnabledSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexBottomMiddleSwitchOffOver.png", UriKind.RelativeOrAbsolute);
      ImageSource switchOffOverSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexBottomMiddleSwitchOffPressed.png", UriKind.RelativeOrAbsolute);
      ImageSource switchOffPressedSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexBottomMiddleSwitchOnEnabled.png", UriKind.RelativeOrAbsolute);
      ImageSource switchOnEnabledSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexBottomMiddleSwitchOnDisabled.png", UriKind.RelativeOrAbsolute);
      ImageSource switchOnDisabledSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexBottomMiddleSwitchOnOver.png", UriKind.RelativeOrAbsolute);
      ImageSource switchOnOverSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexBottomMiddleSwitchOnPressed.png", UriKind.RelativeOrAbsolute);
      ImageSource switchOnPressedSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      // now run trough the plugins
      double pluginCount = 0;
      foreach (ISpordiaPlugin plugin in myConfigManager.Plugins.Values) {
        // plugin
        System.Windows.Controls.Image pluginImage = new System.Windows.Controls.Image();
        pluginImage.SnapsToDevicePixels = true;       // this prevents falling in between the pixels once we set Left
        pluginImage.Width = 16.0;
        pluginImage.Height = 16.0;
        pluginImage.Source = plugin.PluginImageSource;
        Canvas.SetTop(pluginImage, 8.0);
        // Parked at a negative left inside the clipping canvas, the icon stays hidden until
        // DrawPluginIcons places it.
        Canvas.SetLeft(pluginImage, -20.0);
        myBottomMiddleCanvas.Children.Add(pluginImage);
        // button
        System.Windows.Controls.Image buttonImage = new System.Windows.Controls.Image();
        buttonImage.SnapsToDevicePixels = true;       // this prevents falling in between the pixels once we set Left
        buttonImage.Width = 24.0;
        buttonImage.Height = 14.0;
        Canvas.SetTop(buttonImage, 24.0);
        Canvas.SetLeft(buttonImage, -24.0);
        buttonImage.Source = switchOffEnabledSource;
        myBottomMiddleCanvas.Children.Add(buttonImage);
        // shape
        System.Windows.Shapes.Path buttonActive = new System.Windows.Shapes.Path();
        buttonActive.Stroke = null;
        buttonActive.Fill = Brushes.Transparent;
        buttonActive.Data = new RectangleGeometry(new Rect(0.0, 0.0, 24.0, 30.0));
        Canvas.SetTop(buttonActive, 8.0);
        Canvas.SetLeft(buttonActive, -24.0);
        myBottomMiddleCanvas.Children.Add(buttonActive);
        // SelnodexButtonHandler
        SelnodexButtonHandler buttonHandler = new SelnodexButtonHandler(buttonImage, switchOnEnabledSource, switchOnPressedSource,
                                                                      switchOnOverSource, switchOnDisabledSource, buttonActive, pluginCount);
        buttonHandler.Clicked += OnPluginSwitchClicked;
        // The second image set holds the OFF look; the handler starts OFF because no modul for the
        // plugin is open yet, and SetPluginState or the switch handler turns it ON.
        buttonHandler.EnabledSource2 = switchOffEnabledSource;
        buttonHandler.OverSource2 = switchOffOverSource;
        buttonHandler.PressedSource2 = switchOffPressedSource;
        buttonHandler.ButtonState = SpordiaButtonOnOffState.OFF;   // default off as not open yet
        SpordiaLocalizationManager manager = SpordiaLocalizationManager.Instance;
        buttonHandler.ToolTipString = manager.GetLocalizedString("PLUGIN_TOOL_TIP") + plugin.PluginToolTip;
        BottomPluginElement element = new BottomPluginElement(plugin.PluginName, pluginImage, buttonHandler);
        // make sure the plugin switch to is the first in the list
        if (element.PluginId == "MainPlugin") {
          foreach (BottomPluginElement ele in myPluginElements) {
            ele.ButtonHandler.UserValue += 1.0;
          }
          element.ButtonHandler.UserValue = 0.0;
          myPluginElements.Insert(0, element);
        } else {
          myPluginElements.Add(element);
        }
        pluginCount++;
      }
      // add the size changed handler
      myBottomMiddleCanvas.SizeChanged += myBottomMiddleCanvas_SizeChanged;
    }

    /// <summary>
    /// Sets the file name text + tool tip (tool tip has no filename)
    /// </summary>
    /// <param name="text_in">the file name (without path)</param>
    private void SetFileNameText(string text_in) {
      // check that the text supplied fits
      FormattedText ft = new FormattedText(text_in, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                                           new Typeface(new FontFamily("Arial,Global Sans Serif"), FontStyles.Normal,
                                                        FontWeights.Medium, FontStretches.Normal),
                                           12.0, Brushes.White);
      // Width is measured with FormattedText at size 12, the text block's font size, against the
      // 125 pixel cap of its column.
      double ft_width = ft.Width;
      string displayText = text_in;
      // A too wide name gets an ellipsis and then loses the character just before it, one per
      // pass, until the measured width fits. Example: Name.ixtezo... becomes Name.ixtez..., then
      // Name.ixte..., and so on.
      if (ft_width > 125.0) {
        displayText = displayText + "...";
        double width = 0.0;
        do {
          displayText = displayText.Remove(displayText.Length - 4, 1);
          FormattedText ft2 = new FormattedText(displayText, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                                        new Typeface(new FontFamily("Arial,Global Sans Serif"), FontStyles.Normal,
                                                     FontWeights.Medium, FontStretches.Normal),
                                        12.0, Brushes.White);
          width = ft2.Width;
        } while (width > 125.0);
      }
      // The text block shows the shortened text while the tooltip, rebuilt from scratch, carries
      // the full name with a localized label and the save-as hint.
      myFileNameTextBlock.Text = displayText;
      // set the tool tip
      SpordiaLocalizationManager manager = SpordiaLocalizationManager.Instance;
      ((TextBlock) ((Border) myFileNameToolTip.Content).Child).Inlines.Clear();
      ((TextBlock) ((Border) myFileNameToolTip.Content).Child).Inlines.Add("\n " +
                                                                           manager.GetLocalizedString("FILE") + " " +
                                                                           text_in + " \n " +
                                                                           manager.GetLocalizedString("SAVE_AS_TOOL_TIP")
                                                                           + " \n");
    }

    /// <summary>
    /// The mouse over for the file name
    /// </summary>
    /// <param name="sender">The file name text block</param>
    /// <param name="args">The event args</param>
    private void OnFileNameIsMouseOverChanged(object sender, EventArgs args) {
      // Hover switches to the over brush and leaving switches back.
      if (myFileNameTextBlock.IsMouseOver) {
        myFileNameTextBlock.Foreground = myMiddleBottomTextOverBrush;
      } else {
        myFileNameTextBlock.Foreground = myMiddleBottomTextBrush;
      }
    }

    /// <summary>
    /// Starts a do save as of the file name text block
    /// </summary>
    /// <param name="sender">The file name text block</param>
    /// <param name="e">The mouse down event args</param>
    private void myFileNameTextBlock_MouseDown(object sender, MouseButtonEventArgs e) {
      DoSaveAs();
    }

    /// <summary>
    /// Initializes the right part of the bottom grid
    /// </summary>
    /// <param name="bottomGrid_in">The bottom grid which belongs to our window</param>
    private void InitBottomRightPart(Grid bottomGrid_in) {
      // create this canvas and put it in the bottomGrid
      Canvas rightCanvas = new Canvas();
      // Canvas over the 115 by 40 right background image; minimize, maximize and close sit 25
      // pixels apart at left 27, 52 and 77, and the right arrow sits at the far left.
      Grid.SetColumn(rightCanvas, 2);
      Grid.SetRow(rightCanvas, 0);
      bottomGrid_in.Children.Add(rightCanvas);
      // create this image and put it in the canvas (backpart)
      System.Windows.Controls.Image rightImage = new System.Windows.Controls.Image();
      rightImage.Width = 115.0;
      rightImage.Height = 40.0;
      Uri u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexBottomRight.png", UriKind.RelativeOrAbsolute);
      PngBitmapDecoder png = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      ImageSource backImage = png.Frames[0];
      rightImage.Source = backImage;
      Canvas.SetTop(rightImage, 0.0);
      Canvas.SetLeft(rightImage, 0.0);
      rightCanvas.Children.Add(rightImage);
      // create close button
      System.Windows.Controls.Image closeImage = new System.Windows.Controls.Image();
      closeImage.Width = 28.0;
      closeImage.Height = 27.0;
      Canvas.SetTop(closeImage, 8.0);
      Canvas.SetLeft(closeImage, 77.0);
      rightCanvas.Children.Add(closeImage);
      // create maximize button
      System.Windows.Controls.Image maximizeImage = new System.Windows.Controls.Image();
      maximizeImage.Width = 28.0;
      maximizeImage.Height = 27.0;
      Canvas.SetTop(maximizeImage, 8.0);
      Canvas.SetLeft(maximizeImage, 52.0);
      rightCanvas.Children.Add(maximizeImage);
      // create minimize button
      System.Windows.Controls.Image minimizeImage = new System.Windows.Controls.Image();
      minimizeImage.Width = 28.0;
      minimizeImage.Height = 27.0;
      Canvas.SetTop(minimizeImage, 8.0);
      Canvas.SetLeft(minimizeImage, 27.0);
      rightCanvas.Children.Add(minimizeImage);
      // create right arrow button
      System.Windows.Controls.Image rightArrowButton = new System.Windows.Controls.Image();
      rightArrowButton.Width = 12.0;
      rightArrowButton.Height = 14.0;
      Canvas.SetTop(rightArrowButton, 11.0);
      Canvas.SetLeft(rightArrowButton, 2.0);
      rightCanvas.Children.Add(rightArrowButton);
      // and the dragger for our window
      System.Windows.Shapes.Path rightDragPath = new System.Windows.Shapes.Path();
      rightDragPath.Stroke = null;
      rightDragPath.Fill = Brushes.Transparent;
      rightDragPath.Data = new RectangleGeometry(new Rect(0.0, 0.0, 115.0, 40.0));
      Canvas.SetTop(rightDragPath, 0.0);
      Canvas.SetLeft(rightDragPath, 0.0);
      rightCanvas.Children.Add(rightDragPath);
      rightDragPath.MouseLeftButtonDown += DragMove_MouseLeftButtonDown;
      myDragMoveList.Add(rightDragPath);
      //--------------------mouse over effects------------
      // create shape for close button
      System.Windows.Shapes.Path closeButtonActive = new System.Windows.Shapes.Path();
      closeButtonActive.Stroke = null;
      closeButtonActive.Fill = Brushes.Transparent;
      // Round hit area of radius 10 centred at 13, 13 inside the 28 by 27 image; the hit shapes
      // lie above the drag rectangle and the images below it, so the image corners drag the window
      // instead of clicking.
      closeButtonActive.Data = new EllipseGeometry(new Point(13.0, 13.0), 10.0, 10.0);
      Canvas.SetTop(closeButtonActive, 8.0);
      Canvas.SetLeft(closeButtonActive, 77.0);
      rightCanvas.Children.Add(closeButtonActive);
      // images
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexCloseEnabled.png", UriKind.RelativeOrAbsolute);
      ImageSource closeEnabledSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexClosePressed.png", UriKind.RelativeOrAbsolute);
      ImageSource closePressedSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexCloseOver.png", UriKind.RelativeOrAbsolute);
      ImageSource closeOverSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      closeImage.Source = closeEnabledSource;
      //------------
      myCloseHandler = new SelnodexButtonHandler(closeImage, closeEnabledSource, closePressedSource,
                                                closeOverSource, null, closeButtonActive, 0.0);
      myCloseHandler.Clicked += OnCloseClicked;
      // create shape for maximize button
      System.Windows.Shapes.Path maximizeButtonActive = new System.Windows.Shapes.Path();
      maximizeButtonActive.Stroke = null;
      maximizeButtonActive.Fill = Brushes.Transparent;
      maximizeButtonActive.Data = new EllipseGeometry(new Point(13.0, 13.0), 10.0, 10.0);
      Canvas.SetTop(maximizeButtonActive, 8.0);
      Canvas.SetLeft(maximizeButtonActive, 52.0);
      rightCanvas.Children.Add(maximizeButtonActive);
      // images
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexMaximizeEnabled.png", UriKind.RelativeOrAbsolute);
      myMaximizeEnabledImageSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexMaximizePressed.png", UriKind.RelativeOrAbsolute);
      myMaximizePressedImageSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexMaximizeOver.png", UriKind.RelativeOrAbsolute);
      myMaximizeOverImageSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      maximizeImage.Source = myMaximizeEnabledImageSource;
      //------------
      // images
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexRestoreEnabled.png", UriKind.RelativeOrAbsolute);
      myRestoreEnabledImageSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexRestorePressed.png", UriKind.RelativeOrAbsolute);
      myRestorePressedImageSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexRestoreOver.png", UriKind.RelativeOrAbsolute);
      myRestoreOverImageSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      //------------
      myMaximizeHandler = new SelnodexButtonHandler(maximizeImage, myMaximizeEnabledImageSource, myMaximizePressedImageSource,
                                                       myMaximizeOverImageSource, null, maximizeButtonActive, 0.0);
      myMaximizeHandler.Clicked += OnMaximizeRestoreClicked;
      //-------------
      // images
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexMinimizeEnabled.png", UriKind.RelativeOrAbsolute);
      ImageSource minimizeEnabledSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexMinimizePressed.png", UriKind.RelativeOrAbsolute);
      ImageSource minimizePressedSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexMinimizeOver.png", UriKind.RelativeOrAbsolute);
      ImageSource minimizeOverSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      minimizeImage.Source = minimizeEnabledSource;
      //------------
      // create shape for minimize button
      System.Windows.Shapes.Path minimizeButtonActive = new System.Windows.Shapes.Path();
      minimizeButtonActive.Stroke = null;
      minimizeButtonActive.Fill = Brushes.Transparent;
      minimizeButtonActive.Data = new EllipseGeometry(new Point(13.0, 13.0), 10.0, 10.0);
      Canvas.SetTop(minimizeButtonActive, 8.0);
      Canvas.SetLeft(minimizeButtonActive, 27.0);
      rightCanvas.Children.Add(minimizeButtonActive);
      //------------
      myMinimizeHandler = new SelnodexButtonHandler(minimizeImage, minimizeEnabledSource, minimizePressedSource,
                                                       minimizeOverSource, null, minimizeButtonActive, 0.0);
      myMinimizeHandler.Clicked += OnMinimizeClicked;
      //-------------
      // images
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexRightArrowEnabled.png", UriKind.RelativeOrAbsolute);
      ImageSource rightArrowEnabledSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexRightArrowPressed.png", UriKind.RelativeOrAbsolute);
      ImageSource rightArrowPressedSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexRightArrowOver.png", UriKind.RelativeOrAbsolute);
      ImageSource rightArrowOverSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      u = new Uri("pack://application:,,,/eSporDia;Component/Resources/SelnodexRightArrowDisabled.png", UriKind.RelativeOrAbsolute);
      ImageSource rightArrowDisabledSource = new PngBitmapDecoder(u, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
      // The right arrow starts with its disabled image but Enabled true, like the left arrow;
      // DrawPluginIcons sets both.
      rightArrowButton.Source = rightArrowDisabledSource;
      //--------------------
      // create shape for right arrow button
      System.Windows.Shapes.Path rightArrowButtonActive = new System.Windows.Shapes.Path();
      rightArrowButtonActive.Stroke = null;
      rightArrowButtonActive.Fill = Brushes.Transparent;
      rightArrowButtonActive.Data = new RectangleGeometry(new Rect(0.0, 0.0, 12.0, 14.0));
      Canvas.SetTop(rightArrowButtonActive, 11.0);
      Canvas.SetLeft(rightArrowButtonActive, 2.0);
      rightCanvas.Children.Add(rightArrowButtonActive);
      myRightArrowHandler = new SelnodexButtonHandler(rightArrowButton, rightArrowEnabledSource, rightArrowPressedSource,
                                                     rightArrowOverSource, rightArrowDisabledSource, rightArrowButtonActive, 0.0);
      myRightArrowHandler.Clicked += OnRightArrowClicked;
      myRightArrowHandler.Enabled = true;
    }

    /// <summary>
    /// Draws the plugin icons
    /// </summary>
    private void DrawPluginIcons() {
      // infos
      int bottomMiddleCanvasWidth = (int) myBottomMiddleCanvas.ActualWidth;
      // Truncating division by the 24 pixel minimum slot gives how many slots fit.
      int widthPossible = bottomMiddleCanvasWidth / 24;
      int pluginCount = myPluginElements.Count;
      int startX = 0;
      // If every plugin fits, slots share the width evenly, capped at 72 with the leftover split
      // on both sides; otherwise slots shrink to 24. Examples with 5 plugins: 300 pixels give
      // slots of 60 and offset 0; 500 pixels give slots of 72 and offset (500 - 360) / 2 = 70; 100
      // pixels give 4 slots of 24 and offset (100 - 96) / 2 = 2.
      if (widthPossible >= pluginCount) {
        widthPossible = pluginCount;
        myBottomPluginWidth = bottomMiddleCanvasWidth / pluginCount;
        if (myBottomPluginWidth > 72) {
          myBottomPluginWidth = 72;
          startX = (bottomMiddleCanvasWidth - 72 * pluginCount) / 2;
          bottomMiddleCanvasWidth = 72 * pluginCount;
        }
      } else {
        myBottomPluginWidth = 24;
      }
      myBottomPluginOffset = ((bottomMiddleCanvasWidth) - (myBottomPluginWidth * widthPossible)) / 2 + startX;
      // calc position
      if (widthPossible == pluginCount) {
        // When every plugin fits, scrolling resets to 0; otherwise the first visible index is
        // pulled back so the visible run ends at the last plugin. Example: 5 plugins, 4 slots and
        // position 3 give position 1.
        myBottomPluginPosition = 0;
      } else if (myBottomPluginPosition + widthPossible > pluginCount) {
        myBottomPluginPosition = pluginCount - widthPossible;
      }
      // check if we have arrows
      if (myBottomPluginPosition > 0) {
        // The left arrow is enabled only with hidden plugins before the first visible one, the
        // right arrow only with hidden plugins after the last. Example: 5 plugins, 4 slots and
        // position 1 give left on, right off.
        myLeftArrowHandler.Enabled = true;
      } else {
        myLeftArrowHandler.Enabled = false;
      }
      if (myBottomPluginPosition + widthPossible < pluginCount) {
        myRightArrowHandler.Enabled = true;
      } else {
        myRightArrowHandler.Enabled = false;
      }
      // positioning
      for (int i = 0; i < pluginCount; i++) {
        // Visible plugins are centred in their slots with integer halves: in a 60 pixel slot the
        // 16 pixel icon is indented (60 - 16) / 2 = 22 and the 24 pixel switch and hit shape 18;
        // hidden ones are parked at a negative left.
        if (i >= myBottomPluginPosition && i < myBottomPluginPosition + widthPossible) {
          double tmpLeft = myBottomPluginWidth * (i - myBottomPluginPosition) + myBottomPluginOffset;
          Canvas.SetLeft(myPluginElements[i].PluginImage, tmpLeft + (myBottomPluginWidth - 16) / 2);
          Canvas.SetLeft(myPluginElements[i].ButtonHandler.ButtonImage, tmpLeft + (myBottomPluginWidth - 24) / 2);
          Canvas.SetLeft(myPluginElements[i].ButtonHandler.ButtonActivePath, tmpLeft + (myBottomPluginWidth - 24) / 2);
        } else {
          Canvas.SetLeft(myPluginElements[i].PluginImage, -20.0);
          Canvas.SetLeft(myPluginElements[i].ButtonHandler.ButtonImage, -24.0);
          Canvas.SetLeft(myPluginElements[i].ButtonHandler.ButtonActivePath, -24.0);
        }
      }
    }

    /// <summary>
    /// Sets the plugin state and corresponding button state
    /// </summary>
    /// <param name="pluginId_in">The plugin id</param>
    /// <param name="state_in">The new state</param>
    private void SetPluginState(string pluginId_in, bool state_in) {
      // Finds the first element with the id, and the Find delegate repeats the same match, so
      // currentElement is that element; an id with no element changes nothing.
      foreach (BottomPluginElement element in myPluginElements) {
        if (element.PluginId == pluginId_in) {
          BottomPluginElement currentElement =
              myPluginElements.Find(delegate(BottomPluginElement bpElement) { return pluginId_in == bpElement.PluginId; });
          currentElement.PluginState = state_in;
          if (state_in == true) {
            currentElement.ButtonHandler.ButtonState = SpordiaButtonOnOffState.ON;
          } else {
            currentElement.ButtonHandler.ButtonState = SpordiaButtonOnOffState.OFF;
          }
          break;
        }
      }
    }
    #endregion
    #region event handlers
    /// <summary>
    /// Every size change of the plugin canvas, its first layout included, recomputes the visible
    /// plugins.
    /// </summary>
    private void myBottomMiddleCanvas_SizeChanged(object sender, SizeChangedEventArgs e) {
      DrawPluginIcons();
    }

    /// <summary>
    /// Event handler for the close button
    /// </summary>
    /// <param name="sender_in">The button</param>
    /// <param name="e_in">The event args</param>
    private void OnCloseClicked(object sender_in, EventArgs e_in) {
      // check if save is enabled
      bool saveEnabled = mySaveHandler.Enabled;
      // if the data given is demo data then close right away
      if (saveEnabled && myConfigManager.DBPath.EndsWith("demo_data.ixtezo", StringComparison.InvariantCultureIgnoreCase)) {
        // Unsaved changes to the demo data file do not prompt, since DoSave refuses to write that
        // file.
        saveEnabled = false;
      }
      if (saveEnabled) {
        // The question is owned by a cover over the application main window and centred on the
        // pointer; only a yes closes.
        Window mainWindow = Application.Current.MainWindow;
        SelnodexModalCover cover = new SelnodexModalCover(mainWindow);
        cover.Show();
        SpordiaLocalizationManager manager = SpordiaLocalizationManager.Instance;
        string question = manager.GetLocalizedString("UNSAVED_CONTINUE_QUESTION");
        SelnodexQuestionBox msgBox = new SelnodexQuestionBox(question, false);
        msgBox.Left = this.PointToScreen(Mouse.GetPosition(this)).X - msgBox.Width / 2;
        msgBox.Top = this.PointToScreen(Mouse.GetPosition(this)).Y - msgBox.Height / 2;
        msgBox.Owner = cover;
        msgBox.ShowDialog();
        cover.Close();
        if (msgBox.SimulatedDialogResult) {
          // close all the maximized plugins first
          CloseApplication();
        }
      } else {
        CloseApplication();
      }
    }

    /// <summary>
    /// A maximized modul is restored before Close, so the layout is back in its normal state when
    /// the window goes away.
    /// </summary>
    private void CloseApplication() {
      // close all the maximized plugins first
      if (myMaximizedModul != null) {
        myMaximizedModul.Restore();
      }
      this.Close();
    }

    /// <summary>
    /// Eventhandler for maximize/restore button
    /// </summary>
    /// <param name="sender_in">The button</param>
    /// <param name="e_in">The event args</param>
    private void OnMaximizeRestoreClicked(object sender_in, EventArgs e_in) {
      // Swaps the button to the restore image set when maximizing and back when restoring; the
      // visible image is set to the over image because the pointer is on the button when it is
      // clicked.
      if (WindowState != WindowState.Maximized) {
        myMaximizeHandler.ButtonImage.Source = myRestoreOverImageSource;
        myMaximizeHandler.EnabledSource = myRestoreEnabledImageSource;
        myMaximizeHandler.OverSource = myRestoreOverImageSource;
        myMaximizeHandler.PressedSource = myRestorePressedImageSource;
        WindowState = WindowState.Maximized;
      } else {
        myMaximizeHandler.ButtonImage.Source = myMaximizeOverImageSource;
        myMaximizeHandler.EnabledSource = myMaximizeEnabledImageSource;
        myMaximizeHandler.OverSource = myMaximizeOverImageSource;
        myMaximizeHandler.PressedSource = myMaximizePressedImageSource;
        WindowState = WindowState.Normal;
      }
    }

    /// <summary>
    /// Eventhandler for minimize button
    /// </summary>
    /// <param name="sender_in">The button</param>
    /// <param name="e_in">The event args</param>
    private void OnMinimizeClicked(object sender_in, EventArgs e_in) {
      WindowState = WindowState.Minimized;
    }

    /// <summary>
    /// Eventhandler for the info button
    /// </summary>
    /// <param name="sender_in">The button</param>
    /// <param name="e_in">The event args</param>
    private void OnInfoClicked(object sender_in, EventArgs e_in) {
      // The cover shades the window while the about dialog runs modally, and the dialog gets the
      // unsaved state from the save button.
      SelnodexModalCover cover = new SelnodexModalCover(this);
      cover.Show();
      using (SpordiaAboutBoxDialog about = new SpordiaAboutBoxDialog(mySaveHandler.Enabled)) {
        // While maximized, WPF keeps the restore position in Left and Top, so centring uses the
        // window size alone from the screen origin.
        if (WindowState == WindowState.Maximized) {
          about.Left = this.ActualWidth / 2 - about.Width / 2;
          about.Top = this.ActualHeight / 2 - about.Height / 2;
        } else {
          about.Left = Left + (this.ActualWidth / 2 - about.Width / 2);
          about.Top = Top + (this.ActualHeight / 2 - about.Height / 2);
        }
        about.Owner = cover;
        about.ShowDialog();
      }
      cover.Close();
    }

    /// <summary>
    /// Saves the current data to the given file
    /// </summary>
    /// <param name="fileName_in">The file name</param>
    /// <returns>True if the data was saved</returns>
    private bool DoSave(string fileName_in) {
      // get the database manager
      ISpordiaDataBaseManager myDBManager = SpordiaDataBaseManager.Instance;
      // if the data given is demo data then save as right away
      if (fileName_in.EndsWith("demo_data.ixtezo", StringComparison.InvariantCultureIgnoreCase)) {
        // A name ending in demo_data.ixtezo is never written. The message depends on the trial
        // flag, and false tells DoSaveAs not to adopt the name.
        Window mainWindow = Application.Current.MainWindow;
        SelnodexModalCover cover = new SelnodexModalCover(mainWindow);
        cover.Show();
        SpordiaLocalizationManager manager = SpordiaLocalizationManager.Instance;
        string question = "";
        // Trial and full modes show different localized messages.
        if (myDBManager.Trial) {
          question = manager.GetLocalizedString("DEMO_DATA_NO_SAVE");
        } else {
          question = manager.GetLocalizedString("DEMO_DATA_NO_SAVE_FULL");
        }
        SelnodexQuestionBox msgBox = new SelnodexQuestionBox(question, true);
        // Centring follows the same maximized rule as the about box in OnInfoClicked.
        if (WindowState == WindowState.Maximized) {
          msgBox.Left = this.ActualWidth / 2 - msgBox.Width / 2;
          msgBox.Top = this.ActualHeight / 2 - msgBox.Height / 2;
        } else {
          msgBox.Left = Left + (this.ActualWidth / 2 - msgBox.Width / 2);
          msgBox.Top = Top + (this.ActualHeight / 2 - msgBox.Height / 2);
        }
        msgBox.Owner = cover;
        msgBox.ShowDialog();
        cover.Close();
        return false;
      }
      // data saving
      string statusStr;
      // On success the save button is disabled, marking the data as saved; on failure the
      // manager's status text is shown and DoSaveAs keeps the old name.
      if (myDBManager.SaveData(fileName_in, out statusStr)) {
        mySaveHandler.Enabled = false;
        return true;
      } else {
        MessageBox.Show(Application.Current.MainWindow, statusStr, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
        return false;
      }
    }

    /// <summary>
    /// Perfomrs a save as of the current data
    /// </summary>
    private void DoSaveAs() {
      // get the database manager
      ISpordiaDataBaseManager myDBManager = SpordiaDataBaseManager.Instance;
      // if the data given is demo data and we have more than 10 trainings then don't save right away
      if (myConfigManager.DBPath.EndsWith("demo_data.ixtezo", StringComparison.InvariantCultureIgnoreCase) &&
          myDBManager.Trial && myDBManager.Records.Count > 10) {
        // Exactly 10 records still reach the save dialog; the block needs the demo path, trial
        // mode and at least 11 records together.
        Window mainWindow = Application.Current.MainWindow;
        SelnodexModalCover cover = new SelnodexModalCover(mainWindow);
        cover.Show();
        SpordiaLocalizationManager manager = SpordiaLocalizationManager.Instance;
        string question = "";
        question = manager.GetLocalizedString("DEMO_DATA_NO_SAVE_TRIAL");
        SelnodexQuestionBox msgBox = new SelnodexQuestionBox(question, true);
        msgBox.Left = this.PointToScreen(Mouse.GetPosition(this)).X - msgBox.Width / 2;
        msgBox.Top = this.PointToScreen(Mouse.GetPosition(this)).Y - msgBox.Height / 2;
        msgBox.Owner = cover;
        msgBox.ShowDialog();
        cover.Close();
        return;
      }
      // data saving requires save as...
      SaveFileDialog dialog = new SaveFileDialog();
      // The first filter shows only data files; AddExtension with DefaultExt appends the extension
      // when a bare name is typed.
      dialog.Filter = "Selnodex Data Files (*.ixtezo)|*.ixtezo|All Files (*.*)|*.*";
      dialog.AddExtension = true;
      dialog.DefaultExt = "ixtezo";
      bool? result = dialog.ShowDialog(Application.Current.MainWindow);
      // ShowDialog returns a nullable bool, and false means cancel. Only a successful DoSave
      // switches the stored path and the displayed name to the new file.
      if ((bool)result) {
        string fileName = dialog.FileName;
        if (DoSave(fileName)) {
          myConfigManager.DBPath = fileName;
          SetFileNameText(System.IO.Path.GetFileName(fileName));
        }
      }
    }

    /// <summary>
    /// Eventhandler for the save button
    /// </summary>
    /// <param name="sender_in">The button</param>
    /// <param name="e_in">The event args</param>
    private void OnSaveClicked(object sender_in, EventArgs e_in) {
      // get the db name
      string fileName = myConfigManager.DBPath;
      // if the db name is null the data needs a save as
      if (String.IsNullOrEmpty(fileName)) {
        // An empty stored path routes to save as; otherwise the current file is written directly,
        // and the demo file path makes DoSave refuse.
        DoSaveAs();
      } else {
        DoSave(fileName);
      }
    }

    /// <summary>
    /// Eventhandler for opening a file
    /// </summary>
    /// <param name="sender_in">The button</param>
    /// <param name="e_in">The event args</param>
    private void OnOpenClicked(object sender_in, EventArgs e_in) {
      // check if save is enabled
      bool saveEnabled = mySaveHandler.Enabled;
      // if the data given is demo data then close right away
      if (saveEnabled && myConfigManager.DBPath.EndsWith("demo_data.ixtezo", StringComparison.InvariantCultureIgnoreCase)) {
        // Same unsaved-changes check as closing: demo data never prompts, and a no keeps the
        // current data.
        saveEnabled = false;
      }
      // if not saved ask to continue
      if (saveEnabled) {
        Window mainWindow = Application.Current.MainWindow;
        SelnodexModalCover cover = new SelnodexModalCover(mainWindow);
        cover.Show();
        SpordiaLocalizationManager manager = SpordiaLocalizationManager.Instance;
        string question = manager.GetLocalizedString("UNSAVED_CONTINUE_QUESTION");
        SelnodexQuestionBox msgBox = new SelnodexQuestionBox(question, false);
        msgBox.Left = this.PointToScreen(Mouse.GetPosition(this)).X - msgBox.Width / 2;
        msgBox.Top = this.PointToScreen(Mouse.GetPosition(this)).Y - msgBox.Height / 2;
        msgBox.Owner = cover;
        msgBox.ShowDialog();
        cover.Close();
        if (msgBox.SimulatedDialogResult) {
          OpenNewFile();
        }
      } else {
        OpenNewFile();
      }
    }

    private void OpenNewFile() {
      // CheckFileExists is off, so a typed name for a file that does not exist is passed on to
      // LoadData, which reports through its return value and status text.
      OpenFileDialog dialog = new OpenFileDialog();
      dialog.Filter = "ixteZo Data Files (*.ixtezo)|*.ixtezo|All Files (*.*)|*.*";
      dialog.CheckFileExists = false;
      bool? dialogResult = dialog.ShowDialog(Application.Current.MainWindow);
      if ((bool)dialogResult) {  // show dialog returns 'bool?' and not 'bool' so that they can not show ... ouch!
        string statusStr = default(string);
        ISpordiaDataBaseManager myDBManager = SpordiaDataBaseManager.Instance;
        bool loadOk = myDBManager.LoadData(dialog.FileName, true, out statusStr);
        // On success the loaded file becomes the stored path and displayed name and the save
        // button is cleared; a non-empty status then is a warning, while on failure it is the
        // error text.
        if (loadOk) {
          mySaveHandler.Enabled = false;
          myConfigManager.DBPath = dialog.FileName;
          SetFileNameText(System.IO.Path.GetFileName(dialog.FileName));
          // if we have a warning just show it, it means the data was loaded though
          if (statusStr.Length > 0) {
            MessageBox.Show(Application.Current.MainWindow, statusStr, "Warning", MessageBoxButton.OK,
                MessageBoxImage.Warning);
          }
        } else {
          MessageBox.Show(Application.Current.MainWindow, statusStr, "Error", MessageBoxButton.OK,
                MessageBoxImage.Stop);
        }
      }
    }

    /// <summary>
    /// Left arrow button clicked
    /// </summary>
    /// <param name="sender_in">The button</param>
    /// <param name="e_in">The event args</param>
    private void OnLeftArrowClicked(object sender_in, EventArgs e_in) {
      // Moves the first visible plugin by one slot; DrawPluginIcons then recomputes the arrows and
      // pulls back the upper end.
      myBottomPluginPosition--;
      DrawPluginIcons();
    }

    /// <summary>
    /// Right arrow button clicked
    /// </summary>
    /// <param name="sender_in">The button</param>
    /// <param name="e_in">The event args</param>
    private void OnRightArrowClicked(object sender_in, EventArgs e_in) {
      myBottomPluginPosition++;
      DrawPluginIcons();
    }

    /// <summary>
    /// A dispatcher execution function
    /// </summary>
    private delegate void NoArgDelegate();

    /// <summary>
    /// Refresh the display
    /// </summary>
    /// <param name="obj">The dispatcher object whose dispatcher is used</param>
    public static void Refresh(DispatcherObject obj) {
      // update the display so the removal/open shows up in it
      if (obj != null) {
          // Invoking an empty delegate at ApplicationIdle priority blocks until the dispatcher has
          // worked through every higher priority item, pending layout and rendering included, so a
          // change just made is on screen before the call returns.
          obj.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle,
                                new NoArgDelegate(delegate { }));
      }
    }

    /// <summary>
    /// The plugin switch was clicked
    /// </summary>
    /// <param name="sender_in">The button</param>
    /// <param name="e_in">The button event args</param>
    private void OnPluginSwitchClicked(object sender_in, SelnodexButtonEventArgs e_in) {
      // if our plugin was was maximized, remove it and set a flag to redraw after removal
      bool reDraw = false;
      // A maximized modul is restored first; when that happens and a modul is to be added, Refresh
      // lets the restored layout render before the largest modul is searched.
      if (myMaximizedModul != null) {
        myMaximizedModul.Restore();
        reDraw = true;
      }
      // UserValue holds the element's index in myPluginElements as assigned in
      // InitBottomMiddlePart.
      int index = (int) e_in.UserValue;
      // still just ONE of this kind
      if (myPluginElements[index].PluginState == true) {
        // search for a plugin with that name in the top selnodex grid (recursive)
        SpordiaModul modul = myTopSelnodexGrid.FindSpordiaModulWithIdentifier(myPluginElements[index].PluginId);
        // found it -> remove
        if (modul != null) {
          // An open plugin is closed by taking its modul out of the layout and releasing its
          // panel; this branch does not change PluginState itself.
          modul.RemoveSpordiaModul(false);
          modul.FreePluginPanel();
        }
      } else {
        // update the display so the removal shows up in it
        if (reDraw) {
          Refresh(this);
        }
        // if not found create a new modul and add it
        ISpordiaPlugin tmpPlugin = myConfigManager.Plugins[myPluginElements[index].PluginId];
        // The plugin id indexes the configured plugins directly, and the new modul gets the same
        // five subscriptions as moduls loaded from XML.
        SpordiaModul tmpModul = new SpordiaModul(tmpPlugin.PluginName, (Panel) tmpPlugin);
        tmpModul.Removed += SelnodexModulRemoved;
        tmpModul.Maximized += SelnodexModulMaximized;
        tmpModul.Restored += SelnodexModulRestored;
        tmpModul.CloseDisabled += SelnodexModulCloseDisabled;
        tmpModul.CloseEnabled += SelnodexModulCloseEnabled;
        // find out if horizontal or vertical, find out which modul is the largest, search with the largest size
        SpordiaModul largestModul = myTopSelnodexGrid.FindLargestSpordiaModul();
        if (largestModul.ActualWidth < largestModul.ActualHeight) {
          largestModul.InsertSpordiaModul(tmpModul, SpordiaPosition.Top, 1.0);
        } else {
          largestModul.InsertSpordiaModul(tmpModul, SpordiaPosition.Left, 1.0);
        }
        // save the plugin state
        myPluginElements[index].PluginState = true;
        // Set directly rather than through SetPluginState, with the same effect for this element
        // as that method's ON case.
        myPluginElements[index].ButtonHandler.ButtonState = SpordiaButtonOnOffState.ON;
      }
    }

    /// <summary>
    /// Data changed
    /// </summary>
    /// <param name="sender">The database manager</param>
    /// <param name="e_in">The datachanged event args</param>
    private void OnDataChanged(object sender, SpordiaDataChangedEventArgs e_in) {
      // Every data change enables save; entries other than these two leave the summary untouched.
      mySaveHandler.Enabled = true;
      // these affect the trainings number and lenght
      if (e_in.DataEntry == SpordiaDataEntryEnum.CalcTrainingStartTime ||
          e_in.DataEntry == SpordiaDataEntryEnum.TrainingLength) {
        UpdateSummaryInfoTexts();
      }
    }

    /// <summary>
    /// Filter changed
    /// </summary>
    /// <param name="sender">The database manager</param>
    /// <param name="e_in">The datachanged event args</param>
    private void OnFilterChanged(object sender, SpordiaDataChangedEventArgs e_in) {
      // Filter changes also count as unsaved changes.
      mySaveHandler.Enabled = true;
    }

    /// <summary>
    /// Record count changed
    /// </summary>
    /// <param name="sender">The database manager</param>
    /// <param name="e">The event args</param>
    private void OnRecordCountChanged(object sender, EventArgs e) {
      // Adding or removing records changes the count, so the summary is rebuilt as well.
      mySaveHandler.Enabled = true;
      UpdateSummaryInfoTexts();
    }

    /// <summary>
    /// Planning changed
    /// </summary>
    /// <param name="sender">The database manager</param>
    /// <param name="e">The event args</param>
    private void OnPlanningChanged(object sender, EventArgs e) {
      // Planning changes also count as unsaved changes.
      mySaveHandler.Enabled = true;
    }

    /// <summary>
    /// Drags the main window around, start the drag
    /// </summary>
    /// <param name="sender">The dragged element</param>
    /// <param name="e">The mouse event args</param>
    private void DragMove_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      // DragMove runs a modal move loop while the left button is held; it is wired only to
      // MouseLeftButtonDown, where the button is down as DragMove requires.
      DragMove();
    }

    /// <summary>
    /// Each tick moves opacity by 0.1: down from 0.5 until it drops below zero, where it is clamped
    /// to 0 and the stored brush and bounds are applied while the preview is invisible, then up
    /// until it passes 0.5, where it is clamped and the timer stops. A full cycle takes roughly a
    /// dozen ticks.
    /// </summary>
    private void OnDragResizeTick(object sender_in, EventArgs e_in) {
      // cancel the timer if not resizing anymore
      if (!myNewDragWindowResizing) {
        // A tick arriving after the resize has ended just stops the timer.
        myDragResizeTimer.Stop();
        return;
      }
      // change opacity
      if (myNewDragWindowOpacityGoingDown) {
        myCurrentDragWindowOpacity -= 0.1;
        if (myCurrentDragWindowOpacity < 0.0) {
          myCurrentDragWindowOpacity = 0.0;
          // set the color and the size
          myDragWin.Background = myNewDragWindowBrush;
          myDragWin.Width = myNewDragWindowWidth;
          myDragWin.Height = myNewDragWindowHeight;
          myDragWin.Left = myNewDragWindowLeft;
          myDragWin.Top = myNewDragWindowTop;
          myNewDragWindowOpacityGoingDown = false;
        }
      } else {
        myCurrentDragWindowOpacity += 0.1;
        if (myCurrentDragWindowOpacity > 0.5) {
          myCurrentDragWindowOpacity = 0.5;
          // stop the timer, resizing is done
          myDragResizeTimer.Stop();
          myNewDragWindowResizing = false;
        }
      }
      myDragWin.Opacity = myCurrentDragWindowOpacity;
    }

    /// <summary>
    /// Triggers when the window is closed
    /// </summary>
    /// <param name="e">The event args</param>
    protected override void OnClosed(EventArgs e) {
      // Detaches the clicks of the eight button handler fields and closes each handler, then
      // removes the size, drag, timer and manager subscriptions; the configuration and database
      // managers are singletons, and a leftover subscription would keep this window reachable from
      // them.
      base.OnClosed(e);
      // handlers
      if (myInfoHandler != null) {
        myInfoHandler.Clicked -= OnInfoClicked;
        myInfoHandler.Close();
      }
      if (mySaveHandler != null) {
        mySaveHandler.Clicked -= OnSaveClicked;
        mySaveHandler.Close();
      }
      if (myOpenHandler != null) {
        myOpenHandler.Clicked -= OnOpenClicked;
        myOpenHandler.Close();
      }
      if (myLeftArrowHandler != null) {
        myLeftArrowHandler.Clicked -= OnLeftArrowClicked;
        myLeftArrowHandler.Close();
      }
      if (myCloseHandler != null) {
        myCloseHandler.Clicked -= OnCloseClicked;
        myCloseHandler.Close();
      }
      if (myMaximizeHandler != null) {
        myMaximizeHandler.Clicked -= OnMaximizeRestoreClicked;
        myMaximizeHandler.Close();
      }
      if (myMinimizeHandler != null) {
        myMinimizeHandler.Clicked -= OnMinimizeClicked;
        myMinimizeHandler.Close();
      }
      if (myRightArrowHandler != null) {
        myRightArrowHandler.Clicked -= OnRightArrowClicked;
        myRightArrowHandler.Close();
      }
      myBottomMiddleCanvas.SizeChanged -= myBottomMiddleCanvas_SizeChanged;
      // remove all the drag events
      foreach (UIElement element in myDragMoveList) {
        // myDragMoveList holds every element that the init methods wired to DragMove, so one loop
        // detaches them all.
        element.MouseLeftButtonDown -= DragMove_MouseLeftButtonDown;
      }
      myDragResizeTimer.Tick -= OnDragResizeTick;
      // language changed event
      myConfigManager.LanguageChanged -= OnLanguageChanged;
      // conversion events
      myConfigManager.DistanceUnitChanged -= OnDistanceUnitChanged;
      // database events
      ISpordiaDataBaseManager myDBManager = SpordiaDataBaseManager.Instance;
      myDBManager.DataChanged        -= OnDataChanged;
      myDBManager.FilterChanged      -= OnFilterChanged;
      myDBManager.RecordCountChanged -= OnRecordCountChanged;
      myDBManager.PlanningChanged    -= OnPlanningChanged;
    }
    #endregion

    /// <summary>
    /// A unit switch changes only the km or mi summary.
    /// </summary>
    private void OnDistanceUnitChanged(object sender, EventArgs e) {
      UpdateSummaryInfoTexts();
    }

    /// <summary>
    /// Refreshes the texts this window built from localized strings: the three left button
    /// tooltips, the file tooltip, each plugin switch tooltip and the summary. The file tooltip
    /// uses the stored path's file name even while the text block shows the placeholder.
    /// </summary>
    private void OnLanguageChanged(object sender, EventArgs e) {
      // localization
      SpordiaLocalizationManager manager = SpordiaLocalizationManager.Instance;
      myInfoHandler.ToolTipString = manager.GetLocalizedString("INFO_TOOL_TIP");
      mySaveHandler.ToolTipString = manager.GetLocalizedString("SAVE_TOOL_TIP");
      myOpenHandler.ToolTipString = manager.GetLocalizedString("OPEN_TOOL_TIP");
      ((TextBlock) ((Border) myFileNameToolTip.Content).Child).Inlines.Clear();
      ((TextBlock) ((Border) myFileNameToolTip.Content).Child).Inlines.Add("\n " +
                                                                           manager.GetLocalizedString("FILE") + " " +
                                                                           System.IO.Path.GetFileName(myConfigManager.DBPath) +
                                                                           " \n " +
                                                                           manager.GetLocalizedString("SAVE_AS_TOOL_TIP")
                                                                           + " \n");
      // Plugins are matched to switches by name, so a plugin with no switch is skipped.
      foreach (ISpordiaPlugin plugin in myConfigManager.Plugins.Values) {
        foreach (BottomPluginElement element in myPluginElements) {
          if (plugin.PluginName == element.PluginId) {
            element.ButtonHandler.ToolTipString = manager.GetLocalizedString("PLUGIN_TOOL_TIP") +
                                                  plugin.PluginToolTip;
          }
        }
      }
      UpdateSummaryInfoTexts();
    }
  }
}
