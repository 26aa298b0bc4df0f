/*
 * Turns a port's raw bytes into text lines and hands answer lines to the queries waiting for them.
 * Open subscribes to the port and connects; Close unsubscribes, disposes the port and fails every
 * waiter. Query registers a waiter before writing its command, and the receive handler completes
 * the oldest waiter of that name. The pending list is shared with the port's receive thread, so
 * each access to it takes its lock.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CMIOManager.Connections;

namespace CMIOManager
{
    /// <summary>
    /// The command line link to one motor. CMLReceived raises whatever arrives; answers of the
    /// form NAME.1=VALUE also complete the query waiting for that name.
    /// </summary>
    public class CMLChannel
    {
        public const int QueryTimeout = 1000;

        public event EventHandler<CMLReceivedEventArgs> CMLReceived;

        /// <summary>
        /// Every answer line, as its name and value.
        /// </summary>
        internal event Action<string, string> AnswerReceived;

        /// <summary>
        /// The open port's events, such as its name leaving the system's list.
        /// </summary>
        internal event EventHandler<PortEventArgs> PortEvent;

        /// <summary>
        /// Group 1 is the name, capitals then optional digits, and group 2 is the text after ".1=";
        /// "K11.1=5" gives "K11" and "5", while a ".2=" line does not match.
        /// </summary>
        private static readonly Regex answerPattern = new Regex(@"^([A-Z]+\d*)\.1=(.*)$");

        private ICMLPort port;
        private readonly StringBuilder line = new StringBuilder();
        /// <summary>
        /// A list, so two queries for one name can wait at once; they are answered oldest first.
        /// </summary>
        private readonly List<KeyValuePair<string, TaskCompletionSource<string>>> pending = new List<KeyValuePair<string, TaskCompletionSource<string>>>();

        internal bool IsOpen
        {
            get { return port != null && port.CMLIsOpen(); }
        }

        internal void Open(ICMLPort newPort, ConnectionInformation ci)
        {
            Close();
            port = newPort;
            port.CMLReceived += Port_CMLReceived;
            port.PortEvent += Port_PortEvent;
            try
            {
                port.CMLConnect(ci);
            }
            catch
            {
                // A failed connect disposes the new port before the exception goes on.
                Close();
                throw;
            }
        }

        internal void Close()
        {
            if (port == null) return;

            port.CMLReceived -= Port_CMLReceived;
            port.PortEvent -= Port_PortEvent;
            port.Dispose();
            port = null;
            // Dropping the partial line keeps old text off the next port's first line.
            line.Clear();

            lock (pending)
            {
                foreach (var waiting in pending) waiting.Value.TrySetException(new TimeoutException("The port was closed"));
                pending.Clear();
            }
        }

        public void WriteCML(string cml)
        {
            port?.CMLWrite(cml);
        }

        /// <summary>
        /// Sends command and returns the value of the next answer named name; throws
        /// TimeoutException when none comes within QueryTimeout, or at once when no port is open.
        /// </summary>
        internal async Task<string> Query(string name, string command)
        {
            if (!IsOpen) throw new TimeoutException("No motor is connected");

            // Asynchronous continuations keep the caller's code from running on the receive thread
            // while that thread holds the lock.
            var answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            var waiting = new KeyValuePair<string, TaskCompletionSource<string>>(name, answer);
            // The waiter is registered before the command is written, so an answer that comes back
            // at once still finds it.
            lock (pending) pending.Add(waiting);

            WriteCML(command);

            if (await Task.WhenAny(answer.Task, Task.Delay(QueryTimeout)).ConfigureAwait(false) != answer.Task)
            {
                lock (pending) pending.Remove(waiting);
                throw new TimeoutException("No answer to " + command.Trim());
            }
            return await answer.Task.ConfigureAwait(false);
        }

        private void Port_PortEvent(object sender, PortEventArgs e)
        {
            PortEvent?.Invoke(this, e);
        }

        private void Port_CMLReceived(object sender, CMLReceivedEventArgs e)
        {
            CMLReceived?.Invoke(this, e);

            foreach (char c in Encoding.ASCII.GetString(e.Data, 0, e.Count))
            {
                // CR or LF ends a line, and empty lines are skipped, so a CR LF pair yields one
                // line.
                if (c != '\r' && c != '\n')
                {
                    line.Append(c);
                }
                else if (line.Length > 0)
                {
                    Answer(line.ToString().Trim());
                    line.Clear();
                }
            }
        }

        private void Answer(string text)
        {
            var match = answerPattern.Match(text);
            if (!match.Success) return;

            string name = match.Groups[1].Value;
            string value = match.Groups[2].Value;
            lock (pending)
            {
                int index = pending.FindIndex(p => p.Key == name);
                if (index >= 0)
                {
                    pending[index].Value.TrySetResult(value);
                    pending.RemoveAt(index);
                }
            }
            // Raised for every matching line, whether awaited or not, and outside the lock.
            AnswerReceived?.Invoke(name, value);
        }
    }
}
