using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Svg;

namespace KckFancyControls
{
    public enum Terrain
    {
        Track,
        Infield,
        Fence
    }

    /// <summary>
    /// Draws the SVG track and the bikes on it. Bike positions are in the track's own units; the
    /// control scales them to its size for painting and for TerrainAt.
    /// </summary>
    public class RacingTrackControl : Control
    {
        private string m_svgTrack;
        private SvgDocument m_document;
        private Bitmap m_track;
        private float m_scale;

        public RacingTrackControl()
        {
            DoubleBuffered = true;
        }

        public List<Bike> Bikes { get; } = new List<Bike>();

        public string SvgTrack
        {
            get { return m_svgTrack; }
            set
            {
                m_svgTrack = value;
                m_document = value == null ? null : SvgDocument.Open(value);
            }
        }

        /// <summary>
        /// Renders the track as large as the control's size allows.
        /// </summary>
        public void OnTrackResized()
        {
            if (m_track != null)
                m_track.Dispose();
            m_track = null;

            if (m_document != null && Width > 0 && Height > 0)
            {
                var size = m_document.GetDimensions();
                m_scale = Math.Min(Width / size.Width, Height / size.Height);
                m_track = m_document.Draw(Math.Max(1, (int)(size.Width * m_scale)),
                    Math.Max(1, (int)(size.Height * m_scale)));
            }
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            OnTrackResized();
        }

        /// <summary>
        /// The terrain from the track's colour at that point: green is the infield, sand (red well
        /// above blue) the racing surface, anything else, and all outside the track, the fence.
        /// </summary>
        public Terrain TerrainAt(double x, double y)
        {
            int px = (int)Math.Floor(x * m_scale), py = (int)Math.Floor(y * m_scale);
            if (m_track == null || px < 0 || py < 0 || px >= m_track.Width || py >= m_track.Height)
                return Terrain.Fence;

            var c = m_track.GetPixel(px, py);
            if (c.G > c.R)
                return Terrain.Infield;
            return c.R > c.B + 64 ? Terrain.Track : Terrain.Fence;
        }

        /// <summary>
        /// Spreads the bikes evenly along the line with id "start", standing and facing
        /// anticlockwise round the track's centre.
        /// </summary>
        public void PlaceBikes()
        {
            if (m_document == null)
                return;

            var start = m_document.GetElementById<SvgLine>("start");
            var size = m_document.GetDimensions();
            float x1 = start.StartX, y1 = start.StartY, x2 = start.EndX, y2 = start.EndY;
            var heading = Math.Atan2((x1 + x2 - size.Width) / 2, (y1 + y2 - size.Height) / 2);

            for (int i = 0; i < Bikes.Count; i++)
            {
                var t = (i + 1.0) / (Bikes.Count + 1);
                Bikes[i].Px = x1 + t * (x2 - x1);
                Bikes[i].Py = y1 + t * (y2 - y1);
                Bikes[i].Heading = Bikes[i].Direction = heading;
                Bikes[i].Speed = 0;
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (m_track == null)
                return;

            e.Graphics.DrawImage(m_track, 0, 0);
            foreach (var bike in Bikes)
            {
                using (var brush = new SolidBrush(bike.Color))
                    e.Graphics.FillEllipse(brush, (float)(bike.Px * m_scale) - 5,
                        (float)(bike.Py * m_scale) - 5, 10, 10);
            }
        }
    }
}
