// Stand-in for the MNF networking library: singletons, the log and the sessions.
using System;
using System.Net.Sockets;

namespace MNF
{
    public enum ENUM_LOG_TYPE { LOG_TYPE_SYSTEM, LOG_TYPE_NORMAL, LOG_TYPE_WARNING, LOG_TYPE_ERROR, LOG_TYPE_EXCEPTION }

    public class Singleton<T> where T : class, new()
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => new T());
        public static T Instance => instance.Value;
    }

    public abstract class ILogWriter
    {
        public abstract bool OnInit();
        public abstract void OnRelease();
        public abstract bool OnWrite(ENUM_LOG_TYPE logType, string logString);
    }

    /// <summary>Hands each line to the writer it was given, one line at a time whatever the thread.</summary>
    public class LogManager : Singleton<LogManager>
    {
        private ILogWriter writer;

        /// <summary>Host side: the writer for the lines from now on (the previous one is released).</summary>
        public bool SetLogWriter(ILogWriter logWriter)
        {
            lock (this)
            {
                writer?.OnRelease();
                writer = logWriter;
                return writer.OnInit();
            }
        }

        /// <summary>Formats only when args are given: a single string is written as it is, braces and all.</summary>
        public void Write(string format, params object[] args)
        {
            string line = args.Length == 0 ? format : string.Format(format, args);
            lock (this) writer?.OnWrite(ENUM_LOG_TYPE.LOG_TYPE_NORMAL, line);
        }
    }

    /// <summary>One connected client; TcpHelper calls OnAccept when it connects and OnDisconnect when it goes.</summary>
    public class SessionBase
    {
        internal TcpClient client;
        internal string peer;

        public virtual int OnAccept() => 0;
        public virtual int OnDisconnect() => 0;

        /// <summary>The client's address and port.</summary>
        public override string ToString() => peer ?? base.ToString();
    }

    public class VideoStreamSession : SessionBase { }
}
