/*
 * Provides an almost invisible borderless white window that acts as a hover probe. After its
 * content first renders, it raises Start if the pointer is over it, and otherwise closes itself.
 * It never takes activation or a taskbar entry, and it marks Alt and System keys as handled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenviNix {
  public class SelnodexMiniWindow : Window
  {
    public SelnodexMiniWindow() {
      WindowStyle = WindowStyle.None;
      ShowInTaskbar = false;
      AllowsTransparency = true;
      Background = Brushes.White;
      // Opacity is kept above zero, so the window still takes part in pointer hit testing while
      // appearing invisible.
      Opacity = 0.01;
      ShowActivated=false;
      Canvas backCanvas;

      backCanvas = new Canvas();
      Content = backCanvas;
    }

    public event EventHandler Start;

    protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e) {
      if(e.Key==System.Windows.Input.Key.LeftAlt || e.Key==System.Windows.Input.Key.RightAlt || e.Key==System.Windows.Input.Key.System) {
        e.Handled=true;
      }
    }

    /// <summary>
    /// When the pointer is over the window, it stays open here; subscribers are expected to close
    /// it, as both editors do.
    /// </summary>
    protected override void OnContentRendered(EventArgs e) {
      base.OnContentRendered(e);
      if(this.IsMouseOver) {
        if(Start != null)
          Start(this, new EventArgs());
      }
      else {
        Close();
      }
    }
  }
}
