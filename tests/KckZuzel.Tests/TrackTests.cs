/*
 * Renders track.svg in a 600 × 400 control and checks how RacingTrackControl reads terrain from
 * the drawing, places bikes on the start line, and behaves without any track. Positions are given
 * in the track's own units.
 */
using System.Drawing;
using System.Linq;
using KckFancyControls;
using Xunit;

namespace KckZuzel.Tests
{
    public class TrackTests
    {
        [Fact]
        public void TerrainAtTellsTheTrackFileApart()
        {
            // Size is set before SvgTrack, so the resize runs with no document loaded; the
            // explicit OnTrackResized call renders the track.
            var track = new RacingTrackControl { Size = new Size(600, 400), SvgTrack = "track.svg" };
            track.OnTrackResized();

            Assert.Equal(Terrain.Infield, track.TerrainAt(0.5, 0.3));
            Assert.Equal(Terrain.Track, track.TerrainAt(0.5, 0.5));
            Assert.Equal(Terrain.Fence, track.TerrainAt(0.01, 0.01));
            // A negative x falls outside the bitmap, which counts as fence.
            Assert.Equal(Terrain.Fence, track.TerrainAt(-0.5, 2));
        }

        [Fact]
        public void PlacedBikesStandApartOnTheSurfaceThroughAResize()
        {
            var track = new RacingTrackControl { Size = new Size(600, 400), SvgTrack = "track.svg" };
            track.OnTrackResized();
            for (int i = 0; i < 3; i++)
                track.Bikes.Add(new Bike { Speed = 1, Heading = 2 });
            track.PlaceBikes();

            // All three bikes must end up at distinct points on the start line.
            Assert.Equal(3, track.Bikes.Select(b => new PointF((float)b.Px, (float)b.Py)).Distinct().Count());
            Assert.All(track.Bikes, b => Assert.Equal(Terrain.Track, track.TerrainAt(b.Px, b.Py)));
            // The start line is on the bottom straight, so anticlockwise is along the x axis.
            Assert.All(track.Bikes, b => Assert.Equal(0, b.Heading, 9));
            // PlaceBikes resets the starting speed of 1 to zero.
            Assert.All(track.Bikes, b => Assert.Equal(0, b.Speed));

            // Changing the size re-renders the track at a new scale. Bike positions stay in track
            // units, so they must still fall on the racing surface.
            track.Size = new Size(300, 500);
            Assert.All(track.Bikes, b => Assert.Equal(Terrain.Track, track.TerrainAt(b.Px, b.Py)));
        }

        [Fact]
        public void WithoutATrackNothingIsLaidOut()
        {
            // With no document, OnTrackResized leaves no bitmap and PlaceBikes returns early, so
            // every point reads as fence.
            var track = new RacingTrackControl { SvgTrack = null };
            track.Bikes.Add(new Bike());
            track.OnTrackResized();
            track.PlaceBikes();
            Assert.Equal(Terrain.Fence, track.TerrainAt(0.5, 0.5));
        }
    }
}
