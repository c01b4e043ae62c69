/*
 * Checks the Engine's arithmetic on a bike with known world settings, stepping it by hand and
 * comparing against values worked out from the formulas in Turn, Move and ApplyTerrainEffect.
 */
using System;
using KckFancyControls;
using Xunit;

namespace KckZuzel.Tests
{
    public class EngineTests
    {
        private readonly Engine m_engine = new Engine();

        private static Bike NewBike()
        {
            // Each call builds a fresh WorldState, so no test sees another's changes; TimeStep
            // equals the 0.05 step the tests pass, which lets a fence push-back undo a Move
            // exactly.
            return new Bike
                {
                    State = new WorldState
                        {
                            SpeedConservation = 0.3, MaxSpeed = 0.12, Acceleration = 0.01,
                            SlipInhibit = 0.05, TimeStep = 0.05
                        }
                };
        }

        [Fact]
        public void TurnAddsRateTimesStepToTheHeading()
        {
            var bike = NewBike();
            bike.TurnRate = 0.5;
            m_engine.Turn(bike, 0.05);
            m_engine.Turn(bike, 0.05);
            // Two steps of 0.5 × 0.05 add 0.025 each to a heading that starts at 0.
            Assert.Equal(0.05, bike.Heading, 9);
        }

        [Fact]
        public void MoveSpeedsUpToTheCapAndTravelFollowsTheHeadingBySlipInhibit()
        {
            var bike = NewBike();
            bike.Heading = 1;
            m_engine.Move(bike, 0.05);
            Assert.Equal(0.01, bike.Speed, 9);
            // Direction moves 0.05 of the way from 0 towards a heading of 1.
            Assert.Equal(0.05, bike.Direction, 9);
            Assert.Equal(0.01 * 0.05 * Math.Cos(0.05), bike.Px, 9);
            // Py falls as the bike travels anticlockwise because screen y grows downwards.
            Assert.Equal(-0.01 * 0.05 * Math.Sin(0.05), bike.Py, 9);

            for (int i = 0; i < 50; i++)
                m_engine.Move(bike, 0.05);
            // Fifty more steps of 0.01 would give 0.51, so only the 0.12 cap explains this value.
            Assert.Equal(0.12, bike.Speed, 9);
        }

        [Fact]
        public void TerrainLeavesSlowsOrPushesBack()
        {
            var bike = NewBike();
            bike.Px = bike.Py = 0.5;
            m_engine.Move(bike, 0.05);
            m_engine.ApplyTerrainEffect(bike, Terrain.Track);
            Assert.Equal(0.01, bike.Speed, 9);

            var px = bike.Px;
            m_engine.ApplyTerrainEffect(bike, Terrain.Infield);
            Assert.Equal(0.003, bike.Speed, 9);
            // The infield slows the bike from 0.01 to 0.003 but leaves its position alone.
            Assert.Equal(px, bike.Px);

            m_engine.Move(bike, 0.05);
            m_engine.ApplyTerrainEffect(bike, Terrain.Fence);
            // The second Move raised the speed to 0.013 and advanced the bike 0.013 × 0.05 along
            // x; the fence subtracts the same amount, so the bike returns to px.
            Assert.Equal(px, bike.Px, 9);
            Assert.Equal(0.5, bike.Py, 9);
            Assert.Equal(0.013 * 0.3, bike.Speed, 9);
        }
    }
}
