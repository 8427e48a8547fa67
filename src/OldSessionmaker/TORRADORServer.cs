/*
 * Drives the file transfer server while searching for a client: it activates the server object,
 * re-checks the server status at the broadcast address every TimeToPing seconds, and reports
 * upload progress to the main view as text. ShutDown stops the pinging and deactivates the server
 * object.
 */
using TorradorSessionMaker;
using System;
using UnityEngine;

namespace OldSessionmaker
{
    public class TORRADORServer : MonoBehaviour
    {
        public string Port = "47111";

        public FileTransferServer fileTransferServer;

        public float TimeToPing = 5.0F;
        public float timer;
        public bool pinging;
        public string broadcastIP;
        private IMainView mainView;
        private int numClients;
        /// <summary>
        /// Starts far outside the 0–1 range, so the first progress reading always differs by more
        /// than TOLERANCE and gets reported.
        /// </summary>
        private float lastProgress = -10;
        /// <summary>
        /// 0.01 of progress equals one percentage point, so smaller changes produce no new status
        /// text.
        /// </summary>
        private const float TOLERANCE = 0.01f;

        /// <summary>
        /// Checks once right away and then restarts the countdown, so the next check comes one full
        /// TimeToPing interval later.
        /// </summary>
        public void SearchForClient(IMainView mainView)
        {
            this.mainView = mainView;
            fileTransferServer.gameObject.SetActive(true);
            fileTransferServer.CheckServerStatus(broadcastIP);
            timer = TimeToPing;
            pinging = true;
        }
        void Update()
        {
            if (!pinging) { return; }
            timer -= Time.deltaTime;
            if (timer < 0)
            {
                timer = TimeToPing;
                fileTransferServer.CheckServerStatus(broadcastIP);
            }

            // Without a view, the periodic status checks continue, but no progress is read or
            // shown.
            if (mainView == null) return;
            float progress = fileTransferServer.GetCurrentPartialProgress();
            // Completion is reported on every frame while pinging continues, because this return
            // comes before the change filter.
            if (progress >= 1)
            {
                mainView.UpdateTransmissionStatus("Upload complete");
                mainView.SetTransmissionDone();
                return;
            }
            if (Math.Abs(lastProgress - progress) < TOLERANCE) { return; }
            lastProgress = progress;
            // A negative progress value is shown as ready, and 0 up to below 1 as a percentage,
            // for example 0.25 shows as 25.
            if (progress < 0)
            {
                mainView.UpdateTransmissionStatus("ready for transmission ...");
            }
            else
            {
                mainView.UpdateTransmissionStatus("progress (%): " + (progress * 100).ToString("##.###"));
            }
        }
        public void ShutDown()
        {
            pinging = false;
            fileTransferServer.gameObject.SetActive(false);
        }
    }
}
