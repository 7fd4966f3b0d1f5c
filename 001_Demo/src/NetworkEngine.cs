using System;
using System.Diagnostics; // Debug
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.DirectX.DirectPlay;
namespace Demo {
    /// <summary>
    /// Two player session over TCP. The host accepts one player at a time and the
    /// joiner connects to it. Only presence passes: no game state is sent. Events
    /// are raised on a background thread.
    /// </summary>
    public class NetworkEngine
    {
        /// <summary>
        /// TCP port used by both Host and Join.
        /// </summary>
        public const int Port = 2502;

        /// <summary>
        /// Raised when the other player connects.
        /// </summary>
        public event PlayerCreatedEventHandler NewPlayer;
        /// <summary>
        /// Raised when the connection to the other player ends.
        /// </summary>
        public event PlayerDestroyedEventHandler DestroyedPlayer;

        TcpListener listener = null;   // while hosting
        TcpClient connection = null;   // the session with the other player

        /// <summary>
        /// Listens on Port and accepts players in a background thread, one at a time.
        /// A failure to listen is logged, not thrown.
        /// </summary>
        public void Host()
        {
            listener = new TcpListener(IPAddress.Any, Port);
            try {
                listener.Start();
            } catch (SocketException ex) {
                Debug.WriteLine("NetworkEngine: cannot host on port " + Port + ": " + ex.Message);
                return;
            }
            StartThread(delegate {
                try {
                    while (true)
                        RunSession(listener.AcceptTcpClient());
                } catch (SocketException ex) {
                    Debug.WriteLine("NetworkEngine: accept failed: " + ex.Message);
                }
            });
        }

        /// <summary>
        /// Connects to hostName on Port in a background thread. If the host cannot
        /// be reached no event is raised and the reason is logged.
        /// </summary>
        public void Join(string hostName)
        {
            if (hostName == null || hostName.Trim().Length == 0) {
                Debug.WriteLine("NetworkEngine: cannot join, no host name given");
                return;
            }
            StartThread(delegate {
                TcpClient client = new TcpClient();
                try {
                    client.Connect(hostName, Port);
                } catch (SocketException ex) {
                    Debug.WriteLine("NetworkEngine: cannot join " + hostName + ": " + ex.Message);
                    client.Close();
                    return;
                }
                RunSession(client);
            });
        }

        /// <summary>
        /// Raises NewPlayer, waits until the connection ends, then raises DestroyedPlayer.
        /// </summary>
        private void RunSession(TcpClient client)
        {
            connection = client;
            PlayerCreatedEventHandler created = NewPlayer;
            if (created != null)
                created(this, new PlayerCreatedEventArgs());
            try {
                NetworkStream stream = client.GetStream();
                byte[] buffer = new byte[256];
                while (stream.Read(buffer, 0, buffer.Length) > 0) { }
            } catch (IOException) {
            } catch (ObjectDisposedException) {
            } finally {
                client.Close();
            }
            PlayerDestroyedEventHandler destroyed = DestroyedPlayer;
            if (destroyed != null)
                destroyed(this, new PlayerDestroyedEventArgs());
        }

        private static void StartThread(ThreadStart work)
        {
            Thread thread = new Thread(work);
            thread.IsBackground = true; // the process may exit while this thread waits
            thread.Start();
        }
    }
}
