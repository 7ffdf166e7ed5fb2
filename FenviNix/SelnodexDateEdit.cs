/*
 * Implements a date picker popup: a 262×202 background image with a 242×182 calendar inset 10 px
 * on each side. The calendar uses the given culture for display, but takes the first weekday from
 * the current culture. Choosing a non-null date records it, marks the result true, and closes the
 * popup. UserValue is an integer stored on behalf of the caller and returned unchanged.
 */
using System;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Globalization;

namespace FenviNix {
  public sealed class SelnodexDateEdit : SelnodexBaseWindowEdit
  {
    #region Private fields
    DateTime mySelectedDate;
    int myUserValue;
    Telerik.Windows.Controls.RadCalendar myCalendar=new RadCalendar();
    #endregion
    #region Ctor/Dtor

    public SelnodexDateEdit(Nullable<DateTime> currentDate_in,CultureInfo culture_in, int userValue_in) {
      Width=262;
      Height=202;
      myUserValue=userValue_in;
      ImageSource backgroundImageSource = null;
      Uri uri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexDateEditResources/SelnodexDateEditBackground.png");
      PngBitmapDecoder pngBitmapDecoder=  new PngBitmapDecoder(uri,BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      backgroundImageSource = pngBitmapDecoder.Frames[0];

      myBackgroundImage.Width= this.Width;
      myBackgroundImage.Height = Height;
      myBackgroundImage.Source = backgroundImageSource;

      myCalendar.Width = 242;
      myCalendar.Height = 182;
      myCalendar.Culture=culture_in;
      myCalendar.AreWeekNumbersVisible=false;
      myCalendar.FirstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek; 
      
      Canvas.SetLeft(myCalendar, 10);
      Canvas.SetTop(myCalendar, 10);
      myMainCanvas.Children.Add(myCalendar);

     

      // Without a value, the calendar keeps its default selection and display month.
      if(currentDate_in.HasValue) {
        myCalendar.SelectedDate = currentDate_in;
        myCalendar.DisplayDate = currentDate_in.Value;
      }

      // Subscribed after the preset, so preselecting the current date does not immediately close
      // the editor.
      myCalendar.SelectionChanged += new SelectionChangedEventHandler(myCalendar_SelectionChanged);
    }
    #endregion

    void myCalendar_SelectionChanged(object sender, SelectionChangedEventArgs e) {

      // A selection change that clears the date is ignored and leaves the popup open.
      if(!myCalendar.SelectedDate.HasValue) {
        return;
      }
      
      SimulatedDialogResult = true;
      mySelectedDate = myCalendar.SelectedDate.Value;
      Close();
    }

    public int UserValue {
      get {
        return myUserValue;
      }
      set {
        myUserValue = value;
      }
    }

    /// <summary>
    /// Holds default(DateTime) until a date is chosen; check SimulatedDialogResult first.
    /// </summary>
    public DateTime SelectedDate {
      get {
        return mySelectedDate;
      }
    }
  }
}
