/*
 * On-screen keypad dialog for entering a weight, keeping the typed text in _currentNumber and
 * mirroring it into ValueTextBox. Digit buttons append through CheckAndSetNumberString, the dot
 * button adds a decimal point, and Clear resets the text to 0. Every text change then enables or
 * disables the digit buttons, the dot button and Apply. Apply closes with DialogResult true and
 * the close button with false, after which callers read InputResult and WindowWasClosed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LormeDor.Plugins.Stickers4Kitchen.WPF
{
	public partial class WeightProductsInputView
	{
		#region Fields

		/// <summary>
		/// Limits are derived from this value: MaxLength - 3 = 3 decimal places disables the
		/// keypad, and MaxLength - 4 = 2 is the length the whole part is cut back to.
		/// </summary>
		private const int MaxLength = 6;
		private string _currentNumber = "0";
		private readonly bool _isInitializeComponent;

		#endregion
		#region Properties
		/// <summary>
		/// Returned as typed, so it may end in a point, as in 5.
		/// </summary>
		public string InputResult => _currentNumber;
		public bool WindowWasClosed { get; private set; }
		#endregion
		#region Constructor

		public WeightProductsInputView()
		{
			// TextChanged can fire while InitializeComponent builds the controls, before the named
			// buttons are assigned; the flag makes the handler return early until initialization
			// is done.
			_isInitializeComponent = true;
			InitializeComponent();
			_isInitializeComponent = false;
			ValueTextBox.Text = _currentNumber;
		}
		#endregion
		#region Event Handlers
		private void ValueTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			if (_isInitializeComponent)
			{
				return;
			}
			// With three digits after the point, such as 1.125, all digits and the dot are
			// disabled. Without a point, IndexOf gives -1 and Substring(0) takes the whole string,
			// but the Contains check keeps that case false.
			if (_currentNumber.Contains(".") == false && _currentNumber.Length == MaxLength - 3 ||
				(_currentNumber.Substring(_currentNumber.IndexOf('.') + 1).Length == MaxLength - 3 && _currentNumber.Contains('.')))
			{
				Button1.IsEnabled = false;
				Button2.IsEnabled = false;
				Button3.IsEnabled = false;
				Button4.IsEnabled = false;
				Button5.IsEnabled = false;
				Button6.IsEnabled = false;
				Button7.IsEnabled = false;
				Button8.IsEnabled = false;
				Button9.IsEnabled = false;
				Button0.IsEnabled = false;
				ButtonDot.IsEnabled = false;
			}
			else
			{
				Button1.IsEnabled = true;
				Button2.IsEnabled = true;
				Button3.IsEnabled = true;
				Button4.IsEnabled = true;
				Button5.IsEnabled = true;
				Button6.IsEnabled = true;
				Button7.IsEnabled = true;
				Button8.IsEnabled = true;
				Button9.IsEnabled = true;
				Button0.IsEnabled = true;
			}

			// Apply stays disabled for the zero forms the keypad produces (0, 0., 0.0, 0.00 and
			// 0.000), so a zero weight cannot be confirmed.
			if (string.Equals(_currentNumber, "0", StringComparison.InvariantCultureIgnoreCase) ||
				string.Equals(_currentNumber, "0.0", StringComparison.InvariantCultureIgnoreCase) ||
				string.Equals(_currentNumber, "0.00", StringComparison.InvariantCultureIgnoreCase) ||
				string.Equals(_currentNumber, "0.000", StringComparison.InvariantCultureIgnoreCase) ||
				string.Equals(_currentNumber, "0.", StringComparison.InvariantCultureIgnoreCase))
			{
				ButtonApply.IsEnabled = false;
				var bc = new BrushConverter();
				ButtonApply.BorderBrush = (Brush)bc.ConvertFrom("#202020");
				ButtonApply.Foreground = Brushes.Gray;
			}
			else
			{
				ButtonApply.IsEnabled = true;
				ButtonApply.Foreground = Brushes.White;
			}
		}
		#endregion
		#region Button click events
		private void Button_Apply_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			// False tells callers the value was confirmed rather than the window being dismissed.
			WindowWasClosed = false;
			Close();
		}

		private void Button_1_Click(object sender, RoutedEventArgs e)
		{
			ValueTextBox.Text = CheckAndSetNumberString(_currentNumber + '1');
		}

		private void Button_2_Click(object sender, RoutedEventArgs e)
		{
			ValueTextBox.Text = CheckAndSetNumberString(_currentNumber + '2');
		}

		private void Button_3_Click(object sender, RoutedEventArgs e)
		{
			ValueTextBox.Text = CheckAndSetNumberString(_currentNumber + '3');
		}

		private void Button_4_Click(object sender, RoutedEventArgs e)
		{
			ValueTextBox.Text = CheckAndSetNumberString(_currentNumber + '4');
		}

		private void Button_5_Click(object sender, RoutedEventArgs e)
		{
			ValueTextBox.Text = CheckAndSetNumberString(_currentNumber + '5');
		}

		private void Button_6_Click(object sender, RoutedEventArgs e)
		{
			ValueTextBox.Text = CheckAndSetNumberString(_currentNumber + '6');
		}

		private void Button_7_Click(object sender, RoutedEventArgs e)
		{
			ValueTextBox.Text = CheckAndSetNumberString(_currentNumber + '7');
		}

		private void Button_8_Click(object sender, RoutedEventArgs e)
		{
			ValueTextBox.Text = CheckAndSetNumberString(_currentNumber + '8');
		}

		private void Button_9_Click(object sender, RoutedEventArgs e)
		{
			ValueTextBox.Text = CheckAndSetNumberString(_currentNumber + '9');
		}

		private void Button_0_Click(object sender, RoutedEventArgs e)
		{
			ValueTextBox.Text = CheckAndSetNumberString(_currentNumber + '0');
		}

		private void Button_Dot_Click(object sender, RoutedEventArgs e)
		{
			// The chained assignment updates both the field and the box. Any existing point is
			// removed and one is appended at the end, so 5 becomes 5.
			ValueTextBox.Text = _currentNumber = _currentNumber.Replace(".", string.Empty) + '.';
			ButtonDot.IsEnabled = false;
		}

		private void ButtonClear_Click(object sender, RoutedEventArgs e)
		{
			// Returns to the initial state, and TextChanged then disables Apply again for the 0
			// value.
			ValueTextBox.Text = _currentNumber = "0";
			ButtonDot.IsEnabled = true;
		}
		#endregion
		#region Handle input
		private string CheckAndSetNumberString(string inputNumber)
		{
			// A lone leading zero is dropped when a second character arrives: 0 plus 7 gives 7,
			// and 0 plus 0 gives 0. 0.5 keeps its zero because its length is 3.
			_currentNumber = inputNumber.First().Equals('0') && inputNumber.Length == 2 ? inputNumber.Remove(0, 1) : inputNumber;
			// A third whole-number digit is cut off, so 12 plus 3 stays 12, capping the part
			// before the point at two digits.
			if (!_currentNumber.Contains(".") && _currentNumber.Length == MaxLength - 3)
			{
				_currentNumber = _currentNumber.Substring(0, MaxLength - 4);
			}
			return _currentNumber;
		}
		#endregion
		#region Close events
		private void ButtonClose_Click(object sender, RoutedEventArgs e)
		{
			// Marks the input as abandoned, so callers can ignore InputResult.
			DialogResult = false;
			WindowWasClosed = true;
			Close();
		}

		#endregion
	}
}
