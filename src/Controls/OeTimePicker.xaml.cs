using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenneDex.Controls
{
	/// <summary>
	/// Interaction logic for OeTimePicker.xaml
	/// </summary>
	public partial class OeTimePicker : UserControl
	{
		private const int MaximumHoursIn12HourFormat = 12;
		public static DependencyProperty IsMilitaryFormatProperty = DependencyProperty.Register("IsMilitaryFormat", typeof(bool), typeof(OeTimePicker), new FrameworkPropertyMetadata(false));
		private readonly System.Globalization.DateTimeFormatInfo dateTimeFormatInfo = System.Globalization.DateTimeFormatInfo.CurrentInfo;




		#region Constructor/Destructor

		public OeTimePicker()
		{
			InitializeComponent();


			HoursTextBox.EntryCompleted += HoursTextBox_EntryCompleted;

            // Hours in 24h format move focus on like hours in 12h format
            LongHoursTextBox.EntryCompleted += HoursTextBox_EntryCompleted;

			MinutesTextBox.EntryCompleted += MinutesTextBox_EntryCompleted;
			SecondsTextBox.EntryCompleted += SecondsTextBox_EntryCompleted;
		}

		/// <summary>
		/// Runs on the finalizer thread, so only event handlers are detached here.
		/// </summary>
		~OeTimePicker()
		{
			if (HoursTextBox != null)
			{
				HoursTextBox.EntryCompleted -= HoursTextBox_EntryCompleted;
			}
            if (LongHoursTextBox != null)
            {
                LongHoursTextBox.EntryCompleted -= HoursTextBox_EntryCompleted;
            }
            if (MinutesTextBox != null)
			{
				MinutesTextBox.EntryCompleted -= MinutesTextBox_EntryCompleted;
			}
			if (SecondsTextBox != null)
			{
				SecondsTextBox.EntryCompleted -= SecondsTextBox_EntryCompleted;
			}

		}
		#endregion

		public bool IsMilitaryFormat
		{
			get { return (bool)GetValue(IsMilitaryFormatProperty); }
			set { SetValue(IsMilitaryFormatProperty, value); }
		}

		#region Public Methods

		public DateTime Value
		{
			get
			{
                // Only hour, minute and second come from the boxes. The date part is always
                // DateTime.MinValue's date, so callers must combine this with a real date
                // themselves.
                DateTime result = DateTime.MinValue;

                // the following logic provides a default value for Hours in case the date is empty. 
                // This prevents an exception from trying to reconstructing a time
                if (string.IsNullOrEmpty(HoursTextBox.Text)) 
                {
                    HoursTextBox.Text = HoursTextBox.MinValue.ToString(System.Globalization.CultureInfo.CurrentCulture);
                }
                // An empty 24-hour box is filled from HoursTextBox.MinValue, not from its own
                // minimum, so both hour boxes get the same default.
                if (string.IsNullOrEmpty(LongHoursTextBox.Text))
                {
                    LongHoursTextBox.Text = HoursTextBox.MinValue.ToString(System.Globalization.CultureInfo.CurrentCulture);
                }
                if (string.IsNullOrEmpty(MinutesTextBox.Text))
                {
                    MinutesTextBox.Text = MinutesTextBox.MinValue.ToString(System.Globalization.CultureInfo.CurrentCulture);
                }

                if (string.IsNullOrEmpty(SecondsTextBox.Text)) 
                {
                    SecondsTextBox.Text = SecondsTextBox.MinValue.ToString(System.Globalization.CultureInfo.CurrentCulture);
                }

				return new DateTime(
					result.Year,
					result.Month,
					result.Day,
					CalculateHours(),
                    Convert.ToInt32(MinutesTextBox.Text),
                    Convert.ToInt32(SecondsTextBox.Text));
			}
			set
			{
				// Each box is filled with its EntryCompleted handler detached, so Init cannot move
				// keyboard focus while the value is being set.

				// Set the minutes first to avoid triggering and update to value from the
				// hours events.
				MinutesTextBox.EntryCompleted -= MinutesTextBox_EntryCompleted;
				MinutesTextBox.Init(value.Minute);
				MinutesTextBox.EntryCompleted += MinutesTextBox_EntryCompleted;
				SecondsTextBox.EntryCompleted -= SecondsTextBox_EntryCompleted;
				SecondsTextBox.Init(value.Second);
				SecondsTextBox.EntryCompleted += SecondsTextBox_EntryCompleted;
				// The designator comes from "tt" in the current culture. CalculateHours compares
				// it against the AM designator of the culture captured at construction, so the two
				// must agree.
				MeridiemTextBox.Text = value.ToString("tt");

				HoursTextBox.EntryCompleted -= HoursTextBox_EntryCompleted;
                LongHoursTextBox.EntryCompleted -= HoursTextBox_EntryCompleted;
                // Only the box for the current mode is filled. If IsMilitaryFormat changes after
                // setting Value, the other hour box still shows its old text.
                if (IsMilitaryFormat)
                {
                    // "HH" gives 0 to 23 and "hh" gives 1 to 12; midnight shows as 12 together
                    // with the AM designator.
                    LongHoursTextBox.Init(Convert.ToInt32(value.ToString("HH")));
                }
                else
                {
                    HoursTextBox.Init(Convert.ToInt32(value.ToString("hh")));
                }

				HoursTextBox.EntryCompleted += HoursTextBox_EntryCompleted;
                LongHoursTextBox.EntryCompleted += HoursTextBox_EntryCompleted;
            }
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Turns the visible hour box and the meridiem into a 24-hour hour in the range 0 to 23.
		/// </summary>
		private int CalculateHours()
		{
			if (IsMilitaryFormat)
			{
                return Convert.ToInt32(LongHoursTextBox.Text);
			}

			int hourValue = Convert.ToInt32(HoursTextBox.Text);
			if (MeridiemTextBox.Text != dateTimeFormatInfo.AMDesignator)
			{
				// Any designator other than AM counts as PM, and % maps 12 PM to 12 rather than
				// 24. Examples: "12" PM gives 12, "1" PM gives 13.
				return MaximumHoursIn12HourFormat + hourValue % MaximumHoursIn12HourFormat;
			}
			else if (hourValue == MaximumHoursIn12HourFormat)
			{
				return 0;
			}

			return hourValue;
		}

        /// <summary>
        /// Shift focus from hours row to minutes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void HoursTextBox_EntryCompleted(object sender, EventArgs e)
		{
			Keyboard.Focus(MinutesTextBox);
		}

        /// <summary>
        /// Shift Focus from seconds to time-meridiem
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void SecondsTextBox_EntryCompleted(object sender, EventArgs e)
		{
			Keyboard.Focus(MeridiemTextBox);
		}

        /// <summary>
        /// Shift focus from minutes to seconds
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void MinutesTextBox_EntryCompleted(object sender, EventArgs e)
		{
			Keyboard.Focus(SecondsTextBox);
        }

        /// <summary>
        /// Increment the selected box by 1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IncrementButtonClick(object sender, RoutedEventArgs e)
		{
			IncrementTextBox(1);
		}

        /// <summary>
        /// Housekeeper method for the increment and decrement buttons.
        /// Adjusts the focused numeric box, or toggles the time-meridiem
        /// when that box has the focus.
        /// </summary>
        /// <param name="increment"></param>
		private void IncrementTextBox(int increment)
		{
			// The up and down buttons are not focusable, so the focused element here is still the
			// box the user was editing.
			var textBox = Keyboard.FocusedElement as NumericTextBox;
			if (textBox != null)
			{
				textBox.Increment(increment);
				return;
			}

			// FocusedElement is null when nothing has focus, so it is the argument here.
			if (MeridiemTextBox.Equals(Keyboard.FocusedElement))
			{
				// Toggles between the AM and PM designators. Any other text, such as an empty box,
				// becomes AM.
				MeridiemTextBox.Text = MeridiemTextBox.Text == dateTimeFormatInfo.AMDesignator ? dateTimeFormatInfo.PMDesignator : dateTimeFormatInfo.AMDesignator;
			}
		}

        /// <summary>
        /// Decrement the selected box by 1.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DecrementButtonClick(object sender, RoutedEventArgs e)
		{
			IncrementTextBox(-1);
		}

        /// <summary>
        /// Previews the key before it is typed and handles it
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void MeridiemTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.A)
			{
				MeridiemTextBox.Text = dateTimeFormatInfo.AMDesignator;
			}
			else if (e.Key == Key.P)
			{
				MeridiemTextBox.Text = dateTimeFormatInfo.PMDesignator;
			}
			else if (e.Key != Key.Tab)
			{
				// The box is read-only, and only A, P and Tab are allowed through. Every other key
				// is swallowed here, so the box changes only through these keys and the up and
				// down buttons.
				e.Handled = true;
			}
		}

        /// <summary>
        /// Pasting Handler for the hours row.
        /// </summary>
        /// <param name="sender">The sender: The hours box row</param>
        /// <param name="e">The event arguments</param>
        private void HoursPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            // The same handler is wired to both hour boxes, and each box's pasting check runs on
            // every hours paste.
            HoursTextBox.NumericTextBoxPastingHandler(sender, e);
            LongHoursTextBox.NumericTextBoxPastingHandler(sender, e);
        }

        /// <summary>
        /// Pasting Handler for the minutes row.
        /// </summary>
        /// <param name="sender">The sender: THe minutes box row</param>
        /// <param name="e">The event arguments</param>
        private void MinutesPastingHandler(object sender, DataObjectPastingEventArgs e)
		{
			MinutesTextBox.NumericTextBoxPastingHandler(sender, e);
		}

        /// <summary>
        /// Pasting handler for the seconds row
        /// </summary>
        /// <param name="sender">The sender: The seconds box row</param>
        /// <param name="e">The event arguments</param>
        private void SecondsPastingHandler(object sender, DataObjectPastingEventArgs e)
		{
            SecondsTextBox.NumericTextBoxPastingHandler(sender, e);
		}

		#endregion
	}
}
