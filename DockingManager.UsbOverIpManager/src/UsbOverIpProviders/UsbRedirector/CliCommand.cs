/*
 * Starts an external tool with a hidden window and redirected standard output, waits up to a
 * timeout, and records a CommandResult and the output text. Run returns the instance so callers
 * can chain Run().Result. Dispose kills a process that is still running and releases it.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace DockingManager.UsbOverIpManager.UsbOverIpProviders.UsbRedirector
{
    /// <summary>
    /// Runs the USB Redirector command line tool once and keeps its result and output.
    /// </summary>
    internal class CliCommand : IDisposable
    {
        private readonly string _pathToCli;
        private readonly string _arguments;
        private readonly int _timeout;
        private readonly Tracer _managerTracer;
        private Process _process;

        public CommandResult Result { get; private set; }

        public string Output { get; private set; }

        /// <param name="timeout">Milliseconds to wait for the tool; 0 waits until it exits.</param>
        public CliCommand(string pathToCli, string arguments, int timeout, Tracer managerTracer)
        {
            _pathToCli = pathToCli;
            _arguments = arguments;
            _timeout = timeout;
            _managerTracer = managerTracer;
            Output = string.Empty;
        }

        public CliCommand Run()
        {
            // A Run while the earlier process is still alive, for example after a timeout, does
            // not start another; it only reports AlreadyStarted.
            if (_process != null && !_process.HasExited)
            {
                Result = CommandResult.AlreadyStarted;
                return this;
            }
            if (!File.Exists(_pathToCli))
            {
                Result = CommandResult.InvalidPathToCLi;
                return this;
            }

            _managerTracer.WriteDebugLog($"CliCommand: {_pathToCli} {_arguments}");
            // Releases the earlier, already exited process before replacing it.
            _process?.Dispose();
            _process = Process.Start(new ProcessStartInfo(_pathToCli, _arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            });
            // Output is read asynchronously before the wait, so a tool that fills the pipe buffer
            // cannot stall WaitForExit until the timeout.
            var output = _process.StandardOutput.ReadToEndAsync();
            // A timeout of 0 or less becomes -1, an unbounded wait. On timeout, Output keeps its
            // earlier value.
            if (!_process.WaitForExit(_timeout > 0 ? _timeout : -1))
            {
                Result = CommandResult.TimedOut;
                return this;
            }
            // Reading Result blocks until the output pipe closes.
            Output = output.Result;
            Result = CommandResult.Success;
            return this;
        }

        public void Dispose()
        {
            if (_process == null)
            {
                return;
            }
            if (!_process.HasExited)
            {
                _process.Kill();
            }
            _process.Dispose();
            _process = null;
        }
    }
}
