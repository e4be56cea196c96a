using System;
using System.Windows.Forms;

namespace Tormera.Communications
{
	/// <summary>
	/// One number of an IPv4 address: 0 to 255, digits only, at most three.
	/// </summary>
	internal class FieldCtrl: System.Windows.Forms.TextBox
	{
		/// <summary>
		/// Raised when the field gives the focus on to the next one.
		/// </summary>
		public event CedeFocusHandler CedeFocus;

		public FieldCtrl()
		{
			BorderStyle = BorderStyle.None;
			MaxLength = 3;
			TextAlign = HorizontalAlignment.Center;
			Width = 28;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// '.' moves on to the next field; anything but a digit or a control key is dropped.
			if (e.KeyChar == '.')
			{
				e.Handled = true;
				RaiseCedeFocus();
			}
			else if ((e.KeyChar < '0' || e.KeyChar > '9') && !Char.IsControl(e.KeyChar))
			{
				e.Handled = true;
			}
			base.OnKeyPress(e);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			int value;
			if (Int32.TryParse(Text, out value) && value > 255)
			{
				Text = "255";
				return;
			}
			base.OnTextChanged(e);
			// The third digit typed moves on to the next field.
			if (Focused && TextLength == MaxLength && SelectionStart == MaxLength)
			{
				RaiseCedeFocus();
			}
		}

		private void RaiseCedeFocus()
		{
			if (CedeFocus != null)
			{
				CedeFocus(this);
			}
		}
	}
}
