using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace KckFancyControls
{
    /// <summary>
    /// A bike's panel in the status bar: its colour, turn rate and speed.
    /// </summary>
    public class BikeStatusControl : Label
    {
        public BikeStatusControl(Bike bike)
        {
            Bike = bike;
            Size = new Size(123, 36);
            BikeUpdated();
        }

        public Bike Bike { get; private set; }

        public void BikeUpdated()
        {
            // A new colour shows on the track too, so the form is redrawn then.
            var form = FindForm();
            if (form != null && BackColor != Bike.Color)
                form.Invalidate(true);

            BackColor = Bike.Color;
            ForeColor = Bike.Color.GetBrightness() < 0.5 ? Color.White : Color.Black;
            Text = String.Format(CultureInfo.InvariantCulture, "Turn {0:0.00}\nSpeed {1:0.000}",
                Bike.TurnRate, Bike.Speed);
        }
    }
}
