using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using OldSessionmaker;
using Sessionmaker;
using TMPro;
using UnityEngine;
using Xunit;

public class TransferTests
{
    /// <summary>Keeps the statuses the transfer server reports and shuts it down when done, as the maker's main view does.</summary>
    private class StatusView : IMainView
    {
        public readonly List<string> Statuses = new List<string>();
        public TORRADORServer Server;
        public void UpdateTransmissionStatus(string status) => Statuses.Add(status);
        public void SetTransmissionDone() => Server.ShutDown();
        public void UpdateTitle(string title) { }
        public void ShowSummary(bool value) { }
        public void LoadSessionSelection() { }
        public void SaveSessionSelection() { }
    }

    [Fact]
    public void ASessionSentByTheMakerIsAddedToThePlayersLibrary()
    {
        using var h = new Harness();
        int[] ports = FreePorts(2);
        int makerPort = ports[0], playerPort = ports[1];
        TORRADORServer server = MakerSide(h.DataPath + "/maker", makerPort, playerPort);
        TorradorClient client = PlayerSide(playerPort, makerPort);
        SessionFileHandler.ResetTempFolder();
        SessionFileHandler.SaveSessionFile(new Session_1_1 { Name = "Evening calm", textScript = "00:00:01 breathe" },
            server.fileTransferServer.ServedFolder + "/TransmittableSession.torrador");
        var view = new StatusView { Server = server };

        server.SearchForClient(view);
        client.gameObject.SetActive(true);
        RunUntil(() => client.StatusText.text.Contains("session added successfully") && view.Statuses.Contains("Upload complete"));

        using (FileStream file = File.OpenRead(Application.persistentDataPath + "/.v1Sessions/TransmittableSession.mmmcore"))
        {
            Assert.Equal("Evening calm", ((Session)new BinaryFormatter().Deserialize(file)).Name);
        }
        Assert.False(File.Exists(Application.persistentDataPath + "/TransmittableSession.torrador"));
        Assert.Equal("ready for transmission ...", view.Statuses[0]);
        Assert.Contains(view.Statuses, s => s.StartsWith("progress (%): "));
        Assert.Equal("Upload complete", view.Statuses[view.Statuses.Count - 1]);
        Assert.False(server.fileTransferServer.isActiveAndEnabled);
        client.gameObject.SetActive(false);
    }

    [Fact]
    public void WithNoServerTheClientKeepsSearchingAndAsksAgainEveryResendTime()
    {
        using var h = new Harness();
        using var silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        TorradorClient client = PlayerSide(FreePorts(1)[0], ((IPEndPoint)silent.Client.LocalEndPoint).Port);
        client.gameObject.SetActive(true);
        var asked = new List<int>();
        foreach (string wait in new[] { "wait 4.9", "wait 0.2", "wait 4.8", "wait 0.2" })
        {
            h.Run(wait);
            int count = 0;
            for (IPEndPoint from = null; silent.Available > 0; count++) silent.Receive(ref from);
            asked.Add(count);
        }

        Assert.Equal(new[] { 1, 1, 0, 1 }, asked);
        Assert.Equal("Searching ...\n", client.StatusText.text);
        Assert.Equal(TorradorClient.NetworkState.Searching, client.currentState);
        client.gameObject.SetActive(false);
    }

    /// <summary>The maker's TORRADORServer, its FileTransferServer (off until a search) serving its own folder.</summary>
    private static TORRADORServer MakerSide(string servedFolder, int port, int playerPort)
    {
        var root = Build.Go("TORRADORServer");
        var transfer = Build.Go("FileTransferServer", root.transform, active: false).AddComponent<FileTransferServer>()
            .Set("servedFolder", Directory.CreateDirectory(servedFolder).FullName).Set("listenPort", port).Set("remotePort", playerPort);
        return root.AddComponent<TORRADORServer>().Set("fileTransferServer", transfer).Set("broadcastIP", "127.0.0.1");
    }

    /// <summary>The player's receive panel (off until opened): TorradorClient, its FileTransferServer and status text.</summary>
    private static TorradorClient PlayerSide(int port, int makerPort)
    {
        var panel = Build.Go("ReceivePanel", active: false);
        var status = Build.Ui("Status", panel.transform).AddComponent<TextMeshProUGUI>();
        var transfer = panel.AddComponent<FileTransferServer>().Set("listenPort", port).Set("remotePort", makerPort);
        return panel.AddComponent<TorradorClient>().Set("fileTransferServer", transfer).Set("StatusText", status).Set("broadcastIp", "127.0.0.1");
    }

    private static void RunUntil(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.ElapsedMilliseconds < 10000)
        {
            EngineHost.Step();
            Thread.Sleep(1);
        }
        Assert.True(done());
    }

    private static int[] FreePorts(int count)
    {
        var probes = new TcpListener[count];
        for (int i = 0; i < count; i++) (probes[i] = new TcpListener(IPAddress.Loopback, 0)).Start();
        int[] ports = Array.ConvertAll(probes, p => ((IPEndPoint)p.LocalEndpoint).Port);
        foreach (TcpListener probe in probes) probe.Stop();
        return ports;
    }
}
