/*
 * Serves one TCP client at a time on loopback port 65000. A BackgroundWorker blocks in
 * AcceptSocket, and when it succeeds its completion handler starts an asynchronous read loop that
 * appends each chunk to ReceivedBytes and raises NewData. When a read returns no bytes or fails,
 * the connection is closed, the robot stopped and listening restarted, unless the GUI is closing.
 * Write sends replies asynchronously on the same stream. InitializeNetworking must run first,
 * since it creates the buffer, queue and worker the other members use.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Windows.Forms;
using System.ComponentModel;

namespace Roomba_Simulator
{
    static class Networking
    {
        /// <summary>
        /// Bound to loopback, so only clients on the same machine can connect.
        /// </summary>
        private static IPAddress LocalAddress = IPAddress.Parse("127.0.0.1");
        private static int Port = 65000;
        private static NetworkStream NetworkStream; //always use just one stream to echo all received data..
        private static AsyncCallback CallBackRead;
        private static AsyncCallback CallBackWrite;
        /// <summary>
        /// A read takes at most 50 bytes, so a longer message arrives over several reads.
        /// </summary>
        private const int BUFFER_SIZE = 50;
        private static byte[] Buffer;
        private static BackgroundWorker ListenerWorker;
        /// <summary>
        /// Filled by the read callback and cleared each time listening restarts, which drops
        /// commands from the previous client.
        /// </summary>
        internal static Queue<byte> ReceivedBytes; //where bytes from mr PyCreate are stored

        public delegate void NewDataDelegate();
        /// <summary>
        /// Raised from the read completion callback after the bytes are queued, not on the UI
        /// thread.
        /// </summary>
        public static event NewDataDelegate NewData;

        public static void InitializeNetworking()
        {
            Buffer = new byte[BUFFER_SIZE];
            ReceivedBytes = new Queue<byte>(BUFFER_SIZE);
            ListenerWorker = new BackgroundWorker();
            ListenerWorker.WorkerReportsProgress = false;
            ListenerWorker.WorkerSupportsCancellation = true;
            ListenerWorker.DoWork += new DoWorkEventHandler(Listen);
            ListenerWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ListeningComplete);
            ListenForConnections();
        }
        /// <summary>
        /// Connect the server.. with only one client at a time.. as multiple calls to BeginRead and endread get confusing.
        /// </summary>
        private static void Listen(object sender, DoWorkEventArgs e)
        {
            // Declared outside the try so that the catch can stop it.
            TcpListener serverSocket = null;
            try
            {
                GUIHandler.SetNetworkStatus("Listening for connections...");
                //remove any queued up commands...
                ReceivedBytes.Clear();
                serverSocket = new TcpListener(LocalAddress, Port);
                serverSocket.Start();
                // Blocks until a client connects, and the listener is stopped right away so no
                // second client is accepted while this one is served.
                Socket connectionSocket = serverSocket.AcceptSocket();
                serverSocket.Stop();
                if (!connectionSocket.Connected) throw new Exception("Could not connect to client");
                GUIHandler.SetNetworkStatus("Connection established.");
                NetworkStream = new NetworkStream(connectionSocket, true); //owns the socket, so closing the stream disconnects the client
                CallBackRead = OnReadComplete;
                CallBackWrite = OnWriteComplete;
                // ListeningComplete reads this result to choose between reading and listening
                // again.
                e.Result = true;
            }
            catch (Exception exc)
            {
                if (serverSocket != null)
                    serverSocket.Stop(); //frees the port for the next try
                MessageBox.Show("Error connecting to PyCreate.\nDid you specify an invalid IP or port #?\n\nError message:\n" + exc.Message, "Network Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Result = false;
            }

        }
        private static void ListeningComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed attempt restarts the worker, so listening retries until it succeeds or the
            // GUI is closing.
            if ((bool)e.Result == true) StartRead();
            else if (!GUIHandler.Closing) ListenerWorker.RunWorkerAsync();
        }
        public static void StartRead()
        {
            // The stream is passed as the state object so that OnReadComplete can tell stale reads
            // from the current one.
            NetworkStream.BeginRead(Buffer, 0, Buffer.Length, CallBackRead, NetworkStream);
        }
        public static void Write(byte[] buffer)
        {
            if (NetworkStream != null)
            {
                try
                {
                    // A write is dropped without notice when there is no connection or BeginWrite
                    // throws.
                    NetworkStream.BeginWrite(buffer, 0, buffer.Length, CallBackWrite, null);

                }
                catch (Exception)
                {
                }
            }
        }
        public static void CloseConnection()
        {
            GUIHandler.SetNetworkStatus("Closing network connection...");

            if (NetworkStream != null)
            {
                NetworkStream.Close();
                NetworkStream = null;
            }
            // CancelAsync only sets a request flag; it does not interrupt a worker blocked in
            // AcceptSocket.
            if (ListenerWorker.IsBusy)
                ListenerWorker.CancelAsync();
        }
        /// <summary>
        /// When the worker is already busy, only the status text is refreshed.
        /// </summary>
        public static void ListenForConnections()
        {
            if (!ListenerWorker.IsBusy && !GUIHandler.Closing)
                ListenerWorker.RunWorkerAsync();
            else
                GUIHandler.SetNetworkStatus("Listening for connections...");
        }
        private static void OnReadComplete(IAsyncResult ar)
        {
            int bytesread = 0;
            if (ar.AsyncState != NetworkStream) return; //a read of a connection closed meanwhile (Reset) must not close the next one
            try
            {
                // EndRead returning 0 means the peer closed, and a thrown exception is treated the
                // same way.
                bytesread = NetworkStream.EndRead(ar);
            }
            catch
            {
                bytesread = 0;
            }
            if (bytesread > 0)
            {
                PutBytesOnQueue(Buffer, bytesread);

                if (NewData != null)
                    NewData(); //trigger new data if someone is listening

                // The bytes were copied to the queue first, so this next read can overwrite Buffer
                // without losing them.
                NetworkStream.BeginRead(Buffer, 0, Buffer.Length, CallBackRead, NetworkStream);
            }
            else
            {
                //remote host has disconnected
                GUIHandler.SetNetworkStatus("Network connection dropped.");
                CloseConnection();
                if (!GUIHandler.Closing)
                {
                    // Stops the robot so that it does not keep acting on the last command from a
                    // client that is gone.
                    Environment.Robot.StopRobot();
                    ListenForConnections();
                }
            }
        }

        private static void OnWriteComplete(IAsyncResult ar)
        {
            try
            {
                if (NetworkStream != null)
                    NetworkStream.EndWrite(ar);
            }
            catch (Exception)
            {
                //the connection was closed while the answer was on its way
            }
        }


        /// <summary>
        /// Turns bytes into comma-separated text; for example, bytes 1, 2, 3 give "1, 2, 3".
        /// NumBytes must be at least 1 for Remove to have a trailing separator to strip.
        /// </summary>
        private static string ConvertBytesToString(byte[] Bytes, int NumBytes)
        {
            string Temp = "";
            for (int i = 0; i < NumBytes; i++)
            {
                Temp += Bytes[i].ToString() + ", ";
            }
            Temp = Temp.Remove(Temp.Length - 2);
            return Temp;
        }

        private static void PutBytesOnQueue(byte[] Bytes, int NumBytes)
        {
            for (int i = 0; i < NumBytes; i++)
            {
                ReceivedBytes.Enqueue(Bytes[i]);
            }
        }

    }
}
