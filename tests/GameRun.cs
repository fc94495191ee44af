using System;
using System.Diagnostics;
using System.IO;

namespace Game.Tests
{
    /// <summary>
    /// Starts the game through the host's own start program in a fresh data folder, types the
    /// commands, and returns what it printed.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        /// <summary>
        /// Each run gets its own temporary folder, so saved progress and prefs never carry over
        /// from one test to the next.
        /// </summary>
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "bubble-test-" + Guid.NewGuid().ToString("N"));

        public string Play(params string[] commands) => Play(new string[0], commands);

        public string Play(string[] options, params string[] commands)
        {
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            info.ArgumentList.Add("--data");
            info.ArgumentList.Add(DataDir);
            foreach (var o in options) info.ArgumentList.Add(o);
            using var process = Process.Start(info);
            // Both output streams are read asynchronously before any command is written. Otherwise
            // a child that fills a pipe nobody reads would block and never reach "quit".
            var stderr = process.StandardError.ReadToEndAsync();
            var stdout = process.StandardOutput.ReadToEndAsync();
            foreach (var c in commands) process.StandardInput.WriteLine(c);
            // "quit" always follows the commands, and closing input marks the end. So the game
            // ends even if a test sends nothing.
            process.StandardInput.WriteLine("quit");
            process.StandardInput.Close();
            // The limit is 120000 ms, which is two minutes. A game still running then is killed,
            // so a hung run fails the test instead of stalling it.
            if (!process.WaitForExit(120000)) { process.Kill(); throw new TimeoutException("the game did not end"); }
            // Error output is appended after standard output, so a test's Contains checks see log
            // lines from both.
            return stdout.Result + stderr.Result;
        }

        public string DataFile(string relative) => Path.Combine(DataDir, relative);

        /// <summary>Saved progress up to a level, as the game saves a level's status: every level before it opens too.</summary>
        public void Unlock(int level)
        {
            Directory.CreateDirectory(DataFile("LevelStatus"));
            File.WriteAllText(DataFile($"LevelStatus/LS_{level}.bin"), "{\"m_levelName\": " + level + ", \"m_isUnlocked\": true}");
        }

        public void Dispose()
        {
            // The delete is recursive because the game writes subfolders such as LevelStatus.
            if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
        }
    }
}
