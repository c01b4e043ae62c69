/*
 * Runs the real Form1 and talks to it over TCP on port 1234, the way clients do. Each test opens
 * connections, sends text commands, and then polls the status bar and the racing track until the
 * expected state appears. All reads go through the form's UI thread. Tests run one at a time
 * because they share a single form and port. Each test ends by disconnecting and waiting for the
 * status bar to empty, so the next test starts with no bikes.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using KckFancyControls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KckZuzel.Tests
{
    /// <summary>
    /// Runs Form1 as the program does, with its message loop on a thread of its own. The server it
    /// starts is never stopped, so all the tests share this one form.
    /// </summary>
    public class FormFixture : IDisposable
    {
        /// <summary>
        /// One form is created per test class. FormTests receives it through IClassFixture.
        /// </summary>
        public readonly Form1 Form = new Form1();

        public FormFixture()
        {
            // The Shown event tells the fixture that the message loop is running and the window
            // handle exists, so Invoke calls from the tests can succeed.
            var shown = new ManualResetEvent(false);
            Form.Shown += (s, e) => shown.Set();
            // A background thread does not keep the test process alive if Close never takes
            // effect.
            var thread = new Thread(() => Application.Run(Form)) { IsBackground = true };
            // Windows Forms requires a single-threaded apartment for the thread that runs its
            // message loop.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // This fails the fixture if the form has not appeared within 20 seconds.
            Assert.True(shown.WaitOne(20000));
        }

        public T Ui<T>(Func<T> f)
        {
            // Invoke blocks until f has run on the UI thread and returns the result as object, so
            // it is cast back to T.
            return (T)Form.Invoke(f);
        }

        public T Find<T>(string name) where T : Control
        {
            // The search covers nested controls. Indexing [0] throws if no control has that name.
            return Ui(() => (T)Form.Controls.Find(name, true)[0]);
        }

        public BikeStatusControl[] Panels()
        {
            var bar = Find<FlowLayoutPanel>("statusBar");
            // Only the bike panels are returned; any other control in the bar is ignored.
            return Ui(() => bar.Controls.OfType<BikeStatusControl>().ToArray());
        }

        /// <summary>
        /// Waits until the condition, checked on the UI thread, holds.
        /// </summary>
        public void Until(Func<bool> condition)
        {
            // The condition is polled every 20 ms. The test fails with "timed out" after 10
            // seconds.
            var watch = Stopwatch.StartNew();
            while (!Ui(condition))
            {
                Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            // Close must run on the UI thread, which also ends Application.Run.
            Form.Invoke(new Action(Form.Close));
        }
    }

    public class FormTests : IClassFixture<FormFixture>
    {
        private readonly FormFixture m_form;

        public FormTests(FormFixture form)
        {
            m_form = form;
        }

        private static StreamWriter Send(TcpClient client)
        {
            // AutoFlush sends each WriteLine at once, so the form receives a command without
            // waiting for the stream to close.
            return new StreamWriter(client.GetStream()) { AutoFlush = true };
        }

        [Fact]
        public void ClientsJoinSteerRecolourAndLeave()
        {
            var track = m_form.Find<RacingTrackControl>("racingTrack");
            BikeStatusControl panel = null;
            using (var first = new TcpClient("127.0.0.1", 1234))
            {
                // The lambda captures panel, so later checks use the panel created for this
                // connection.
                m_form.Until(() => (panel = m_form.Panels().SingleOrDefault()) != null);
                var bike = panel.Bike;
                // SequenceEqual compares references, so the track must hold the very same Bike
                // object as the panel.
                m_form.Until(() => track.Bikes.SequenceEqual(new[] { bike }));

                using (var second = new TcpClient("127.0.0.1", 1234))
                {
                    m_form.Until(() => m_form.Panels().Length == 2 && track.Bikes.Count == 2);
                    // The second bike must stand at a different point on the start line.
                    Assert.NotEqual(track.Bikes[0].Py, track.Bikes[1].Py);
                }
                // Closing the second client removes both its panel and its bike.
                m_form.Until(() => m_form.Panels().Length == 1 && track.Bikes.Count == 1);

                var writer = Send(first);
                writer.WriteLine("A 0.5");
                // The panel shows the turn rate with two decimals.
                m_form.Until(() => bike.TurnRate == 0.5 && panel.Text.Contains("Turn 0.50"));
                writer.WriteLine("C 255 0 0");
                m_form.Until(() => bike.Color.ToArgb() == Color.Red.ToArgb() && panel.BackColor == bike.Color);
            }
            // Once the last client disconnects, its panel is disposed as well as removed.
            m_form.Until(() => m_form.Panels().Length == 0 && track.Bikes.Count == 0 && panel.IsDisposed);
        }

        [Fact]
        public void BadCommandsKeepTheConnection()
        {
            using (var client = new TcpClient("127.0.0.1", 1234))
            {
                m_form.Until(() => m_form.Panels().Length == 1);
                var bike = m_form.Panels()[0].Bike;
                var color = bike.Color;

                var writer = Send(client);
                // Each malformed line is sent before a valid turn command. Waiting for 0.25 proves
                // the earlier lines were read past without dropping the connection.
                foreach (var line in new[] { "A x", "C 1 2", "C 300 0 0", "C a b c", "Hello", "A 0.25" })
                    writer.WriteLine(line);
                m_form.Until(() => bike.TurnRate == 0.25);
                Assert.Equal(color, bike.Color);
                Assert.Single(m_form.Panels());
            }
            m_form.Until(() => m_form.Panels().Length == 0);
        }

        [Fact]
        public void StartRacesAndRestartPutsTheBikesBack()
        {
            var start = m_form.Find<Button>("startButton");
            using (new TcpClient("127.0.0.1", 1234))
            {
                m_form.Until(() => m_form.Panels().Length == 1);
                var bike = m_form.Panels()[0].Bike;
                double px = bike.Px, py = bike.Py;

                // The click runs on the UI thread. Its returned text is not checked here.
                m_form.Ui(() => { start.PerformClick(); return start.Text; });
                // The bike has to move after Start before the button offers Restart.
                m_form.Until(() => bike.Px > px + 0.01 && start.Text == "Restart");

                // Restart puts the bike back at its placed position at rest and brings the button
                // back to Start.
                Assert.Equal("Start", m_form.Ui(() => { start.PerformClick(); return start.Text; }));
                Assert.Equal(px, bike.Px);
                Assert.Equal(py, bike.Py);
                Assert.Equal(0, bike.Speed);
            }
            m_form.Until(() => m_form.Panels().Length == 0);
        }
    }
}
