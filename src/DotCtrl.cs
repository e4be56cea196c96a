/*
 * A borderless, non-tab-stop control that paints one centred dot, sized to the measured width of a
 * "0" in its current font plus one pixel and to that glyph's height. The constructor and SetFont
 * both recompute the size, so a font set through SetFont keeps the control fitted to it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Tormera.Communications
{
	/// <summary>
	/// Summary description for DotCtrl.
	/// </summary>
	internal class DotCtrl: System.Windows.Forms.Control
	{
		public DotCtrl()
		{
			//comment this line to have the <dot> control Tab stop.
			TabStop = false;
			Text = ".";
			// Reading Handle inside CalculateCtrlSize creates the window handle here if it does
			// not exist yet.
			Size = CalculateCtrlSize();
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		}

		public void SetFont(Font font)
		{
			Font = font;
			Size = CalculateCtrlSize();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			SolidBrush BackBrush, DotBrush;

			// When disabled, the background switches to the control colour and the dot to the
			// inactive caption colour.
			if (Enabled == true)
			{
				BackBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Window));
				DotBrush = new SolidBrush(Color.FromKnownColor(KnownColor.WindowText));
			}
			else
			{
				BackBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Control));
				DotBrush = new SolidBrush(Color.FromKnownColor(KnownColor.InactiveCaption));
			}
			e.Graphics.FillRectangle(BackBrush, ClientRectangle);
			StringFormat dotStrFmt = new StringFormat();
			dotStrFmt.Alignment = StringAlignment.Center;
			e.Graphics.DrawString(Text, Font, DotBrush, ClientRectangle, dotStrFmt);
			dotStrFmt.Dispose();
			DotBrush.Dispose();
			BackBrush.Dispose();
		}

		Size CalculateCtrlSize()
		{
			string measureText = "0";
			StringFormat measureFormat = new StringFormat();
			RectangleF bounds = new RectangleF(0f, 0f, 1600f, 1400f);
			CharacterRange[] ranges = { new CharacterRange(0, measureText.Length) };
			measureFormat.SetMeasurableCharacterRanges(ranges);
			Graphics graphics = Graphics.FromHwnd(Handle);
			Region[] regions = graphics.MeasureCharacterRanges(measureText, Font, bounds, measureFormat);
			bounds = regions[0].GetBounds(graphics);
			foreach (Region region in regions) region.Dispose();
			graphics.Dispose();
			measureFormat.Dispose();
			// The extra pixel is added before the cast truncates, so a glyph 7.6 wide gives width
			// 8.
			return new Size((int)(bounds.Width + 1f), (int)bounds.Height);
		}
	}
}
