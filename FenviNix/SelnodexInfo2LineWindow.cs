/*
 * Shows a small borderless popup with two centred lines of black text over a PNG background. The
 * constructor builds a Canvas holding the background image and two TextBlocks, and TopText and
 * BottomText then read and write those TextBlocks directly. Because Placement is Absolute, the
 * caller sets the popup's offsets in screen coordinates before opening it. When the popup opens,
 * OnOpened changes its native window so that clicking the popup does not activate it.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System;
namespace FenviNix
{
    public class SelnodexInfo2LineWindow : Popup
{

    // ***************
    // Members !!
    // ***************
    private TextBlock myTopTextBlock;
    private TextBlock myBottomTextBlock;

    // ***************
    // Methods !!
    // ***************
    public SelnodexInfo2LineWindow():base()
    {
        // This lets the PNG's transparent pixels show through instead of a solid popup backdrop.
        AllowsTransparency = true;
        Placement = PlacementMode.Absolute;

        // The background image below copies these two values, so changing them here resizes the
        // artwork as well.
        Width = 116.0;
        Height = 86.0;

        // ************
        // background canvas
        // ************

        ImageSource l_imagesource = null;
        string l_stringarg = "pack://application:,,,/eFenviNix;Component/SelnodexInfoWindowsResources/SelnodexInfo2LineBackground.png";
        Uri l_urylocal = new Uri(l_stringarg, UriKind.Absolute);
        PngBitmapDecoder l_decoderlocal = new PngBitmapDecoder(l_urylocal, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
        // A PNG has a single frame, so Frames[0] is the whole picture. A missing or renamed
        // resource makes the constructor throw.
        l_imagesource = l_decoderlocal.Frames[0];

        Canvas l_background = new Canvas();

        Child = l_background;

        Image l_backgroundimage = new Image();

        l_backgroundimage.Width = Width;
        l_backgroundimage.Height = Height;

        l_backgroundimage.Source = l_imagesource;

        l_background.Children.Add(l_backgroundimage);


        myTopTextBlock = new TextBlock();

        Canvas.SetLeft(myTopTextBlock, 10.0);
        // Both boxes are 90 wide and sit at left 10 and 11 inside the 116-wide popup. The top box
        // spans y 18 to 38 and the bottom box starts at 39, so the two lines never overlap.
        Canvas.SetTop(myTopTextBlock, 18.0);

        myTopTextBlock.Width = 90;
        myTopTextBlock.Height = 20;
        myTopTextBlock.Foreground = Brushes.Black;
        myTopTextBlock.FontSize = 12;
        myTopTextBlock.TextAlignment = TextAlignment.Center;

        // The 3-unit top padding pushes each 12-point line down inside its 20-high box.
        myTopTextBlock.Padding = new Thickness(0, 3, 0, 0);

        l_background.Children.Add(myTopTextBlock);


        myBottomTextBlock = new TextBlock();

        Canvas.SetLeft(myBottomTextBlock, 11.0);
        Canvas.SetTop(myBottomTextBlock, 39.0);

        myBottomTextBlock.Width = 90;
        myBottomTextBlock.Height = 20;
        myBottomTextBlock.Foreground = Brushes.Black;
        myBottomTextBlock.FontSize = 12;
        myBottomTextBlock.TextAlignment = TextAlignment.Center;

        myBottomTextBlock.Padding = new Thickness(0, 3, 0, 0);

        l_background.Children.Add(myBottomTextBlock);

    }

    protected override void OnOpened(EventArgs e)
    {

        // The popup's native window exists only once the popup is open, which is why this code
        // runs in OnOpened. FromVisual(Child) returns the HwndSource that hosts the canvas.
        IntPtr l_handle = ((HwndSource)PresentationSource.FromVisual(Child)).Handle;
        int l_currentstyle = NativeMethods.GetWindowLong(l_handle, NativeMethods.GWL_EXSTYLE);
        // OR-ing in WS_EX_NOACTIVATE keeps all the existing extended style bits and adds one that
        // stops a click from activating the popup, so focus stays with the window beneath.
        NativeMethods.SetWindowLong(l_handle, NativeMethods.GWL_EXSTYLE, l_currentstyle | NativeMethods.WS_EX_NOACTIVATE);
    }


    // ***************
    // Properties !!
    // ***************

    public string TopText
    {
        get
        {
            // Both text properties pass straight through to the TextBlocks created in the
            // constructor.
            return myTopTextBlock.Text;
        }
        set
        {
            myTopTextBlock.Text = value;
        }
    }

    public string BottomText
    {
        get
        {
            return myBottomTextBlock.Text;
        }
        set
        {
            myBottomTextBlock.Text = value;
        }
    }

    
}

}
