using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace PowerSuite.Infrastructure.Libraries.Helpers
{
    /// <summary>
    /// Keeps the program to one running instance per moniker. The first instance listens on the
    /// loopback at a port the system picks and records that port in a file named after the moniker
    /// in the temp folder; a later instance that reaches it there knows it is not the first and can
    /// bring its window forward and hand it messages. A named Mutex would not do: Mono does not
    /// share one between processes.
    /// </summary>
    public class SingleInstanceManager : IDisposable
    {
        private const string FocusRequest = "focus";
        private const string MessageRequest = "message";

        private readonly string portFilePath;
        private readonly List<string> pendingMessages = new List<string>();
        private readonly TcpListener listener;
        private readonly int port;
        private Form window;

        /// <summary>
        /// Raised on the window's thread when another instance has sent a message.
        /// </summary>
        public event EventHandler InstanceMessageReceived;

        /// <summary>
        /// Finds the running instance of the moniker, or becomes it; an instance that listens but
        /// does not answer counts as running, and FocusFirstInstance then fails.
        /// </summary>
        public SingleInstanceManager(string moniker)
        {
            portFilePath = Path.Combine(Path.GetTempPath(), moniker + ".instance");
            // A file left by an instance that was killed names a port that nothing listens on.
            if (File.Exists(portFilePath) && int.TryParse(File.ReadAllText(portFilePath), out port))
            {
                using (TcpClient probe = Connect())
                {
                    if (probe != null)
                        return;
                }
            }
            IsFirstInstance = true;
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            File.WriteAllText(portFilePath, port.ToString());
            Thread thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Whether this is the running instance rather than a later launch.
        /// </summary>
        public bool IsFirstInstance { get; }

        /// <summary>
        /// Brings the running instance's window forward; false when that instance cannot be reached.
        /// </summary>
        public bool FocusFirstInstance()
        {
            return Send(FocusRequest, string.Empty);
        }

        /// <summary>
        /// Hands a message to the running instance.
        /// </summary>
        public void SendInstanceMessage(string message)
        {
            Send(MessageRequest, message);
        }

        /// <summary>
        /// The messages received and not yet taken; taking them empties the list.
        /// </summary>
        public string[] GetPendingInstanceMessages()
        {
            lock (pendingMessages)
            {
                string[] messages = pendingMessages.ToArray();
                pendingMessages.Clear();
                return messages;
            }
        }

        /// <summary>
        /// The window that focus requests bring forward and whose thread raises
        /// InstanceMessageReceived; null detaches it.
        /// </summary>
        public void SetWindow(Form window)
        {
            this.window = window;
        }

        /// <summary>
        /// Stops listening; the running instance also removes its port file.
        /// </summary>
        public void Dispose()
        {
            if (IsFirstInstance)
            {
                listener.Stop();
                File.Delete(portFilePath);
            }
        }

        /// <summary>
        /// A connection to the running instance's listener, or null when nothing listens there.
        /// </summary>
        private TcpClient Connect()
        {
            TcpClient client = new TcpClient();
            try
            {
                client.Connect(IPAddress.Loopback, port);
                return client;
            }
            catch (SocketException)
            {
                client.Close();
                return null;
            }
        }

        /// <summary>
        /// Sends one request to the running instance; false when it does not answer.
        /// </summary>
        private bool Send(string request, string text)
        {
            using (TcpClient client = Connect())
            {
                if (client == null)
                    return false;
                // The listener answers at once, so an instance that does not is hung.
                client.ReceiveTimeout = 5000;
                try
                {
                    NetworkStream stream = client.GetStream();
                    BinaryWriter writer = new BinaryWriter(stream);
                    writer.Write(request);
                    writer.Write(text);
                    writer.Flush();
                    return new BinaryReader(stream).ReadBoolean();
                }
                catch (IOException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Answers the requests of later instances until the listener is stopped.
        /// </summary>
        private void Listen()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                using (client)
                {
                    try
                    {
                        NetworkStream stream = client.GetStream();
                        BinaryReader reader = new BinaryReader(stream);
                        Handle(reader.ReadString(), reader.ReadString());
                        new BinaryWriter(stream).Write(true);
                    }
                    catch (IOException)
                    {
                        // Whoever connected did not speak this protocol or went away.
                    }
                }
            }
        }

        private void Handle(string request, string text)
        {
            Form target = window;
            bool shown = target != null && target.IsHandleCreated;
            if (request == MessageRequest)
            {
                lock (pendingMessages)
                {
                    pendingMessages.Add(text);
                }
                // Not waited for, here and below: the window's thread may be busy or in a dialog,
                // and the later launch should not wait for it.
                if (shown)
                    target.BeginInvoke(new MethodInvoker(RaiseInstanceMessageReceived));
                else
                    RaiseInstanceMessageReceived();
            }
            else if (request == FocusRequest && shown)
            {
                target.BeginInvoke(new MethodInvoker(delegate
                {
                    if (target.WindowState == FormWindowState.Minimized)
                        target.WindowState = FormWindowState.Normal;
                    target.Activate();
                }));
            }
        }

        private void RaiseInstanceMessageReceived()
        {
            EventHandler handler = InstanceMessageReceived;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
