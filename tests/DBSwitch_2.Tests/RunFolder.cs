using System;
using System.Collections.Generic;
using System.IO;

namespace DBSwitch_2.Tests
{
    /// <summary>
    /// A run folder holding the three input files, made the current directory as the program
    /// expects, and the share folders /host/... that a test makes; all removed on Dispose.
    /// </summary>
    sealed class RunFolder : IDisposable
    {
        public const string Old = "dbsw-old", New = "dbsw-new", OC = "OC1";
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "dbsw-run-" + Guid.NewGuid().ToString("N"));
        readonly string previous = Environment.CurrentDirectory;
        readonly HashSet<string> shares = new HashSet<string>();

        public RunFolder()
        {
            foreach (string sub in new[] { "Logs", "LogsServer", "Input/Individualisierung", "Input/KR_BACK" })
                Directory.CreateDirectory(Path.Combine(Dir, sub));
            File.WriteAllText(Path.Combine(Dir, "AltesSchema.txt"), Old + "\n");
            File.WriteAllText(Path.Combine(Dir, "NeuesSchema.txt"), New + "\n");
            File.WriteAllText(Path.Combine(Dir, "OrtsCode.txt"), OC + "\n");
            Environment.CurrentDirectory = Dir;
        }

        /// <summary>Writes a file on a host's share, e.g. Share("h", "c$/x.txt", "...").</summary>
        public void Share(string host, string path, string content)
        {
            string file = Path.Combine("/" + host, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
            shares.Add("/" + host);
        }

        public string Log(string name)
        {
            return File.ReadAllText(Path.Combine(Dir, "Logs", name));
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previous;
            Directory.Delete(Dir, true);
            foreach (string share in shares)
                Directory.Delete(share, true);
        }
    }
}
