// Stand-in for Telerik UI for WPF's RadCalendar, which no registry here serves. It declares only
// the members FenviNix uses and is built on the WPF Calendar, so picking a date really selects it.
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Telerik.Windows.Controls
{
    public class RadCalendar : System.Windows.Controls.Calendar
    {
        CultureInfo myCulture;

        public RadCalendar()
        {
            SelectedDatesChanged += (sender_in, e_in) => SelectionChanged?.Invoke(this, e_in);
        }

        public event SelectionChangedEventHandler SelectionChanged;

        public CultureInfo Culture
        {
            get { return myCulture; }
            set
            {
                myCulture = value;
                Language = XmlLanguage.GetLanguage(value.IetfLanguageTag);
            }
        }

        // The WPF calendar shows no week numbers; the flag is kept for the callers.
        public bool AreWeekNumbersVisible { get; set; }
    }
}
