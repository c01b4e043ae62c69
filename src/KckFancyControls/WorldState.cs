namespace KckFancyControls
{
    /// <summary>
    /// The race settings from config.ini [World]. One instance is shared by every bike.
    /// </summary>
    public class WorldState
    {
        public double SpeedConservation { get; set; }
        public double MaxSpeed { get; set; }
        public double Acceleration { get; set; }
        public double SlipInhibit { get; set; }
        public double TimeStep { get; set; }
    }
}
