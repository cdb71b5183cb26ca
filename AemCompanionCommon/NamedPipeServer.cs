/*
 * Serves a named pipe from a fixed pool of listener threads. Each thread loops: it opens one
 * server instance, waits for a client, reads one UTF-8 request line, raises OnRequestEvent and
 * writes back any Response a handler set. Waiting instances sit in a list shared under a lock, so
 * Dispose can close them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using log4net;

namespace AemCompanionCommon
{
    /// <summary>
    /// One request received on the pipe, and the answer to write back.
    /// </summary>
    public class PipeMsgEventArgs : EventArgs
    {
        public PipeMsgEventArgs(string request)
        {
            Request = request;
        }

        public string Request { get; private set; }

        /// <summary>
        /// Written back to the client when set.
        /// </summary>
        public string Response { get; set; }
    }

    /// <summary>
    /// Listens on a named pipe: each connection sends one request line and may get an answer.
    /// </summary>
    public class NamedPipeServer : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string mName;
        private readonly PipeTransmissionMode mMode;
        private readonly List<NamedPipeServerStream> mStreams = new List<NamedPipeServerStream>();
        private volatile bool mRunning;

        public event EventHandler<PipeMsgEventArgs> OnRequestEvent;

        public NamedPipeServer(string name, PipeTransmissionMode mode)
        {
            mName = name;
            mMode = mode;
        }

        /// <summary>
        /// Starts listening with the given number of server instances, each on its own thread.
        /// </summary>
        public void Start(int instances)
        {
            mRunning = true;
            for (int i = 0; i < instances; i++)
            {
                // Each thread's name is set when the thread is built, from pipe 0 to pipe
                // instances-1. The pipe allows the same number of instances, so Start(3) can serve
                // three clients at once.
                new Thread(() => Listen(instances)) { IsBackground = true, Name = "pipe " + i }.Start();
            }
        }

        private void Listen(int instances)
        {
            while (mRunning)
            {
                try
                {
                    using (var server = new NamedPipeServerStream(mName, PipeDirection.InOut, instances, mMode))
                    {
                        lock (mStreams)
                        {
                            // Registered before the blocking wait so that Dispose can close it,
                            // which makes WaitForConnection throw and frees the thread.
                            mStreams.Add(server);
                        }
                        server.WaitForConnection();
                        Serve(server);
                        lock (mStreams)
                        {
                            mStreams.Remove(server);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // After Dispose this error is expected and the loop ends quietly. Otherwise it
                    // is logged, and the 100 ms pause keeps repeated failures from spinning.
                    if (mRunning)
                    {
                        log.Error("Error while serving a pipe request", ex);
                        Thread.Sleep(100);
                    }
                }
            }
        }

        private void Serve(NamedPipeServerStream server)
        {
            // Only the first line is read; null means the client sent nothing. The reader and
            // writer are not disposed, which leaves the stream to the using block in Listen.
            string request = new StreamReader(server, Encoding.UTF8).ReadLine();
            if (request == null)
            {
                return;
            }
            var args = new PipeMsgEventArgs(request);
            OnRequestEvent?.Invoke(this, args);
            if (args.Response != null)
            {
                // Written with no byte order mark and no newline; ProcessExecutor.WriteToPipe
                // reads until the server closes the pipe.
                var writer = new StreamWriter(server, new UTF8Encoding(false));
                writer.Write(args.Response);
                writer.Flush();
            }
        }

        /// <summary>
        /// Stops listening.
        /// </summary>
        public void Dispose()
        {
            // Cleared first so the loops stop and errors from the closed instances are not logged.
            mRunning = false;
            lock (mStreams)
            {
                foreach (NamedPipeServerStream server in mStreams)
                {
                    server.Dispose();
                }
                mStreams.Clear();
            }
        }
    }
}
