/*
 * Hosts a plugin panel inside a canvas and lays a hidden title strip over it. The strip slides
 * down when the pointer rests on the top edge and offers close, maximize/restore and drag-to-dock.
 * A transparent path above every other child catches the mouse. Two dispatcher timers drive the
 * strip's delayed reveal and its step-by-step grow and shrink, and the drag-bar and button-state
 * fields shared by all handlers decide which images show and which clicks count. Maximizing swaps
 * the main window's top grid out for this module, and Restore swaps it back, reinserting the
 * module beside the partner it recorded. The docking methods report drop zones and split the
 * module's cell into a new grid that holds it and an incoming module.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Input;

namespace Selnodex
{
    /// <summary>
    /// Implements the content-element contract, so Restore can hand a recorded partner, whether
    /// module or grid, the job of reinserting this module, and GetDropData can name either itself
    /// or its parent grid as the drop partner.
    /// </summary>
    public sealed class SpordiaModul : Canvas, ISpordiaContentElement
    {

        #region "Events"

        /// <summary>
        /// Raised by FreePluginPanel only after the plugin panel has been taken out of the canvas.
        /// </summary>
        public event EventHandler Removed;
        /// <summary>
        /// Raised only after the top grid has been swapped out and the maximized flag set; not
        /// raised when Maximize returns early.
        /// </summary>
        public event EventHandler Maximized;
        public event EventHandler Restored;
        /// <summary>
        /// Raised by DisableCloseAndMaximize after the button state has switched to 0.
        /// </summary>
        public event EventHandler CloseDisabled;
        public event EventHandler CloseEnabled;

        #endregion

        #region "Class variables"

        /// <summary>
        /// Assigned from outside through ParentGrid; division lookup, partner lookup, removal and
        /// insertion all go through it, so it must be set before any of those run.
        /// </summary>
        private SpordiaGrid		     myParentGrid;
        /// <summary>
        /// Side this module occupies in its parent grid; GetDropData's corner rules read it and
        /// InsertSpordiaModul hands it on to the grid that replaces the module.
        /// </summary>
        private SpordiaPosition      myPosition             = SpordiaPosition.Unknown;
		private string		         myIdentifier;
		/// <summary>
		/// Plugin content, added first so it is drawn beneath the bar pieces and buttons;
		/// OnRenderSizeChanged keeps it the size of the module.
		/// </summary>
		private Panel		         myPanel;

        /// <summary>
        /// Invisible hit strip over the top edge: 5 high while collapsed, 25 high from the end of
        /// the reveal delay until the collapse finishes.
        /// </summary>
        private Path                 myTopPath              = new Path();
        /// <summary>
        /// Stretched background of the bar; its Height is the animated value, so height 0 means
        /// hidden.
        /// </summary>
        private Image                myTopBarMiddle         = new Image();
        /// <summary>
        /// Fixed 46-wide end piece that slides in from the right while the bar grows.
        /// </summary>
        private Image                myTopBarRight          = new Image();
        
        /// <summary>
        /// Shown once the bar is fully expanded; the three variants below are picked by button
        /// state (0, 11, 21) while the bar grows or shrinks.
        /// </summary>
        private ImageSource          myRightSource;
        private ImageSource          myRightSource11;
        private ImageSource          myRightSource00;
        private ImageSource          myRightSource21;

        private ImageSource          myCloseEnabledImageSource;
        private ImageSource          myCloseDisabledImageSource;
        private ImageSource          myCloseOverImageSource;
        private ImageSource          myClosePressedImageSource;
        /// <summary>
        /// Set by a press on the close area and cleared in myTopPath_LostMouseCapture; MouseUp acts
        /// on the close button only while it is set.
        /// </summary>
        private bool                 myIsCloseButtonDown;
        private Image                myCloseImage           = new Image();

        private ImageSource          myMaximizeEnabledImageSource;
        private ImageSource          myMaximizeDisabledImageSource;
        private ImageSource          myMaximizeOverImageSource;
        private ImageSource          myMaximizePressedImageSource;

        private ImageSource          myRestoreEnabledImageSource;
        private ImageSource          myRestoreOverImageSource;
        private ImageSource          myRestorePressedImageSource;

        /// <summary>
        /// At most one of the three pressed flags is set per press; they also stop MouseMove from
        /// changing hover images mid-press.
        /// </summary>
        private bool                 myIsMaximizeButtonDown;
        private Image                myMaximizeRestoreImage = new Image();
        private bool                 myIsDragButtonDown;
        /// <summary>
        /// Press location in module coordinates; MouseMove measures the drag threshold from it, and
        /// it is handed to the main window when a drag starts.
        /// </summary>
        private Point                myDragMousePoint;

        /// <summary>
        /// Captured by Maximize before the module leaves its grid and consumed by Restore to put it
        /// back in the same place and proportion.
        /// </summary>
        private UIElement            myRestoredPartner	    = null;
        private SpordiaPosition      myRestoredPosition     = SpordiaPosition.Unknown;
        private double               myRestoredDivision;
        private bool                 myIsMaximized          = false;
       
		/// <summary>
		/// Render priority lets the bar steps run ahead of lower-priority dispatcher work.
		/// </summary>
		private DispatcherTimer      myBeforeDragBarTimer   = new DispatcherTimer(DispatcherPriority.Render);
		private DispatcherTimer      myMainDragBarTimer     = new DispatcherTimer(DispatcherPriority.Render);
    	/// <summary>
    	/// Bar phase: -2 collapsed, 1 growing, 2 fully shown, -1 shrinking; only these four values
    	/// are ever assigned.
    	/// </summary>
    	private double               myDragBarState         = -2;
        /// <summary>
        /// Current bar height in pixels, kept within 0 to 25 by OnMainDragBarTimer.
        /// </summary>
        private double               myDragBarHeight        = 0;
        /// <summary>
        /// 0 means buttons disabled, 11 means enabled and not maximized, 21 means maximized with
        /// restore art; the values select the matching right-piece image.
        /// </summary>
        private double               myButtonState          = 11;

        #endregion

        /// <summary>
        /// NaN width and height let the parent layout size the module; ClipToBounds keeps the
        /// sliding end piece from drawing outside it.
        /// </summary>
        public SpordiaModul(string identifier_in, Panel panel_in) {
            myIdentifier = identifier_in;
            Width  = Double.NaN;
            Height = Double.NaN;
            ClipToBounds = true;

            myPanel = panel_in;
            SetTop(panel_in, 0);
            SetLeft(panel_in, 0);
            InternalChildren.Add(panel_in);

            // Bar pieces start at height 0 so nothing shows until the first reveal.
            myTopBarMiddle.Height = 0;
            myTopBarMiddle.Stretch = Stretch.Fill;

            myTopBarRight.Height = 0;
            myTopBarRight.Width = 46;

            // load icons
            Uri topBarMiddleUri = new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaModulMiddle.png");
            // Each resource is a single PNG, and only its first frame is used as the image source.
            PngBitmapDecoder topBarMiddleDecoder = new PngBitmapDecoder(topBarMiddleUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            myTopBarMiddle.Source = topBarMiddleDecoder.Frames[0];
            Uri rightUri = new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaModulRight.png");
            PngBitmapDecoder rightDecoder = new PngBitmapDecoder(rightUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            myRightSource = rightDecoder.Frames[0];
            Uri right11Uri = new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaModulRight11.png");
            PngBitmapDecoder right11Decoder = new PngBitmapDecoder(right11Uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            myRightSource11 = right11Decoder.Frames[0];
            Uri right00Uri = new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaModulRight00.png");
            PngBitmapDecoder right00Decoder = new PngBitmapDecoder(right00Uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            myRightSource00 = right00Decoder.Frames[0];
            Uri right21Uri = new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaModulRight21.png");
            PngBitmapDecoder right21Decoder = new PngBitmapDecoder(right21Uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            myRightSource21 = right21Decoder.Frames[0];
            // Starting art matches the initial button state of 11.
            myTopBarRight.Source = myRightSource11;

            SetTop(myTopBarMiddle, 0);
            SetLeft(myTopBarMiddle, 0);
            InternalChildren.Add(myTopBarMiddle);

            SetTop(myTopBarRight, 0);
            SetLeft(myTopBarRight, 0);
            InternalChildren.Add(myTopBarRight);

            // load buttons
            Uri closeEnabledUri = new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaModulCloseEnabled.png");
            PngBitmapDecoder closeEnabledDecoder = new PngBitmapDecoder(closeEnabledUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            myCloseEnabledImageSource = closeEnabledDecoder.Frames[0];
            Uri closeDisabledUri = new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaModulCloseDisabled.png");
            PngBitmapDecoder closeDisabledDecoder = new PngBitmapDecoder(closeDisabledUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            myCloseDisabledImageSource = closeDisabledDecoder.Frames[0];
            Uri closeOverUri = new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaModulCloseOver.png");
            PngBitmapDecoder closeOverDecoder = new PngBitmapDecoder(closeOverUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            myCloseOverImageSource = closeOverDecoder.Frames[0];
            Uri closePressedUri = new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaModulClosePressed.png");
            PngBitmapDecoder closePressedDecoder = new PngBitmapDecoder(closePressedUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            myClosePressedImageSource = closePressedDecoder.Frames[0];
            // Buttons stay at height 0 until the bar is fully grown; a top of 5 lines up with the
            // 5 to 22 vertical range used by the hit tests.
            myCloseImage.Width = 17;
            myCloseImage.Height = 0;
            SetTop(myCloseImage, 5);
            SetLeft(myCloseImage, 0);
            InternalChildren.Add(myCloseImage);
            myCloseImage.Source = myCloseEnabledImageSource;

            Uri maximizeEnabledUri = new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaModulMaximizeEnabled.png");
            PngBitmapDecoder maximizeEnabledDecoder = new PngBitmapDecoder(maximizeEnabledUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            myMaximizeEnabledImageSource = maximizeEnabledDecoder.Frames[0];
            Uri maximizeDisabledUri = new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaModulMaximizeDisabled.png");
            PngBitmapDecoder maximizeDisabledDecoder = new PngBitmapDecoder(maximizeDisabledUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            myMaximizeDisabledImageSource = maximizeDisabledDecoder.Frames[0];
            Uri maximizeOverUri = new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaModulMaximizeOver.png");
            PngBitmapDecoder maximizeOverDecoder = new PngBitmapDecoder(maximizeOverUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            myMaximizeOverImageSource = maximizeOverDecoder.Frames[0];
            Uri maximizePressedUri = new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaModulMaximizePressed.png");
            PngBitmapDecoder maximizePressedDecoder = new PngBitmapDecoder(maximizePressedUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            myMaximizePressedImageSource = maximizePressedDecoder.Frames[0];

            Uri restoreEnabledUri = new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaModulRestoreEnabled.png");
            PngBitmapDecoder restoreEnabledDecoder = new PngBitmapDecoder(restoreEnabledUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            myRestoreEnabledImageSource = restoreEnabledDecoder.Frames[0];
            Uri restoreOverUri = new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaModulRestoreOver.png");
            PngBitmapDecoder restoreOverDecoder = new PngBitmapDecoder(restoreOverUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            myRestoreOverImageSource = restoreOverDecoder.Frames[0];
            Uri restorePressedUri = new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaModulRestorePressed.png");
            PngBitmapDecoder restorePressedDecoder = new PngBitmapDecoder(restorePressedUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            myRestorePressedImageSource = restorePressedDecoder.Frames[0];
            
            myMaximizeRestoreImage.Width = 17;
            myMaximizeRestoreImage.Height = 0;
            SetTop(myMaximizeRestoreImage, 5);
            SetLeft(myMaximizeRestoreImage, 0);
            InternalChildren.Add(myMaximizeRestoreImage);
            myMaximizeRestoreImage.Source = myMaximizeEnabledImageSource;

            myTopPath.Stroke = null;
            // A Transparent fill, not a null one, makes the empty-looking path hit-testable; being
            // added last puts it above every other child, so it receives all mouse input on the
            // top edge.
            myTopPath.Fill = Brushes.Transparent;
            SetTop    (myTopPath, 0); 
            SetLeft   (myTopPath, 0);
            InternalChildren.Add(myTopPath);
            myTopPath.MouseEnter       += new MouseEventHandler(myTopPath_MouseEnter);
            myTopPath.MouseLeave       += new MouseEventHandler(myTopPath_MouseLeave);
            myTopPath.MouseMove        += new MouseEventHandler(myTopPath_MouseMove);
            myTopPath.MouseDown        += new MouseButtonEventHandler(myTopPath_MouseDown);
            myTopPath.MouseUp          += new MouseButtonEventHandler(myTopPath_MouseUp);
			// The 300 ms delay keeps a pointer that only passes over the edge from opening the
			// bar. At 10 ms per step and 2 px per tick, the height runs 0, 2, … 24, then 26
			// clamped to 25, so a full grow takes 13 ticks.
			myBeforeDragBarTimer.Interval = TimeSpan.FromMilliseconds(300);
			myBeforeDragBarTimer.Tick += new EventHandler(OnBeforeDragBarTimer);
			myMainDragBarTimer.Interval = TimeSpan.FromMilliseconds(10);
			myMainDragBarTimer.Tick += new EventHandler(OnMainDragBarTimer);
            // Stays Unknown until the containing grid assigns a side.
            Position = SpordiaPosition.Unknown;
        }

        /// <summary>
        /// Taking the panel out of the canvas lets it be parented elsewhere; listeners to Removed
        /// are told only after that.
        /// </summary>
        public void FreePluginPanel() {
            InternalChildren.Remove(myPanel);
            if (Removed != null) {
                Removed(this, new EventArgs());
            }
        }

		/// <summary>
		/// Partner, side and division are read before anything changes, because RemoveSpordiaModul
		/// rearranges the grid. With no partner, the method returns after recording but before
		/// removing anything, so the module stays in place and the flag stays false. Otherwise the
		/// module leaves its grid temporarily and takes the top grid's row and column in the top
		/// grid's parent Grid. Application.Current must be a SpordiaApplication, and the top grid's
		/// parent must be a Grid.
		/// </summary>
		private void Maximize() {
            if (myIsMaximized) return;
            myRestoredPartner = GetPartner();
            myRestoredPosition = Position;
            myRestoredDivision = ParentGrid.GetDivision(Position);
            if (myRestoredPartner == null) return;
            RemoveSpordiaModul(true);
			SpordiaGrid		 topGrid	 = ((SpordiaApplication)Application.Current).SpordiaMainWindow.TopSelnodexGrid;
			int				 column		 = Grid.GetColumn(topGrid);
			int				 row		 = Grid.GetRow(topGrid);
            Grid.SetColumn(this, column);
			Grid.SetRow(this, row);
            Grid parent = topGrid.Parent as Grid;
			parent.Children.Remove(topGrid);
			parent.Children.Add(this);
            // State 21 makes later reveals and collapses use the restore-button artwork.
            myButtonState = 21;
            myIsMaximized = true;
            if (Maximized != null) {
                Maximized(this, new EventArgs());
            }
		}

		/// <summary>
		/// Reverses Maximize: the top grid takes back the cell this module occupied. Only after the
		/// top grid is back in the tree does the recorded partner reinsert the module at its old
		/// side and division, so the insertion lands in the live layout.
		/// </summary>
		public void Restore() {
            if (!myIsMaximized) return;
            SpordiaGrid		 topGrid	 = ((SpordiaApplication)Application.Current).SpordiaMainWindow.TopSelnodexGrid;
			int				 column		 = Grid.GetColumn(this);
			int				 row		 = Grid.GetRow(this);
            Grid.SetColumn(topGrid, column);
			Grid.SetRow(topGrid, row);
            Grid parent = Parent as Grid;
			parent.Children.Remove(this);
			parent.Children.Add(topGrid);
            ((ISpordiaContentElement)myRestoredPartner).InsertSpordiaModul(this, myRestoredPosition, myRestoredDivision);
            myButtonState = 11;
            myIsMaximized = false;
            if (Restored != null) {
                Restored(this, new EventArgs());
            }
		}
		
        /// <summary>
        /// Stopping first makes this a one-shot delay rather than a repeat every 300 ms. The hit
        /// path grows to 25 at once so the pointer stays inside it while moving down onto the
        /// still-growing bar. The images match the button state before the step timer starts.
        /// </summary>
        private void OnBeforeDragBarTimer(object sender_in, EventArgs e_in) {
			myBeforeDragBarTimer.Stop();

            myTopPath.Data = new RectangleGeometry(new Rect(0, 0, ActualWidth, 25));
            myDragBarHeight = 0;
            myDragBarState = 1;
            if (myButtonState == 0) {
                myTopBarRight.Source = myRightSource00;
                myCloseImage.Source = myCloseDisabledImageSource;
                myMaximizeRestoreImage.Source = myMaximizeDisabledImageSource;
            }
            if (myButtonState == 11) {
                myTopBarRight.Source = myRightSource11;
                myCloseImage.Source = myCloseEnabledImageSource;
                myMaximizeRestoreImage.Source = myMaximizeEnabledImageSource;
            }
            if (myButtonState == 21) {
                myTopBarRight.Source = myRightSource21;
                myCloseImage.Source = myCloseEnabledImageSource;
                myMaximizeRestoreImage.Source = myRestoreEnabledImageSource;
            }
			myMainDragBarTimer.Start();
		}
		
        /// <summary>
        /// Each tick moves the height 2 px toward its target and clamps it to 0–25. The end piece's
        /// left edge is W − 46 + 25 − h, so it sits at W − 21 when h is 0 and at W − 46 when h is
        /// 25, the same spot OnRenderSizeChanged uses. With W = 300 it slides from 279 to 254. At
        /// widths of 46 or less the end piece is left alone.
        /// </summary>
        private void OnMainDragBarTimer(object sender_in, EventArgs e_in) {
            if (myDragBarState == 1) {
                myDragBarHeight += 2;
            }
            else
                if (myDragBarState == -1) {
                    myDragBarHeight -= 2;
                }
            if (myDragBarHeight < 0) {
                myDragBarHeight = 0;
            }
            if (myDragBarHeight > 25) {
                myDragBarHeight = 25;
            }
            myTopBarMiddle.Width = ActualWidth;
            myTopBarMiddle.Height = myDragBarHeight;
            if (ActualWidth > 46) {
                SetLeft(myTopBarRight, ActualWidth - 46 + 25 - myDragBarHeight);
                myTopBarRight.Height = myDragBarHeight;
            }
            // The timer stops only at a target: 25 while growing, 0 while shrinking. A finished
            // collapse shrinks the hit path back to 5. A finished grow shows the buttons and
            // checks hover at once, since the pointer may already rest on a button without moving.
            if ((myDragBarState == 1 && myDragBarHeight == 25) || (myDragBarState == -1 && myDragBarHeight == 0)) {
                myMainDragBarTimer.Stop();
                if (myDragBarState == -1) {
                    myDragBarState = -2;
                    myTopPath.Data = new RectangleGeometry(new Rect(0, 0, ActualWidth, 5));
                }
                else {
                    myDragBarState = 2;
                    if (ActualWidth > 46) {
                        myCloseImage.Height = 17;
                        myMaximizeRestoreImage.Height = 17;
                        myTopBarRight.Source = myRightSource;
                    }
                    Point point = Mouse.GetPosition(myTopPath);
                    if (IsPointOverClose(point) && myButtonState != 0) {
                        myCloseImage.Source = myCloseOverImageSource;
                    }
                    else
                        if (IsPointOverMaximize(point) && myButtonState != 0) {
                            if (!myIsMaximized) {
                                myMaximizeRestoreImage.Source = myMaximizeOverImageSource;
                            }
                            else {
                                myMaximizeRestoreImage.Source = myRestoreOverImageSource;
                            }
                        }
                }
            }
		}
		
        /// <summary>
        /// Leaving during the delay cancels the reveal outright. Leaving later starts a shrink even
        /// mid-grow, and the running step timer just reverses direction. The buttons vanish at once
        /// rather than shrinking with the bar.
        /// </summary>
        private void myTopPath_MouseLeave(object sender_in, MouseEventArgs e_in) {
			if (myBeforeDragBarTimer.IsEnabled) {
				myBeforeDragBarTimer.Stop();
				myDragBarState = -2;
			}
			else {
				myDragBarState = -1;
                myCloseImage.Height = 0;
                myMaximizeRestoreImage.Height = 0;
                // Puts back the state-specific end piece that replaced the plain one once the bar
                // was fully grown.
                if (myButtonState == 0) {
                    myTopBarRight.Source = myRightSource00;
                }
                else
                    if (myButtonState == 11) {
                        myTopBarRight.Source = myRightSource11;
                    }
                    else if (myButtonState == 21) {
                        myTopBarRight.Source = myRightSource21;
                    }
                if (!myMainDragBarTimer.IsEnabled) {
                    myMainDragBarTimer.Start();
                }
            }
		}
		
        /// <summary>
        /// Entering while the bar is still shrinking turns the running animation back into a grow
        /// with no new delay; in any other phase the 300 ms delay starts.
        /// </summary>
        private void myTopPath_MouseEnter(object sender_in, MouseEventArgs e_in) {
			if (myDragBarState == -1) {
				myDragBarState = 1;
			}
			else {
				myBeforeDragBarTimer.Start();
			}
        }

        /// <summary>
        /// Reacts only to a fully shown bar with no button held. An armed drag starts once the
        /// pointer moves past the system drag distance on either axis. Capture is released first so
        /// the main window's drag can own the mouse, and the resulting capture loss clears the drag
        /// flag.
        /// </summary>
        private void myTopPath_MouseMove(object sender_in, MouseEventArgs e_in) {
            if (myDragBarState == 2 && !myIsCloseButtonDown && !myIsMaximizeButtonDown) {
                Point point = e_in.GetPosition(this);
                if (myIsDragButtonDown) {
                    if (Math.Abs(point.X - myDragMousePoint.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(point.Y - myDragMousePoint.Y) > SystemParameters.MinimumVerticalDragDistance) {
                        myTopPath.ReleaseMouseCapture();
                        ((SpordiaApplication)Application.Current).SpordiaMainWindow.StartDragSelnodexModul(this, myDragMousePoint);
                        return;
                    }
                }
                // Hover artwork changes only while buttons are enabled; comparing sources first
                // avoids reassigning the same image on every move.
                if (myButtonState != 0) {
                    if (IsPointOverClose(point)) {
                        if (myCloseImage.Source != myCloseOverImageSource) {
                            myCloseImage.Source = myCloseOverImageSource;
                        }
                    }
                    else {
                        if (myCloseImage.Source != myCloseEnabledImageSource) {
                            myCloseImage.Source = myCloseEnabledImageSource;
                        }
                    }
                    if (IsPointOverMaximize(point)) {
                        if (!myIsMaximized) {
                            if (myMaximizeRestoreImage.Source != myMaximizeOverImageSource) {
                                myMaximizeRestoreImage.Source = myMaximizeOverImageSource;
                            }
                        }
                        else {
                            if (myMaximizeRestoreImage.Source != myRestoreOverImageSource) {
                                myMaximizeRestoreImage.Source = myRestoreOverImageSource;
                            }
                        }
                    }
                    else {
                        if (!myIsMaximized) {
                            if (myMaximizeRestoreImage.Source != myMaximizeEnabledImageSource) {
                                myMaximizeRestoreImage.Source = myMaximizeEnabledImageSource;
                            }
                        }
                        else {
                            if (myMaximizeRestoreImage.Source != myRestoreEnabledImageSource) {
                                myMaximizeRestoreImage.Source = myRestoreEnabledImageSource;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A click counts only when the button is released over the same area it was pressed on;
        /// releasing capture leads to myTopPath_LostMouseCapture, which clears the pressed flag.
        /// </summary>
        private void myTopPath_MouseUp(object sender_in, MouseButtonEventArgs e_in) {
            Point point = e_in.GetPosition(this);
            UIElement sender = sender_in as UIElement;
            if (sender.IsEnabled) {
                if (myIsCloseButtonDown) {
                    myTopPath.ReleaseMouseCapture();
                    if (IsPointOverClose(point)) {
                        // A maximized module is restored first, so it is back in its grid before
                        // the permanent removal and panel release.
                        if (myIsMaximized) {
                            Restore();
                        }
                        RemoveSpordiaModul(false);
                        this.FreePluginPanel();
                    }
                }
                else {
                    if (myIsMaximizeButtonDown) {
                        myTopPath.ReleaseMouseCapture();
                        if (IsPointOverMaximize(point)) {
                            if (!myIsMaximized) {
                                Maximize();
                            }
                            else {
                                Restore();
                            }
                            // Maximize or Restore has just flipped the maximized flag, so hover
                            // art is reapplied to show the other button face under the pointer.
                            if (myButtonState != 0) {
                                if (IsPointOverClose(point)) {
                                    myCloseImage.Source = myCloseOverImageSource;
                                }
                                if (IsPointOverMaximize(point)) {
                                    if (!myIsMaximized) {
                                        myMaximizeRestoreImage.Source = myMaximizeOverImageSource;
                                    }
                                    else {
                                        myMaximizeRestoreImage.Source = myRestoreOverImageSource;
                                    }
                                }
                            }
                        }
                    }
                    else {
                        // A drag press released without moving past the threshold only gives up
                        // capture; no action follows.
                        if (myIsDragButtonDown) {
                            myTopPath.ReleaseMouseCapture();
                        }
                    }
                }
            }
        }
		

        /// <summary>
        /// Presses count only on an enabled, fully shown bar with buttons enabled. Drag is armed
        /// only when not maximized, so a maximized module cannot be dragged. Capture keeps the
        /// release reaching this path even off the module. The capture-loss handler is attached per
        /// press and detaches itself.
        /// </summary>
        private void myTopPath_MouseDown(object sender_in, MouseButtonEventArgs e_in) {
            UIElement sender = sender_in as UIElement;
            if (sender.IsEnabled && sender == myTopPath && myDragBarState == 2 && myButtonState != 0) {
                Point point = e_in.GetPosition(this);
                if (IsPointOverClose(point)) {
                    myCloseImage.Source = myClosePressedImageSource;
                    myIsCloseButtonDown = true;
                }
                else
                    if (IsPointOverMaximize(point)) {
                        if (!myIsMaximized) {
                            myMaximizeRestoreImage.Source = myMaximizePressedImageSource;
                        }
                        else {
                            myMaximizeRestoreImage.Source = myRestorePressedImageSource;
                        }
                        myIsMaximizeButtonDown = true;
                    }
                    else {
                        if (!myIsMaximized) {
                            myIsDragButtonDown = true;
                            myDragMousePoint = point;
                        }
                    }
                if (myIsCloseButtonDown || myIsMaximizeButtonDown || myIsDragButtonDown) {
                    myTopPath.CaptureMouse();
                    myTopPath.LostMouseCapture += new MouseEventHandler(myTopPath_LostMouseCapture);
                }
            }
        }
		
        /// <summary>
        /// Clears whichever pressed flag was set. If the pointer ended off the pressed button, its
        /// face goes back to enabled. Hover faces are then reapplied for where the pointer now is.
        /// </summary>
        private void myTopPath_LostMouseCapture(object sender_in, MouseEventArgs e_in) {
            myTopPath.LostMouseCapture -= new MouseEventHandler(myTopPath_LostMouseCapture);
            Point point = e_in.GetPosition(this);
            if (myIsCloseButtonDown) {
                myIsCloseButtonDown = false;
                if (!IsPointOverClose(point)) {
                    myCloseImage.Source = myCloseEnabledImageSource;
                }
            }
            else
                if (myIsMaximizeButtonDown) {
                    myIsMaximizeButtonDown = false;
                    if (!IsPointOverMaximize(point)) {
                        if (!myIsMaximized) {
                            myMaximizeRestoreImage.Source = myMaximizeEnabledImageSource;
                        }
                        else {
                            myMaximizeRestoreImage.Source = myRestoreEnabledImageSource;
                        }
                    }
                }
                else {
                    if (myIsDragButtonDown) {
                        myIsDragButtonDown = false;
                    }
                }
            if (myButtonState != 0) {
                if (IsPointOverClose(point)) {
                    myCloseImage.Source = myCloseOverImageSource;
                }
                if (IsPointOverMaximize(point)) {
                    if (!myIsMaximized) {
                        myMaximizeRestoreImage.Source = myMaximizeOverImageSource;
                    }
                    else {
                        myMaximizeRestoreImage.Source = myRestoreOverImageSource;
                    }
                }
            }
        }

        /// <summary>
        /// The panel always follows the module's new size. On a width change the hit path keeps its
        /// current height, 5 when collapsed and 25 otherwise, and the end piece and buttons are
        /// pinned to the right edge. With W = 300, close spans 279–296 and maximize 262–279.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo info) {
            base.OnRenderSizeChanged(info);
            myPanel.Width = info.NewSize.Width;
            myPanel.Height = info.NewSize.Height;
            if (info.WidthChanged) {
                if (myDragBarState == -2) {
                    myTopPath.Data = new RectangleGeometry(new Rect(0, 0, info.NewSize.Width, 5));
                }
                else {
                    myTopPath.Data = new RectangleGeometry(new Rect(0, 0, info.NewSize.Width, 25));
                }
                SetLeft(myTopBarRight, info.NewSize.Width - 46);
                myTopBarMiddle.Width = info.NewSize.Width;
                SetLeft(myCloseImage, info.NewSize.Width - 21);
                SetLeft(myMaximizeRestoreImage, info.NewSize.Width - 38);
            }
        }

        /// <summary>
        /// Bounds are exclusive and the point is in module coordinates, which match the path's
        /// because the path sits at 0,0. With width 300, close is X in (278, 295) and Y in (5, 22).
        /// </summary>
        private bool IsPointOverClose(Point point_in) {
            if (point_in.Y > 5 && point_in.Y < 22 && point_in.X > myTopPath.ActualWidth - 22 && point_in.X < myTopPath.ActualWidth - 5) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With width 300, maximize is X in (261, 278); X = 278 lies in neither area, so one point
        /// never counts as both buttons.
        /// </summary>
        private bool IsPointOverMaximize(Point point_in) {
            if (point_in.Y > 5 && point_in.Y < 22 && point_in.X > myTopPath.ActualWidth - 39 && point_in.X < myTopPath.ActualWidth - 22) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gives the screen rectangle of the third of the module nearest the given side. For a
        /// 600×300 module, Right yields width 200, height 300, and left equal to the screen X of
        /// local point (400, 0). For Unknown the ref values are left as passed.
        /// </summary>
        public void GetDropWindowPosition(SpordiaPosition position_in, ref double left_out, ref double top_out, ref double width_out, ref double height_out) {
            switch (position_in) {
                case SpordiaPosition.Top:
                    left_out    = PointToScreen(new Point(0, 0)).X;
                    top_out     = PointToScreen(new Point(0, 0)).Y;
                    width_out   = ActualWidth;
                    height_out  = ActualHeight / 3.0;
                    break;
                case SpordiaPosition.Right:
                    width_out   = ActualWidth / 3.0;
                    height_out  = ActualHeight;
                    left_out    = PointToScreen(new Point(ActualWidth - width_out, 0)).X;
                    top_out     = PointToScreen(new Point(0, 0)).Y;
                    break;
                case SpordiaPosition.Bottom:
                    width_out   = ActualWidth;
                    height_out  = ActualHeight / 3.0;
                    left_out    = PointToScreen(new Point(0, 0)).X;
                    top_out     = PointToScreen(new Point(0, ActualHeight - height_out)).Y;
                    break;
                case SpordiaPosition.Left:
                    left_out    = PointToScreen(new Point(0, 0)).X;
                    top_out     = PointToScreen(new Point(0, 0)).Y;
                    width_out   = ActualWidth / 3.0;
                    height_out  = ActualHeight;
                    break;
            }
        }

        /// <summary>
        /// Converts the screen point to local coordinates; a point outside the module yields
        /// Unknown with a null partner.
        /// </summary>
        public SpordiaPosition GetDropData(Point point_in, ref UIElement partner_out) {
            SpordiaPosition resultPosition = SpordiaPosition.Unknown;
            partner_out = null;
            Point point = PointFromScreen(point_in);
            if (point.X < 0 || point.X > ActualWidth || point.Y < 0 || point.Y > ActualHeight) {
                return resultPosition;
            }
            // Quarter-size margins mark edge bands and corners; the inner region matches no branch
            // and stays Unknown. A point in an edge band's middle always docks against this
            // module.
            double tx = ActualWidth / 4.0;
            double ty = ActualHeight / 4.0;
            if (point.X < tx && point.Y >= ty && point.Y <= ActualHeight - ty) {
                resultPosition = SpordiaPosition.Left;
                partner_out = this;
            }
            if (point.X > ActualWidth - tx && point.Y >= ty && point.Y <= ActualHeight - ty) {
                resultPosition = SpordiaPosition.Right;
                partner_out = this;
            }
            if (point.Y < ty && point.X >= tx && point.X <= ActualWidth - tx) {
                resultPosition = SpordiaPosition.Top;
                partner_out = this;
            }
            if (point.Y > ActualHeight - ty && point.X >= tx && point.X <= ActualWidth - tx) {
                resultPosition = SpordiaPosition.Bottom;
                partner_out = this;
            }
            // In a corner the side is chosen by comparing the point's offsets against the margin
            // ratio. For 400×200 (tx = 100, ty = 50), the point (20, 40) gives 0.5 < 2, so Left,
            // while (80, 10) gives 8, so Top. At Y = 0 the quotient is infinite, or NaN at the
            // very corner, and the comparison falls to Top. The module itself is the partner only
            // when the chosen side faces its own opposite side; otherwise the parent grid is.
            if (point.X < tx && point.Y < ty) {
                if (point.X / point.Y < tx / ty) {
                    resultPosition = SpordiaPosition.Left;
                    if (Position == SpordiaPosition.Right) {
                        partner_out = this;
                    }
                    else {
                        partner_out = ParentGrid;
                    }
                }
                else {
                    resultPosition = SpordiaPosition.Top;
                    if (Position == SpordiaPosition.Bottom) {
                        partner_out = this;
                    }
                    else {
                        partner_out = ParentGrid;
                    }
                }
            }
            if (point.X > ActualWidth - tx && point.Y < ty) {
                if ((ActualWidth - point.X) / point.Y < tx / ty) {
                    resultPosition = SpordiaPosition.Right;
                    if (Position == SpordiaPosition.Left) {
                        partner_out = this;
                    }
                    else {
                        partner_out = ParentGrid;
                    }
                }
                else {
                    resultPosition = SpordiaPosition.Top;
                    if (Position == SpordiaPosition.Bottom) {
                        partner_out = this;
                    }
                    else {
                        partner_out = ParentGrid;
                    }
                }
            }
            if (point.X > ActualWidth - tx && point.Y > ActualHeight - ty) {
                if ((ActualWidth - point.X) / (ActualHeight - point.Y) < tx / ty) {
                    resultPosition = SpordiaPosition.Right;
                    if (Position == SpordiaPosition.Left) {
                        partner_out = this;
                    }
                    else {
                        partner_out = ParentGrid;
                    }
                }
                else {
                    resultPosition = SpordiaPosition.Bottom;
                    if (Position == SpordiaPosition.Top) {
                        partner_out = this;
                    }
                    else {
                        partner_out = ParentGrid;
                    }
                }
            }
            if (point.X < tx && point.Y > ActualHeight - ty) {
                if (point.X / (ActualHeight - point.Y) < tx / ty) {
                    resultPosition = SpordiaPosition.Left;
                    if (Position == SpordiaPosition.Right) {
                        partner_out = this;
                    }
                    else {
                        partner_out = ParentGrid;
                    }
                }
                else {
                    resultPosition = SpordiaPosition.Bottom;
                    if (Position == SpordiaPosition.Top) {
                        partner_out = this;
                    }
                    else {
                        partner_out = ParentGrid;
                    }
                }
            }
            return resultPosition;
        }

        /// <summary>
        /// When the parent grid is the top grid holding only this module, the grid does the
        /// insertion itself. Otherwise the module is replaced in its cell by a new grid holding it
        /// and the incoming module.
        /// </summary>
        public void InsertSpordiaModul(SpordiaModul modul_in, SpordiaPosition position_in, double division_in) {
            if (ParentGrid.IsTopWithOneModul()) {
                ParentGrid.InsertSpordiaModul(modul_in, position_in, division_in);
                return;
            }
			
            SpordiaGrid		 parent			 = ParentGrid;	
            int				 column			 = Grid.GetColumn(this);
			int				 row			 = Grid.GetRow(this);
            SpordiaPosition  oldPosition     = Position;
            ParentGrid.Children.Remove(this);
            SpordiaGrid		 newGrid		 = null;

			// Top and Bottom build a Horizontal grid and Left and Right a Vertical one. For Top
			// and Left the new module comes first and the division passes as given. For Right and
			// Bottom this module comes first and the reciprocal passes, so 0.5 becomes 2. Only the
			// four sides are handled, so position_in must be one of them.
			switch (position_in) {
                case SpordiaPosition.Top:
                    newGrid = new SpordiaGrid(ParentGrid, modul_in, this, SpordiaOrientation.Horizontal, division_in);
                    break;
                case SpordiaPosition.Right:
                    newGrid = new SpordiaGrid(ParentGrid, this, modul_in, SpordiaOrientation.Vertical, 1 / division_in);
                    break;
                case SpordiaPosition.Bottom:
                    newGrid = new SpordiaGrid(ParentGrid, this, modul_in, SpordiaOrientation.Horizontal, 1 / division_in);
                    break;
                case SpordiaPosition.Left:
                    newGrid = new SpordiaGrid(ParentGrid, modul_in, this, SpordiaOrientation.Vertical, division_in);
                    break;
            }
            Grid.SetColumn(newGrid, column);
			Grid.SetRow(newGrid, row);
            // The new grid takes over this module's side, so it fills the same slot the module
            // held in the parent.
            newGrid.Position = oldPosition;
			parent.Children.Add(newGrid);
        }

        /// <summary>
        /// True marks the removal as temporary, as Maximize passes; false marks it permanent, as
        /// the close button passes.
        /// </summary>
        public void RemoveSpordiaModul(bool temporary_in) {
            ParentGrid.RemoveSpordiaModul(this, temporary_in);
		}
		
        public UIElement GetPartner() {
            return ParentGrid.GetPartner(this);
        }
        
		/// <summary>
		/// State 0 blocks presses and hover faces; the disabled artwork shows from the next reveal,
		/// not at once.
		/// </summary>
		public void DisableCloseAndMaximize() {
            myButtonState = 0;
            if (CloseDisabled != null) {
                CloseDisabled(this, new EventArgs());
            }
		}

        /// <summary>
        /// State 11 enables presses again; the enabled artwork shows from the next reveal.
        /// </summary>
        public void EnableCloseAndMaximize() {
            myButtonState = 11;
            if (CloseEnabled != null) {
                CloseEnabled(this, new EventArgs());
            }
        }

        public SpordiaGrid ParentGrid {
			get {
			    return myParentGrid;
            }
			set {
			    myParentGrid = value;
            }
		}

        public SpordiaPosition Position {
            get {
                return myPosition;
            }
            set {
                myPosition = value;
            }
        }

        /// <summary>
        /// Set only in the constructor and never changed.
        /// </summary>
        public string Identifier {
            get {
                return myIdentifier;
            }
        }
    }
}
