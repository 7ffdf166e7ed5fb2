/*
 * Implements a movable popup editor that reaches the screen through a two-step handshake. Start
 * shows the mini window. When that window raises its own Start, the popup opens, the mini window
 * closes, and a one-shot 200 ms check begins. The check closes the popup as cancelled if the
 * pointer is not over it. Dragging the background image moves the popup by rewriting its absolute
 * offsets while the image holds mouse capture. Every close path goes through Close, which notifies
 * listeners before the popup hides.
 */
#region Using
using System;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Effects;
#endregion

namespace FenviNix {
  #region SelnodexBase
  /// <summary>
  /// Popup editor opened through a near-transparent SelnodexMiniWindow. It opens only if the
  /// pointer is still over that window once it has rendered. It closes as cancelled when the
  /// pointer leaves, and subclasses close it with a result.
  /// </summary>
  public class SelnodexBaseWindowEdit : Popup {

    #region GoingToBeClosed

    /// <summary>
    /// Raised at the start of Close while IsOpen is still true, so handlers can read
    /// SimulatedDialogResult and the subclass result fields.
    /// </summary>
    public event EventHandler GoingToBeClosed;
    #endregion
    #region Private/Protected fields
    /// <summary>
    /// Hosts the background image as its first child, so children that subclasses add later are
    /// drawn on top of it.
    /// </summary>
    public Canvas myMainCanvas;
    public Image myBackgroundImage = new Image();
    /// <summary>
    /// Set by subclasses in their constructor; when true, the 200 ms pointer check after opening is
    /// skipped.
    /// </summary>
    protected bool myNoTimerCheck;

    /// <summary>
    /// Acts as a one-shot: OnCheckMouseTimer stops it on its first tick.
    /// </summary>
    DispatcherTimer myCheckMouseTimer = new DispatcherTimer();
    SelnodexMiniWindow myMiniWindow;
    /// <summary>
    /// Stays false unless a subclass sets it before calling Close; both cancel paths reset it to
    /// false.
    /// </summary>
    bool mySimulatedDialogResult;
    bool myIgnoreMouseLeave;
    /// <summary>
    /// Grab point inside the image, kept so the same point stays under the cursor while dragging.
    /// </summary>
    Point myDragPoint;
    #endregion
    #region Ctor/Dtor
    public SelnodexBaseWindowEdit() {
      AllowsTransparency = true;
      Placement = PlacementMode.Absolute;
      UseLayoutRounding = true;

      myMainCanvas = new System.Windows.Controls.Canvas();
      myMainCanvas.Children.Add(myBackgroundImage);

      Child = myMainCanvas;

      myBackgroundImage.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(OnDragMouseLeftButtonDown);

      myMiniWindow = new SelnodexMiniWindow();
      myMiniWindow.Start += new EventHandler(myMiniWindow_Start);
      myCheckMouseTimer.Interval = TimeSpan.FromMilliseconds(200);
      myCheckMouseTimer.Tick += new EventHandler(OnCheckMouseTimer);
    }
    #endregion

    /// <summary>
    /// Move and up handlers are attached only when capture succeeds. OnDragLostMouseCapture
    /// detaches them on any loss of capture, including the release on button up, so each press adds
    /// one set.
    /// </summary>
    protected virtual void OnDragMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
      myDragPoint = e.GetPosition(myBackgroundImage);
      if(myBackgroundImage.CaptureMouse()) {
        myBackgroundImage.LostMouseCapture += new MouseEventHandler(OnDragLostMouseCapture);
        myBackgroundImage.MouseMove += new System.Windows.Input.MouseEventHandler(OnDragMouseMove);
        myBackgroundImage.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(OnDragMouseLeftButtonUp);
      }
    }

