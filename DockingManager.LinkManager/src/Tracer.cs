namespace DockingManager.LinkManager
{
    using System.Diagnostics;

    /// <summary>
    /// The tracer.
    /// </summary>
    public class Tracer
    {
        /// <summary>
        /// The _client name.
        /// </summary>
        private readonly string _clientName;

        /// <summary>
        /// The _locker.
        /// </summary>
        private readonly object _locker = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="Tracer"/> class.
        /// </summary>
        /// <param name="clientName">
        /// The client name.
        /// </param>
        public Tracer(string clientName)
        {
            // Not checked for null; it is used only as the prefix of each traced line.
            this._clientName = clientName;
        }

        /// <summary>
        /// The write debug log.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        public void WriteDebugLog(string message)
        {
            this.WriteLine(TraceLevel.Verbose, message);
        }

        /// <summary>
        /// The write info log.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        public void WriteInfoLog(string message)
        {
            this.WriteLine(TraceLevel.Info, message);
        }

        /// <summary>
        /// The write warning log.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        public void WriteWarningLog(string message)
        {
            this.WriteLine(TraceLevel.Warning, message);
        }

        /// <summary>
        /// The write error log.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        public void WriteErrorLog(string message)
        {
            this.WriteLine(TraceLevel.Error, message);
        }

        /// <summary>
        /// The write line.
        /// </summary>
        /// <param name="level">
        /// The level.
        /// </param>
        /// <param name="message">
        /// The message.
        /// </param>
        private void WriteLine(TraceLevel level, string message)
        {
            // The lock belongs to this instance, so writes are serialized per Tracer, not across
            // separate Tracer instances.
            lock (this._locker)
            {
                // With client name "Dock" and message "started", every branch writes "Dock -
                // started".
                var formattedMessagePrefix = this.GetPrefix();
                // TraceLevel.Off has no case and would be dropped; the public methods only pass
                // the four handled levels.
                switch (level)
                {
                    case TraceLevel.Error:
                        Trace.TraceError("{0} - {1}", formattedMessagePrefix, message);
                        break;

                    case TraceLevel.Warning:
                        Trace.TraceWarning("{0} - {1}", formattedMessagePrefix, message);
                        break;

                    case TraceLevel.Info:
                        Trace.TraceInformation("{0} - {1}", formattedMessagePrefix, message);
                        break;

                    case TraceLevel.Verbose:
                        // Verbose goes through Trace.WriteLine rather than a TraceEvent call, so
                        // it carries no event type and a listener's event filter does not apply to
                        // it.
                        Trace.WriteLine(string.Format("{0} - {1}", formattedMessagePrefix, message));
                        break;
                }
            }
        }

        /// <summary>
        /// The get prefix.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private string GetPrefix()
        {
            return this._clientName;
        }
    }
}
