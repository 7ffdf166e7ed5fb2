using System.Windows.Controls;
using System.Windows.Input;

namespace FenviNix
{
    /// <summary>
    /// Text box that takes only digits, and the dot as decimal separator when built for decimals.
    /// Callers parse the text with the invariant culture. Id tells boxes of one list apart.
    /// </summary>
    public class SpordiaNumericTextBox : TextBox
    {
        private bool myDecimals;
        private int myId;

        public SpordiaNumericTextBox(bool decimals_in)
            : this(decimals_in, 0)
        {
        }

        public SpordiaNumericTextBox(bool decimals_in, int id_in)
        {
            myDecimals = decimals_in;
            myId = id_in;
        }

        public int Id
        {
            get { return myId; }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            foreach (char c in e.Text)
            {
                if ((c < '0' || c > '9') && !(myDecimals && c == '.'))
                {
                    e.Handled = true;
                    return;
                }
            }

            base.OnPreviewTextInput(e);
        }
    }
}
