using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ZenbeRix
{
	/// <summary>
	/// The round + and - button of the multi-valued property types.
	/// </summary>
	public class RoundButton : Button
	{
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			GraphicsPath path = new GraphicsPath();
			path.AddEllipse(0, 0, Width, Height);
			Region = new System.Drawing.Region(path);
		}
	}
}
