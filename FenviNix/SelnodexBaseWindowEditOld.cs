/*
 * Provides a Window-based variant of the same editor. Start shows the mini window, and its Start
 * event shows this window. On its first render, this window closes the mini window and then closes
 * itself as cancelled unless MouseEnter has already marked the pointer as inside. Leaving closes
 * it as cancelled unless IgnoreMouseLeave is set. On closing, it reactivates the owner if it held
 * activation. Alt and System keys are marked handled and never reach the base handler.
 */
#region Using
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
#endregion

namespace FenviNix {
  #region SelnodexBase
  public class SelnodexBaseWindowEditOld : Window {
    #region Private/Protected fields
    SelnodexMiniWindow myMiniWindow;
    bool mySimulatedDialogResult;
    bool myIgnoreMouseLeave;
    /// <summary>
    /// Set and cleared by the enter and leave overrides; read once, in OnContentRendered.
    /// </summary>
    bool myMouseOver;
    #endregion
    #region Ctor/Dtor
    public SelnodexBaseWindowEditOld() {
      WindowStyle = WindowStyle.None;
      ShowInTaskbar = false;
      AllowsTransparency = true;
      ShowActivated = false;
      myMiniWindow = new SelnodexMiniWindow();
      myMiniWindow.Start+=new EventHandler(myMiniWindow_Start);
    }
    #endregion
    #region Event Handlers
    protected override void OnKeyDown(KeyEventArgs e) {
      if(e.Key==Key.LeftAlt || e.Key==Key.RightAlt || e.Key==Key.System) {
        e.Handled=true;
      }
    }

    void myMiniWindow_Start(object sender, EventArgs e) {
      Show();
    }

    /// <summary>
    /// There is no IsOpen-style guard here, so every leave with the flag clear calls Close.
    /// </summary>
    protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e) {
      myMouseOver=false;
      base.OnMouseLeave(e);
      if(!myIgnoreMouseLeave) {
        mySimulatedDialogResult = false;
        Close();
      }
    }

    protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e) {
      myMouseOver=true;
      base.OnMouseEnter(e);
    }

    /// <summary>
    /// Owner must have been set through SetOwner before this window closes while active, since
    /// Owner.Activate is called on it directly.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e) {
      base.OnClosing(e);
      if(IsActive) {
        Owner.Activate();
      }
    }

    /// <summary>
    /// Closes the probe first, so it disappears whether this window stays open or not.
    /// </summary>
    protected override void OnContentRendered(EventArgs e) {
      myMiniWindow.Close();
      base.OnContentRendered(e);
      if (!myMouseOver) {
        mySimulatedDialogResult = false;
        Close();
      }
    }
    #endregion
    #region Properties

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
    /// Sets both owners: this window needs one for OnClosing, and the probe gets the same one.
    /// </summary>
    public void SetOwner(Window owner_in) {
      Owner = owner_in;
      myMiniWindow.Owner =   owner_in;
    }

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
