using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Phantasm;

namespace PhantasmTests
{
    //Runs the game as a player would: the input lines go to standard input, the shots come back
    static class GameDriver
    {
        public static string Play(string input, Game game = null)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "Content")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            Directory.SetCurrentDirectory(root);
            PhantasmGame.IniFile = Path.Combine(Path.GetTempPath(), "PhantasmTests.ini");

            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            try
            {
                (game ?? new PhantasmGame()).Run();
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            return output.ToString();
        }

        //the frames that the input's shot lines printed, in order
        public static string[] Shots(string input)
        {
            return Play(input).Split(new[] { "shot\n" }, StringSplitOptions.None).Skip(1).ToArray();
        }

        //the frame that draw alone puts on the screen, drawn once by a bare game
        public static string Drawn(Action draw)
        {
            return Play("wait 1\nshot\n", new DrawingGame { Drawing = draw });
        }

        class DrawingGame : Game
        {
            public Action Drawing;
            protected override void Draw(GameTime gameTime) { Drawing(); }
        }
    }
}
