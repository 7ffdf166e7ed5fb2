/*
 * Offers a list of date formats, each rendered with the given date, and closes with the chosen
 * format string on a click. The constructor sets myNoTimerCheck, so after opening, only leaving
 * the popup cancels it. Each label is a SelnodexDateFormatTextBlock carrying its format string, so
 * the click handler reads the result straight from the sender. Hovering swaps a label's background
 * to a shared gradient and clears it on leave. All labels share one drop-shadow effect instance.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace FenviNix {
  #region SelnodexDateFormatTextBlock
  /// <summary>
  /// TextBlock that carries the raw format string it displays, so handlers can recover the format
  /// from the event sender.
  /// </summary>
  public class SelnodexDateFormatTextBlock : TextBlock
  {
    string myDateFormat;
    public SelnodexDateFormatTextBlock(string dateFormat_in) {
      myDateFormat = dateFormat_in;
    }

    public string DateFormat {
      get {
        return myDateFormat;
      }
    }
  }
  #endregion
  
  public sealed class SelnodexDateFormatEdit : SelnodexBaseWindowEdit {
 
    DateTime myDate;
    CultureInfo myCulture;

    string mySelectedDateFormat;
    LinearGradientBrush myTextBlockBackgroundBrush;
    DropShadowEffect myShadowEffect;

    public SelnodexDateFormatEdit(DateTime currentDate_in, CultureInfo culture_in) {
      myDate = currentDate_in;
      myCulture = culture_in;
      Width = 150;
      Height = 190;
      // Disables the 200 ms pointer check in the base class.
      myNoTimerCheck = true;

      ImageSource backgroundImageSource = null;
      Uri uri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexDateFormatEditResources/SelnodexDateFormatEditBackground.png");
      PngBitmapDecoder pngBitmapDecoder = new PngBitmapDecoder(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      backgroundImageSource = pngBitmapDecoder.Frames[0];

      myBackgroundImage.Width = Width;
      myBackgroundImage.Height = Height;
      myBackgroundImage.Source = backgroundImageSource;

      // Effect for selected text region
      myTextBlockBackgroundBrush = new LinearGradientBrush();
      // Horizontal gradient, dark at both edges and light in the middle, used as the hover
      // highlight.
      myTextBlockBackgroundBrush.StartPoint = new System.Windows.Point(0, 0.5);
      myTextBlockBackgroundBrush.EndPoint = new System.Windows.Point(1, 0.5);
      myTextBlockBackgroundBrush.GradientStops.Add(new GradientStop(Color.FromRgb(0, 0, 50), 0));
      myTextBlockBackgroundBrush.GradientStops.Add(new GradientStop(Color.FromRgb(150, 150, 255), 0.5));
      myTextBlockBackgroundBrush.GradientStops.Add(new GradientStop(Color.FromRgb(0, 0, 50), 1));

      // Effect for text labels
      myShadowEffect = new DropShadowEffect();
      myShadowEffect.Direction = 330;
      myShadowEffect.Color = Color.FromRgb(0, 0, 0);
      myShadowEffect.Opacity = 0.8;
      myShadowEffect.ShadowDepth = 3;

      // Creation of text labels
      AddTextBlock(0, "d. MMMM yyyy");
      AddTextBlock(1, "d. MMM yyyy");
      AddTextBlock(2, "d. M. yy");
      AddTextBlock(3, "d. M. yyyy");
      AddTextBlock(4, "dd. MM. yyyy");
      AddTextBlock(5, "M / d / yy");
      AddTextBlock(6, "M / d / yyyy");
      AddTextBlock(7, "MM / dd / yyyy");
      AddTextBlock(8, "dd / MM / yyyy");
    }

    // New label creation
    void AddTextBlock(int index_in, string dateFormat_in) {

      SelnodexDateFormatTextBlock textBlock = new SelnodexDateFormatTextBlock(dateFormat_in);
      // Formats containing "MMM" show month names, so they use the editor's culture. Numeric
      // formats use the invariant culture so "/" renders as a literal slash instead of the
      // culture's date separator.
      if(dateFormat_in.Contains("MMM")) {
        textBlock.Text = myDate.ToString(dateFormat_in, myCulture);
      }
      else {
        textBlock.Text = myDate.ToString(dateFormat_in, CultureInfo.InvariantCulture);
      }
      textBlock.Width = 140;
      textBlock.Height = 20;
      Canvas.SetLeft(textBlock, 5);
      // Labels stack every 20 px from y=5: index 0 sits at 5, and index 8 at 165, ending at 185,
      // inside the 190 px height.
      Canvas.SetTop(textBlock, 5 + index_in * 20);
      textBlock.Foreground = Brushes.White;
      textBlock.FontSize = 12;
      textBlock.TextAlignment = System.Windows.TextAlignment.Center;
      textBlock.Padding = new Thickness(0, 3, 0, 0);
      // The same effect instance is shared by every label.
      textBlock.Effect = myShadowEffect;
      myMainCanvas.Children.Add(textBlock);

      // Subscribe on new label for mouse actions
      textBlock.MouseEnter += new System.Windows.Input.MouseEventHandler(aTextBlock_MouseEnter);
      textBlock.MouseLeave += new System.Windows.Input.MouseEventHandler(aTextBlock_MouseLeave);
      textBlock.MouseDown += new System.Windows.Input.MouseButtonEventHandler(aTextBlock_MouseDown);

    }

    void aTextBlock_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {

      // This cast holds because the handler is attached only to labels created in AddTextBlock;
      // any mouse button selects.
      SelnodexDateFormatTextBlock textBlock = (SelnodexDateFormatTextBlock) sender;

      // Result sets
      SimulatedDialogResult = true;
      mySelectedDateFormat = textBlock.DateFormat;

      // Close editor
      Close();
    }

    // Erase "selected" image from label
    void aTextBlock_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
      TextBlock textBlock = (TextBlock) sender;
      // Cleared to transparent rather than restored to null.
      textBlock.Background = Brushes.Transparent;
    }

    // Set "selected" image to label
    void aTextBlock_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
      TextBlock textBlock = (TextBlock) sender;
      textBlock.Background = myTextBlockBackgroundBrush;
    }

    // Return selected format from the control to the caller process
    public string SelectedDateFormat {
      // Null until a label is clicked; check SimulatedDialogResult first.
      get {
        return mySelectedDateFormat;
      }
    }

  }
}
