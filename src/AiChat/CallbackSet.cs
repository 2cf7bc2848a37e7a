/*
 * Holds four public delegate fields: show, hide, reset, and move taking two ints.
 */
using System;

namespace AiChat
{
    /// <summary>
    /// 带声明的自定义委托
    /// </summary>
    internal class CallbackSet
    {
        public Action ShowHandler;

        public Action HideHandler;

        public Action<int, int> MoveHandler;

        public Action ResetHandler;
    }
}
