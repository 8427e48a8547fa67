// Stands in for the FileTransferServer local-network file transfer library (status over UDP, files over TCP).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Enabled, it answers status requests (UDP) and serves the files of Application.persistentDataPath (TCP), both on
/// listenPort; other servers are asked at remotePort. The sockets are worked on pool threads; what
/// the scripts read (server list, current file, progress) changes only on the main loop.
/// </summary>
public class FileTransferServer : MonoBehaviour
{
    /// <summary>The port this server listens on.</summary>
    public int listenPort = 47111;

    /// <summary>The port other servers are asked at.</summary>
    public int remotePort = 47111;

    private const string Ask = "FTS?";
    private static readonly byte[] Answer = Encoding.ASCII.GetBytes("FTS!");
    private readonly string id = Guid.NewGuid().ToString("N");
    private CancellationTokenSource running = new CancellationTokenSource();
    private UdpClient statusSocket, asking;
    private TcpListener fileListener;
    private readonly ConcurrentQueue<string> answers = new ConcurrentQueue<string>();
    private readonly List<string> servers = new List<string>();
    private CancellationTokenSource download, askingStop;
    private volatile Transfer current;
    private Transfer shown;
    private int shownFrame;
    private string currentFile = "";
    private float progress = -1;

    private void OnEnable()
    {
        CancellationToken stop = running.Token;
        string folder = Application.persistentDataPath;
        fileListener = new TcpListener(IPAddress.Any, listenPort);
        fileListener.Start();
        statusSocket = new UdpClient(new IPEndPoint(IPAddress.Any, listenPort));
        Background(() => AnswerStatus(statusSocket, stop), stop);
        Background(() => AcceptFileRequests(fileListener, folder, stop), stop);
    }

    private void OnDisable() => Stop();

    private void OnDestroy() => Stop();

    private void Stop()
    {
        running.Cancel();
        running = new CancellationTokenSource();
        fileListener?.Stop();
        statusSocket?.Dispose();
        asking?.Dispose();
        fileListener = null;
        statusSocket = asking = null;
        servers.Clear();
        Idle();
    }

    /// <summary>Asks that address (one server or a broadcast) which servers are there; answers fill GetServerList().</summary>
    public void CheckServerStatus(string ip)
    {
        servers.Clear();
        // The replaced socket's listening ends quietly: it is cancelled before the socket goes.
        askingStop?.Cancel();
        asking?.Dispose();
        askingStop = CancellationTokenSource.CreateLinkedTokenSource(running.Token);
        CancellationToken stop = askingStop.Token;
        UdpClient socket = asking = new UdpClient(0) { EnableBroadcast = true };
        socket.Send(Encoding.ASCII.GetBytes(Ask + id), new IPEndPoint(IPAddress.Parse(ip), remotePort));
        Background(async () =>
        {
            while (true)
            {
                UdpReceiveResult result = await socket.ReceiveAsync(stop);
                if (result.Buffer.AsSpan().SequenceEqual(Answer)) answers.Enqueue(result.RemoteEndPoint.ToString());
            }
        }, stop);
    }

    public List<string> GetServerList() => servers;

    /// <summary>
    /// Downloads the file from that server of the list into the folder (a full path when fullPath,
    /// else under Application.persistentDataPath), Application.persistentDataPath when it is empty.
    /// </summary>
    public void RequestFile(int serverIndex, string fileName, string folder, bool fullPath)
    {
        IPEndPoint server = IPEndPoint.Parse(servers[serverIndex]);
        string path = Path.Combine(string.IsNullOrEmpty(folder) ? Application.persistentDataPath
            : fullPath ? folder : Path.Combine(Application.persistentDataPath, folder), fileName);
        download?.Cancel();
        download = CancellationTokenSource.CreateLinkedTokenSource(running.Token);
        CancellationToken stop = download.Token;
        var transfer = new Transfer(fileName);
        Show(current = transfer);
        Background(() => Download(server, transfer, path, stop), stop);
    }

    public string GetCurrentFile() => currentFile;

    /// <summary>The share (0 to 1) of the current transfer; -1 while idle; 1 after one completed until the next.</summary>
    public float GetCurrentPartialProgress() => progress;

    public void AbortDownloadInProgress()
    {
        if (download == null) return;
        download.Cancel();
        Idle();
    }

    private void Idle()
    {
        download = null;
        current = shown = null;
        currentFile = "";
        progress = -1;
    }

    private void Update()
    {
        while (answers.TryDequeue(out string server))
        {
            if (!servers.Contains(server)) servers.Add(server);
        }
        Transfer transfer = current;
        if (transfer == null) return;
        if (transfer != shown)
        {
            Show(transfer);
            return;
        }
        progress = transfer.Share();
        // A transfer ends no earlier than two frames after it was shown, so its name is read in a whole frame.
        if ((progress >= 0 && progress < 1) || Time.frameCount < shownFrame + 2) return;
        currentFile = "";
        Interlocked.CompareExchange(ref current, null, transfer);
    }

