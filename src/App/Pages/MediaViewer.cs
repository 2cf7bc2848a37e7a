/*
 * Plays an audio or video lecture in an embedded Windows Media Player control and records viewing
 * progress. Play-state events switch a poll timer on while playing and off on pause or stop. Each
 * tick, pause or end of media saves the current position and adds elapsed seconds to the stored
 * watch time, which becomes a percentage passed to host.RefreshItem. Seeking saves only the
 * position. OpenFileAsync loads the file and resumes at the saved position, and Reset stops and
 * closes the player.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Admissions;
using AxWMPLib;
using Chat;
using Dialogs;
using WMPLib;
using Timer = System.Windows.Forms.Timer;

namespace App.Pages
{
    // MediaViewer : page for audio and video files.
    internal class MediaViewer : PageBase
    {
        /// <summary>
        /// The poll timer adds the time since the last count, at most this interval's worth
        /// (10 s), to watch time on each tick.
        /// </summary>
        private const int MediaProgressPollIntervalMs = 10000;
        /// <summary>
        /// Time of the last watch-time count. It is set when playback starts with the timer off and
        /// after every count, so each count covers only the time since the previous one.
        /// </summary>
        private DateTime _lastProgressUtc;
        private AxWindowsMediaPlayer _wmp;
        private Timer _pollTimer;
        /// <summary>
        /// Duration in seconds of the playing media. It stays -1 until the first Playing event, and
        /// any value below 1 makes MaybeIncrementReadProgressAndNotifyUi skip counting.
        /// </summary>
        private double _currentMediaDurationSeconds = -1.0;

        public MediaViewer(PageHost ctx) : base(ctx)
        {
        }

        protected override void BuildControls()
        {
            _wmp = new AxWindowsMediaPlayer
            {
                Height = 600
            };
            _wmp.PlayStateChange += OnPlayStateChange;
            _wmp.PositionChange += OnPositionChange;
            // DisableWmpAutoStart runs 500 ms later through AsyncInvoker; that method checks
            // settings for null before using it.
            AsyncInvoker.RunDelayedAsync(DisableWmpAutoStart, 500);
            _pollTimer = new Timer
            {
                Enabled = false,
                Interval = MediaProgressPollIntervalMs
            };
            _pollTimer.Tick += OnPollTimerTick;
        }

        private void OnPollTimerTick(object sender, EventArgs e)
        {
            PollPlaybackPosition();
        }

        private void PollPlaybackPosition()
        {
            try
            {
                // Turns the timer off when there is no media or control interface, so ticks stop
                // until the next Playing event turns it on again. Any exception here is swallowed.
                if (_wmp == null || _wmp.currentMedia == null || _wmp.Ctlcontrols == null)
                {
                    _pollTimer.Enabled = false;
                    return;
                }
                host.GetLectureSet().GetActivityState(null)
                    .SetVideoTime(_wmp.Ctlcontrols.currentPosition);
                MaybeIncrementReadProgressAndNotifyUi();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Watch time grows by the time since the last count (10 s per tick) whether or not the user
        /// seeks, so progress measures time spent, not position reached. Example: 30 ticks on a
        /// 600 s video gives 300 * 100 / 600 = 50%.
        /// </summary>
        private void MaybeIncrementReadProgressAndNotifyUi()
        {
            if (_currentMediaDurationSeconds < 1.0)
            {
                return;
            }
            StudyProgress componentInfo = host.GetLectureSet().GetActivityState(null);
            // Elapsed seconds are rounded and capped at 10. Example: a tick 10.4 s after the last
            // count adds 10, and a pause 3.6 s after it adds 4.
            int seconds = (int)Math.Min(MediaProgressPollIntervalMs / 1000, Math.Round((DateTime.UtcNow - _lastProgressUtc).TotalSeconds));
            _lastProgressUtc = DateTime.UtcNow;
            componentInfo.SetWatchTime(componentInfo.GetWatchTime() + seconds);
            componentInfo.GetVideoTime();
            // Integer percent of the duration, capped at 100, because watch time can pass the
            // duration after replays.
            int newProgressPct = Math.Min(100, (int)(100 * componentInfo.GetWatchTime() / _currentMediaDurationSeconds));
            host.GetLectureSet().SetActivityState(componentInfo, null);
            host.RefreshItem(newProgressPct);
        }

        private void PushPositionToInfo(double seconds)
        {
            try
            {
                if (_wmp == null || _wmp.currentMedia == null)
                {
                    return;
                }
                StudyProgress componentInfo = host.GetLectureSet().GetActivityState(null);
                componentInfo.SetVideoTime(seconds);
                host.GetLectureSet().SetActivityState(componentInfo, null);
            }
            catch
            {
            }
        }

        private void OnPositionChange(object sender, _WMPOCXEvents_PositionChangeEvent e)
        {
            double seconds = e.newPosition;
            PushPositionToInfo(seconds);
        }

        private void OnPlayStateChange(object sender, _WMPOCXEvents_PlayStateChangeEvent e)
        {
            if (e.newState == (int)WMPPlayState.wmppsPlaying)
            {
                _currentMediaDurationSeconds = _wmp.currentMedia.duration;
                // Durations above 1,000,000 s are replaced by the duration stored on the current
                // lecture's file.
                if (_currentMediaDurationSeconds > 1000000.0)
                {
                    _currentMediaDurationSeconds = host.CurrentLecture().File.Duration;
                }
                // The reference time is reset only when the timer was off, so a repeated Playing
                // event while it runs keeps the pending elapsed time.
                if (!_pollTimer.Enabled)
                {
                    _lastProgressUtc = DateTime.UtcNow;
                }
                _pollTimer.Enabled = true;
            }
            else if (e.newState == (int)WMPPlayState.wmppsMediaEnded)
            {
                // Counts the time since the last tick when playback reaches the end.
                MaybeIncrementReadProgressAndNotifyUi();
            }
            else if (e.newState == (int)WMPPlayState.wmppsPaused)
            {
                // On pause, saves the position and stops the timer, then polls once so the partial
                // interval since the last tick is counted.
                PushPositionToInfo(_wmp.Ctlcontrols.currentPosition);
                _pollTimer.Enabled = false;
                PollPlaybackPosition();
            }
            else if (e.newState == (int)WMPPlayState.wmppsStopped)
            {
                _pollTimer.Enabled = false;
            }
        }

        public override void Reset()
        {
            try
            {
                // Stops playback, sets the URL to the StringTable.GetString3 string and closes the
                // player. Errors are swallowed, so GC.Collect still runs.
                if (_wmp.playState != WMPPlayState.wmppsStopped)
                {
                    _wmp.Ctlcontrols.stop();
                }
                _wmp.URL = StringTable.GetString3();
                _wmp.close();
            }
            catch
            {
            }
            GC.Collect();
        }

        public override Control GetControl()
        {
            return _wmp;
        }

        public override void Resize(int newWidthPx, int newHeightPx)
        {
            _wmp.Width = newWidthPx;
            // Leaves 40 px below the player inside the given height.
            _wmp.Height = newHeightPx - _wmp.Top - 40;
        }

        public override void LoadMaterial(LectureEntry fileEntry)
        {
            // Not awaited, so this returns before the file is loaded.
            _ = OpenFileAsync(fileEntry);
        }

        private void DisableWmpAutoStart()
        {
            try
            {
                if (_wmp.settings != null)
                {
                    _wmp.settings.autoStart = false;
                    _wmp.enableContextMenu = false;
                }
            }
            catch
            {
            }
        }

        private async Task OpenFileAsync(LectureEntry fileEntry)
        {
            if (File.Exists(fileEntry.PreferredPath()))
            {
                // The path is resolved off the UI thread, and the player gets this cache path
                // rather than the PreferredPath checked above.
                string mediaPath = await Task.Run(() => fileEntry.ResolveCachePath(true));
                await Task.Run(() => Thread.Sleep(500));
                try
                {
                    _wmp.settings.autoStart = false;
                    _wmp.settings.enableErrorDialogs = false;
                    _wmp.URL = mediaPath;
                    StudyProgress fi = host.GetLectureSet().GetActivityState(null);
                    // Resumes at the saved position only when more than 1 s remains. Example: a
                    // 600 s file saved at 599.5 s leaves 0.5 s, so playback starts at the player's
                    // default position.
                    if (fileEntry.File.Duration - fi.GetVideoTime() > 1.0)
                    {
                        _wmp.Ctlcontrols.currentPosition = fi.GetVideoTime();
                    }
                }
                catch
                {
                    // If setting options or seeking throws, the URL is set again so the file still
                    // loads, without a resume position.
                    _wmp.URL = mediaPath;
                }
            }
        }
    }
}
