// Stand-in for the XNA Framework 3.1: Game with the stdin-driven loop (fixed step of 1/60 s), GameTime, GraphicsDeviceManager, PlayerIndex.
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }

    public class GameTime
    {
        // Total game time of the running loop; AudioEngine.Update times the cues by it.
        internal static TimeSpan Clock;

        public GameTime()
        {
        }

        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan ElapsedGameTime { get; private set; }
        public TimeSpan TotalGameTime { get; private set; }
    }

    public class GraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game)
        {
            GraphicsDevice = new GraphicsDevice();
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
            ApplyChanges();
            game.graphics = this;
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool IsFullScreen { get; set; }

        public void ApplyChanges()
        {
            Viewport viewport = GraphicsDevice.Viewport;
            viewport.X = 0;
            viewport.Y = 0;
            viewport.Width = PreferredBackBufferWidth;
            viewport.Height = PreferredBackBufferHeight;
            GraphicsDevice.Viewport = viewport;
        }
    }

    // Run() reads standard input one line at a time (DESIGN.md "Input and screen"):
    //   `Up x30`, `Left Space x10`       keys held (Keys names), for 1 or N frames
    //   `pad A LeftStick 0 1 x10`        gamepad: Buttons names, LeftStick/RightStick x y, LeftTrigger/RightTrigger value
    //   `wait 120`                       frames with nothing held
    //   `shot`                           prints a line `shot`, then the last frame's record
    //   `quit`                           exits; so does the end of input
    public class Game
    {
        private static readonly TimeSpan Step = TimeSpan.FromTicks(166667);

        internal GraphicsDeviceManager graphics;
        private bool exiting;
        private bool padUsed;
        private TimeSpan totalTime;

        public Game()
        {
            Content = new ContentManager(new DeviceProvider(this));
        }

        public ContentManager Content { get; set; }
        public bool IsMouseVisible { get; set; }

        public GraphicsDevice GraphicsDevice
        {
            get { return graphics == null ? null : graphics.GraphicsDevice; }
        }

        protected virtual void Initialize()
        {
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
        }

        protected virtual void Draw(GameTime gameTime)
        {
        }

        public void Exit()
        {
            exiting = true;
        }

        public void Run()
        {
            Initialize();
            string line;
            while (!exiting && (line = Console.In.ReadLine()) != null)
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#"))
                    continue;
                if (words[0] == "quit")
                    break;
                if (words[0] == "shot")
                {
                    Console.WriteLine("shot");
                    foreach (string drawn in FrameLog.LastFrame)
                        Console.WriteLine(drawn);
                    continue;
                }
                int count;
                string unknown = ParseLine(words, out count);
                if (unknown != null)
                {
                    Console.Error.WriteLine("Unknown word '" + unknown + "', line skipped: " + line.Trim());
                    continue;
                }
                for (int i = 0; i < count && !exiting; i++)
                {
                    totalTime += Step;
                    GameTime.Clock = totalTime;
                    GameTime gameTime = new GameTime(totalTime, Step, totalTime, Step);
                    Update(gameTime);
                    Draw(gameTime);
                    FrameLog.EndFrame();
                }
            }
            UnloadContent();
        }

        // Sets the keyboard and gamepad states the line holds; returns the first unknown word (then nothing is set).
        private string ParseLine(string[] words, out int count)
        {
            List<Keys> keys = new List<Keys>();
            List<Buttons> buttons = new List<Buttons>();
            Vector2 leftStick = Vector2.Zero;
            Vector2 rightStick = Vector2.Zero;
            float leftTrigger = 0;
            float rightTrigger = 0;
            bool onPad = false;
            count = 1;
            int i = 0;
            int n;
            if (words[0] == "wait")
            {
                i = 1;
                if (words.Length > 1 && int.TryParse(words[1], NumberStyles.None, CultureInfo.InvariantCulture, out n))
                {
                    count = n;
                    i = 2;
                }
            }
            for (; i < words.Length; i++)
            {
                string word = words[i];
                float x, y;
                Keys key;
                Buttons button;
                if (word.Length > 1 && word[0] == 'x' && int.TryParse(word.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out n))
                    count = n;
                else if (word == "pad")
                    onPad = true;
                else if (onPad && (word == "LeftStick" || word == "RightStick") && i + 2 < words.Length
                    && TryNumber(words[i + 1], out x) && TryNumber(words[i + 2], out y))
                {
                    if (word == "LeftStick")
                        leftStick = new Vector2(x, y);
                    else
                        rightStick = new Vector2(x, y);
                    i += 2;
                }
                else if (onPad && (word == "LeftTrigger" || word == "RightTrigger"))
                {
                    float value = 1;
                    if (i + 1 < words.Length && TryNumber(words[i + 1], out x))
                    {
                        value = x;
                        i++;
                    }
                    if (word == "LeftTrigger")
                        leftTrigger = value;
                    else
                        rightTrigger = value;
                    if (value > 30 / 255f)
                        buttons.Add(word == "LeftTrigger" ? Buttons.LeftTrigger : Buttons.RightTrigger);
                }
                else if (onPad && TryName(word, out button))
                    buttons.Add(button);
                else if (!onPad && TryName(word, out key))
                    keys.Add(key);
                else
                    return word;
            }
            padUsed |= onPad;
            Keyboard.Current = new KeyboardState(keys.ToArray());
            GamePad.Current = padUsed ? new GamePadState(leftStick, rightStick, leftTrigger, rightTrigger, buttons.ToArray()) : new GamePadState();
            return null;
        }

        private static bool TryNumber(string word, out float value)
        {
            return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private static bool TryName<T>(string word, out T value)
        {
            foreach (string name in Enum.GetNames(typeof(T)))
            {
                if (string.Equals(name, word, StringComparison.OrdinalIgnoreCase))
                {
                    value = (T)Enum.Parse(typeof(T), name);
                    return true;
                }
            }
            value = default(T);
            return false;
        }

        private class DeviceProvider : IServiceProvider
        {
            private Game game;

            public DeviceProvider(Game game)
            {
                this.game = game;
            }

            public object GetService(Type serviceType)
            {
                return serviceType == typeof(GraphicsDevice) ? game.GraphicsDevice : null;
            }
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    internal class MediaNamespace
    {
    }
}
