/*
 * Downloads files to local paths in the background, limiting how many WebClient transfers run at
 * once and queueing the rest. DownloadFile either starts a transfer, tracked in PendingDownloads,
 * or queues the request. Each completion removes its client and starts queued requests until the
 * limit is reached again. GetFilesPending and IsReady let callers poll until all work is done.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.IO;

namespace Ixraro
{
    class WebFileDefinition
    {
        public string Url;
        public string LocalPath;
        public bool ForceRefresh;
    }

    public class WebFileDownloader
    {
        private Queue<WebFileDefinition> WaitingDownloads = new Queue<WebFileDefinition>();
        private LinkedList<WebClient> PendingDownloads = new LinkedList<WebClient>();

        public void DownloadFile(string Url, string LocalPath, bool ForceRefresh)
        {
            // file alrady exists, no refresh required
            if ((!ForceRefresh) && (System.IO.File.Exists(LocalPath)))
                return;

            // make sure directory exists
            Directory.CreateDirectory(Path.GetDirectoryName(LocalPath));

            // A transfer starts while the running count is at most 5; otherwise the request waits
            // in the queue with its refresh flag.
            if (PendingDownloads.Count <= 5)
            {
                WebClient NewClient = new WebClient();
                NewClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(NewClient_DownloadFileCompleted);
                NewClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(NewClient_DownloadProgressChanged);

                // LocalPath is passed as the user state so the completion handler knows which file
                // to delete on error.
                NewClient.DownloadFileAsync(new Uri(Url), LocalPath, LocalPath);

                PendingDownloads.AddLast(NewClient);
            }
            else
            {
                WebFileDefinition File = new WebFileDefinition();
                File.ForceRefresh = ForceRefresh;
                File.LocalPath = LocalPath;
                File.Url = Url;

                WaitingDownloads.Enqueue(File);
            }
        }

        void NewClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
        }

        void NewClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            WebClient WC = (WebClient)sender;
            // Removing the client first frees a slot for the queued requests started below.
            PendingDownloads.Remove(WC);
            WC.Dispose();
            // a failed download leaves no file that would later pass for a fetched one
            if (e.Error != null) System.IO.File.Delete((string)e.UserState);

            // if any file left to be downloaded then do so; a waiting file that already exists
            // starts nothing, so the next one is taken
            while (PendingDownloads.Count < 5 && WaitingDownloads.Count > 0)
            {
                WebFileDefinition File = WaitingDownloads.Dequeue();
                DownloadFile(File.Url, File.LocalPath, File.ForceRefresh);
            }
        }

        public int GetFilesPending()
        {
            return PendingDownloads.Count + WaitingDownloads.Count;
        }

        /// <summary>
        /// True only when nothing is running or queued.
        /// </summary>
        public bool IsReady()
        {
            return GetFilesPending() == 0;
        }
    }
}
