using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace Project_WMBus.Tests
{
    /// <summary>
    /// Tests that use /dev/ttyUSB0 share this collection, so they never run at the same time.
    /// </summary>
    [CollectionDefinition("pty", DisableParallelization = true)]
    public class PtyCollection
    {
    }

    /// <summary>
    /// The stand-in for the receiver module (stubs/WmBusModuleStub) behind a socat pty pair: the
    /// program's end is <see cref="PortName"/> (/dev/ttyUSB0). The test process must run under
    /// stubs/with-pty-shim, as the README's test command does, for SerialPort to open a pty.
    /// <code>
    /// using (var stub = StubModule.Start(intervalSeconds: 1, metersFile: null))
    /// using (var module = new wMBusModule(new[] { stub.PortName })) { module.Connect(); ... }
    /// </code>
    /// </summary>
    public sealed class StubModule : IDisposable
    {
        public const string ProgramPort = "/dev/ttyUSB0";
        private static readonly TimeSpan StartTimeout = TimeSpan.FromSeconds(15);
        private static readonly List<string> writtenFiles = new List<string>();

        private Process socat;
        private Process stub;
        private readonly StringBuilder output = new StringBuilder();
        private readonly ManualResetEvent ready = new ManualResetEvent(false);

        /// <summary>The port the program opens: /dev/ttyUSB0.</summary>
        public string PortName { get { return ProgramPort; } }

        /// <summary>The stand-in's end of the link, a link in the temporary folder.</summary>
        public string ModulePort { get; private set; }

        /// <summary>The meters file the stand-in reads.</summary>
        public string MetersFile { get; private set; }

        /// <summary>What the stand-in printed so far: one line per command handled.</summary>
        public string Output
        {
            get { lock (output) { return output.ToString(); } }
        }

        /// <summary>
        /// Starts socat and the stand-in and returns once the stand-in has opened its end.
        /// metersFile null is the shipped stubs/meters.txt; see <see cref="WriteMetersFile"/>.
        /// </summary>
        public static StubModule Start(double intervalSeconds = 5, string metersFile = null, int listSize = 16, int overflow = 8)
        {
            string preload = Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "";
            if (!preload.Contains("ptyshim"))
            {
                throw new InvalidOperationException("SerialPort cannot open a pty here: run the tests under stubs/with-pty-shim");
            }
            WaitUntil(() => !File.Exists(ProgramPort), ProgramPort + " is in use by another process");
            string folder = Path.GetDirectoryName(new Uri(typeof(StubModule).Assembly.CodeBase).LocalPath);
            StubModule module = new StubModule();
            try
            {
                module.ModulePort = Path.Combine(Path.GetTempPath(), "wmbus-module-" + Process.GetCurrentProcess().Id);
                module.MetersFile = metersFile ?? Path.Combine(folder, "meters.txt");
                module.socat = Run("socat", "pty,link=" + ProgramPort + ",raw,echo=0 pty,link=" + module.ModulePort + ",raw,echo=0", module.Print);
                WaitUntil(() => File.Exists(ProgramPort) && File.Exists(module.ModulePort), "socat made no pty pair:\n" + module.Output);
                module.stub = Run("mono", string.Format(CultureInfo.InvariantCulture,
                    "\"{0}\" --port \"{1}\" --meters \"{2}\" --interval {3} --list-size {4} --overflow {5}",
                    Path.Combine(folder, "WmBusModuleStub.exe"), module.ModulePort, module.MetersFile, intervalSeconds, listSize, overflow), module.Print);
                WaitUntil(() => module.ready.WaitOne(0) || module.stub.HasExited, "the stand-in did not start:\n" + module.Output);
                if (!module.ready.WaitOne(0))
                {
                    // Without a timeout, WaitForExit also waits for the last lines of output.
                    module.stub.WaitForExit();
                    throw new InvalidOperationException("the stand-in did not start:\n" + module.Output);
                }
                return module;
            }
            catch
            {
                module.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Writes a meters file (one meter a line: identifier, quality, data blocks, all in hex
        /// but the quality) to a temporary file and returns its path; the stand-in that reads it
        /// deletes it on Dispose.
        /// </summary>
        public static string WriteMetersFile(params string[] lines)
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            lock (writtenFiles)
            {
                writtenFiles.Add(path);
            }
            return path;
        }

        /// <summary>
        /// Stops the stand-in and socat and returns once /dev/ttyUSB0 is gone.
        /// </summary>
        public void Dispose()
        {
            if (stub != null && !stub.HasExited)
            {
                stub.Kill();
                stub.WaitForExit(5000);
            }
            if (socat != null && !socat.HasExited)
            {
                // On SIGTERM socat removes its links; a forced kill would leave them dangling.
                Process.Start("kill", "-TERM " + socat.Id).WaitForExit(5000);
                if (!socat.WaitForExit(5000))
                {
                    socat.Kill();
                }
            }
            if (!File.Exists(ProgramPort))
            {
                File.Delete(ProgramPort);
            }
            if (ModulePort != null)
            {
                File.Delete(ModulePort);
            }
            lock (writtenFiles)
            {
                if (writtenFiles.Remove(MetersFile))
                {
                    File.Delete(MetersFile);
                }
            }
            WaitUntil(() => !File.Exists(ProgramPort), ProgramPort + " did not go away");
        }

        private void Print(string line)
        {
            lock (output)
            {
                output.AppendLine(line);
            }
            if (line.StartsWith("ready on"))
            {
                ready.Set();
            }
        }

        private static Process Run(string program, string arguments, Action<string> print)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            Process process = new Process();
            process.StartInfo = info;
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) print(e.Data); };
            process.ErrorDataReceived += (sender, e) => { if (e.Data != null) print(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        private static void WaitUntil(Func<bool> condition, string failure)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > StartTimeout)
                {
                    throw new TimeoutException(failure);
                }
                Thread.Sleep(20);
            }
        }

    }
}
