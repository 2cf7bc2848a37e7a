/*
 * Puts an existing WinForms control into a ToggleButtonGroup slot, sized to the group's height
 * with zero margin and padding; Redraw only invalidates it.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using d;

namespace App.Banners
{
	class ControlWrapper : ToggleButtonGroup
	{
		public ControlWrapper(Control c)
		{
			c.Height = height;
			c.Margin = new Padding(0);
			c.Padding = new Padding(0);

			_ctrl = c;
		}

		public override void Redraw()
		{
			if ((_ctrl == null) || (_ctrl.IsDisposed))
			{
				return;
			}

			_ctrl.Invalidate(); // Force paint.
		}
	}
}
