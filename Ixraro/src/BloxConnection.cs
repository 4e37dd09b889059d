/*
 * Pings the blog server on its own thread, started in the constructor, and publishes the result in
 * IsConnected. The loop runs until Dispose aborts the thread.
 */
using System;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Threading;
using Ixraro;

namespace Ixraro
{
    class BloxConnection : IDisposable
    { 
        private Thread CheckThread = null;
        private Ping BloxPing = null;

        public bool IsConnected = false;

        public BloxConnection()
        {
            BloxPing = new Ping();
            CheckThread = new Thread(new ThreadStart(CheckThreadFunction));
            CheckThread.Start();
        }

        private void CheckThreadFunction()
        {
            // After a success the counter resets to 5 and the next ping comes 5 seconds later.
            // Each failed reply lowers it and waits 1 second, so IsConnected stays true through
            // five failures in a row and turns false on the sixth. An exception clears it at once.
            int TimesToTry = 5;

            try
            {
                while (true)
                {
                    try
                    {
                        PingReply reply = BloxPing.Send(String.IsNullOrEmpty(Blox.ServiceUrl) ? Ixraro.Properties.Resources.msgBloxServername : new Uri(Blox.ServiceUrl).Host);
                        if (reply.Status == IPStatus.Success)
                        {
                            TimesToTry = 5;
                            IsConnected = true;
                            Thread.Sleep(5000);
                        }
                        else
                        {
                            if (TimesToTry == 0)
                                IsConnected = false;
                            else
                            {
                                TimesToTry--;
                                Thread.Sleep(1000);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        IsConnected = false;
                        Thread.Sleep(1000);
                   }
                }
            }
            catch (ThreadAbortException)
            {
                
            }
        }
        public void Dispose()
        {
            if (CheckThread != null)
            {
                CheckThread.Abort();
                CheckThread = null;
            }
            BloxPing.Dispose();
        }
    }
}
