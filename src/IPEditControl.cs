using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Tormera.Common;

namespace Tormera.Communications
{
	/// <summary>
	/// A host typed as an IPv4 address into four fields, or as a name into a text box, chosen by
	/// two radio buttons.
	/// </summary>
	public class IPEditControl: System.Windows.Forms.UserControl
	{
		private readonly RadioButton radioButtonAddress = new RadioButton { Text = "IP address", Location = new Point(3, 3), AutoSize = true, Checked = true };
		private readonly RadioButton radioButtonName = new RadioButton { Text = "Host name", Location = new Point(3, 50), AutoSize = true };
		private readonly Panel panelAddress = new Panel { Location = new Point(21, 25), BorderStyle = BorderStyle.Fixed3D, BackColor = SystemColors.Window };
		private readonly TextBox textBoxName = new TextBox { Location = new Point(21, 72), Width = 200, Enabled = false };
		private readonly FieldCtrl[] fields = { new FieldCtrl(), new FieldCtrl(), new FieldCtrl(), new FieldCtrl() };
		private bool settingHost;

		/// <summary>
		/// Raised when the user changes the host.
		/// </summary>
		public event EventHandler HostChanged;

		public IPEditControl()
		{
			int x = 0;
			for (int i = 0; i < fields.Length; i++)
			{
				if (i > 0)
				{
					var dot = new DotCtrl();
					dot.SetFont(Font);
					dot.Location = new Point(x, 1);
					panelAddress.Controls.Add(dot);
					x += dot.Width;
				}
				fields[i].Location = new Point(x, 1);
				fields[i].CedeFocus += FocusNextField;
				fields[i].TextChanged += HostEdited;
				panelAddress.Controls.Add(fields[i]);
				x += fields[i].Width;
			}
			panelAddress.ClientSize = new Size(x, fields[0].Height + 2);
			radioButtonAddress.CheckedChanged += ModeChanged;
			textBoxName.TextChanged += HostEdited;
			Controls.AddRange(new Control[] { radioButtonAddress, panelAddress, radioButtonName, textBoxName });
			Size = new Size(353, 98);
		}

		/// <summary>
		/// The dotted address or the name, whichever is chosen. A dotted IPv4 address fills the
		/// fields and chooses them; anything else goes to the name box.
		/// </summary>
		public string Host
		{
			get { return radioButtonAddress.Checked ? String.Join(".", fields.Select(f => f.Text)) : textBoxName.Text; }
			set
			{
				settingHost = true;
				var parts = (value ?? String.Empty).Split('.');
				byte part;
				if (parts.Length == fields.Length && parts.All(p => Byte.TryParse(p, NumberStyles.None, CultureInfo.InvariantCulture, out part)))
				{
					for (int i = 0; i < fields.Length; i++)
					{
						fields[i].Text = parts[i];
					}
					radioButtonAddress.Checked = true;
				}
				else
				{
					textBoxName.Text = value;
					radioButtonName.Checked = true;
				}
				settingHost = false;
			}
		}

		private void ModeChanged(object sender, EventArgs e)
		{
			panelAddress.Enabled = radioButtonAddress.Checked;
			textBoxName.Enabled = !radioButtonAddress.Checked;
			HostEdited(sender, e);
		}

		private void HostEdited(object sender, EventArgs e)
		{
			if (!settingHost)
			{
				HostChanged.Raise(this, EventArgs.Empty);
			}
		}

		private void FocusNextField(FieldCtrl field)
		{
			int next = Array.IndexOf(fields, field) + 1;
			if (next < fields.Length)
			{
				fields[next].Focus();
				fields[next].SelectAll();
			}
		}
	}
}
