using System;
using KckFancyControls;

namespace KckZuzel
{
    /// <summary>
    /// The race rules for one bike, with the values of its WorldState. Angles are anticlockwise on
    /// screen and positions in the track's units.
    /// </summary>
    class Engine
    {
        public void Turn(Bike bike, double dt)
        {
            bike.Heading += bike.TurnRate * dt;
        }

        /// <summary>
        /// The bike speeds up to Max Speed. Its direction of travel follows the heading only by the
        /// Slip Inhibit share each step, so a turning bike slides.
        /// </summary>
        public void Move(Bike bike, double dt)
        {
            var state = bike.State;
            bike.Speed = Math.Min(bike.Speed + state.Acceleration, state.MaxSpeed);
            bike.Direction += (bike.Heading - bike.Direction) * state.SlipInhibit;
            bike.Px += bike.Speed * dt * Math.Cos(bike.Direction);
            bike.Py -= bike.Speed * dt * Math.Sin(bike.Direction);
        }

        /// <summary>
        /// The racing surface leaves the bike alone. The infield slows it; the fence undoes its last
        /// step and slows it the same way.
        /// </summary>
        public void ApplyTerrainEffect(Bike bike, Terrain terrain)
        {
            if (terrain == Terrain.Track)
                return;

            if (terrain == Terrain.Fence)
            {
                bike.Px -= bike.Speed * bike.State.TimeStep * Math.Cos(bike.Direction);
                bike.Py += bike.Speed * bike.State.TimeStep * Math.Sin(bike.Direction);
            }
            bike.Speed *= bike.State.SpeedConservation;
        }
    }
}
