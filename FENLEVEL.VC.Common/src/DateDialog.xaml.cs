/*
 * Shows a modal dialog for picking a day; the window is its own data context, so the calendar's
 * selected date and the text box bind straight to Value and TimeValue. Each property change raises
 * PropertyChanged so the bindings refresh. Setting Value keeps only the date, clears the typed
 * text and scrolls the calendar to it. On OK, typed text that begins with T is read as a shortcut
 * relative to the session host date and replaces the calendar choice. Cancel sets DialogResult to
 * false.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Windows.Controls.Primitives;
using FENLEVEL.VC.Common.VueCentric;


namespace FENLEVEL.VC.Common
{
    /// <summary>
    /// Interaction logic for DateDialog.xaml
    /// </summary>
    public partial class DateDialog : Window, INotifyPropertyChanged
    {
        private DateTime _value;

        /// <summary>
        /// Shortcut text typed by the user; it stays null until Value is first set, which
        /// DatePicker does before it shows the dialog.
        /// </summary>
        private string _timeValue;
        public DateDialog()
        {
            // Set the Data context to this instance
            DataContext = this;

            // Now intialize the dialog XAML
            InitializeComponent();

            // Stops the calendar from paging past today, so later months cannot be shown.
            Calendar.DisplayDateEnd = DateTime.Today;

            // Add a handler that will fire when the mouse is clicked
            // If we have captured a child CalendarItem, then release it to
            // make Day selection work
            this.PreviewMouseUp += new MouseButtonEventHandler(DateDialog_PreviewMouseUp);
        }

        #region Event Handlers

        void DateDialog_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // After a day click a CalendarItem can keep the mouse captured, and until it lets go
            // the dialog's other controls, such as OK, do not get the next click.
            if (Mouse.Captured is CalendarItem)
            {
                Mouse.Capture(null);
            }
        }

        #endregion

        #region Public Properties

        public DateTime Value
        {
            get { return _value; }
            set
            {
                // The time of day is dropped, so 10:30 on a date is stored as midnight of that
                // date; clearing TimeValue keeps an old shortcut from being applied over a new
                // calendar pick.
                _value = new DateTime(value.Year, value.Month, value.Day);
                TimeValue = "";
                NotifyPropertyChanged("Value");
                // Calendar is null until InitializeComponent has run in the constructor.
                if (Calendar != null)
                {
                    Calendar.DisplayDate = Value;
                }


            }
        }

        public string TimeValue
        {
            get { return _timeValue; }
            set { _timeValue = value; NotifyPropertyChanged("TimeValue"); }
        }

        #endregion

        #region Click Handlers
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Example: " t-3 " becomes "T-3", splits into "T" and "3", and Value becomes the host
            // date minus three days. Text that does not start with T leaves the calendar choice as
            // it is.
            string tv = TimeValue.Trim().ToUpperInvariant();
            if (tv.StartsWith("T"))
            {
                string[] vals = tv.Split(new char[]{ '-'}, StringSplitOptions.RemoveEmptyEntries);
                if (tv.Length > 0)
                {
                    vals[0] = vals[0].Trim();
                    if (vals[0] == "T")
                    {
                        // A part after the dash that is not a number leaves Value at the plain
                        // host date; each assignment to Value also empties TimeValue.
                        Value = VueCentric.Context.Session.HostDateTime;
                        int daysBack;
                        if (vals.Length > 1 && int.TryParse(vals[1].Trim(), out daysBack))
                        {
                            Value = Value.AddDays(-(daysBack));
                        }
                    }
                }
            }
            this.DialogResult = true;
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Now_Click(object sender, RoutedEventArgs e)
        {
            DateTime now = VueCentric.Context.Session.HostDateTime;
            // The setter would drop the time anyway; the dialog stays open so the user can still
            // confirm or cancel.
            Value = new DateTime(now.Year, now.Month, now.Day);
        }

        #endregion
        #region Private Methods

        private void NotifyPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        #endregion
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