    void OnDragMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
      myBackgroundImage.ReleaseMouseCapture();
    }

    void OnDragMouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
      Point p = e.GetPosition(myBackgroundImage);
      // The new offset is the image's screen origin plus the pointer's movement since the grab.
      // Example: origin (300,200), grab (10,10), pointer now at (15,12) gives offsets (305,202).
      Point pos = myBackgroundImage.PointToScreen(new Point(0, 0));
      HorizontalOffset = pos.X + (p.X - myDragPoint.X);
      VerticalOffset = pos.Y + (p.Y - myDragPoint.Y);
    }

    void OnDragLostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e) {
      myBackgroundImage.LostMouseCapture -= new MouseEventHandler(OnDragLostMouseCapture);
      myBackgroundImage.MouseMove -= new System.Windows.Input.MouseEventHandler(OnDragMouseMove);
      myBackgroundImage.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(OnDragMouseLeftButtonUp);
    }

    /// <summary>
    /// Stops before checking so it fires once. This catches a pointer that never entered the popup,
    /// where OnMouseLeave would not fire.
    /// </summary>
    void OnCheckMouseTimer(Object sender_in, EventArgs e_in) {
      myCheckMouseTimer.Stop();
      if (IsOpen && !this.IsMouseOver) {
        mySimulatedDialogResult = false;
        Close();
      }
    }

    /// <summary>
    /// The popup is opened before the mini window closes.
    /// </summary>
    void myMiniWindow_Start(object sender, EventArgs e) {
      IsOpen = true;
      myMiniWindow.Close();

      if (!myNoTimerCheck) {
        myCheckMouseTimer.Start();
      }
    }

    #region Operations
    #region Close
    /// <summary>
    /// Order: notify listeners, stop a pending check, then hide. Unlike the guarded callers, a
    /// direct call while already closed still raises GoingToBeClosed.
    /// </summary>
    protected void Close() {

      if (GoingToBeClosed != null) {
        GoingToBeClosed(this, new EventArgs());
      }

      if (myCheckMouseTimer.IsEnabled) {
        myCheckMouseTimer.Stop();
      }
      IsOpen = false;
    }
    #endregion
    #endregion
    #region Event Handlers

    protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e) {
      base.OnMouseLeave(e);
      // The IsOpen test keeps a leave event after closing from raising GoingToBeClosed a second
      // time.
      if(!myIgnoreMouseLeave && IsOpen) {
        mySimulatedDialogResult = false;
        Close();
      }
    }
    #endregion
    #region Properties

    /// <summary>
    /// The Mini* properties place the probe window, not the popup. They must be set before Start,
    /// because the pointer test happens on the probe's first render.
    /// </summary>
    public double MiniLeft {
      get {
        return myMiniWindow.Left;
      }
      set {
        myMiniWindow.Left = value;
      }
    }

    public double MiniTop {
      get {
        return myMiniWindow.Top;
      }
      set {
        myMiniWindow.Top = value;
      }
    }

    public double MiniWidth {
      get {
        return myMiniWindow.Width;
      }
      set {
        myMiniWindow.Width = value;
      }
    }

    public double MiniHeight {
      get {
        return myMiniWindow.Height;
      }
      set {
        myMiniWindow.Height = value;
      }
    }

    /// <summary>
    /// Only the mini window receives an owner; the popup itself is not given one here.
    /// </summary>
    public void SetOwner(Window owner_in) {
      myMiniWindow.Owner = owner_in;
    }

    /// <summary>
    /// Only shows the probe; the popup opens later, from myMiniWindow_Start.
    /// </summary>
    public void Start() {
      myMiniWindow.Show();
    }

    public bool SimulatedDialogResult {
      get {
        return mySimulatedDialogResult;
      }
      protected set {
        mySimulatedDialogResult = value;
      }
    }
    /// <summary>
    /// Read only by OnMouseLeave; the timer check still closes the popup regardless of this flag.
    /// </summary>
    public bool IgnoreMouseLeave {
      get {
        return myIgnoreMouseLeave;
      }
      protected set {
        myIgnoreMouseLeave = value;
      }
    }
    #endregion
  }
  #endregion

}
