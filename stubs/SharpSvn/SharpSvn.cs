// Stand-in for the SharpSvn library, with only the members the hook calls. The NuGet SharpSvn is
// a Windows-native binding that aborts under Mono, so this one hands the look-ups on to
// Subversion's own svnlook command.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SharpSvn
{
    public enum SvnHookType
    {
        PostCommit
    }

    public class SvnLookOrigin
    {
        public SvnLookOrigin(string repositoryPath, long revision)
        {
            RepositoryPath = repositoryPath;
            Revision = revision;
        }

        public string RepositoryPath { get; private set; }
        public long Revision { get; private set; }
    }

    public class SvnHookArguments
    {
        public SvnLookOrigin LookOrigin { get; private set; }

        public string RepositoryPath
        {
            get { return LookOrigin.RepositoryPath; }
        }

        /// <summary>
        /// Subversion passes a post-commit hook REPOS-PATH and REV, and TXN-NAME since 1.8;
        /// anything else is not a post-commit invocation.
        /// </summary>
        public static bool ParseHookArguments(string[] args, SvnHookType type, bool useConsole, out SvnHookArguments data)
        {
            long revision;
            data = null;

            if (args.Length < 2 || args.Length > 3
                || !long.TryParse(args[1], NumberStyles.None, CultureInfo.InvariantCulture, out revision))
            {
                return false;
            }

            data = new SvnHookArguments();
            data.LookOrigin = new SvnLookOrigin(args[0], revision);
            return true;
        }
    }

    public class SvnChangeItem
    {
        public string Path { get; set; }
    }

    public class SvnChangeInfoEventArgs
    {
        public string Author { get; set; }
        public DateTime Time { get; set; }
        public string LogMessage { get; set; }
        public List<SvnChangeItem> ChangedPaths { get; set; }
    }

    public class SvnClientContext : IDisposable
    {
        public void LoadConfiguration(string path, bool ensurePath)
        {
            if (ensurePath)
            {
                Directory.CreateDirectory(path);
            }
        }

        public void Dispose()
        { }
    }

    public class SvnLookClient : SvnClientContext
    {
        public bool GetChangeInfo(SvnLookOrigin origin, out SvnChangeInfoEventArgs e)
        {
            // svnlook info prints the author, the date, the log size and then the log message.
            string[] info = SvnLook("info", origin).Split(new[] { '\n' }, 4);
            string[] changed = SvnLook("changed", origin).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

            e = new SvnChangeInfoEventArgs();
            e.Author = info[0];
            // "2026-12-14 06:51:09 +0000 (Mon, 14 Dec 2026)"
            e.Time = DateTimeOffset.ParseExact(info[1].Substring(0, 25), "yyyy-MM-dd HH:mm:ss zzz", CultureInfo.InvariantCulture).UtcDateTime;
            e.LogMessage = info[3].EndsWith("\n") ? info[3].Substring(0, info[3].Length - 1) : info[3];
            // Each changed path follows a 4-column status.
            e.ChangedPaths = changed.Select(line => new SvnChangeItem { Path = line.Substring(4) }).ToList();
            return true;
        }

        private static string SvnLook(string command, SvnLookOrigin origin)
        {
            ProcessStartInfo start = new ProcessStartInfo("svnlook");
            start.Arguments = command + " -r " + origin.Revision + " \"" + origin.RepositoryPath + "\"";
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.StandardOutputEncoding = Encoding.UTF8;
            // Hooks run with an empty environment; a UTF-8 locale keeps non-ASCII text unescaped.
            start.EnvironmentVariables["LC_ALL"] = "C.UTF-8";

            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException("svnlook " + command + " failed with exit code " + process.ExitCode);
                }

                return output;
            }
        }
    }
}
