using System;
using System.IO;
using System.Text;

namespace AemCompanionCommon
{
    /// <summary>
    /// Text written to the console or a trace listener.
    /// </summary>
    public class ConsoleWriterEventArgs : EventArgs
    {
        public ConsoleWriterEventArgs(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    /// <summary>
    /// A console writer that hands each write on as an event.
    /// </summary>
    public class ConsoleWriter : TextWriter
    {
        public event EventHandler<ConsoleWriterEventArgs> WriteEvent;
        public event EventHandler<ConsoleWriterEventArgs> WriteLineEvent;

        public override Encoding Encoding
        {
            get { return Encoding.UTF8; }
        }

        public override void Write(char value)
        {
            Write(value.ToString());
        }

        public override void Write(string value)
        {
            WriteEvent?.Invoke(this, new ConsoleWriterEventArgs(value));
        }

        public override void WriteLine(string value)
        {
            WriteLineEvent?.Invoke(this, new ConsoleWriterEventArgs(value));
        }
    }

    /// <summary>
    /// A trace listener that hands each write on as an event.
    /// </summary>
    public class CompanionTraceListener : System.Diagnostics.TraceListener
    {
        public event EventHandler<ConsoleWriterEventArgs> WriteEvent;
        public event EventHandler<ConsoleWriterEventArgs> WriteLineEvent;

        public override void Write(string message)
        {
            WriteEvent?.Invoke(this, new ConsoleWriterEventArgs(message));
        }

        public override void WriteLine(string message)
        {
            WriteLineEvent?.Invoke(this, new ConsoleWriterEventArgs(message));
        }
    }
}
