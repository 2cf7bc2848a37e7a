/*
 * Lets a control drag its owning form. MouseDown records the press point inside the control. While
 * the button is held, each MouseMove moves the form by the pointer's distance from that point, so
 * the grabbed spot stays under the cursor, and MouseUp ends the drag.
 */
using System.Windows.Forms;
using System.Drawing;

namespace AiChat
{
    /// <summary>
    /// 无边框窗口拖动
    /// </summary>
    internal class FormDragger
    {
        /// <summary>
        /// 偏移位置
        /// </summary>
        private Point offset = new Point(0);

        /// <summary>
        /// 是否可以拖动
        /// </summary>
        private bool dragging;

        /// <summary>
        /// 控件
        /// </summary>
        private Control control;

        /// <summary>
        /// 构造函数
        /// </summary>
        public FormDragger(Control target)
        {
            control = target;
            target.MouseDown += (object sender, MouseEventArgs e) => OnMouseDown(sender, e);
            target.MouseUp += (object sender, MouseEventArgs e) => OnMouseUp(sender, e);
            target.MouseMove += (object sender, MouseEventArgs e) => OnMouseMove(sender, e);
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                var deltaX = e.Location.X - offset.X;
                var deltaY = e.Location.Y - offset.Y;
                Form form = control.FindForm();
                // Pressed at (10,10) and moved to (15,12), the form shifts 5 right and 2 down,
                // which brings the pointer back to (10,10) within the control.
                form.Left += deltaX;
                form.Top += deltaY;
            }
        }

        /// <summary>
        /// 鼠标抬起
        /// </summary>
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            dragging = false;
        }

        /// <summary>
        /// 鼠标按下
        /// </summary>
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // Any mouse button starts a drag.
            offset = e.Location;
            dragging = true;
        }
    }
}