    private void Show(Transfer transfer)
    {
        shown = transfer;
        shownFrame = Time.frameCount;
        currentFile = transfer.Name;
        progress = 0;
    }

    private async Task AnswerStatus(UdpClient socket, CancellationToken stop)
    {
        while (true)
        {
            UdpReceiveResult request = await socket.ReceiveAsync(stop);
            string text = Encoding.ASCII.GetString(request.Buffer);
            if (text.StartsWith(Ask) && text != Ask + id) await socket.SendAsync(Answer, request.RemoteEndPoint, stop);
        }
    }

    private async Task AcceptFileRequests(TcpListener listener, string folder, CancellationToken stop)
    {
        while (true)
        {
            TcpClient client = await listener.AcceptTcpClientAsync(stop);
            Background(() => Serve(client, folder, stop), stop);
        }
    }

    /// <summary>Request: the name's length (2 bytes) and UTF-8 name; reply: the size (8 bytes, -1 when missing) and the bytes; then one byte back once all arrived.</summary>
    private async Task Serve(TcpClient client, string folder, CancellationToken stop)
    {
        using (client)
        {
            NetworkStream net = client.GetStream();
            byte[] head = new byte[2];
            await net.ReadExactlyAsync(head, stop);
            byte[] name = new byte[BitConverter.ToUInt16(head)];
            await net.ReadExactlyAsync(name, stop);
            string path = Path.Combine(folder, Path.GetFileName(Encoding.UTF8.GetString(name)));
            if (!File.Exists(path))
            {
                await net.WriteAsync(BitConverter.GetBytes(-1L), stop);
                return;
            }
            using FileStream file = File.OpenRead(path);
            var transfer = current = new Transfer(Path.GetFileName(path));
            await transfer.Run(async () =>
            {
                await net.WriteAsync(BitConverter.GetBytes(file.Length), stop);
                await transfer.Copy(file, net, file.Length, stop);
                await net.ReadExactlyAsync(new byte[1], stop);
            });
        }
    }

    private static async Task Download(IPEndPoint server, Transfer transfer, string path, CancellationToken stop)
    {
        using var client = new TcpClient();
        await transfer.Run(async () =>
        {
            await client.ConnectAsync(server, stop);
            NetworkStream net = client.GetStream();
            byte[] name = Encoding.UTF8.GetBytes(transfer.Name);
            await net.WriteAsync(BitConverter.GetBytes((ushort)name.Length), stop);
            await net.WriteAsync(name, stop);
            byte[] size = new byte[8];
            await net.ReadExactlyAsync(size, stop);
            long total = BitConverter.ToInt64(size);
            if (total < 0) throw new FileNotFoundException(transfer.Name + " is not served at " + server);
            try
            {
                using (FileStream file = File.Create(path))
                {
                    await transfer.Copy(net, file, total, stop);
                }
            }
            catch
            {
                File.Delete(path);
                throw;
            }
            await net.WriteAsync(new byte[1], stop);
        });
    }

    /// <summary>Runs the work on a pool thread; a failure is logged unless it came from stopping.</summary>
    private static void Background(Func<Task> work, CancellationToken stop)
    {
        Task.Run(async () =>
        {
            try { await work(); }
            catch (Exception e) when (!stop.IsCancellationRequested)
            {
                if (e is not ObjectDisposedException) Debug.LogWarning("FileTransferServer: " + e.Message);
            }
            catch (Exception) { }
        });
    }

    /// <summary>One file going in or out, shared with the pool thread that moves it (guarded by locking it).</summary>
    private sealed class Transfer
    {
        public readonly string Name;
        private long total, done;
        private bool? succeeded;

        public Transfer(string name) { Name = name; }

        /// <summary>The share moved, below 1 until the receiver confirmed (its confirmation is the last byte); -1 when it failed.</summary>
        public float Share()
        {
            lock (this) return succeeded == true ? 1 : succeeded == false ? -1 : (float)done / (total + 1);
        }

        public async Task Run(Func<Task> work)
        {
            try
            {
                await work();
                lock (this) succeeded = true;
            }
            finally
            {
                lock (this) succeeded ??= false;
            }
        }

        public async Task Copy(Stream from, Stream to, long length, CancellationToken stop)
        {
            lock (this) total = length;
            byte[] buffer = new byte[64 * 1024];
            for (long left = length; left > 0;)
            {
                int read = await from.ReadAsync(buffer.AsMemory(0, (int)Math.Min(buffer.Length, left)), stop);
                if (read == 0) throw new EndOfStreamException("the connection ended early");
                await to.WriteAsync(buffer.AsMemory(0, read), stop);
                left -= read;
                lock (this) done += read;
            }
        }
    }
}
