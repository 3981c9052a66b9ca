/*
 * Whole-number input box with the same flow as FloatNumberBox. Keystrokes are limited to full
 * integers, each text change parses into _textValue and restarts a 500 ms timer, and the timer
 * copies _textValue into Value, clamps it and raises ValueChanged. Value changes from bindings,
 * step buttons or Up/Down keys always rewrite the text with the text handlers detached, and
 * stepping raises IncreaseClicked or DecreaseClicked.
 */
using CDACommon.Util;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CDACommon.Views
{
    /// <summary>
    /// Interaction logic for NumericBox.xaml
    /// </summary>
    public partial class NumericBox : UserControl
    {
        /// <summary>
        /// Matches only a complete integer with an optional minus sign, so "" and a lone "-" both
        /// fail.
        /// </summary>
        private readonly Regex _numMatch;
        private readonly TimerReturnOnDispatcher _textInputDelayTimer;
        private readonly double _textInputDelayMs;
        /// <summary>
        /// Last integer parsed from the text, held until the commit timer copies it into Value;
        /// null once an AllowNull box has been emptied.
        /// </summary>
        private int? _textValue;

        public NumericBox()
        {
            InitializeComponent();
            _textInputDelayTimer = new TimerReturnOnDispatcher();
            _textInputDelayMs = 500;
            _numMatch = new Regex(@"^-?\d+$");

            // Replaces the metadata default of 100, so a box with no Maximum set accepts up to
            // int.MaxValue.
            Maximum = int.MaxValue;
            Minimum = 0;

            //need to remove before updating to 0. Then add back.
            TextBoxValue.PreviewTextInput -= value_PreviewTextInput;
            TextBoxValue.TextChanged -= value_TextChanged;
            // Set with the handlers detached so this initial "0" does not start the commit timer.
            TextBoxValue.Text = 0.ToString();
            TextBoxValue.PreviewTextInput += value_PreviewTextInput;
            TextBoxValue.TextChanged += value_TextChanged;
        }

        private void ResetText(TextBox tb)
        {
            // Empty text always fails the integer regex, so this keeps an empty box only when
            // AllowNull is set; otherwise Minimum is written and selected, which re-enters
            // value_TextChanged.
            if (AllowNull && string.IsNullOrEmpty(tb.Text))
                return;

            tb.Text = this.Minimum.ToString();
            tb.SelectAll();
        }

        private void value_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var tb = (TextBox)sender;
            string content = tb.Text.Remove(tb.SelectionStart, tb.SelectionLength).Insert(tb.SelectionStart, e.Text);
            // The candidate must already be a full integer that fits in an int, so "-" typed into
            // an empty box, "12" followed by "a" and an eleventh digit are all refused.
            e.Handled = !_numMatch.IsMatch(content) || !int.TryParse(content, out _);
        }


        private void value_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = (TextBox)sender;
            // Pasted text too long for an int is reset like any other text that is not an integer.
            if (!_numMatch.IsMatch(tb.Text) || !int.TryParse(tb.Text, out _))
            {
                ResetText(tb);
            }

            if (string.IsNullOrEmpty(tb.Text))
            {
                if (AllowNull)
                {
                    // An empty box clears Value at once instead of waiting for the timer, and the
                    // timer then commits the same null rather than the last number typed.
                    Value = null;
                    _textValue = null;
                }
                else
                {
                    _textValue = Minimum;
                }
            }
            else
            {
                // By this point the text has passed the regex and fits in an int, or has been
                // reset to Minimum, so it holds digits with an optional leading minus.
                _textValue = System.Convert.ToInt32(tb.Text);
            }
            // Each change restarts the delay, so only the last pause in typing commits.
            TextInputDelayStartTimer();
        }


        private void Increase_Click(object sender, RoutedEventArgs e)
        {
            IncreaseValue();
        }

        private void Decrease_Click(object sender, RoutedEventArgs e)
        {
            DecreaseValue();
        }

        public bool AllowNull { get; set; }

        public int? Value
        {
            get => (int?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                nameof(Value),
                typeof(int?),
                typeof(NumericBox),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        /// <summary>
        /// Unlike FloatNumberBox, the text is always rewritten from the new value, e.g. 7 gives
        /// "7", and the handlers are detached so this does not loop back into value_TextChanged.
        /// </summary>
        private static void OnValueChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var numBox = target as NumericBox;

            var tb = numBox.TextBoxValue;
            tb.PreviewTextInput -= numBox.value_PreviewTextInput;
            tb.TextChanged -= numBox.value_TextChanged;

            if (e.NewValue == null)
                numBox.TextBoxValue.Text = numBox.AllowNull ? "" : numBox.Minimum.ToString();
            else
                numBox.TextBoxValue.Text = e.NewValue.ToString();

            tb.PreviewTextInput += numBox.value_PreviewTextInput;
            tb.TextChanged += numBox.value_TextChanged;
        }

        public int Maximum
        {
            get => (int)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(int), typeof(NumericBox), new UIPropertyMetadata(100));

        public int Minimum
        {
            get => (int)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(int), typeof(NumericBox), new UIPropertyMetadata(0));

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(NumericBox));

        public event RoutedEventHandler IncreaseClicked
        {
            add { AddHandler(IncreaseClickedEvent, value); }
            remove { RemoveHandler(IncreaseClickedEvent, value); }
        }

        static readonly RoutedEvent IncreaseClickedEvent =
            EventManager.RegisterRoutedEvent("IncreaseClicked", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(NumericBox));

        public event RoutedEventHandler DecreaseClicked
        {
            add { AddHandler(DecreaseClickedEvent, value); }
            remove { RemoveHandler(DecreaseClickedEvent, value); }
        }

        static readonly RoutedEvent DecreaseClickedEvent =
            EventManager.RegisterRoutedEvent("DecreaseClicked", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(NumericBox));

        #region Event Handlers
        private void value_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With AllowNull, Delete on fully selected text clears Value and raises
            // DecreaseClicked; the key is not marked handled, so the box still deletes the text.
            if (AllowNull && e.IsDown && e.Key == Key.Delete && TextBoxValue.SelectedText == TextBoxValue.Text)
            {
                Value = null;
                RaiseEvent(new RoutedEventArgs(DecreaseClickedEvent));
                return;
            }

            if (e.IsDown && e.Key == Key.Up)
            {
                IncreaseValue();
            }
            else if (e.IsDown && e.Key == Key.Down)
            {
                DecreaseValue();
            }
        }
        #endregion

        private void TextInputDelayStartTimer()
        {
            _textInputDelayTimer.Stop();
            _textInputDelayTimer.Start(_textInputDelayMs, UpdateValueFromText);
        }

        private void UpdateValueFromText()
        {
            // Value is set to _textValue, then clamped. Example with Maximum 100: "250" sets Value
            // to 250, then to 100, and the text is rewritten to "100".
            Value = _textValue;

            if (Value < Minimum)
            {
                Value = Minimum;
            }

            if (Value > Maximum)
            {
                Value = Maximum;
            }

            RaiseEvent(new RoutedEventArgs(ValueChangedEvent));
        }

        /// <summary>
        /// Above Minimum the value steps down by 1. At Minimum with AllowNull it becomes null, so
        /// Minimum 0 and Value 0 give null; a null Value is left alone.
        /// </summary>
        private void DecreaseValue()
        {
            if (Value != null)
            {
                if (Value > Minimum)
                {
                    Value = Value - 1;
                    RaiseEvent(new RoutedEventArgs(DecreaseClickedEvent));
                    return;
                }

                if (AllowNull && Value == Minimum)
                {
                    Value = null;
                    RaiseEvent(new RoutedEventArgs(DecreaseClickedEvent));
                }
            }
        }

        /// <summary>
        /// Below Maximum the value steps up by 1, and a null Value starts at Minimum.
        /// </summary>
        private void IncreaseValue()
        {
            if (Value != null)
            {
                if (Value < Maximum)
                {
                    Value = Value + 1;
                    RaiseEvent(new RoutedEventArgs(IncreaseClickedEvent));
                }
            }
            else
            {
                Value = Minimum;
                RaiseEvent(new RoutedEventArgs(IncreaseClickedEvent));
            }
        }
    }
}
