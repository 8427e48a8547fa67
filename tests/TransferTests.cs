/*
 * Checks receiving a session in the hub. One test starts the session maker as a separate dotnet
 * process and scripts it through standard input. It reads the maker's status lines from standard
 * output while stepping the hub engine. The other test counts UDP datagrams on a loopback socket
 * while no maker answers. RunUntil ties the two programs together by stepping the engine until a
 * condition holds or 10 s of wall time pass.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TMPro;
using UnityEngine;
using Xunit;

public class TransferTests
{
    [Fact]
    public void ASessionMadeInTheMakerAppearsInThePlayersLibraryAfterTransfer()
    {
        using var h = Harness.AtHub();
        string picture = Path.Combine(h.DataPath, "pic.png"), makerData = Path.Combine(h.DataPath, "maker");
        File.WriteAllBytes(picture, Sessions.Png(6, 3));
        // The maker is its own program with its own data folder, started as README tells.
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Example.dll"), "sessionmaker", "--data", makerData }) start.ArgumentList.Add(arg);
        using var maker = Process.Start(start);
        var makerStatus = new List<string>();
        // Output lines arrive on a thread-pool thread, so the list is locked on every access;
        // Substring(20) cuts off the 20-character prefix "TransmissionStatus: ".
        maker.OutputDataReceived += (sender, e) => { if (e.Data?.StartsWith("TransmissionStatus: ") == true) lock (makerStatus) makerStatus.Add(e.Data.Substring(20)); };
        maker.BeginOutputReadLine();
        try
        {
            foreach (string command in new[] { "wait 0.2", "click Window/Ribbon/New", "wait 0.2", "type Window/Features/General/Name Evening calm",
                "click Window/Features/Tabs/TextScript", "wait 0.1", "type Window/Features/TextScript/Input 0|2|breathe", "wait 0.1",
                "click Window/Features/Tabs/PictureSubliminals", "wait 0.1", "pick " + picture, "click Window/Features/PictureSubliminals/Add", "wait 0.1",
                "click Window/Ribbon/Transfer", "wait 0.1", "dump Window/TransmissionStatus" })
                maker.StandardInput.WriteLine(command);
            maker.StandardInput.Flush();
            string Last() { lock (makerStatus) return makerStatus.Count > 0 ? makerStatus[^1] : ""; }
            RunUntil(() => Last() == "ready for transmission ...");
            Assert.True(File.Exists(Path.Combine(makerData, "TransmittableSession.torrador")));
            h.Run("click Hub/MainMenuRoot/Receive");
            var status = h.Find<TextMeshProUGUI>("Hub/ReceiveMenuRoot/Receive/Status");
            RunUntil(() =>
            {
                // Each poll sends another dump so the latest maker status can move on to the final
                // one; the loop ends only when the hub and the maker both report completion.
                maker.StandardInput.WriteLine("wait 0.02\ndump Window/TransmissionStatus");
                return status.text.Contains("session added successfully") && Last() == "Upload complete";
            });
            lock (makerStatus) Assert.Contains(makerStatus, s => s.StartsWith("progress (%): "));
        }
        finally
        {
            maker.StandardInput.Close();
            // Closing standard input ends the command stream; a maker still running after 10 s is
            // killed rather than left behind.
            if (!maker.WaitForExit(10000)) maker.Kill();
        }
        h.Run("click Hub/ReceiveMenuRoot/Back", "click Hub/MainMenuRoot/Library", "wait 1");
        HostCommands.Click(h.LibraryItem("Evening calm"));
        Assert.Equal("text script, picture subliminals", h.Find<TextMeshProUGUI>("Hub/SessionInfo/Features").text);
    }

    [Fact]
    public void WithNoMakerThePlayerKeepsSearchingAndAsksAgainEveryResendTime()
    {
        using var silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 47111));
        using var h = Harness.AtHub();
        h.Run("click Hub/MainMenuRoot/Receive");
        var asked = new List<int>();
        // Cumulative times are 0.1, 4.9, 5.1, 9.9 and 10.1 s, so the expected 1, 0, 1, 0, 1 means
        // one request at the start and a resend between 4.9 and 5.1 s after each previous one.
        foreach (string wait in new[] { "wait 0.1", "wait 4.8", "wait 0.2", "wait 4.8", "wait 0.2" })
        {
            h.Run(wait);
            // The short sleep gives sent datagrams time to reach the socket before it is drained.
            Thread.Sleep(20);
            int count = 0;
            for (IPEndPoint from = null; silent.Available > 0; count++) silent.Receive(ref from);
            asked.Add(count);
        }
        Assert.Equal(new[] { 1, 0, 1, 0, 1 }, asked);
        Assert.Equal("Searching ...\n", h.Find<TextMeshProUGUI>("Hub/ReceiveMenuRoot/Receive/Status").text);
    }

    private static void RunUntil(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        // Wall time, not engine time, bounds the loop; done is called once more afterwards so a
        // timeout fails the assertion, and any side effect of done runs again then.
        while (!done() && clock.ElapsedMilliseconds < 10000)
        {
            EngineHost.Step();
            Thread.Sleep(1);
        }
        Assert.True(done());
    }
}
