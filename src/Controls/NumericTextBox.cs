/*
 * A TextBox that takes only digits and keeps the typed value within MinValue..MaxValue, padding a
 * lone digit with a leading zero. Increment steps the value and wraps around that range, and sets
 * a flag so OnTextChanged does not treat its change as typing. With AutoComplete on, typed digits
 * are checked against MinValueEntryComplete..MaxValueEntryComplete, and EntryCompleted is raised
 * through EventNotifier once the entry falls in that range. With AutoComplete off, each digit is
 * appended at the end and the value is clamped to the range. Getting focus or a double-click
 * selects the whole text, so the next keystroke replaces it.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenneDex.Events;

namespace FenneDex.Controls
{
    public class NumericTextBox : TextBox
    {
        /// <summary>
        /// The pattern is not anchored, so it matches any text that contains at least one digit
        /// somewhere.
        /// </summary>
        static readonly Regex NumbersOnly = new Regex("[0-9]+");

        /// <summary>
        /// MaxValue and MinValue bound the accepted value inclusively; their defaults of
        /// int.MaxValue and int.MinValue leave it unbounded.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(int), typeof(NumericTextBox), new PropertyMetadata(int.MaxValue));

        public int MaxValue
        {
            get
            {
                return (int)GetValue(MaxValueProperty);
            }
            set
            {
                SetValue(MaxValueProperty, value);
            }
        }

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(int), typeof(NumericTextBox), new PropertyMetadata(int.MinValue));

        public int MinValue
        {
            get
            {
                return (int)GetValue(MinValueProperty);
            }
            set
            {
                SetValue(MinValueProperty, value);
            }
        }

        /// <summary>
        /// In AutoComplete mode, a typed value inside MinValueEntryComplete..MaxValueEntryComplete
        /// completes the entry, and OnTextChanged also raises EntryCompleted for any value above
        /// MaxValueEntryComplete.
        /// </summary>
        public static readonly DependencyProperty MaxValueEntryCompleteProperty =
            DependencyProperty.Register("MaxValueEntryComplete", typeof(int), typeof(NumericTextBox), new PropertyMetadata(int.MaxValue));

        public int MaxValueEntryComplete
        {
            get
            {
                return (int)GetValue(MaxValueEntryCompleteProperty);
            }
            set
            {
                SetValue(MaxValueEntryCompleteProperty, value);
            }
        }

        public static readonly DependencyProperty MinValueEntryCompleteProperty =
            DependencyProperty.Register("MinValueEntryComplete", typeof(int), typeof(NumericTextBox), new PropertyMetadata(int.MinValue));

        public int MinValueEntryComplete
        {
            get
            {
                return (int)GetValue(MinValueEntryCompleteProperty);
            }
            set
            {
                SetValue(MinValueEntryCompleteProperty, value);
            }
        }

        /// <summary>
        /// Raised synchronously on the UI thread with no reactor, from OnPreviewTextInput and
        /// OnTextChanged.
        /// </summary>
        public event EventHandler EntryCompleted;

        public static readonly DependencyProperty AutoCompleteProperty =
            DependencyProperty.Register("AutoComplete", typeof(bool), typeof(NumericTextBox), new PropertyMetadata(false));

        public bool AutoComplete
        {
            get
            {
                return (bool)GetValue(AutoCompleteProperty);
            }
            set
            {
                SetValue(AutoCompleteProperty, value);
            }
        }

        /// <summary>
        /// Pads the value only when it is one character long: 7 becomes "07", while 123 and -5 stay
        /// as they are.
        /// </summary>
        public void Init(int timeValue)
        {
            Text = PrependZero(timeValue.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// True only while Increment assigns Text. OnTextChanged runs inside that assignment and
        /// skips raising EntryCompleted while the flag is set.
        /// </summary>
        bool processIncrement;

        /// <summary>
        /// Empty text counts as MinValue. The result wraps around the range: with 0..59, 58 + 3
        /// gives "01" and 1 - 3 gives "58".
        /// </summary>
        public void Increment(int increment)
        {
            // Padded text such as "07" parses as 7.
            int timeValue = string.IsNullOrEmpty(Text) ? MinValue : Convert.ToInt32(Text);
            int newValue = timeValue + increment;
            processIncrement = true;

            if (IsInRange(newValue, MinValue, MaxValue))
            {
                Text = PrependZero(newValue.ToString(CultureInfo.CurrentCulture));
            }
            else if (newValue < MinValue)
            {
                // Here overflow is zero or negative, so the result counts back from MaxValue. With
                // the range 0..59, 0 - 1 gives overflow = -1 + 0 + 1 = 0, and the result is 59 + 0
                // = 59.
                int overflow = increment + (timeValue - MinValue) + 1;
                Text = PrependZero((MaxValue + overflow).ToString(CultureInfo.CurrentCulture));
            }
            else
            {
                // Abs(timeValue - MaxValue) is MaxValue - timeValue, so the result counts up from
                // MinValue. With the range 0..59, 59 + 1 gives underflow = 1 - 0 - 1 = 0, and the
                // result is 0.
                int underflow = increment - Math.Abs((timeValue - MaxValue)) - 1;
                Text = PrependZero((MinValue + underflow).ToString(CultureInfo.CurrentCulture));
            }
            processIncrement = false;
        }

        /// <summary>
        /// On the first click into an unfocused box, the box takes focus and the click is marked
        /// handled, so no further processing runs for it and the selection made by
        /// OnGotKeyboardFocus stays.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (!IsKeyboardFocusWithin)
            {
                Focus();
                e.Handled = true;
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            SelectAll();
            base.OnGotKeyboardFocus(e);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            SelectAll();
            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// Returns false for empty text and for any text that Convert.ToInt32 rejects, including
        /// values too large for an int; otherwise it checks the range inclusively.
        /// </summary>
        private static bool IsInRange(string value, int minimum, int maximum)
        {
            if (value == string.Empty)
                return false;

            try
            {
                int result = Convert.ToInt32(value);
                return IsInRange(result, minimum, maximum);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool IsInRange(int value, int minimun, int maximum)
        {
            return (value <= maximum && value >= minimun);
        }

        /// <summary>
        /// In AutoComplete mode, any change that does not come from Increment and has a value above
        /// MaxValueEntryComplete raises EntryCompleted, for example a pasted value.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (AutoComplete && !processIncrement)
            {
                if (!string.IsNullOrEmpty(Text) && Convert.ToInt32(Text) > MaxValueEntryComplete)
                {
                    EventNotifier.NotifyEvent(this, EntryCompleted);
                }
            }
            base.OnTextChanged(e);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Marking the input handled keeps the base TextBox from inserting it.
            if (!NumbersOnly.IsMatch(e.Text))
            {
                e.Handled = true;
            }
            else if (AutoComplete)
            {
                // Removes the selected text first, so the checks below see only the text that will
                // remain.
                if (SelectedText.Length > 0)
                {
                    SelectedText = string.Empty;
                }

                // With two or more characters already present, none of these checks run, and the
                // digit goes to the base TextBox as usual.
                if (Text.Length <= 1)
                {
                    string preVerifyValue;
                    // A text of at most one character allows only caret 0 or 1, so the new digit
                    // either goes in front of the text or after it.
                    if (CaretIndex == 0)
                    {
                        preVerifyValue = e.Text + Text;
                    }
                    else
                    {
                        preVerifyValue = Text + e.Text;
                    }

                    // Example with Min 0, Max 59 and the entry-complete range 6..59. Typing "7"
                    // into empty text gives "07" and completes the entry. Typing "3" is left for
                    // the base TextBox to insert, and a following "5" then completes "35". Typing
                    // "9" after "6" gives 69, which is rejected.
                    if (IsInRange(preVerifyValue, MinValue, MaxValue))
                    {
                        if (IsInRange(preVerifyValue, MinValueEntryComplete, MaxValueEntryComplete))
                        {
                            preVerifyValue = PrependZero(preVerifyValue);
                            Text = preVerifyValue;
                            EventNotifier.NotifyEvent(this, EntryCompleted);
                            // Text was already set directly, so handling the input stops the base
                            // TextBox from inserting the digit a second time.
                            e.Handled = true;
                        }
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
            }
            else
            {
                // The digit is always appended at the end, whatever the caret position, and the
                // result is clamped. With MaxValue 100, typing "3" after "15" gives 153, so the
                // text becomes "100".
                if (Convert.ToInt32(Text + e.Text) < MinValue)
                {
                    Text = Convert.ToString(MinValue);
                    // Puts the caret after the last digit so the next digit lands there.
                    CaretIndex = Text.Length;
                    e.Handled = true;
                }
                else if (Convert.ToInt32(Text + e.Text) > MaxValue)
                {
                    Text = Convert.ToString(MaxValue);
                    CaretIndex = Text.Length;
                    e.Handled = true;
                }
                else if (IsInRange(Text + e.Text, MinValue, MaxValue))
                {
                    Text = Text + e.Text;
                    CaretIndex = Text.Length;
                    e.Handled = true;
                }
            }
            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// Cancels the paste unless the clipboard holds a string whose own value is within
        /// MinValue..MaxValue. The existing text is not combined with it for this check.
        /// </summary>
        public void NumericTextBoxPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string clipboard = (string)e.DataObject.GetData(typeof(string));
                if (!IsInRange(clipboard, MinValue, MaxValue))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Trims the value, then pads a single remaining character: "7" becomes "07", " 5 " becomes
        /// "05", and "" stays "".
        /// </summary>
        private string PrependZero(string value)
        {
            value = value.Trim();
            if (value.Length == 1)
            {
                value = "0" + value;
            }
            return value;
        }

        /// <summary>
        /// Writes this box's padded text into the element that lost focus if that element is a
        /// TextBox, so a lone digit left by typing becomes, for example, "05".
        /// </summary>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            if (e.OldFocus is TextBox)
            {
                ((TextBox)e.OldFocus).Text = PrependZero(Text);
            }
            base.OnLostKeyboardFocus(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Space is stopped at key level by marking it handled.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
