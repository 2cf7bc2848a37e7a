/*
 * Plays the quiz sounds through one CompletableSoundPlayer, so starting any sound first stops
 * whatever was playing. The background track loops. The correct and wrong cues play once and,
 * unless Busy is set, hook the player's completion so that the background track starts again
 * afterwards.
 */
using System;
using System.IO;
using Dialogs;
using ZenteVia;
namespace Chat
{
    internal class GameAudio
    {
        public GameAudio()
        {
            this.player = new CompletableSoundPlayer();
        }

        /// <summary>
        /// While true, one-shot sounds started by PlayStream leave the completion unhooked;
        /// GameScreen sets it at game end, and StopAll clears it.
        /// </summary>
        public bool Busy
        {
            get { return this.busy; }
            set { this.busy = value; }
        }

        public void StopAll()
        {
            this.player.StopAndClear();
            this.Busy = false;
        }

        public void PlayBackground()
        {
            Stream resources = ZenteVia.Properties.Resources.millionaire_backtrack_2;
            this.PlayStream(resources, true, false);
        }

        public void PlayCorrect()
        {
            this.PlayStream(ZenteVia.Properties.Resources.millionaire_right_click, false, true);
        }

        public void PlayWrong()
        {
            this.PlayStream(ZenteVia.Properties.Resources.millionaire_wrong, false, true);
        }

        /// <summary>
        /// Looping playback returns before the completion hook is set, so resumeBackground only
        /// matters for one-shot sounds.
        /// </summary>
        public void PlayStream(Stream stream, bool loop, bool resumeBackground = false)
        {
            this.player.StopAndClear();
            this.player.Stream = stream;
            if (loop)
            {
                this.player.PlayLooping();
                return;
            }
            if (resumeBackground && !this.Busy)
            {
                this.player.Completed = new Action<CompletableSoundPlayer>(this.OnPlaybackCompleted);
            }
            this.player.PlayAsync();
        }

        public void StopPlayback()
        {
            if (this.player != null)
            {
                this.player.StopAndClear();
            }
        }

        public void ReleaseAudio()
        {
            if (this.player != null)
            {
                this.player.StopAndClear();
                this.player.Dispose();
            }
        }

        private void OnPlaybackCompleted(CompletableSoundPlayer sender)
        {
            this.PlayBackground();
        }

        private CompletableSoundPlayer player;

        private bool busy = false;
    }
}
