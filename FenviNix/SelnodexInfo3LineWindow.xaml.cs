/*
 * Shows a fixed-size popup with a background picture and three centred lines of text. The
 * constructor builds a Canvas holding the picture and three TextBlocks, which the three string
 * properties read and write directly. Once the popup is open, its native window gets the
 * WS_EX_TRANSPARENT style so that it does not take mouse input.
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
    public class SelnodexInfo3LineWindow : Popup
    {
		private TextBlock myTopTextBlock;
		private TextBlock myMiddleTextBlock;
		private TextBlock myBottomTextBlock;

	    public SelnodexInfo3LineWindow()
		{
			// A layered window is needed both for the picture's transparent pixels and for the
			// style added in OnOpened to let clicks pass through.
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

			myTopTextBlock = new TextBlock();
			Canvas.SetLeft(myTopTextBlock, 10);
			// Each row is 15 tall and the rows start 15 apart (25, 40, 55), so the lines stack
			// without gaps from y 25 to 70, each spanning x 10 to 100.
			Canvas.SetTop(myTopTextBlock, 25);
			myTopTextBlock.Width = 90;
			myTopTextBlock.Height = 15;
			myTopTextBlock.Foreground = Brushes.Black;
			myTopTextBlock.FontSize = 12;
			myTopTextBlock.TextAlignment = TextAlignment.Center;
			canvas.Children.Add(myTopTextBlock);

			myMiddleTextBlock = new TextBlock();
			Canvas.SetLeft(myMiddleTextBlock, 10);
			Canvas.SetTop(myMiddleTextBlock, 40);
			myMiddleTextBlock.Width = 90;
			myMiddleTextBlock.Height = 15;
			myMiddleTextBlock.Foreground = Brushes.Black;
			myMiddleTextBlock.FontSize = 12;
			myMiddleTextBlock.TextAlignment = TextAlignment.Center;
			canvas.Children.Add(myMiddleTextBlock);

			myBottomTextBlock = new TextBlock();
			Canvas.SetLeft(myBottomTextBlock, 10);
			Canvas.SetTop(myBottomTextBlock, 55);
			myBottomTextBlock.Width = 90;
			myBottomTextBlock.Height = 15;
			myBottomTextBlock.Foreground = Brushes.Black;
			myBottomTextBlock.FontSize = 12;
			myBottomTextBlock.TextAlignment = TextAlignment.Center;
			canvas.Children.Add(myBottomTextBlock);
		}

		protected override void OnOpened(EventArgs e)
		{
			// The HWND exists only after the child is hosted in the open popup, so this step
			// cannot move into the constructor.
			var hwnd = ((HwndSource)PresentationSource.FromVisual(this.Child)).Handle;
			var extendedStyle = NativeMethods.GetWindowLong(hwnd, NativeMethods.GWL_EXSTYLE);
			// The bitwise OR adds the flag and keeps the extended styles already set on the
			// window.
			NativeMethods.SetWindowLong(hwnd, NativeMethods.GWL_EXSTYLE,
										extendedStyle | NativeMethods.WS_EX_TRANSPARENT);
		}

		public String TopText
		{
			get { return myTopTextBlock.Text; }
			set { myTopTextBlock.Text = value; }
		}

		public String MiddleText
		{
			get { return myMiddleTextBlock.Text; }
			set { myMiddleTextBlock.Text = value; }
		}

		public String BottomText
		{
			get { return myBottomTextBlock.Text; }
			set { myBottomTextBlock.Text = value; }
		}
    }
}
