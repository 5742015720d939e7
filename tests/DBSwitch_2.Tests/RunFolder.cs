using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace DBSwitch_2.Tests
{
    /// <summary>
    /// A run folder holding the three input files, made the current directory as the program
    /// expects, and the share folders /host/... that a test makes; all removed on Dispose. The
    /// mail sink's maildir is emptied for each run.
    /// </summary>
    sealed class RunFolder : IDisposable
    {
        public const string Old = "dbsw-old", New = "dbsw-new", OC = "OC1";
        const string Maildir = "/var/mail/duplex/new";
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
            foreach (string mail in Directory.GetFiles(Maildir))
                File.Delete(mail);
        }

        /// <summary>Runs DBSwitch_2.exe in this folder, as its users start it.</summary>
        public void Start()
        {
            var start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBSwitch_2.exe")) { WorkingDirectory = Dir, UseShellExecute = false };
            using (Process program = Process.Start(start))
                program.WaitForExit();
        }

        public static string Mails()
        {
            return string.Join("\n", Directory.GetFiles(Maildir).Select(File.ReadAllText));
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

        /// <summary>The stand-in tools' calls, once standin-calls.log holds count of them (the
        /// program does not always wait for its tools).</summary>
        public string[] Calls(int count)
        {
            string log = Path.Combine(Dir, "standin-calls.log");
            for (int i = 0; i < 100 && (!File.Exists(log) || File.ReadAllLines(log).Length < count); i++)
                Thread.Sleep(100);
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        /// <summary>Asserts one call a fragment, in order, each call holding its fragment.</summary>
        public void AssertCalls(params string[] fragments)
        {
            string[] calls = Calls(fragments.Length);
            Assert.Equal(fragments.Length, calls.Length);
            for (int i = 0; i < fragments.Length; i++)
                Assert.Contains(fragments[i], calls[i]);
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
