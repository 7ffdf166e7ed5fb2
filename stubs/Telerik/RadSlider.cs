// Stand-in for Telerik UI for WPF's RadSlider and its TickPlacement, which no registry here
// serves. It declares only the members FenviNix uses and is built on the WPF Slider: in range
// mode, dragging the thumb moves the nearer end of the selection.
using System;
using System.Windows;

namespace Telerik.Windows.Controls
{
    public enum TickPlacement
    {
        None = 0,
        TopLeft = 1,
        BottomRight = 2,
        Both = 3
    }

    public class RadSlider : System.Windows.Controls.Slider
    {
        static RadSlider()
        {
            SelectionStartProperty.OverrideMetadata(typeof(RadSlider), new FrameworkPropertyMetadata((d_in, e_in) => ((RadSlider)d_in).SelectionStartChanged?.Invoke(d_in, new RoutedPropertyChangedEventArgs<double>((double)e_in.OldValue, (double)e_in.NewValue))));
            SelectionEndProperty.OverrideMetadata(typeof(RadSlider), new FrameworkPropertyMetadata((d_in, e_in) => ((RadSlider)d_in).SelectionEndChanged?.Invoke(d_in, new RoutedPropertyChangedEventArgs<double>((double)e_in.OldValue, (double)e_in.NewValue))));
        }

        public event RoutedPropertyChangedEventHandler<double> SelectionStartChanged;
        public event RoutedPropertyChangedEventHandler<double> SelectionEndChanged;

        public new TickPlacement TickPlacement
        {
            get { return (TickPlacement)base.TickPlacement; }
            set { base.TickPlacement = (System.Windows.Controls.Primitives.TickPlacement)value; }
        }

        protected override void OnValueChanged(double oldValue_in, double newValue_in)
        {
            if (IsSelectionRangeEnabled && IsMouseCaptureWithin)
            {
                if (Math.Abs(newValue_in - SelectionStart) <= Math.Abs(newValue_in - SelectionEnd))
                {
                    SelectionStart = newValue_in;
                }
                else
                {
                    SelectionEnd = newValue_in;
                }
            }
            base.OnValueChanged(oldValue_in, newValue_in);
        }
    }
}
