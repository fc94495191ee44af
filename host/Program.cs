// The start program: it plays the engine's part. It takes the options, builds the kernel scene, then
// reads typed commands, one a line, until `quit` or the end of input.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
    public class Options
    {
        /// <summary>
        /// By default the data folder is .local/share/BubbleShooter under the user's profile, and
        /// the level select is the map.
        /// </summary>
        public string DataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "BubbleShooter");
        public string LevelSelect = "map";

        public static Options Parse(string[] args)
        {
            var o = new Options();
            for (int i = 0; i < args.Length; i++)
            {
                // value is the argument after the option, or null when the option comes last;
                // options that use it step i past it with i++.
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    // "--data" with nothing after it fails here instead of storing null.
                    case "--data": o.DataDir = value ?? throw new ArgumentException("--data needs a folder"); i++; break;
                    case "--level-select":
                        // A missing value is null and fails this check too, as does any word but
                        // grid or map, for example "--level-select list".
                        if (value != "grid" && value != "map") throw new ArgumentException("--level-select is grid or map");
                        o.LevelSelect = value; i++; break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            return o;
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            Options options;
            try { options = Options.Parse(args); }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: Host [--data DIR] [--level-select grid|map]");
                return 2;
            }
            Run(options, Console.In, Console.Out);
            return 0;
        }

        /// <summary>Starts the game and runs the commands read from input.</summary>
        public static void Run(Options options, TextReader input, TextWriter output)
        {
            // Every log line goes to the command output, prefixed with its kind in brackets.
            Debug.Sink = (kind, message) => output.WriteLine("[" + kind + "] " + message);
            // The folder is created before persistentDataPath points at it, and the scenes are
            // registered before Start.
            Directory.CreateDirectory(options.DataDir);
            Application.persistentDataPath = options.DataDir;
            Scenes.Register(options);
            Scenes.Start();
            var commands = new Commands(output);
            string line;
            // The loop stops when the engine asks to quit, when input ends, or when a command
            // returns false. The quit flag is checked before each read, so a command that requests
            // a quit ends the loop before another line is read.
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                if (!commands.Run(line)) break;
            }
            output.Flush();
        }
    }
}
