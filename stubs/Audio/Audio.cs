// Stand-in for the XNA Framework 3.1: XACT audio (categories and cues read from the text placeholders, cues timed in game time).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions
    {
        AsAuthored,
        Immediate
    }

    public class InstancePlayLimitException : Exception
    {
    }

    public class AudioEmitter
    {
        public AudioEmitter()
        {
            Forward = new Vector3(0, 0, -1);
            Up = Vector3.Up;
            DopplerScale = 1.0f;
        }

        public Vector3 Position { get; set; }
        public Vector3 Velocity { get; set; }
        public Vector3 Forward { get; set; }
        public Vector3 Up { get; set; }
        public float DopplerScale { get; set; }
    }

    public class AudioListener
    {
        public AudioListener()
        {
            Forward = new Vector3(0, 0, -1);
            Up = Vector3.Up;
        }

        public Vector3 Position { get; set; }
        public Vector3 Velocity { get; set; }
        public Vector3 Forward { get; set; }
        public Vector3 Up { get; set; }
    }

    public struct AudioCategory
    {
        private AudioEngine engine;
        private string name;

        internal AudioCategory(AudioEngine engine, string name)
        {
            this.engine = engine;
            this.name = name;
        }

        public string Name { get { return name; } }

        internal float Volume { get { return engine.Volumes[name]; } }

        public void SetVolume(float volume)
        {
            engine.Volumes[name] = volume;
        }
    }

    // The .xgs placeholder: one line `category <name>` per category.
    public class AudioEngine
    {
        internal Dictionary<string, float> Volumes = new Dictionary<string, float>();
        internal List<Cue> Playing = new List<Cue>();

        public AudioEngine(string settingsFile)
        {
            foreach (string line in File.ReadAllLines(ContentManager.ResolvePath(settingsFile)))
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length >= 2 && words[0] == "category")
                    Volumes[string.Join(" ", words, 1, words.Length - 1)] = 1.0f;
            }
        }

        public AudioCategory GetCategory(string name)
        {
            if (!Volumes.ContainsKey(name))
                throw new ArgumentException("Invalid category name: " + name);
            return new AudioCategory(this, name);
        }

        public void Update()
        {
            TimeSpan now = GameTime.Clock;
            foreach (Cue cue in Playing.ToArray())
                cue.Advance(now);
            Playing.RemoveAll(c => c.IsStopped);
        }
    }

    // The .xwb placeholder may be empty; it only has to exist.
    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
            // The file is only read, so a missing one throws. XNA's WaveBank parses the wave data
            // it holds, which this stub never does.
            File.ReadAllBytes(ContentManager.ResolvePath(nonStreamingWaveBankFilename));
        }
    }

    // The .xsb placeholder: one line `cue <name> <seconds>` per cue (0 seconds: plays until stopped).
    public class SoundBank
    {
        private AudioEngine engine;
        private Dictionary<string, TimeSpan> lengths = new Dictionary<string, TimeSpan>();

        public SoundBank(AudioEngine audioEngine, string filename)
        {
            engine = audioEngine;
            foreach (string line in File.ReadAllLines(ContentManager.ResolvePath(filename)))
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length >= 3 && words[0] == "cue")
                {
                    double seconds = double.Parse(words[words.Length - 1], CultureInfo.InvariantCulture);
                    lengths[string.Join(" ", words, 1, words.Length - 2)] = TimeSpan.FromTicks((long)Math.Round(seconds * TimeSpan.TicksPerSecond));
                }
            }
        }

        public Cue GetCue(string name)
        {
            TimeSpan length;
            if (!lengths.TryGetValue(name, out length))
                throw new ArgumentException("Cue not found: " + name);
            return new Cue(engine, name, length);
        }
    }

    public class Cue : IDisposable
    {
        private AudioEngine engine;
        private TimeSpan length;
        private TimeSpan played;
        private TimeSpan lastTick;

        internal Cue(AudioEngine engine, string name, TimeSpan length)
        {
            this.engine = engine;
            this.length = length;
            Name = name;
        }

        public string Name { get; private set; }
        public bool IsPlaying { get; private set; }
        public bool IsPaused { get; private set; }
        public bool IsStopped { get; private set; }

        internal Vector3 ListenerPosition;
        internal Vector3 EmitterPosition;

        public void Play()
        {
            IsPlaying = true;
            lastTick = GameTime.Clock;
            engine.Playing.Add(this);
        }

        public void Pause()
        {
            if (IsPlaying && !IsPaused)
            {
                Advance(GameTime.Clock);
                IsPaused = IsPlaying;
            }
        }

        public void Resume()
        {
            if (IsPaused)
            {
                IsPaused = false;
                lastTick = GameTime.Clock;
            }
        }

        public void Stop(AudioStopOptions options)
        {
            // The options are ignored, so AsAuthored stops the cue at once, just as Immediate
            // does. XACT lets an AsAuthored stop play out the cue's authored release.
            IsPlaying = false;
            IsPaused = false;
            IsStopped = true;
        }

        public void Dispose()
        {
            Stop(AudioStopOptions.Immediate);
        }

        public void Apply3D(AudioListener listener, AudioEmitter emitter)
        {
            // Only the two positions are stored. XACT's Apply3D uses the listener and emitter to
            // compute the cue's panning, distance attenuation and Doppler shift.
            ListenerPosition = listener.Position;
            EmitterPosition = emitter.Position;
        }

        internal void Advance(TimeSpan now)
        {
            if (!IsPlaying || IsPaused)
                return;
            played += now - lastTick;
            lastTick = now;
            if (length > TimeSpan.Zero && played >= length)
                Stop(AudioStopOptions.Immediate);
        }
    }
}
