/*
 * Decimal input box that filters keystrokes with a regex and mirrors every text change to RawText
 * at once. Each change also restarts a 500 ms timer, and only when the timer fires is the text
 * parsed, clamped to Minimum and Maximum, written to Value, and ValueChanged raised. Value changes
 * coming from bindings, the step buttons or the Up/Down keys are written into the text box by
 * OnValueChanged with the text handlers detached, so they do not start another delayed commit.
 * Stepping moves by 1 and raises IncreaseClicked or DecreaseClicked rather than ValueChanged, and
 * AllowNull lets an empty box or a step below Minimum mean null.
 */
using CDACommon.Util;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CDACommon.Views
{
    /// <summary>
    /// Interaction logic for FloatNumberBox.xaml
    /// </summary>
    public partial class FloatNumberBox : UserControl
    {
        /// <summary>
        /// Every part is optional, so "", "-", ".", "12." and ".5" all match, which lets a decimal
        /// be typed one character at a time.
        /// </summary>
        private static readonly Regex _numMatch = new Regex(@"^-?(\d+)?\.?(\d+)?$", RegexOptions.Compiled);
        /// <summary>
        /// Restarted on each text change, so Value is only updated after typing pauses for
        /// _textInputDelayMs.
        /// </summary>
        private readonly TimerReturnOnDispatcher _textInputDelayTimer;
        private readonly double _textInputDelayMs;

        public FloatNumberBox()
        {
            InitializeComponent();
            _textInputDelayTimer = new TimerReturnOnDispatcher();
            _textInputDelayMs = 500;

            // Replaces the metadata default of 100 for this instance, so a box with no Maximum set
            // accepts up to double.MaxValue.
            Maximum = double.MaxValue;
            Minimum = 0;

            //need to remove before updating to 0. Then add back.
            TextBoxValue.PreviewTextInput -= value_PreviewTextInput;
            TextBoxValue.TextChanged -= value_TextChanged;
            // Set while both handlers are detached, so this initial "0" neither starts the commit
            // timer nor reaches RawText; removing a handler that is not attached does nothing, so
            // each one ends up attached once.
            TextBoxValue.Text = 0.ToString();
            TextBoxValue.PreviewTextInput += value_PreviewTextInput;
            TextBoxValue.TextChanged += value_TextChanged;
        }

        private void ResetText(TextBox tb)
        {
            // With AllowNull an empty box stays empty; otherwise the text becomes Minimum and is
            // selected, so the next keystroke replaces it.
            if (AllowNull && string.IsNullOrEmpty(tb.Text))
                return;

            // Assigning Text raises TextChanged again while value_TextChanged is still running, so
            // the handler re-runs on the reset text before the outer call continues.
            tb.Text = Minimum.ToString(CultureInfo.InvariantCulture);
            tb.SelectAll();
        }

        private void value_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var tb = (TextBox)sender;
            // Builds the text the box would hold after this input, e.g. "1." plus "5" at the end
            // gives "1.5", and "-" typed over the selected "12" gives "-"; setting Handled drops
            // the keystroke when that candidate fails the regex, so a second "." or a letter is
            // refused.
            string content = tb.Text.Remove(tb.SelectionStart, tb.SelectionLength).Insert(tb.SelectionStart, e.Text);
            e.Handled = !_numMatch.IsMatch(content);
        }


        private void value_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = (TextBox)sender;
            // Checks text that did not arrive through PreviewTextInput, such as pasted text or
            // text set through RawText.
            if (!_numMatch.IsMatch(tb.Text))
            {
                ResetText(tb);
            }

            if (string.IsNullOrEmpty(tb.Text))
            {
                if (AllowNull)
                {
                    Value = null;
                }
                else
                {
                    // The box can stay empty here: OnValueChanged leaves empty text as it is for
                    // Minimum, so Value holds Minimum while the text remains "".
                    Value = Minimum;
                }
            }
            else
            {
                double.TryParse(tb.Text, out var value);
            }
            // Runs on every change before the delay, so a RawText binding sees partial input such
            // as "-" or "3." at once while Value waits for the timer.
            SetCurrentValue(RawTextProperty, tb.Text); //Binding directly to Text property doesn't update automatically whiledepedency prop of type string does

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

        public double? Value
        {
            get => (double?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                nameof(Value),
                typeof(double?),
                typeof(FloatNumberBox),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        /// <summary>
        /// Detaching the handlers keeps the text written here from re-entering value_TextChanged
        /// and restarting the commit timer; they are attached again at the end.
        /// </summary>
        private static void OnValueChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var numBox = target as FloatNumberBox;

            var tb = numBox.TextBoxValue;
            tb.PreviewTextInput -= numBox.value_PreviewTextInput;
            tb.TextChanged -= numBox.value_TextChanged;

            var value = (double?)e.NewValue;
            if (e.NewValue == null)
            {
                tb.Text = numBox.AllowNull ? "" : numBox.FormatAsText(numBox.Minimum);
                numBox.SetCurrentValue(RawTextProperty, tb.Text); //Binding directly to Text property doesn't update automatically while depedency prop of type string does
            }
            else
            {
                // Text is rewritten only when it parses to a different number, so typing "1.50"
                // gives Value 1.5 without reformatting the box; text that does not parse, such as
                // "-", is left as it is. Empty text gets the number from a step or a binding: with
                // AllowNull any number, otherwise any but the Minimum an emptied box stands for.
                if (tb.Text.Length == 0 ? numBox.AllowNull || value != numBox.Minimum
                    : double.TryParse(tb.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out var curValue) && value != curValue)
                {
                    int prevIndex = tb.CaretIndex;
                    var prevAtEnd = prevIndex == tb.Text.Length;
                    tb.Text = numBox.FormatAsText(value.Value);

                    //Go to end only if previous cursor position was at end.
                    if (prevAtEnd)
                    {
                        tb.CaretIndex = tb.Text.Length;
                    }
                    else
                    {
                        // Example with MaxPrecision 3: "1.23456" with the caret at 3 becomes
                        // "1.235" and the caret stays at 3, while a caret at 6 is clamped to 5.
                        tb.CaretIndex = Math.Min(prevIndex, tb.Text.Length);
                    }
                    numBox.SetCurrentValue(RawTextProperty, tb.Text); //Binding directly to Text property doesn't update automatically while dependency prop of type string does
                }
            }

            tb.PreviewTextInput += numBox.value_PreviewTextInput;
            tb.TextChanged += numBox.value_TextChanged;
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(FloatNumberBox), new UIPropertyMetadata(100.0));

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(FloatNumberBox), new UIPropertyMetadata(0.0));

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(FloatNumberBox));

        public event RoutedEventHandler IncreaseClicked
        {
            add { AddHandler(IncreaseClickedEvent, value); }
            remove { RemoveHandler(IncreaseClickedEvent, value); }
        }

        static readonly RoutedEvent IncreaseClickedEvent =
            EventManager.RegisterRoutedEvent("IncreaseClicked", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(FloatNumberBox));

        public event RoutedEventHandler DecreaseClicked
        {
            add { AddHandler(DecreaseClickedEvent, value); }
            remove { RemoveHandler(DecreaseClickedEvent, value); }
        }

        static readonly RoutedEvent DecreaseClickedEvent =
            EventManager.RegisterRoutedEvent("DecreaseClicked", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(FloatNumberBox));

        //Used to prevent text recalculating when cursor is at end of string

        public string RawText
        {
            get => (string)GetValue(RawTextProperty);
            set => SetValue(RawTextProperty, value);
        }

        public static readonly DependencyProperty RawTextProperty =
            DependencyProperty.Register(
                nameof(RawText),
                typeof(string),
                typeof(FloatNumberBox),
                new FrameworkPropertyMetadata("0", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, RawTextChanged));

        /// <summary>
        /// Writes into the box only when the text differs, so the echo from value_TextChanged does
        /// nothing. An outside RawText change sets Text with the handlers attached, which runs
        /// value_TextChanged and the delayed commit; null becomes Minimum's text.
        /// </summary>
        private static void RawTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var numBox = (FloatNumberBox)sender;
            var newText = e.NewValue?.ToString() ?? numBox.Minimum.ToString(CultureInfo.InvariantCulture);
            if (!newText.Equals(numBox.TextBoxValue.Text))
            {
                numBox.TextBoxValue.Text = newText;
            }
        }

        public int MaxPrecision
        {
            get => (int)GetValue(MaxPrecisionProperty);
            set => SetValue(MaxPrecisionProperty, value);
        }

        /// <summary>
        /// Number of decimal places FormatAsText keeps when Value is written back into the box.
        /// </summary>
        public static readonly DependencyProperty MaxPrecisionProperty =
            DependencyProperty.Register(
                nameof(MaxPrecision),
                typeof(int),
                typeof(FloatNumberBox),
                new PropertyMetadata(3));

        #region Event Handlers
        private void value_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With AllowNull, Delete on fully selected text clears Value and raises
            // DecreaseClicked; Handled stays false, so the text box still performs the delete.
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

        /// <summary>
        /// The only place ValueChanged is raised, and it is raised even when parsing fails and
        /// Value is left unchanged.
        /// </summary>
        private void UpdateValueFromText()
        {
            //Sanitize the text before converting.
            var sanitizedText = TextBoxValue.Text;
            // Drops one trailing dot, so "12." commits 12, while "." becomes "" and fails to
            // parse.
            if (sanitizedText.EndsWith("."))
            {
                sanitizedText = sanitizedText.Substring(0, sanitizedText.Length - 1);
            }
            // When parsing fails, as for "" or "-", Value keeps its previous value.
            if (double.TryParse(sanitizedText, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
            {
                Value = value;
            }

            // Comparisons with a null Value are false, so null passes both clamps. Example with
            // Minimum 0 and Maximum 10: "15" sets Value to 15, then to 10, and OnValueChanged
            // rewrites the text to "10".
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
        /// Steps down only if the result stays at or above Minimum. With Minimum 0, Value 0.5 does
        /// not move because -0.5 is too low and 0.5 is not Minimum, while Value 0 with AllowNull
        /// becomes null; a null Value is left alone.
        /// </summary>
        private void DecreaseValue()
        {
            if (Value != null)
            {
                if (Value - 1 >= Minimum)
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
        /// Steps up only if the result stays at or below Maximum, so with Maximum 10 a Value of 9.5
        /// does not move; a null Value starts at Minimum.
        /// </summary>
        private void IncreaseValue()
        {
            if (Value != null)
            {
                if ((Value + 1) <= Maximum)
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

        /// <summary>
        /// MaxPrecision below 1 falls back to two places; otherwise MaxPrecision 3 gives "0.###",
        /// so 2.5 shows "2.5", 1.23456 shows "1.235" and 4 shows "4", always with the "." that the
        /// filter accepts, whatever the current culture.
        /// </summary>
        private string FormatAsText(double val)
        {
            if (MaxPrecision < 1)
            {
                return val.ToString("0.##", CultureInfo.InvariantCulture);
            }
            else
            {
                return val.ToString("0." + new string('#', MaxPrecision), CultureInfo.InvariantCulture);
            }
        }
    }
}
