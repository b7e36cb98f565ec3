/*
 * Modal text prompt. QueryInput fills and shows the dialog, and copies the text back only when
 * Button_Click has set DialogResult to true.
 */
using System;
using System.Windows;

namespace AnimeoGUIControls
{
	/// <summary>
	/// Dialog for user input
	/// </summary>
	public partial class InputDialog : Window
	{
		/// <summary>
		/// Show user input dialog
		/// </summary>
		public static bool QueryInput(Window owner, string header, string message, ref string input, int Maxlength = 0)
		{
			InputDialog dialog = new InputDialog();
			dialog.Owner = owner;
			dialog.Title = header ;
			dialog.InfoText.Text = message;
			// A MaxLength of 0, the default, means the text box has no length limit.
			dialog.InputBox.MaxLength = Maxlength;
			dialog.InputBox.Text = input;
			dialog.InputBox.SelectAll();
			dialog.InputBox.Focus();
			// ShowDialog blocks until the window closes.
			Nullable<bool> dialogResult = dialog.ShowDialog();
			// Closing the window any other way yields false or null, which leaves input unchanged
			// and returns false.
			if (dialogResult != null && dialogResult == true)
			{
				input = dialog.InputBox.Text;
				return true;
			}
			return false;
		}

		public InputDialog()
		{
			InitializeComponent();
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult also closes the modal window.
			this.DialogResult = true;
		}
	}
}
