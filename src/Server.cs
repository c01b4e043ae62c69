/*
 * Accepts TCP connections and turns each one into a remotely steered bike. The listener loop runs
 * on its own thread and, for each client, builds a bike from BikeGenerator and a status control
 * around it, then hands them to a background handler thread. That handler raises OnBikeRegistered,
 * reads text lines that change the bike's turn rate or colour, and raises OnBikeRemoved when the
 * connection ends. Both events fire on the handler thread, so subscribers that touch controls must
 * marshal to the UI thread.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using KckFancyControls;
using NLog;

namespace KckZuzel
{
    class Server
    {
        /// <summary>
        /// Per-connection state, owned by one handler thread. Name is the remote endpoint text and
        /// labels both the log lines and the thread.
        /// </summary>
        class ClientData
        {
            public TcpClient Client { get; set; }
            public BikeStatusControl Control { get; set; }
            public StreamReader Reader { get; set; }
            public String Name { get; set; }

            public double[] Buffer = new double[1024];
        }

        ////////////////////////////////////////////////////////

        public event Action<BikeStatusControl> OnBikeRegistered;
        public event Action<BikeStatusControl> OnBikeRemoved;

        private Logger logger = LogManager.GetLogger("Server");

        /// <summary>
        /// Called on the listener thread once per accepted connection, before that connection's
        /// handler thread starts.
        /// </summary>
        public Func<Bike> BikeGenerator;

        private TcpListener m_listener;

        public Server(int port, Func<Bike> bikeGenerator)
        {
            // Binds to all local interfaces. Nothing listens until Loop calls Start.
            m_listener = new TcpListener(IPAddress.Any, port);
            BikeGenerator = bikeGenerator;
            logger.Info("Started server on port {0}", port);
        }

        public void Loop()
        {
            try
            {
                m_listener.Start();
                // Runs until a SocketException, such as failing to bind the port at Start, ends
                // the loop and with it the thread. Other exceptions are not caught here.
                while (true)
                {
                    var client = m_listener.AcceptTcpClient();
                    logger.Info("Client connected from {0}", client.Client.RemoteEndPoint);

                    var cd = new ClientData
                        {
                            Client = client,
                            Control = new BikeStatusControl(BikeGenerator()),
                            Reader = new StreamReader(client.GetStream()),
                            Name = client.Client.RemoteEndPoint.ToString()
                        };

                    // cd is declared inside the loop, so each thread captures its own ClientData.
                    var thread = new Thread(o => ClientHandler(cd))
                        {
                            IsBackground = true,
                            Name = String.Format("Client {0} handler", cd.Name)
                        };
                    thread.Start();
                }
            }
            catch (SocketException e)
            {
                logger.Warn("Listener failed: {0}", e);
            }
        }

        /// <summary>
        /// Handles one line-based client. "A &lt;number&gt;" sets the turn rate, and "C &lt;r&gt;
        /// &lt;g&gt; &lt;b&gt;" sets the colour. The prefix check ignores case. The bike is
        /// registered before reading starts, and the finally block closes the connection and removes
        /// the bike on every exit path, including a normal disconnect or an unexpected exception.
        /// </summary>
        private void ClientHandler(ClientData cd)
        {
            HandleBikeRegistered(cd.Control);
            try
            {
                while (true)
                {
                    // ReadLine returns null when the client closes its side, which is the normal
                    // way out of the loop.
                    string line = cd.Reader.ReadLine();
                    if (line == null)
                    {
                        logger.Info("{0} disconnected", cd.Name);
                        break;
                    }

                    logger.Info("Command {0} from {1}", line, cd.Name);
                    if (line.StartsWith("A ", StringComparison.InvariantCultureIgnoreCase))
                    {
                        try
                        {
                            // Everything after the two-character prefix is the number, read with
                            // the invariant culture: "A 0.25" sets TurnRate to 0.25, while "A abc"
                            // raises FormatException and is only warned about.
                            var angle = double.Parse(line.Substring(2), CultureInfo.InvariantCulture);
                            cd.Control.Bike.TurnRate = angle;

                            // Invoke runs the refresh on the control's UI thread and blocks this
                            // handler until it finishes.
                            cd.Control.Invoke(new Action(() => cd.Control.BikeUpdated()));
                            logger.Info("Angle {0} from {1}", angle, cd.Name);
                        }
                        catch (FormatException)
                        {
                            logger.Warn("Cannot parse data {0} from {1}", line, cd.Name);
                        }
                    }
                    else if (line.StartsWith("C ", StringComparison.InvariantCultureIgnoreCase))
                    {
                        try
                        {
                            // A colour line with fewer than three values, or with a value outside
                            // 0..255, is warned about like an unparsable number, and the
                            // connection stays.
                            var data = line.Split(' ');
                            var r = int.Parse(data[1], CultureInfo.InvariantCulture);
                            var g = int.Parse(data[2], CultureInfo.InvariantCulture);
                            var b = int.Parse(data[3], CultureInfo.InvariantCulture);

                            cd.Control.Bike.Color = Color.FromArgb(r, g, b);

                            cd.Control.Invoke(new Action(() => cd.Control.BikeUpdated()));
                            logger.Info("Color {0} from {1}", cd.Control.Bike.Color, cd.Name);
                        }
                        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
                        {
                            logger.Warn("Cannot parse color data {0} from {1}", line, cd.Name);
                        }
                    }
                    else
                    {
                        logger.Info("Unknown command {0} from {1}", line, cd.Name);
                    }
                }
            }
            catch (SocketException e)
            {
                logger.Warn("Client {1} disconnected: {0}", e.Message, cd.Name);
            }
            catch (Exception e)
            {
                // Any other failure, for example from reading or from Invoke, is logged with its
                // full details and ends this client.
                logger.Warn("Client {1} handler failed: {0}", e, cd.Name);
            }
            finally
            {
                // Cleanup runs in this order: the reader, then the socket, then the removal event.
                // Subscribers that dispose the control therefore do so only after the connection
                // is closed.
                cd.Reader.Dispose();
                cd.Client.Close();
                HandleBikeRemoved(cd.Control);
            }
        }

        private void HandleBikeRegistered(BikeStatusControl bsc)
        {
            // With no subscriber the event field is null and the notification is skipped.
            if (OnBikeRegistered != null)
                OnBikeRegistered(bsc);
        }

        private void HandleBikeRemoved(BikeStatusControl bsc)
        {
            if (OnBikeRemoved != null)
                OnBikeRemoved(bsc);
        }
    }
}
