/*
 * Pairs a text box with a button that opens DateDialog, keeping both in step with the nullable
 * Value dependency property, which binds two-way by default. Typing a date the text box can parse
 * sets Value and leaves the typed text as it is. Any other change to Value writes it back as
 * MM/dd/yyyy. The button seeds the dialog from Value and copies the chosen day back only on OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using FENLEVEL.VC.Common.VueCentric;
using System.Windows.Markup;

namespace FENLEVEL.VC.Common
{
    /// <summary>
    /// Interaction logic for DatePicker.xaml
    /// </summary>
    public partial class DatePicker : UserControl
    {
        public static readonly DependencyProperty ValueProperty;
        /// <summary>
        /// Set while Value is written from the text being typed.
        /// </summary>
        private bool _typing;

        public System.Nullable<DateTime> Value
        {
            get { return (System.Nullable<DateTime>)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public DatePicker()
        {
            InitializeComponent();
            ValueBox.TextChanged += new TextChangedEventHandler(ValueBox_TextChanged);
        }

        static DatePicker()
        {
            ValueProperty = DependencyProperty.Register("Value",
                typeof(System.Nullable<DateTime>), typeof(DatePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnValuePropertyChanged)));
        }

        private static void OnValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            string valueString = null;
            if (e.NewValue != null)
            {
                valueString = ((System.Nullable<DateTime>)e.NewValue).Value.ToString("MM/dd/yyyy");
            }
            DatePicker datePicker = (DatePicker)source;
            // A Value parsed from the user's typing leaves the box and its caret alone.
            if (datePicker._typing) return;
            // unhook event handler
            datePicker.ValueBox.TextChanged -= datePicker.ValueBox_TextChanged;
            // The handler is unhooked while the text is written so the new text is not parsed
            // again: a Value of 10:30 on 26 Jan 2003 shows as "01/26/2003", and parsing that would
            // reset Value to midnight. A null Value empties the box.
            datePicker.ValueBox.Text = valueString;
            datePicker.ValueBox.TextChanged += datePicker.ValueBox_TextChanged;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DateDialog dialog = new DateDialog();
            // An empty picker opens on the host date, and the dialog's Value setter drops the
            // time.
            dialog.Value = Value ?? VueCentric.Context.Session.HostDateTime;
            dialog.Owner = Window.GetWindow(this);
            var dialogResult = dialog.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                // Only an OK result commits a value; Cancel or closing the window leaves Value as
                // it was.
                Value = dialog.Value;
            }
        }

        private void ValueBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            DateTime date;
            // Text that cannot be parsed leaves Value unchanged, and clearing the box never sets
            // Value back to null.
            if (DateTime.TryParse(ValueBox.Text, out date))
            {
                _typing = true;
                try { Value = date; }
                finally { _typing = false; }
            }
        }
    }
}
