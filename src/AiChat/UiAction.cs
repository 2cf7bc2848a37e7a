using System;

namespace AiChat
{
    /// <summary>
    /// Helper class determining the ai_tool_handler.onBusy and onComplete method callback.
    /// Would hold what UI modifications to do if the tool is complete.
    /// </summary>
    abstract class UiAction
    {
        /// <summary>
        /// Action callback when tool is busy.
        /// Params: status string
        /// </summary>
        public Action<string> OnMessage;

        /// <summary>
        /// Action callback when tool is completed.
        /// </summary>
        public Action OnDone;

        /// <summary>
        /// Performs the UI change once all tool calls have completed.
        /// </summary>
        public abstract void Execute();

        /// <summary>
        /// Both capabilities default to off; subclasses override to enable them.
        /// </summary>
        public virtual bool IsCancellable()
        {
            return false;
        }

        public virtual bool IsRetryable()
        {
            return false;
        }
    }
}
