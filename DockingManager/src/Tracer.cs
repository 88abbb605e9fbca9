/*
 * Writes messages to System.Diagnostics.Trace at four levels, each prefixed with the client name
 * given at construction. All four public methods funnel into WriteLine, which holds an instance
 * lock. Calls on one Tracer are therefore written one at a time, so the prefix and message of one
 * call are never split by another call through that Tracer. Output goes to whatever listeners
 * Trace has configured.
 */
using System;
using System.Diagnostics;

namespace DockingManager
{
    public class Tracer
    {
        private readonly string _clientName;
        private readonly object _locker = new Object();

        public Tracer(string clientName)
        {
            _clientName = clientName;
        }

        public void WriteDebugLog(string message)
        {
            WriteLine(TraceLevel.Verbose, message);
        }

        public void WriteInfoLog(string message)
        {
            WriteLine(TraceLevel.Info, message);
        }

        public void WriteWarningLog(string message)
        {
            WriteLine(TraceLevel.Warning, message);
        }

        public void WriteErrorLog(string message)
        {
            WriteLine(TraceLevel.Error, message);
        }

        /// <summary>
        /// Each line has the form "prefix - message". A level with no case, such as TraceLevel.Off,
        /// writes nothing, though the public methods never pass one.
        /// </summary>
        private void WriteLine(TraceLevel level, string message)
        {
            lock (_locker)
            {
                string prefix = GetPrefix();
                switch (level)
                {
                    case TraceLevel.Error:
                        Trace.TraceError("{0} - {1}", prefix, message);
                        break;
                    case TraceLevel.Warning:
                        Trace.TraceWarning("{0} - {1}", prefix, message);
                        break;
                    case TraceLevel.Info:
                        Trace.TraceInformation("{0} - {1}", prefix, message);
                        break;
                    case TraceLevel.Verbose:
                        // Trace.WriteLine carries no level, unlike the Trace* calls above, so
                        // verbose lines reach listeners without a severity.
                        Trace.WriteLine(string.Format("{0} - {1}", prefix, message));
                        break;
                }
            }
        }

        private string GetPrefix()
        {
            return _clientName;
        }
    }
}
