/*
 * Holds the settings for one toast popup: title, message, display time, auto-hide flag, icon,
 * accent color, tag and callback. Properties are read-only; each With method stores its value on
 * the same instance and returns it, so settings can be chained before the object is handed to
 * ToastNotification.
 */
using System;
using System.Drawing;
using App;

namespace Dialogs
{
    class ToastMessage
    {
        /// <summary>
        /// Title and message start from the shared string table until they are set.
        /// </summary>
        private string title = StringTable.GetString3();
        public string Title
        {
            get { return title; }
        }

        private string message = StringTable.GetString3();
        public string Message
        {
            get { return message; }
        }

        /// <summary>
        /// ToastNotification uses this as its close timer interval, and starts that timer only
        /// after the popup has slid in.
        /// </summary>
        private int duration = 5000;
        public int Duration
        {
            get { return duration; }
        }

        private bool autoHide = true;
        public bool AutoHide
        {
            get { return autoHide; }
        }

        private Image icon;
        public Image Icon
        {
            get { return icon; }
        }

        /// <summary>
        /// Color.Empty marks the absence of an accent, which HasAccentColor tests for.
        /// </summary>
        private Color accentColor = Color.Empty;
        public Color AccentColor
        {
            get { return accentColor; }
        }

        private object tag;
        public object Tag
        {
            get { return tag; }
        }

        private Action<object> callback;
        public Action<object> Callback
        {
            get { return callback; }
        }


        public ToastMessage()
        {
        }

        /// <summary>
        ///  创建弹出窗口对象。指定窗口标题和文本。
        /// </summary>
        public ToastMessage(string title, string text)
        {
            this.title = title;
            message = text;
        }

        /// <summary>
        ///  设置弹出窗口标题
        /// </summary>
        public ToastMessage WithTitle(String title)
        {
            this.title = title;
            return this;
        }

        /// <summary>
        ///  设置弹出窗口文本
        /// </summary>
        public ToastMessage WithMessage(String text)
        {
            message = text;
            return this;
        }

        /// <summary>
        ///  设置窗口显示时间（毫秒） 窗口显示之后，持续时间指定为 timeout（单位：毫秒）时窗口自动关闭。<br />
        ///  默认值：5000毫秒 <br />
        /// </summary>
        public ToastMessage WithDuration(int timeout)
        {
            duration = timeout;
            return this;
        }

        /// <summary>
        ///  设置自动隐藏标志<br />
        ///  默认值：true <br />
        /// </summary>
        public ToastMessage WithAutoHide(bool clickToClose)
        {
            autoHide = clickToClose;
            return this;
        }

        /// <summary>
        ///  设置图标
        /// </summary>
        public ToastMessage WithIcon(Image icon)
        {
            this.icon = icon;
            return this;
        }

        /// <summary>
        ///  设置强调色，用于标题文本和窗口背景
        /// </summary>
        public ToastMessage WithAccentColor(Color forecolor)
        {
            // ToastNotification uses this color both for the title text and, blended with white,
            // for the background.
            accentColor = forecolor;
            return this;
        }

        /// <summary>
        ///  设置相关数据，用户点击窗口时传给回调.
        /// </summary>
        public ToastMessage WithTag(object data)
        {
            tag = data;
            return this;
        }

        /// <summary>
        /// The callback receives Tag; ToastNotification calls it only when the toast is dismissed
        /// with the click flag set, after the slide-out finishes.
        /// </summary>
        public ToastMessage WithCallback(Action<object> handle)
        {
            callback = handle;
            return this;
        }

        public bool HasAccentColor()
        {
            return accentColor != Color.Empty;
        }
    }
}
