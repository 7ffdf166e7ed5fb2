/*
 * Turns a WPF Image, optionally overlaid by a Path that serves as its hit area, into a clickable
 * button by swapping the Image's Source among enabled, over, pressed and disabled pictures as the
 * mouse moves and presses. Mouse events on the hit element drive a small state machine. Enter and
 * leave track hover. Left-button down captures the mouse and shows the pressed picture, and
 * left-button up releases capture and raises Clicked with the stored user value only if the
 * pointer is still over the element. ButtonState chooses between two picture sets (1 uses the
 * plain sources, 2 the sources ending in 2), Enabled switches the disabled look, and an optional
 * friend Image mirrors the same changes with its own pictures. Close detaches the mouse handlers
 * the constructor attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Linq;
using System;


namespace FenviNix
{
    public class SelnodexButtonHandler : ISelnodexButtonHandler
	{
		/// <summary>
		/// Each picture is stored twice, once for state 1 and once for state 2, so both states show
		/// the same pictures until the ...2 properties are set. disabledSource_in may be null, in
		/// which case disabling falls back to the enabled picture. activePath_in may be null, in
		/// which case the Image itself receives the mouse events. userValue_in is the value Clicked
		/// later reports.
		/// </summary>
		public SelnodexButtonHandler(Image buttonImage_in, ImageSource enabledSource_in, ImageSource pressedSource_in, 
                                    ImageSource overSource_in, ImageSource disabledSource_in, Path activePath_in, double userValue_in)
		{
			myButtonImage = buttonImage_in;
			myEnabledSource = enabledSource_in;
            myEnabledSource2 = enabledSource_in;
			myPressedSource = pressedSource_in;
            myPressedSource2 = pressedSource_in;
			myOverSource = overSource_in;
            myOverSource2 = overSource_in;
			myDisabledSource = disabledSource_in;
            myDisabledSource2 = disabledSource_in;

			myActivePath = activePath_in;
            myUserValue = userValue_in;

			// A supplied Path takes precedence as the hit target, so the clickable area is the
			// Path's shape rather than the Image's bounds; the Image only displays pictures.
			if (myActivePath != null)
			{
				myUIElement = myActivePath;
			}
			else
			{
				myUIElement = myButtonImage;
			}

			//
			// Subscribe to the necessary events for interaction
			//
			myUIElement.MouseEnter += this.OnElementMouseEnter;
			myUIElement.MouseLeave += this.OnElementMouseLeave;

			myUIElement.MouseLeftButtonDown += this.OnElementMouseLeftButtonDown;
			myUIElement.MouseLeftButtonUp += this.OnElementMouseLeftButtonUp;
		}

        #region Custom Events
        /// <summary>
        /// Raised only from the mouse-up handler. The sender is this handler, and the args carry
        /// myUserValue as it stands at that moment.
        /// </summary>
        public event EventHandler<SelnodexButtonEventArgs> Clicked;

        private void RaiseClicked()
        {
            // Copying the delegate to a local first means a subscriber removed between the null
            // test and the call cannot cause a null invoke.
            var handler = Clicked;
            if (handler != null) handler(this, new SelnodexButtonEventArgs(myUserValue));
        }
        #endregion // Custom Events

        #region Event Handlers
        //
		// These just assign the correct property to "Source"
		//
		void OnElementMouseEnter(object sender, MouseEventArgs e)
		{
            //
            // Only change the image of the button if the button is enabled
            //
            if (myEnabled == true)
            {
                // myState decides which picture set applies. For a state other than 1 or 2,
                // neither branch runs and the picture stays as it was.
                if (myOverSource != null && myState == 1)
                {
                    myButtonImage.Source = myOverSource;
                }
                else if (myOverSource2 != null && myState == 2)
                {
                    myButtonImage.Source = myOverSource2;
                }
            }
            // The friend picture follows hover whether or not this button is enabled, and only
            // when a friend over picture was supplied.
            if (myFriendButtonImage != null && myFriendOverSource != null)
            {
                myFriendButtonImage.Source = myFriendOverSource;
            }
			// Hover is recorded even while disabled, so re-enabling or a ButtonState change can
			// show the over picture at once if the pointer is already on the button.
			myIsOver = true;
		}

		void OnElementMouseLeave(object sender, MouseEventArgs e)
		{
            //
            // Only change the image of the button if the button is enabled
            //
            if (myEnabled == true)
            {
                // Leaving restores the current state's enabled picture. While disabled, the
                // picture is left alone, so the disabled look stays.
                if (myEnabledSource != null && myState == 1)
                {
                    myButtonImage.Source = myEnabledSource;
                }
                else if (myEnabledSource2 != null && myState == 2)
                {
                    myButtonImage.Source = myEnabledSource2;
                }
            }
            if (myFriendButtonImage != null && myFriendEnabledSource != null)
            {
                myFriendButtonImage.Source = myFriendEnabledSource;
            }
			myIsOver = false;
		}

		/// <summary>
		/// Completes a click begun by OnElementMouseLeftButtonDown. myIsButtonDown rejects a
		/// release with no accepted press on this element, such as a press that started elsewhere
		/// and ended here. While disabled, even a press already in progress cannot produce a click.
		/// </summary>
		void OnElementMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
            //
            // If this button is not enabled don't do anything...
            //
            if (myEnabled == false)
            {
                return;
            }

			// Get the element from the sender
			UIElement element = (UIElement)sender;

			//
			// First issue a call to see if we're even a valid source,
			// we do this so that we don't capture the mouse
			// unless we're intending to use it on a valid element
			//
			if (element.IsEnabled == true && myIsButtonDown == true)
			{
				// Releasing capture makes WPF raise LostMouseCapture, which runs
				// OnElementLostMouseCapture; that handler clears myIsButtonDown and restores the
				// over or enabled picture, so no picture is restored here.
				myUIElement.ReleaseMouseCapture();
				// Because capture routes the release here even when the pointer is outside, this
				// test is what cancels a click on press, drag off and release.
				if (myUIElement.IsMouseOver == true)
				{
					// The RaiseClick function is where we actually execute any code we'd use if this was
					// a real button click.  (This means we'd put our Action execution here etc.)
					RaiseClicked();
				}
			}
		}

		/// <summary>
		/// Starts a press, which only the hit element can begin. The pressed picture and the down
		/// flag set here are undone by OnElementLostMouseCapture, and they stay in place until
		/// capture is lost.
		/// </summary>
		void OnElementMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
            //
            // If this button is not enabled don't do anything...
            //
            if (myEnabled == false)
            {
                return;
            }

			// Get the element from the sender
			UIElement element = (UIElement)sender;

			//
			// First issue a call to see if we're even a valid source,
			// we do this so that we don't capture the mouse
			// unless we're intending to use it on a valid element
			//
			if (element.IsEnabled == true && element == myUIElement)
			{
				// This captures the mouse we're holding down the mouse button so in this case we no longer really
				// need to be inside the path..
				myUIElement.CaptureMouse();

                //
                // Switch to "Pressed" image
                //
                if (myPressedSource != null && myState == 1)
                {
                    myButtonImage.Source = myPressedSource;
                }
                else if (myPressedSource2 != null && myState == 2)
                {
                    myButtonImage.Source = myPressedSource2;
                }
                
                if (myFriendButtonImage != null && myFriendPressedSource != null)
                {
                    myFriendButtonImage.Source = myFriendPressedSource;
                }

				// Since we're down let's set the variables for this button as "down"
				myIsButtonDown = true;

				// Subscribe to lost capture so that we can roll back if needed...
				myUIElement.LostMouseCapture += this.OnElementLostMouseCapture;
			}
		}

		/// <summary>
		/// Attached on each accepted press and detached here on its first call, so handlers do not
		/// stack across presses. It runs whenever capture ends, whether through the release in the
		/// mouse-up handler or otherwise, and always clears the down flag so a later mouse-up
		/// cannot raise Clicked.
		/// </summary>
		void OnElementLostMouseCapture(object sender, MouseEventArgs e)
		{
			// Unsubscribe quickly!  (One time use event...)
			myUIElement.LostMouseCapture -= this.OnElementLostMouseCapture;
			// Track down state
			myIsButtonDown = false;
			// If we're still in the hot-zone then do the visual change
			// otherwise back down..
			if (myUIElement.IsMouseOver == true)
			{
				// Back under the pointer, the over picture of the current state is shown, falling
				// back to that state's enabled picture when no over picture was given. Any state
				// other than 1 reaches the last branch and shows EnabledSource2. If the pointer is
				// no longer over the element, this handler changes no picture.
				if (myOverSource != null && myState == 1)
				{
					myButtonImage.Source = myOverSource;
				}
                else if (myOverSource2 != null && myState == 2)
                {
                    myButtonImage.Source = myOverSource2;
                }
				else if (myState == 1)
                {
                    myButtonImage.Source = myEnabledSource;
                }
                else
                {
                    myButtonImage.Source = myEnabledSource2;
                }

                // The friend prefers its over picture and falls back to its enabled one; with
                // neither, it keeps what it shows.
                if (myFriendButtonImage != null)
                {
                    if (myFriendOverSource != null)
                    {
                        myFriendButtonImage.Source = myFriendOverSource;
                    }
                    else if (myFriendEnabledSource != null)
                    {
                        myFriendButtonImage.Source = myFriendEnabledSource;
                    }
                }
			}
		}
		#endregion // Event Handlers

        #region Variables
        //
        // Track state of button
        //
        private bool myEnabled             = true;
        /// <summary>
        /// Selects the picture set: 1 for the plain sources, 2 for the ...2 sources. It is a double
        /// compared with ==, so only exactly 1 or 2 chooses a set; ButtonState decides which
        /// changes are accepted.
        /// </summary>
        private double myState             = 1;

        /// <summary>
        /// Set by mouse enter and cleared by mouse leave. Enabled and ButtonState read it to choose
        /// between the over and enabled pictures when they repaint.
        /// </summary>
        private bool myIsOver;
        /// <summary>
        /// True from an accepted mouse-down until capture is lost; mouse-up raises Clicked only
        /// while it is true.
        /// </summary>
        private bool myIsButtonDown;

		//
		// State variables...
		//
		private Image      myButtonImage; 

        /// <summary>
        /// The state-1 pictures. The constructor seeds each ...2 field with the same picture.
        /// </summary>
        private ImageSource myEnabledSource;
        private ImageSource myEnabledSource2;

        private ImageSource myPressedSource;
        private ImageSource myPressedSource2;

        private ImageSource myOverSource;
        private ImageSource myOverSource2;

		/// <summary>
		/// Optional. When the current state's disabled picture is null, disabling shows that
		/// state's enabled picture instead.
		/// </summary>
		private ImageSource myDisabledSource;
        private ImageSource myDisabledSource2;

        /// <summary>
        /// Optional second Image that mirrors this button's hover, press and enable changes using
        /// the Friend pictures. It has no hit element or mouse events of its own in this class.
        /// </summary>
        private Image          myFriendButtonImage;

        private ImageSource myFriendEnabledSource;
        private ImageSource myFriendPressedSource;
        private ImageSource myFriendOverSource;
        private ImageSource myFriendDisabledSource;

        /// <summary>
        /// Storage variables
        /// </summary>
		private Path           myActivePath;
        /// <summary>
        /// Copied into SelnodexButtonEventArgs on each click.
        /// </summary>
        private double         myUserValue;

        //
        // Tooltip variables
        //
        private string      myToolTipString;
        /// <summary>
        /// Created on the first ToolTipString assignment and reused afterwards; null until then.
        /// </summary>
        private ToolTip     myToolTip;


        //
        // Able to control state via either an image or path element.
        //
		private UIElement  myUIElement; 
        #endregion // Variables

        #region Property Handlers

        /// <summary>
        /// A change repaints immediately so the picture matches without waiting for a mouse event;
        /// assigning the current value does nothing. While false, both mouse-button handlers return
        /// early, so no new press can start and a press already in progress cannot end in a click.
        /// </summary>
        public bool Enabled
        {
            get { return myEnabled; }
            set
            {
                if (myEnabled != value)
                {
                    myEnabled = value;
                    if (myEnabled == true)
                    {
                        // Re-enabled under the pointer: the over picture of the current state if
                        // there is one, otherwise that state's enabled picture.
                        if (myIsOver == true)
                        {
                            if (myOverSource != null && myState == 1)
                            {
                                myButtonImage.Source = myOverSource;
                            }
                            else if (myOverSource2 != null && myState == 2)
                            {
                                myButtonImage.Source = myOverSource2;
                            }
                            else
                            {
                                if (myState == 1)
                                {
                                    myButtonImage.Source = myEnabledSource;
                                }
                                else
                                {
                                    myButtonImage.Source = myEnabledSource2;
                                }
                            }
                        }
                        else
                        {
                            if (myState == 1)
                            {
                                myButtonImage.Source = myEnabledSource;
                            }
                            else
                            {
                                myButtonImage.Source = myEnabledSource2;
                            }
                        }

                        // The friend takes its over picture only when hovered and one exists,
                        // otherwise its enabled picture; with neither, it is left unchanged.
                        if (myFriendButtonImage != null)
                        {
                            if (myIsOver == true && myFriendOverSource != null)
                            {
                                myFriendButtonImage.Source = myFriendOverSource;
                            }
                            else if (myFriendEnabledSource != null)
                            {
                                myFriendButtonImage.Source = myFriendEnabledSource;
                            }
                        }
                    }
                    else
                    {
                        // Example: in state 2 with DisabledSource2 null, disabling shows
                        // EnabledSource2, so a button built with null disabled sources looks
                        // unchanged when disabled.
                        if (myDisabledSource != null && myState == 1)
                        {
                            myButtonImage.Source = myDisabledSource;
                        }
                        else if (myDisabledSource2 != null && myState == 2)
                        {
                            myButtonImage.Source = myDisabledSource2;
                        }
                        else
                        {
                            if (myState == 1)
                            {
                                myButtonImage.Source = myEnabledSource;
                            }
                            else
                            {
                                myButtonImage.Source = myEnabledSource2;
                            }
                        }

                        if (myFriendButtonImage != null)
                        {
                            if (myFriendDisabledSource != null)
                            {
                                myFriendButtonImage.Source = myFriendDisabledSource;
                            }
                            else if (myFriendEnabledSource != null)
                            {
                                myFriendButtonImage.Source = myFriendEnabledSource;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switches picture sets and repaints at once, using the same hover, enabled and disabled
        /// choices as Enabled.
        /// </summary>
        public double ButtonState
        {
            get { return myState; }
            set
            {
                // Example of the rule below: from 1, setting 3 is accepted. From 3, setting 4 is
                // refused because neither value is 1 or 2, while setting 2 is accepted. While the
                // state is neither 1 nor 2, every repaint below falls to its last branch and shows
                // EnabledSource2.
                if (myState != value)
                {
                    // A new value is accepted while the current state is 1 or 2, and a return
                    // to 1 or 2 is always accepted.
                    if (myState == 1 || myState == 2 || value == 1 || value == 2)
                    {
                        myState = value;
                        if (myEnabled == true)
                        {
                            if (myIsOver == true)
                            {
                                //
                                // Check to see if we have an OverSource
                                // 
                                if (myOverSource != null && myState == 1)
                                {
                                    myButtonImage.Source = myOverSource;
                                }
                                else if (myOverSource2 != null && myState == 2)
                                {
                                    myButtonImage.Source = myOverSource2;
                                }
                                else
                                {
                                    if (myState == 1)
                                    {
                                        myButtonImage.Source = myEnabledSource;
                                    }
                                    else
                                    {
                                        myButtonImage.Source = myEnabledSource2;
                                    }
                                }
                            }
                            else
                            {
                                if (myState == 1)
                                {
                                    myButtonImage.Source = myEnabledSource;
                                }
                                else
                                {
                                    myButtonImage.Source = myEnabledSource2;
                                }
                            }
                        }
                        else
                        {
                            if (myDisabledSource != null && myState == 1)
                            {
                                myButtonImage.Source = myDisabledSource;
                            }
                            else if (myDisabledSource2 != null && myState == 2)
                            {
                                myButtonImage.Source = myDisabledSource2;
                            }
                            else
                            {
                                if (myState == 1)
                                {
                                    myButtonImage.Source = myEnabledSource;
                                }
                                else
                                {
                                    myButtonImage.Source = myEnabledSource2;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The picture setters only store the value. The Image is not repainted until the next
        /// mouse event or Enabled or ButtonState change.
        /// </summary>
        public ImageSource EnabledSource
		{
			get
			{
                return myEnabledSource;
			}
            set
            {
                myEnabledSource = value;
            }
		}

        public ImageSource PressedSource
        {
            get 
            {
                return myPressedSource;
            }
            set
            {
                myPressedSource = value;
            }
        }

        public ImageSource OverSource
        {
            get 
            {
                return myOverSource;
            }
            set
            {
                myOverSource = value;
            }
        }

        public ImageSource DisabledSource
        {
            get
            {
                return myDisabledSource;
            }
            set
            {
                myDisabledSource = value;
            }
        }
        
        #region Bi-state button mode
        //
        //  Non-friend bi-state button mode
        //
        public ImageSource EnabledSource2
        {
            // The ...2 pictures are used only while ButtonState is 2. Each starts out equal to the
            // picture the constructor received for state 1.
            get
            {
                return myEnabledSource2;
            }
            set
            {
                myEnabledSource2 = value;
            }
        }
        public ImageSource PressedSource2
        {
            get
            {
                return myPressedSource2;
            }
            set
            {
                myPressedSource2 = value;
            }
        }

        public ImageSource OverSource2
        {
            get
            {
                return myOverSource2;
            }
            set
            {
                myOverSource2 = value;
            }
        }

        public ImageSource DisabledSource2
        {
            get
            {
                return myDisabledSource2;
            }
            set
            {
                myDisabledSource2 = value;
            }
        }

        #endregion // Bi-state button mode

        #region Friend button mode
        //
        // Friend button mode
        //
        public ImageSource FriendEnabledSource
        {
            get
            {
                return myFriendEnabledSource;
            }
            set
            {
                myFriendEnabledSource = value;
            }
        }
        public ImageSource FriendPressedSource
        {
            get
            {
                return myFriendPressedSource;
            }
            set
            {
                myFriendPressedSource = value;
            }
        }

        public ImageSource FriendOverSource
        {
            get
            {
                return myFriendOverSource;
            }
            set
            {
                myFriendOverSource = value;
            }
        }

        public ImageSource FriendDisabledSource
        {
            get
            {
                return myFriendDisabledSource;
            }
            set
            {
                myFriendDisabledSource = value;
            }
        }

        /// <summary>
        /// Friend pictures take effect only once this is set. A missing friend picture either
        /// leaves the friend image unchanged or falls back to the friend enabled picture, depending
        /// on the event.
        /// </summary>
        public Image FriendButtonImage      
        {
            get
            {
                return myFriendButtonImage;
            }
            set
            {
                myFriendButtonImage = value;
            }
        }
        #endregion // Friend button mode

        #region Button state
        //
        //
        public Image ButtonImage
        {
            get
            {
                return myButtonImage;
            }
        }

		public Path ButtonActivePath
		{
			get
			{
                return myActivePath;
			}
		}

        /// <summary>
        /// True between an accepted press and the loss of mouse capture.
        /// </summary>
        public bool IsButtonDown
        {
            get { return myIsButtonDown; }
        }
        #endregion // Button state

        /// <summary>
        /// Read at each click, so a change here alters the value carried by later Clicked events.
        /// </summary>
        public double UserValue
        {
            get { return myUserValue; }
            set { myUserValue = value; }
        }

        /// <summary>
        /// The first assignment builds the tooltip once and attaches it to the hit element; later
        /// assignments only replace the text. The getter returns null until a value has been set.
        /// </summary>
        public string ToolTipString
        {
            get { return myToolTipString; }
            set
            {
                if (null == myToolTip)
                {
                    myToolTip = new ToolTip();
                    // The ToolTip itself is made invisible (transparent, no shadow, no border) so
                    // that only the rounded Border built below shows.
                    myToolTip.Background = Brushes.Transparent;
                    myToolTip.HasDropShadow = false;
                    myToolTip.BorderThickness = new Thickness(0.0);
                    // StartPoint and EndPoint share y = 0.5, so the gradient runs horizontally,
                    // alternating a pale cyan and white at offsets 0, 0.25, 0.75 and 1.
                    LinearGradientBrush lgb = new LinearGradientBrush();
                    lgb.StartPoint = new Point(0.0, 0.5);
                    lgb.EndPoint = new Point(1.0, 0.5);
                    lgb.GradientStops.Add(new GradientStop(Color.FromRgb(200, 255, 255), 0.0));
                    lgb.GradientStops.Add(new GradientStop(Color.FromRgb(255, 255, 255), 0.25));
                    lgb.GradientStops.Add(new GradientStop(Color.FromRgb(200, 255, 255), 0.75));
                    lgb.GradientStops.Add(new GradientStop(Color.FromRgb(255, 255, 255), 1.0));
                    TextBlock tb = new TextBlock();
                    tb.Background = Brushes.Transparent;
                    Border b = new Border();
                    b.Background = lgb;
                    b.BorderBrush = Brushes.Gray;
                    b.BorderThickness = new Thickness(1.0);
                    b.CornerRadius = new CornerRadius(25);
                    b.Child = tb;
                    myToolTip.Content = b;
                    myToolTip.FlowDirection = FlowDirection.LeftToRight;
                    ((FrameworkElement)myUIElement).ToolTip = myToolTip;
                    // These values are in milliseconds: the tooltip appears after 0.5 s of
                    // hovering, after 0.1 s when moving between tooltips, and stays up for at most
                    // 20 s. The cast above requires the hit element to be a FrameworkElement,
                    // which both Image and Path are.
                    ToolTipService.SetInitialShowDelay(myUIElement, 500);
                    ToolTipService.SetBetweenShowDelay(myUIElement, 100);
                    ToolTipService.SetShowDuration(myUIElement, 20000);
                }
                // Display new string
                myToolTipString = value;
                // Reaches the TextBlock through the structure built on first use: the ToolTip's
                // content is the Border, whose child is the TextBlock.
                TextBlock tbk = ((TextBlock)((Border)myToolTip.Content).Child);
                tbk.Inlines.Clear();
                // The leading and trailing newline and space pad the text away from the rounded
                // border edges.
                tbk.Inlines.Add("\n " + myToolTipString + " \n");
            }
        }
        #endregion // Property Handlers

        /// <summary>
        /// Detaches the four mouse handlers the constructor attached, so mouse input on the element
        /// no longer changes pictures or raises Clicked. A tooltip already attached stays on the
        /// element.
        /// </summary>
        public void Close()
        {
            //
            // Unsubscribe events
            //
            myUIElement.MouseEnter -= this.OnElementMouseEnter;
            myUIElement.MouseLeave -= this.OnElementMouseLeave;

            myUIElement.MouseLeftButtonDown -= this.OnElementMouseLeftButtonDown;
            myUIElement.MouseLeftButtonUp -= this.OnElementMouseLeftButtonUp;
        }
    }

	/// <summary>
	/// Carries the clicked button's user value. In the time period editor, this value identifies
	/// which tab was chosen.
	/// </summary>
	public class SelnodexButtonEventArgs : EventArgs
	{
        private double myUserValue;
		public SelnodexButtonEventArgs(double userValue_in)
		{
            myUserValue = userValue_in;
		}
        public double UserValue
        {
            get { return myUserValue; }
            set { myUserValue = value; }
        }
	}
}
