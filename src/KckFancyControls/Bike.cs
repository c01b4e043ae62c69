using System.Drawing;

namespace KckFancyControls
{
    /// <summary>
    /// A player's bike. Px and Py are in the track's units. Heading is where the bike points and
    /// Direction where it travels, both in radians, anticlockwise on screen from the x axis.
    /// </summary>
    public class Bike
    {
        public Color Color { get; set; }
        public bool Enabled { get; set; }
        public WorldState State { get; set; }
        public double TurnRate { get; set; }

        public double Px { get; set; }
        public double Py { get; set; }
        public double Heading { get; set; }
        public double Direction { get; set; }
        public double Speed { get; set; }
    }
}
