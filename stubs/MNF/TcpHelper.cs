// Stand-in for the MNF networking library: TCP listeners, client sessions and the DB job queue.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MNF
{
    /// <summary>
    /// Accepts TCP clients, one session per client, and hands their packets to a dispatcher on the client's
    /// thread; keeps sessions by key; runs queued DB jobs one after another on a worker thread.
    /// A packet is the body's length and the message id (little-endian ints), then the body: UTF-8 JSON.
    /// </summary>
    public class TcpHelper : Singleton<TcpHelper>
    {
        private readonly List<TcpListener> listeners = new List<TcpListener>();
        private readonly List<SessionBase> connected = new List<SessionBase>();
        private readonly List<Thread> threads = new List<Thread>();
        private readonly ConcurrentDictionary<Type, ConcurrentDictionary<int, SessionBase>> sessions = new ConcurrentDictionary<Type, ConcurrentDictionary<int, SessionBase>>();
        private readonly ConcurrentDictionary<int, Action<object>> dbHandlers = new ConcurrentDictionary<int, Action<object>>();
        private BlockingCollection<(int id, object message)> dbJobs;
        private Thread dbWorker;

        /// <summary>Host side: accepts clients on address:port, each as a new TSession whose packets go to one TDispatcher.</summary>
        public bool StartAccept<TSession, TDispatcher>(string address, int port) where TSession : SessionBase, new() where TDispatcher : DispatchHelper, new()
        {
            var listener = new TcpListener(IPAddress.Parse(address), port);
            try
            {
                listener.Start();
            }
            catch (SocketException e)
            {
                LogManager.Instance.Write("StartAccept {0}:{1} failed : {2}", address, port, e.Message);
                return false;
            }
            var dispatcher = new TDispatcher();
            lock (listeners)
            {
                listeners.Add(listener);
                Spawn(() => Accept<TSession>(listener, dispatcher));
            }
            LogManager.Instance.Write("StartAccept : {0}:{1} {2}", address, port, typeof(TSession));
            return true;
        }

        public void AddClientSession<T>(int key, T session) where T : SessionBase => SessionsOf<T>()[key] = session;

        public void RemoveClientSession<T>(T session) where T : SessionBase
        {
            foreach (var pair in SessionsOf<T>().Where(pair => pair.Value == session)) SessionsOf<T>().TryRemove(pair);
        }

        /// <summary>Host side: the sessions of that type added and not yet removed.</summary>
        public List<T> GetClientSessions<T>() where T : SessionBase => SessionsOf<T>().Values.Cast<T>().ToList();

        /// <summary>Host side: the DB jobs with that id go to this handler.</summary>
        public void RegisterDBHandler<T>(int id, Action<T> handler) => dbHandlers[id] = message => handler((T)message);

        public void RequestDBMessage<T>(int id, T message)
        {
            lock (dbHandlers)
            {
                if (dbJobs == null)
                {
                    var jobs = dbJobs = new BlockingCollection<(int, object)>();
                    dbWorker = new Thread(() => RunDBJobs(jobs)) { IsBackground = true };
                    dbWorker.Start();
                }
                dbJobs.Add((id, message));
            }
        }

        /// <summary>
        /// Host side: stops accepting, disconnects every client (each gets OnDisconnect), finishes the queued
        /// DB jobs and forgets the DB handlers.
        /// </summary>
        public void Stop()
        {
            Thread[] running;
            lock (listeners)
            {
                listeners.ForEach(listener => listener.Stop());
                listeners.Clear();
                connected.ForEach(session => session.client.Close());
                running = threads.ToArray();
                threads.Clear();
            }
            foreach (var thread in running) thread.Join();
            lock (dbHandlers)
            {
                dbJobs?.CompleteAdding();
                dbJobs = null;
            }
            dbWorker?.Join();
            dbWorker = null;
            dbHandlers.Clear();
        }

        private ConcurrentDictionary<int, SessionBase> SessionsOf<T>() => sessions.GetOrAdd(typeof(T), type => new ConcurrentDictionary<int, SessionBase>());

        private void Spawn(ThreadStart run)
        {
            var thread = new Thread(run) { IsBackground = true };
            threads.Add(thread);
            thread.Start();
        }

        private void Accept<TSession>(TcpListener listener, DispatchHelper dispatcher) where TSession : SessionBase, new()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    return;
                }
                var session = new TSession { client = client, peer = client.Client.RemoteEndPoint.ToString() };
                lock (listeners)
                {
                    if (!listeners.Contains(listener))
                    {
                        client.Close();
                        return;
                    }
                    connected.Add(session);
                    Spawn(() => Read(session, dispatcher));
                }
            }
        }

        private void Read(SessionBase session, DispatchHelper dispatcher)
        {
            session.OnAccept();
            try
            {
                var reader = new BinaryReader(session.client.GetStream());
                while (true)
                {
                    int length = reader.ReadInt32();
                    int id = reader.ReadInt32();
                    dispatcher.Dispatch(session, id, Encoding.UTF8.GetString(reader.ReadBytes(length)));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                LogManager.Instance.Write("{0} : {1}", session, e.Message);
            }
            session.client.Close();
            lock (listeners) connected.Remove(session);
            session.OnDisconnect();
        }

        private void RunDBJobs(BlockingCollection<(int id, object message)> jobs)
        {
            foreach (var (id, message) in jobs.GetConsumingEnumerable())
            {
                try
                {
                    if (dbHandlers.TryGetValue(id, out var handler)) handler(message);
                    else LogManager.Instance.Write("no DB handler for message id {0}", id);
                }
                catch (Exception e)
                {
                    LogManager.Instance.Write("DB message {0} failed : {1}", id, e.Message);
                }
            }
        }
    }
}
