/*
 * Runs the race window. On load it reads world settings from config.ini, builds one shared
 * WorldState and the physics Engine, and starts the network Server on a background thread. Server
 * events are marshalled onto the UI thread with Invoke, where each client's status control is
 * added to or removed from the side panel. SetUp rebuilds the track's bike list from those panel
 * controls. The start button toggles the timer whose ticks move every enabled bike, refresh the
 * status controls and repaint the track.
 */
using KckFancyControls;
using Nini.Config;
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace KckZuzel
{
    public partial class Form1 : Form
    {
        private NLog.Logger logger = NLog.LogManager.GetLogger("Form");
        private Random random = new Random();

        /// <summary>
        /// Created in Form1_Load. timer1_Tick uses it, so the timer must not run before the form
        /// has loaded.
        /// </summary>
        private Engine eng;

        public Form1()
        {
            InitializeComponent();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Each tick (every 50 ms, per the designer) applies one TimeStep of steering and
            // motion to a bike, then the terrain effect at the position it has just reached.
            foreach (var bike in racingTrack.Bikes)
            {
                if (!bike.Enabled)
                    continue;

                eng.Turn(bike, state.TimeStep);
                eng.Move(bike, state.TimeStep);

                eng.ApplyTerrainEffect(bike, racingTrack.TerrainAt(bike.Px, bike.Py));
            }

            foreach (var o in statusBar.Controls)
            {
                var bsc = o as BikeStatusControl;
                if (bsc == null)
                    continue;

                bsc.BikeUpdated();
            }

            racingTrack.Invalidate();
        }

        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void Form1_KeyUp(object sender, KeyEventArgs e)
        {
        }

        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Right)
                return true;
            else
                return base.IsInputKey(keyData);
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            eng = new Engine();

            // Set before any config value is read, so culture-dependent number handling on the UI
            // thread does not follow the machine locale.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            var config = new IniConfigSource("config.ini");
            racingTrack.SvgTrack = config.Configs["World"].GetString("Track", "track.svg");
            state = new WorldState();
            state.SpeedConservation = config.Configs["World"].GetDouble("Speed Conservation", 0.3);
            state.MaxSpeed = config.Configs["World"].GetDouble("Max Speed", 0.12);
            state.Acceleration = config.Configs["World"].GetDouble("Acceleration", 0.01);
            state.SlipInhibit = config.Configs["World"].GetDouble("Slip Inhibit", 0.05);
            state.TimeStep = config.Configs["World"].GetDouble("Time Step", 0.05);

            // Every generated bike shares this one WorldState and starts disabled until SetUp
            // enables it. The generator is invoked on the server thread once for each accepted
            // connection.
            server = new Server(config.Configs["Network"].GetInt("Port", 1234),
                () => new Bike
                    {
                        Color = Color.FromArgb(random.Next()%256, random.Next()%256, random.Next()%256),
                        Enabled = false,
                        State = state
                    } );

            // Invoke blocks the client handler thread until the UI thread has run the handler.
            // Subscribing before the server thread starts means no connection can be registered
            // without being heard.
            server.OnBikeRegistered += bcs => Invoke(new Action(() => BikeRegistered(bcs)));
            server.OnBikeRemoved += bcs => Invoke(new Action(() => BikeRemoved(bcs)));

            new Thread(server.Loop)
                {
                    Name = "Server thread",
                    IsBackground = true
                }.Start();

            racingTrack.OnTrackResized();

            SetUp();
        }

        private void BikeRegistered(BikeStatusControl bcs)
        {
            statusBar.Controls.Add(bcs);

            // While a race runs, a newly joined bike only appears in the panel. It enters the
            // track at the next SetUp.
            if (!timer1.Enabled)
                SetUp();
        }

        private void BikeRemoved(BikeStatusControl bcs)
        {
            statusBar.Controls.Remove(bcs);
            bcs.Dispose();

            if (!timer1.Enabled)
                SetUp();

            logger.Info("Bike control removed");
        }

        private WorldState state;
        private Server server;

        private void racingTrack_Click(object sender, EventArgs e)
        {

        }

        private void startButton_Click(object sender, EventArgs e)
        {
            // Stopping also resets the race: SetUp places every bike again, and the repaint shows
            // the reset positions at once.
            if (timer1.Enabled)
            {
                timer1.Enabled = false;
                SetUp();
                startButton.Text = "Start";
                this.racingTrack.Invalidate();
            }
            else
            {
                timer1.Enabled = true;
                startButton.Text = "Restart";
            }
        }

        /// <summary>
        /// Примитивизм, однако
        /// </summary>
        private void SetUp()
        {
            racingTrack.Bikes.Clear();
            // The start button also lives in this panel, so the cast filters it out. Bikes join
            // the track in panel order.
            foreach (var o in statusBar.Controls)
            {
                var bcs = o as BikeStatusControl;
                if (bcs == null)
                    continue;

                var bike = bcs.Bike;

                racingTrack.Bikes.Add(bike);
                bike.Enabled = true;
            }

            racingTrack.PlaceBikes();
        }
    }
}
