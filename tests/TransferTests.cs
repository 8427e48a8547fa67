using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TransferTests
{
    [Fact]
    public void ASessionMadeInTheMakerAppearsInThePlayersLibraryAfterTransfer()
    {
        using var h = new Harness();
        string picture = Path.Combine(h.DataPath, "pic.png");
        File.WriteAllBytes(picture, Sessions.Png(6, 3));
        SessionMakerScene.Start();
        h.Run("wait 0.2", "click Window/Ribbon/New", "wait 0.2", "type Window/Features/General/Name Evening calm",
            "click Window/Features/Tabs/TextScript", "wait 0.1", "type Window/Features/TextScript/Input 0|2|breathe", "wait 0.1",
            "click Window/Features/Tabs/PictureSubliminals", "wait 0.1", "pick " + picture, "click Window/Features/PictureSubliminals/Add", "wait 0.1");
        PlayerPrefs.SetInt(SettingsUiManager.startWithWarningPrefString, 0);
        PlayerScenes.Register();
        SceneManager.LoadScene("main", LoadSceneMode.Additive);
        h.Run("wait 4", "click Window/Ribbon/Transfer", "click Hub/MainMenuRoot/Receive");
        var status = h.Find<TextMeshProUGUI>("Hub/ReceiveMenuRoot/Receive/Status");
        var makerStatus = h.Find<Text>("Window/TransmissionStatus");
        var seen = new List<string>();
        RunUntil(() =>
        {
            seen.Add(makerStatus.text);
            return status.text.Contains("session added successfully") && makerStatus.text == "Upload complete";
        });
        Assert.Contains(seen, s => s.StartsWith("progress (%): "));
        Assert.False(h.Find("TORRADORServer/FileTransferServer").activeSelf);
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
        foreach (string wait in new[] { "wait 0.1", "wait 4.8", "wait 0.2", "wait 4.8", "wait 0.2" })
        {
            h.Run(wait);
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
        while (!done() && clock.ElapsedMilliseconds < 10000)
        {
            EngineHost.Step();
            Thread.Sleep(1);
        }
        Assert.True(done());
    }
}
