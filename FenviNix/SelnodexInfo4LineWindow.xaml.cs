/*
 * Shows a fixed-size click-through popup with four centred lines of text on a background picture.
 * The constructor builds a Canvas with the picture and four TextBlocks, which the four string
 * properties read and write directly. OnOpened adds the WS_EX_TRANSPARENT extended style to the
 * popup's native window, which can only be done once that window exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace FenviNix
{
    /// <summary>
    /// Four-line variant of the click-through info popup. It uses the same size and the same
    /// SelnodexInfo3LineBackground.png picture as the three-line one.
    /// </summary>
    public class SelnodexInfo4LineWindow : Popup
    {
		/// <summary>
		/// These are created once in the constructor and never replaced, so the properties use them
		/// without null checks.
		/// </summary>
		private TextBlock myFirstTextBlock;
		private TextBlock mySecondTextBlock;
		private TextBlock myThirdTextBlock;
		private TextBlock myFourthTextBlock;

	    public SelnodexInfo4LineWindow()
		{
			// Transparency makes the popup a layered window, which both the picture's transparent
			// areas and the click-through style in OnOpened rely on.
			this.AllowsTransparency = true;
			this.Placement = PlacementMode.Absolute;
			this.Width = 116;
			this.Height = 107;

			ImageSource source1 = null;

			Uri adress1 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexInfoWindowsResources/SelnodexInfo3LineBackground.png");
			PngBitmapDecoder myDecoder1 = new PngBitmapDecoder(adress1, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
			source1 = myDecoder1.Frames[0];

			Canvas canvas = new Canvas();
			this.Child = canvas;

			Image myBackgroundImage = new Image();
			myBackgroundImage.Width = 116;
	    	myBackgroundImage.Height = 107;
			myBackgroundImage.Source = source1;
			canvas.Children.Add(myBackgroundImage);

			myFirstTextBlock = new TextBlock();
			Canvas.SetLeft(myFirstTextBlock, 10);
			// Rows start at 15, 30, 45 and 60 and are each 15 tall, so the lines stack without
			// gaps from y 15 to 75. The block starts 10 above the three-line popup's first row to
			// make room for the extra line.
			Canvas.SetTop(myFirstTextBlock, 15);
			myFirstTextBlock.Width = 90;
			myFirstTextBlock.Height = 15;
			myFirstTextBlock.Foreground = Brushes.Black;
			myFirstTextBlock.FontSize = 12;
			myFirstTextBlock.TextAlignment = TextAlignment.Center;
			canvas.Children.Add(myFirstTextBlock);

			mySecondTextBlock = new TextBlock();
			Canvas.SetLeft(mySecondTextBlock, 10);
			Canvas.SetTop(mySecondTextBlock, 30);
			mySecondTextBlock.Width = 90;
			mySecondTextBlock.Height = 15;
			mySecondTextBlock.Foreground = Brushes.Black;
			mySecondTextBlock.FontSize = 12;
			mySecondTextBlock.TextAlignment = TextAlignment.Center;
			canvas.Children.Add(mySecondTextBlock);

			myThirdTextBlock = new TextBlock();
			Canvas.SetLeft(myThirdTextBlock, 10);
			Canvas.SetTop(myThirdTextBlock, 45);
			myThirdTextBlock.Width = 90;
			myThirdTextBlock.Height = 15;
			myThirdTextBlock.Foreground = Brushes.Black;
			myThirdTextBlock.FontSize = 12;
			myThirdTextBlock.TextAlignment = TextAlignment.Center;
			canvas.Children.Add(myThirdTextBlock);

			myFourthTextBlock = new TextBlock();
			Canvas.SetLeft(myFourthTextBlock, 10);
			Canvas.SetTop(myFourthTextBlock, 60);
			myFourthTextBlock.Width = 90;
			myFourthTextBlock.Height = 15;
			myFourthTextBlock.Foreground = Brushes.Black;
			myFourthTextBlock.FontSize = 12;
			myFourthTextBlock.TextAlignment = TextAlignment.Center;
			canvas.Children.Add(myFourthTextBlock);
		}

		protected override void OnOpened(EventArgs e)
		{
			// PresentationSource.FromVisual finds the HwndSource only while the child is hosted in
			// the open popup, so this step belongs in OnOpened.
			var hwnd = ((HwndSource)PresentationSource.FromVisual(this.Child)).Handle;
			var extendedStyle = NativeMethods.GetWindowLong(hwnd, NativeMethods.GWL_EXSTYLE);
			// The bitwise OR adds the flag and keeps the styles already on the window.
			NativeMethods.SetWindowLong(hwnd, NativeMethods.GWL_EXSTYLE,
										extendedStyle | NativeMethods.WS_EX_TRANSPARENT);
		}

		/// <summary>
		/// Each text property forwards straight to its row, so a change shows at once, even while
		/// the popup is open.
		/// </summary>
		public String FirstText
		{
			get { return myFirstTextBlock.Text; }
			set { myFirstTextBlock.Text = value; }
		}

		public String SecondText
		{
			get { return mySecondTextBlock.Text; }
			set { mySecondTextBlock.Text = value; }
		}

		public String ThirdText
		{
			get { return myThirdTextBlock.Text; }
			set { myThirdTextBlock.Text = value; }
		}

		public String FourthText
		{
			get { return myFourthTextBlock.Text; }
			set { myFourthTextBlock.Text = value; }
		}
    }
}
