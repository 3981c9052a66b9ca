/*
 * Lets the user pick a date on a calendar and an hour and minute from two lists. It keeps Value,
 * the private Hour, Minute and TimeValue properties, the time text box and the list selections in
 * step. Value is the one shared state: the calendar writes its date into it through the two-way
 * binding, the list handlers write the hour and minute, and DisplayTime and
 * SelectHourAndMinuteValues push the backing fields back out to the text box and lists. The caller
 * sets PreventFutureDates and Value before ShowDialog and reads Value after a true result. Times
 * come from the host session clock, except the calendar limit set on load.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Windows.Controls;
using Microsoft.Windows.Controls.Primitives;

namespace FENLEVEL.VC.Common
{
    /// <summary>
    /// Interaction logic for DateTimeDialog.xaml
    /// </summary>
    public partial class DateTimeDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the chosen hour and minute. Handlers assign them directly before
        /// setting Value, so the midnight branch of the Value setter picks up the new time.
        /// </summary>
        private int _hour, _minute;
        private DateTime _value;
        /// <summary>
        /// Time text in "HH:mm" form, refreshed on every change of Value; it is copied into the
        /// text box on load.
        /// </summary>
        private string _timeValue;

        /// <summary>
        /// When true, the calendar shows no date after today, and OK replaces a later value with
        /// the host's current time.
        /// </summary>
        public bool PreventFutureDates { get; set; }

        public DateTimeDialog()
        {
            // Set before the XAML loads so the calendar's SelectedDate binding resolves against
            // this dialog's Value.
            DataContext = this;
            InitializeComponent();
            PreviewMouseUp += DateTimeDialog_PreviewMouseUp;
        }

        /// <summary>
        /// Releases mouse capture still held by a CalendarItem when a button comes up, so the next
        /// click goes to the buttons and lists instead of the calendar.
        /// </summary>
        private void DateTimeDialog_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // hack, sometimes the capture don't releases after clicking on something
            if (Mouse.Captured is CalendarItem)
            {
                Mouse.Capture(null);
            }
        }

        public DateTime Value
        {
            get { return _value; }
            // A value at exactly 00:00 is treated as a bare date, which is what the calendar
            // supplies: only its date is taken and the current Hour and Minute are kept. For
            // example, with 14:35 chosen, picking the 5th on the calendar gives the 5th at 14:35.
            // Any other value replaces both date and time.
            set
            {
                if (value.Hour == 0 && value.Minute == 0)
                {
                    _value = new DateTime(value.Year, value.Month, value.Day, Hour, Minute, 0);
                }
                else
                {
                    _value = value;
                    _hour = value.Hour;
                    _minute = value.Minute;
                }
                TimeValue = string.Format("{0:HH:mm}", Value);
                NotifyPropertyChanged("Value");
                NotifyPropertyChanged("Hour");
                NotifyPropertyChanged("Minute");
                // Moves the calendar's visible month to the new date; the null check covers calls
                // made before the named calendar field is assigned.
                if (Calendar != null)
                {
                    Calendar.DisplayDate = Value;
                }
            }
        }

        private int Hour
        {
            get { return _hour; }
            // Rebuilds Value on the current date with the new hour, keeping the minute and zeroing
            // seconds. The Value setter then stores the hour and minute again, or, for 00:00,
            // reads them back from the fields already set here.
            set
            {
                _hour = value;
                NotifyPropertyChanged("Hour");
                Value = new DateTime(Value.Year, Value.Month, Value.Day, value, Minute, 0);
                TimeValue = string.Format("{0:HH:mm}", Value);
            }
        }

        private int Minute
        {
            get { return _minute; }
            // Same as Hour, but replaces the minute and keeps the hour.
            set
            {
                _minute = value;
                NotifyPropertyChanged("Minute");
                Value = new DateTime(Value.Year, Value.Month, Value.Day, Hour, value, 0);
                TimeValue = string.Format("{0:HH:mm}", Value);
            }
        }

        private string TimeValue
        {
            get { return _timeValue; }
            set
            {
                _timeValue = value;
                NotifyPropertyChanged("TimeValue");
            }
        }

        /// <summary>
        /// Turns shortcut text typed in the time box into a time from the host clock. "T" or "N"
        /// alone gives the current host time, "T-2" moves it back two days and "N-30" back thirty
        /// minutes, and a suffix that is not an integer leaves the current time. Other text is
        /// taken as a typed time, as when the box loses focus (the default key leaves focus in the
        /// box). The value is then checked and clamped, and the dialog closes with a true result.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            string s = TxtTime.Text.Trim().ToUpperInvariant();
            if (s.StartsWith("N") || s.StartsWith("T"))
            {
                var strings = s.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                if (s.Length > 0)
                {
                    strings[0] = strings[0].Trim();
                    Value = VueCentric.Context.Session.HostDateTime;
                    if (strings[0] == "T")
                    {
                        int days;
                        if (strings.Length > 1 && int.TryParse(strings[1].Trim(), out days))
                        {
                            Value = Value.AddDays(-days);
                        }
                    }
                    else if (strings[0] == "N")
                    {
                        int min;
                        if (strings.Length > 1 && int.TryParse(strings[1].Trim(), out min))
                        {
                            Value = Value.AddMinutes(-min);
                        }
                    }
                }
            }
            else
                TxtTime_OnLostFocus(TxtTime, e);
            DateTime val;
            // If the chosen value does not parse back from its own string form, it is reset to
            // host time and the dialog stays open without a result.
            if (DateTime.TryParse(_value.ToString(), out val) == false)
            {
                _value = VueCentric.Context.Session.HostDateTime;
                MessageBox.Show("Invalid date, please correct.");
                return;
            }

            // When future times are blocked, a value later than the host's current time is
            // replaced by that time and the dialog still closes with a true result. The field is
            // written directly, so no change notification is raised.
            var currentDateTime = VueCentric.Context.Session.HostDateTime;
            if (PreventFutureDates && _value > currentDateTime)
            {
                _value = currentDateTime;
                MessageBox.Show("The Time you selected is in the future.  Time will be set to current time.");
            }
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Sets the fields first so that a host time of exactly 00:00 stays midnight in the Value
        /// setter, instead of taking the previous hour and minute.
        /// </summary>
        private void Now_Click(object sender, RoutedEventArgs e)
        {
            var dt = VueCentric.Context.Session.HostDateTime;
            _hour = dt.Hour;
            _minute = dt.Minute;
            Value = new DateTime(dt.Year, dt.Month, dt.Day, Hour, Minute, 0);
            DisplayTime();
        }

        /// <summary>
        /// Zeroes the fields first; the Value setter's midnight branch then reads these zeros,
        /// giving the host's date at 00:00.
        /// </summary>
        private void Midnight_Click(object sender, RoutedEventArgs e)
        {
            var dt = VueCentric.Context.Session.HostDateTime;
            _hour = 0;
            _minute = 0;
            Value = new DateTime(dt.Year, dt.Month, dt.Day, Hour, Minute, 0);
            DisplayTime();
        }

        private void NotifyPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each selected item's text ("0" to "23") becomes Hour, which rebuilds Value. The list
        /// uses single selection, so the loop runs at most once.
        /// </summary>
        private void HourSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lst = sender as ListBox;
            if (lst == null)
                return;

            foreach (ListBoxItem li in lst.SelectedItems)
                Hour = Convert.ToInt32(li.Content);

            DisplayTime();
        }

        /// <summary>
        /// Strips the colon from an item such as ":07" to get "07", which converts to minute 7.
        /// </summary>
        private void MinuteSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lst = sender as ListBox;
            if (lst == null)
                return;

            foreach (ListBoxItem li in lst.SelectedItems)
            {
                string minuteText = li.Content.ToString().Replace(":", "");
                Minute = Convert.ToInt32(minuteText);
            }

            DisplayTime();
        }

        /// <summary>
        /// The host's seconds are passed in, but with hour and minute at zero the Value setter
        /// takes the midnight branch and rebuilds the value with zero seconds. The result is the
        /// host's date at 00:00.
        /// </summary>
        private void Today_Click(object sender, RoutedEventArgs e)
        {
            var dt = VueCentric.Context.Session.HostDateTime;
            _hour = 0;
            _minute = 0;
            Value = new DateTime(dt.Year, dt.Month, dt.Day, Hour, Minute, dt.Second);
            DisplayTime();
        }

        /// <summary>
        /// Limits the calendar by the local machine's date. Then copies the time text produced by
        /// the caller's Value and selects the matching list items.
        /// </summary>
        private void DateTimeDialog_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (PreventFutureDates)
                Calendar.DisplayDateEnd = DateTime.Today;

            TxtTime.Text = TimeValue;
            SelectHourAndMinuteValues();
        }

        /// <summary>
        /// Writes the hour and minute fields to the text box as two-digit "HH:mm" text (hour 7 and
        /// minute 5 give "07:05"), then selects the matching list items. An empty text box first
        /// resets the fields to the host's current time.
        /// </summary>
        private void DisplayTime()
        {
            if (TxtTime.Text.Length == 0)
            {
                var dt = VueCentric.Context.Session.HostDateTime;
                _hour = dt.Hour;
                _minute = dt.Minute;
            }
            var strHour = _hour.ToString(CultureInfo.InvariantCulture);
            var strMinute = _minute.ToString(CultureInfo.InvariantCulture);
            if (strHour.Length < 2) strHour = "0" + strHour;
            if (strMinute.Length < 2) strMinute = "0" + strMinute;
            TxtTime.Text = strHour + ":" + strMinute;
            SelectHourAndMinuteValues();
        }

        /// <summary>
        /// Hour items are unpadded ("7"), while minute items carry a colon and two digits (":05"),
        /// so only the minute is padded before matching. The matched item is scrolled into view; no
        /// match leaves the selection as it was.
        /// </summary>
        private void SelectHourAndMinuteValues()
        {
            foreach (ListBoxItem item in LstHour.Items)
            {
                if (item.Content.ToString() == _hour.ToString())
                {
                    LstHour.SelectedItem = item;
                    LstHour.ScrollIntoView(item);
                    break;
                }
            }

            var tempMinute = _minute.ToString(CultureInfo.InvariantCulture);

            if (tempMinute.Length < 2) tempMinute = "0" + tempMinute;

            foreach (ListBoxItem item in LstMinute.Items)
            {
                if (item.Content.ToString() == ":" + tempMinute)
                {
                    LstMinute.SelectedItem = item;
                    LstMinute.ScrollIntoView(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Text is accepted when it parses as a date-time and has at most five characters, as in
        /// "14:35" or "3PM"; anything else shows a message and restores the last chosen hour and
        /// minute. The parsed hour and minute serve as list positions, which equal the values
        /// because the items run in order from 0 and :00. The resulting selection change updates
        /// Hour and Minute.
        /// </summary>
        private void TxtTime_OnLostFocus(object sender, RoutedEventArgs e)
        {
            DateTime temp;
            if (string.IsNullOrEmpty(TxtTime.Text) || !DateTime.TryParse(TxtTime.Text, out temp) || TxtTime.Text.Length > 5)
            {
                MessageBox.Show("Please enter a valid time.");
                string tempHour, tempMinute;
                if (_hour.ToString().Length == 2)
                    tempHour = _hour.ToString();
                else tempHour = "0" + _hour;
                if (_minute.ToString().Length == 2)
                    tempMinute = _minute.ToString();
                else tempMinute = "0" + _minute;
                TxtTime.Text = tempHour + ":" + tempMinute;
            }
            else
            {
                LstHour.SelectedItem = LstHour.Items.GetItemAt(temp.Hour);
                LstMinute.SelectedItem = LstMinute.Items.GetItemAt(temp.Minute);
            }
        }
    }
}
