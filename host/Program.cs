// The start program: it plays the engine's part. It takes the options, then reads typed commands,
// one a line, until `quit` or the end of input.
using System;
using System.IO;

namespace Host
{
    public class Options
    {
        public string DataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "BubbleShooter");
        public string LevelSelect = "map";

        public static Options Parse(string[] args)
        {
            var o = new Options();
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--data": o.DataDir = value ?? throw new ArgumentException("--data needs a folder"); i++; break;
                    case "--level-select":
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
            Directory.CreateDirectory(options.DataDir);
            var commands = new Commands(Console.Out);
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (!commands.Run(line)) break;
            }
            return 0;
        }
    }

    /// <summary>Runs the typed commands; false at `quit`.</summary>
    public class Commands
    {
        readonly TextWriter m_out;

        public Commands(TextWriter output) { m_out = output; }

        public bool Run(string line)
        {
            string[] parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return true;
            switch (parts[0])
            {
                case "quit": return false;
                default: m_out.WriteLine("unknown command: " + parts[0]); return true;
            }
        }
    }
}
