// Stand-in for the Windows Media Player ActiveX control (AxWMPLib / WMPLib interop), which has no
// runtime here. It keeps its URL and play state and raises PlayStateChange and PositionChange as a
// player would; it decodes and shows nothing, so a medium's duration stays 0.
using System;
using System.Windows.Forms;
using WMPLib;

namespace WMPLib
{
    public enum WMPPlayState
    {
        wmppsUndefined = 0,
        wmppsStopped = 1,
        wmppsPaused = 2,
        wmppsPlaying = 3,
        wmppsMediaEnded = 8,
        wmppsReady = 10
    }

    public class IWMPSettings
    {
        public bool autoStart { get; set; } = true;
        public bool enableErrorDialogs { get; set; } = true;
    }

    public class IWMPMedia
    {
        /// <summary>
        /// Duration is never set in this stub, so it stays 0; the real player reports the medium's
        /// length once it has opened it.
        /// </summary>
        public double duration { get; internal set; }
    }

    public class IWMPControls
    {
        private readonly AxWMPLib.AxWindowsMediaPlayer player;
        private double position;

        internal IWMPControls(AxWMPLib.AxWindowsMediaPlayer player)
        {
            this.player = player;
        }

        public double currentPosition
        {
            get { return position; }
            set
            {
                position = value;
                player.OnPositionChange(value);
            }
        }

        public void stop()
        {
            position = 0;
            player.SetState(WMPPlayState.wmppsStopped);
        }
    }
}

namespace AxWMPLib
{
    public class _WMPOCXEvents_PlayStateChangeEvent
    {
        public _WMPOCXEvents_PlayStateChangeEvent(int newState) { this.newState = newState; }

        public int newState;
    }

    public class _WMPOCXEvents_PositionChangeEvent
    {
        public _WMPOCXEvents_PositionChangeEvent(double oldPosition, double newPosition)
        {
            this.oldPosition = oldPosition;
            this.newPosition = newPosition;
        }

        public double oldPosition;
        public double newPosition;
    }

    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);

    public delegate void _WMPOCXEvents_PositionChangeEventHandler(object sender, _WMPOCXEvents_PositionChangeEvent e);

    public class AxWindowsMediaPlayer : Control
    {
        private string url = "";
        private double lastPosition;

        public AxWindowsMediaPlayer()
        {
            Ctlcontrols = new IWMPControls(this);
        }

        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;
        public event _WMPOCXEvents_PositionChangeEventHandler PositionChange;

        public IWMPSettings settings { get; } = new IWMPSettings();
        public IWMPControls Ctlcontrols { get; }
        public IWMPMedia currentMedia { get; private set; }
        public WMPPlayState playState { get; private set; } = WMPPlayState.wmppsUndefined;
        public bool enableContextMenu { get; set; } = true;

        public string URL
        {
            get { return url; }
            set
            {
                url = value ?? "";
                if (url.Length == 0)
                {
                    currentMedia = null;
                    return;
                }
                currentMedia = new IWMPMedia();
                // The state jumps straight to playing or ready here, while the real control passes
                // through transitioning and buffering states first.
                SetState(settings.autoStart ? WMPPlayState.wmppsPlaying : WMPPlayState.wmppsReady);
            }
        }

        public void close()
        {
            url = "";
            currentMedia = null;
            SetState(WMPPlayState.wmppsUndefined);
        }

        internal void SetState(WMPPlayState state)
        {
            playState = state;
            PlayStateChange?.Invoke(this, new _WMPOCXEvents_PlayStateChangeEvent((int)state));
        }

        internal void OnPositionChange(double position)
        {
            PositionChange?.Invoke(this, new _WMPOCXEvents_PositionChangeEvent(lastPosition, position));
            lastPosition = position;
        }
    }
}
