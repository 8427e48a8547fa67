// Stand-in for the MNF networking library (to be completed: declarations only).
using System;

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

    public class LogManager : Singleton<LogManager>
    {
        public void Write(string format, params object[] args) { }
    }

    public class SessionBase
    {
        public virtual int OnAccept() => 0;
        public virtual int OnDisconnect() => 0;
    }

    public class VideoStreamSession : SessionBase { }

    public class TcpHelper : Singleton<TcpHelper>
    {
        public void RequestDBMessage<T>(int id, T message) { }
        public void AddClientSession<T>(int key, T session) where T : SessionBase { }
        public void RemoveClientSession<T>(T session) where T : SessionBase { }
    }

    public class DefaultDispatchHelper<TSession, TDefine, TEnum> where TSession : SessionBase where TEnum : Enum
    {
    }
}
