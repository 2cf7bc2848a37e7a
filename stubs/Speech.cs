// Stand-in for System.Speech.Synthesis (text to speech), which Mono lacks. It speaks nothing: each
// utterance completes at once and SpeakCompleted calls back, as after the real voice finished.
using System;
using System.ComponentModel;

namespace System.Speech.Synthesis
{
    public class Prompt
    {
        public Prompt(string textToSpeak)
        {
            Text = textToSpeak;
        }

        internal string Text { get; }
    }

    public class SpeakCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal SpeakCompletedEventArgs(Prompt prompt, bool cancelled) : base(null, cancelled, prompt)
        {
            Prompt = prompt;
        }

        public Prompt Prompt { get; }
    }

    public class SpeechSynthesizer : IDisposable
    {
        public event EventHandler<SpeakCompletedEventArgs> SpeakCompleted;

        public void SetOutputToDefaultAudioDevice()
        {
        }

        public Prompt SpeakAsync(string textToSpeak)
        {
            var prompt = new Prompt(textToSpeak);
            SpeakCompleted?.Invoke(this, new SpeakCompletedEventArgs(prompt, false));
            return prompt;
        }

        public void SpeakAsyncCancelAll()
        {
        }

        public void Dispose()
        {
        }
    }
}
