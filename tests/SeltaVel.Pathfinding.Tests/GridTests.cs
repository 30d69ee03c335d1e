/*
 * Checks that the grid manager keeps one data object per frame. It also checks that a node found
 * by world position is the very node found by its grid index, across block borders and at negative
 * coordinates. Moving the frame must yield new nodes whose altitudes stay the same.
 */
using SeltaVel.Core.Types;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames.Points;
using SeltaVel.Pathfinding.Grids;
using UnityEngine;
using Xunit;

namespace SeltaVel.Pathfinding.Tests
{
    public class GridTests
    {
        /// <summary>
        /// Altitude is x plus z / 1000, so each cell's height tells where it was sampled.
        /// </summary>
        private class SlopeTerrain : IAltitudeFinder
        {
            /// <summary>
            /// At z = 500 the altitude is x + 0.5, the value the loop below expects for each
            /// sampled x.
            /// </summary>
            public float FindAltitudeOfTerrain(UniversalFrame frame, Vector3 position) => position.x + position.z / 1000f;
        }

        [Fact]
        public void NodesAreFoundByWorldPositionAndByIndexAcrossBlockBorders()
        {
            UniversalFrame frame = Game.NewFrame(new SlopeTerrain());
            PathfindingFrameData data = PathfindingGridManager.Instance.GetData(frame);
            Assert.Same(data, PathfindingGridManager.Instance.GetData(frame));

            // 2490 is the last cell of block 2 and 2500 the first of block 3; 2.5 rounds to even.
            foreach ((float x, int index) in new[] { (2490f, 249), (2500f, 250), (-2500f, -250), (-2510f, -251) })
            {
                PathfindingGridNode byPosition = data.GetNode(new Vector3(x, 0f, 500f));
                Assert.Same(byPosition, data.GetNode(index, 50));
                Assert.Equal(x + 0.5f, byPosition.TerrainAltitude);
                Assert.Equal(index, byPosition.TotalGridX);
            }
            // Cells 249 and 250 lie in different blocks.
            Assert.NotEqual(data.GetNode(249, 0).XCoordOfGrid, data.GetNode(250, 0).XCoordOfGrid);

            PathfindingGridNode before = data.GetNode(new Vector3(100f, 0f, 100f));
            // Shifting the frame by one unit gives fresh node objects, but the heights match
            // because the terrain is sampled at the same frame-local position.
            frame.Placement = new UniversalTransform(new Vector3d(1, 0, 0));
            PathfindingGridNode after = data.GetNode(new Vector3(100f, 0f, 100f));
            Assert.NotSame(before, after);
            Assert.Equal(before.TerrainAltitude, after.TerrainAltitude);
        }
    }
}
