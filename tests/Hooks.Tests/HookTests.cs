/*
 * Runs the post-commit hook end to end, as Subversion would, against the stubs. Each test instance
 * gets its own temporary folder and a free localhost URL, and runs stubs/start.sh there. Either
 * start.sh keeps the event service running while svn import commits, or, with NO_SERVICE set, it
 * only lays out the installation and the hook is started directly under env -i. The checks read
 * the events the service prints, the hook's exit code and stderr, and the log file under
 * data/logs/svn.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Xunit;

// Each test plays the installation with stubs/start.sh in its own folder, and lets the hook run as
// Subversion runs it: from the repository's hooks/post-commit, with an empty environment.
public class HookTests : IDisposable
{
    /// <summary>
    /// Walks up from the test binaries' folder until it finds one that holds stubs/start.sh.
    /// </summary>
    static readonly string Root = FindRoot(AppContext.BaseDirectory);
    readonly string dir = Directory.CreateTempSubdirectory("hook-test").FullName;
    readonly string url;

    public HookTests()
    {
        // Binding port 0 lets the OS pick a free port, which is released again so the event
        // service can listen on it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        url = $"http://localhost:{((IPEndPoint)listener.LocalEndpoint).Port}/eds";
        listener.Stop();
    }

    string LogFile => Path.Combine(dir, "data", "logs", "svn", "post-commit.log");

    [Fact]
    public void CommitIsSentAsOneEventAndLogged()
    {
        using var service = Start(Path.Combine(Root, "stubs", "start.sh"), [dir, url]);
        // Blocking on the first line holds the commit back until the service has opened its
        // endpoint.
        Assert.StartsWith("Listening on", service.StandardOutput.ReadLine());

        Commit();
        // Killing the service ends its output, so ReadToEnd returns everything it printed.
        service.Kill();
        string events = service.StandardOutput.ReadToEnd();

        // Splitting on the prefix leaves an empty piece before the first event, so one remaining
        // piece means exactly one event.
        Assert.Single(events.Split("Event on channel ").Skip(1));
        Assert.StartsWith("Event on channel svn, DelayTime 10:\n", events);
        Assert.Contains("<RepositoryName>repo</RepositoryName><Author>alice</Author>", events);
        Assert.Contains("<Comment>first line\nsecond line</Comment>", events);
        Assert.Contains("<File>a.txt</File>", events);
        Assert.Contains("<File>dir/b.txt</File>", events);
        Assert.Matches(@"^Repository: repo; Author: alice; Time: [^;]+; Comment: first line\nsecond line\n$", File.ReadAllText(LogFile));
    }

    [Fact]
    public void WithoutEventServiceNothingIsLogged()
    {
        Setup();
        var commit = Commit();

        // svn reports the hook's failure as a warning on its own stdout.
        Assert.Contains("Warning: post-commit hook failed", commit.Out);
        Assert.False(File.Exists(LogFile));
    }

    [Fact]
    public void DirectRunIsRefused()
    {
        Setup();
        var run = RunHook();

        // With no repository path and revision, the hook refuses to run and exits with 1.
        Assert.Equal(1, run.Code);
        Assert.Contains("Don`t run this programm directly!", run.Err);
    }

    [Theory]
    [InlineData("[Other]\nEDSServiceURL=http://localhost/eds\n")]
    [InlineData("[Services]\nEDSServiceURL=\n")]
    public void InvalidConfigurationEndsTheRun(string ini)
    {
        Setup();
        File.WriteAllText(Path.Combine(dir, "install", "LocalVault.ini"), ini);
        // A repository path and revision 1 get the run past the argument check to the
        // configuration file.
        var run = RunHook(Path.Combine(dir, "repo"), "1");

        Assert.NotEqual(0, run.Code);
        Assert.Contains("Invalid configuration file format", run.Err);
        Assert.False(File.Exists(LogFile));
    }

    void Setup()
    {
        var psi = Info(Path.Combine(Root, "stubs", "start.sh"), [dir, url]);
        psi.Environment["NO_SERVICE"] = "1";
        // Finish waits for the process to exit, so start.sh must return here rather than keep a
        // service up.
        Assert.Equal(0, Finish(Process.Start(psi)!).Code);
    }

    // One commit by alice of a.txt and dir/b.txt, with a two-line message.
    (int Code, string Out, string Err) Commit()
    {
        string src = Path.Combine(dir, "src");
        Directory.CreateDirectory(Path.Combine(src, "dir"));
        File.WriteAllText(Path.Combine(src, "a.txt"), "a\n");
        File.WriteAllText(Path.Combine(src, "dir", "b.txt"), "b\n");
        return Finish(Start("svn", ["import", "--non-interactive", "--username", "alice", "-m", "first line\nsecond line",
            src, "file://" + Path.Combine(dir, "repo")]));
    }

    (int Code, string Out, string Err) RunHook(params string[] args) =>
        Finish(Start("env", ["-i", Path.Combine(dir, "repo", "hooks", "post-commit"), .. args]));

    static ProcessStartInfo Info(string file, IEnumerable<string> args) =>
        new(file, args) { RedirectStandardOutput = true, RedirectStandardError = true };

    static Process Start(string file, IEnumerable<string> args) => Process.Start(Info(file, args))!;

    static (int Code, string Out, string Err) Finish(Process process)
    {
        using (process)
        {
            // Stderr is drained asynchronously while stdout is read, so a full pipe cannot stall
            // the child.
            var err = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output, err.Result);
        }
    }

    static string FindRoot(string path) =>
        File.Exists(Path.Combine(path, "stubs", "start.sh")) ? path : FindRoot(Path.GetDirectoryName(path)!);

    /// <summary>
    /// xUnit creates a new instance for each test, so each test's folder is deleted here.
    /// </summary>
    public void Dispose() => Directory.Delete(dir, true);
}
