/*
 * Fetches one shared session from a file-transfer server on the network and adds it to the
 * library. Enabling it deletes any leftover download and starts a search. Update then steps
 * through the states: Searching rebroadcasts every TimeForResendingServerSearch seconds until a
 * server appears, then requests the file from the first one. TryingToDownload waits until that
 * file is current, and Downloading reports progress until the transfer ends, then unpacks and
 * deletes the file. Disabling resets the state and aborts any transfer.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TorradorClient : MonoBehaviour
{
	public string Port = "47111";

	public FileTransferServer fileTransferServer;
	public float TimeForResendingServerSearch = 5;

	public float timer;

	public TextMeshProUGUI StatusText;
	private string transmissionStatusText = "";
	private string networkStatusText = "";

	public enum NetworkState
	{
		None,
		Searching,
		TryingToDownload,
		Connected,
		Downloading
	}


	public NetworkState currentState = NetworkState.None;
	public string broadcastIp;

	private void OnEnable()
	{
		// Removes a file left by an earlier run before a new download writes to the same path.
		if (System.IO.File.Exists(Application.persistentDataPath + "/TransmittableSession.torrador"))
		{
			System.IO.File.Delete(Application.persistentDataPath + "/TransmittableSession.torrador");
		}

		SearchForServer();
	}

	private void OnDisable()
	{
		currentState = NetworkState.None;
		fileTransferServer.AbortDownloadInProgress();
	}


	void SearchForServer()
	{
		ServerSearchBroadcast();

		currentState = NetworkState.Searching;
		UpdateTransmissionStatus("Searching ...");
	}

	private void UpdateStatusText()
	{
		if (StatusText == null)
		{
			return;
		}

		// Transfer status goes on the first line and network status on the second.
		StatusText.text = transmissionStatusText + "\n" + networkStatusText;
	}

	private void UpdateNetworkStatus(string status)
	{
		networkStatusText = status;
		UpdateStatusText();
	}

	private void UpdateTransmissionStatus(string status)
	{
		transmissionStatusText = status;
		UpdateStatusText();
	}
	
	private void ServerSearchBroadcast()
	{
		// Each broadcast, including the first, restarts the full interval before the next one.
		timer = TimeForResendingServerSearch;
		fileTransferServer.CheckServerStatus(broadcastIp);
	}


	// Update is called once per frame
	void Update()
	{
		switch (currentState)
		{
			case NetworkState.Searching:
				List<string> serverList = fileTransferServer.GetServerList();

				if (serverList.Count > 0)
				{
					Debug.Log(serverList.Count);
					currentState = NetworkState.TryingToDownload;
					// Index 0 selects the first server in the list.
					fileTransferServer.RequestFile(0, "TransmittableSession.torrador", "", false);
					UpdateTransmissionStatus("Trying to download session ..");
				}
				else
				{
					timer -= Time.deltaTime;
					if (timer <= 0)
					{
						ServerSearchBroadcast();
					}
				}

				break;
			case NetworkState.TryingToDownload:
				string currentFile = fileTransferServer.GetCurrentFile();
				if ("TransmittableSession.torrador".Equals(currentFile))
				{
					currentState = NetworkState.Downloading;
				}

				break;
			case NetworkState.Downloading:
				string fileInProgress = fileTransferServer.GetCurrentFile();

				float partialProgress =
					fileTransferServer
						.GetCurrentPartialProgress(); // IMPORTANT!!!: downloads of filesize < 1mb will probably finish before this is called and bug all states

				Debug.Log("downloading file: " + partialProgress);
				// Above 99% a waiting message replaces the percentage while the transfer
				// completes.
				if (partialProgress > .99f)
				{
					UpdateTransmissionStatus("Trying to download session ....");
				}
				else
				{
					UpdateTransmissionStatus("downloading file: " + (partialProgress * 100) + "%");
				}

				// Completion means no current file and a progress of at least 1; the state becomes
				// None inside this block, so the unpack and delete run once.
				if (string.IsNullOrEmpty(fileInProgress) && partialProgress >= 1)
				{
					Debug.Log("Download FINISHED!!!");
					UpdateTransmissionStatus("Download complete, working...");
					currentState = NetworkState.None;

					if (TorradorFileHandler.UnzipTemporaryFile(Application.persistentDataPath +
					                                      "/TransmittableSession.torrador"))
					{
						UpdateTransmissionStatus("Download complete, session added successfully");
					}
					else
					{
						UpdateTransmissionStatus("Download failed, error in reading file");
					}

					System.IO.File.Delete(Application.persistentDataPath + "/TransmittableSession.torrador");
				}

				break;
			case NetworkState.None:
			case NetworkState.Connected:
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}
}
