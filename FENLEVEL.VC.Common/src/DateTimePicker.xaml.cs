/*
 * Shows a nullable date-time in a text box next to a button that opens DateTimeDialog, and keeps
 * the box and Value in step both ways. Text typed into the box is parsed when focus leaves,
 * including "T" and "N" shortcuts, and a rejected or future entry is replaced by the host's
 * current time. Every write to Value, whether from a binding, the dialog or the parser, passes
 * through the change callback, which rewrites the box in "MM/dd/yyyy HH:mm" form.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FENLEVEL.VC.Common
{
    /// <summary>
    /// Interaction logic for DateTimePicker.xaml
    /// </summary>
    public partial class DateTimePicker : UserControl
    {
        /// <summary>
        /// Binds two-way by default, so a plain binding on Value receives the user's choices.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimePicker), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnValuePropertyChanged)));

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public DateTimePicker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passed on to the dialog, and applied when typed text is parsed.
        /// </summary>
        public bool PreventFutureDates { get; set; }

        private static void OnValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // A null value clears the box; any other value is shown to the minute, so its seconds
            // are hidden but kept in Value.
            string valueString = null;
            if (e.NewValue != null)
            {
                valueString = ((DateTime)e.NewValue).ToString("MM/dd/yyyy HH:mm");
            }

            var self = (DateTimePicker)source;
            self.ValueBox.Text = valueString;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Opens on the current value, or on host time when there is none; setting Owner lets
            // the dialog center on the window that holds this control.
            var dialog = new DateTimeDialog()
            {
                PreventFutureDates = PreventFutureDates,
                Value = Value ?? VueCentric.Context.Session.HostDateTime,
                Owner = Window.GetWindow(this)
            };
            var dialogResult = dialog.ShowDialog();
            if (dialogResult != null && dialogResult.Value)
            {
                Value = dialog.Value;
                // Rewrites the box even when the chosen value equals the old one, because then no
                // change callback fires and the box could still show edited text.
                ValueBox.Text = Value.Value.ToString("MM/dd/yyyy HH:mm");
            }

        }

        /// <summary>
        /// Parses date values that may be in the form of "N-n" "T-d","M/d/yyyy hh:mm:ss" or "M/d/yyyy hh:mm"
        /// </summary>
        /// <param name="s"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool TryDateTimeParse(string s, out DateTime value)
        {
            var retValue = false;
            if (DateTime.TryParse(s, out value))
            {
                retValue = true;
            }
            else
            {
                // Shortcuts are tried only when normal parsing fails. "T" is today's local
                // midnight and "T-3" three days before it; "N" is the host's current time and
                // "N-30" thirty minutes earlier. A suffix that is not an integer keeps the base
                // value and still counts as success; any other text returns false.
                string[] strings = s.ToUpperInvariant().Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                if (strings.Length > 0)
                {
                    strings[0] = strings[0].Trim();
                    if (strings[0] == "T")
                    {
                        retValue = true;
                        value = DateTime.Today;
                        int i;
                        if (strings.Length > 1 && int.TryParse(strings[1].Trim(), out i))
                        {
                            value = value.AddDays(-i);
                        }
                    }
                    else if (strings[0] == "N")
                    {
                        retValue = true;
                        value = VueCentric.Context.Session.HostDateTime;
                        int i;
                        if (strings.Length > 1 && int.TryParse(strings[1].Trim(), out i))
                        {
                            value = value.AddMinutes(-i);
                        }
                    }
                }
            }
            return retValue;
        }

        private void ValueBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // An empty or blank box is left alone, and Value keeps its old value.
            if (ValueBox.Text.Trim().Length == 0) return;

            // The host time as "M/d/yyyy HH:mm", with hour 9 and minute 5 written "09:05",
            // replaces rejected or future entries.
            var dt = VueCentric.Context.Session.HostDateTime;
            var formatDate = string.Format("{0}/{1}/{2}", dt.Month, dt.Day, dt.Year);
            var hour = dt.Hour.ToString();
            if (hour.Length < 2) hour = "0" + hour;
            var minute = dt.Minute.ToString();
            if (minute.Length < 2) minute = "0" + minute;
            var formatTime = formatDate + " " + hour + ":" + minute;

            DateTime val;
            if (!TryDateTimeParse(ValueBox.Text, out val))
            {
                MessageBox.Show("Invalid date, Date will be set to todays date.");
                ValueBox.Text = formatTime;
                Value = Convert.ToDateTime(formatTime);
            }
            else
            {
                // The entry is cut to whole minutes by this formatting before the future check,
                // while dt keeps its seconds.
                ValueBox.Text = val.ToString("MM/dd/yyyy HH:mm");
                if (PreventFutureDates && Convert.ToDateTime(ValueBox.Text) > dt)
                {
                    Value = Convert.ToDateTime(formatTime);
                    ValueBox.Text = formatTime;
                    MessageBox.Show("The Time you selected is in the future.  Time will be set to current time.");
                }
                else
                    Value = Convert.ToDateTime(ValueBox.Text);
            }
        }
    }
}
