/*
 * Tests that Dr3D.OrderPoints reorders triangles and records their original indices in List.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Xunit;

namespace SpaceExplorer.Tests
{
    public class Dr3DTests
    {
        static CustomVertex.PositionColored[] Triangles(params float[] firstVertexX)
        {
            var vertices = new CustomVertex.PositionColored[firstVertexX.Length * 3];
            for (int i = 0; i < firstVertexX.Length; i++)
            {
                // Only the first vertex is placed, at the X given as the argument, and the second
                // vertex carries the triangle's index as Color, so the order can be read back from
                // both.
                vertices[i * 3].Position = new Vector3(firstVertexX[i], 0, 0);
                vertices[i * 3 + 1].Color = i;
            }
            return vertices;
        }

        [Fact]
        public void OrderPointsSortsTrianglesFarToNearFromTheCamera()
        {
            var draw = new Dr3D();
            draw.TrnA.CX = 10;
            // With CX at 10 the X distances are 5, 100, 50 and 2, which gives the far-to-near
            // indices 1, 2, 0, 3.
            var ordered = draw.OrderPoints(Triangles(15, 110, -40, 12), 12, false);
            Assert.Equal(new float[] { 110, -40, 15, 12 }, new[] { ordered[0].X, ordered[3].X, ordered[6].X, ordered[9].X });
            Assert.Equal(new[] { 1, 2, 0, 3 }, new[] { ordered[1].Color, ordered[4].Color, ordered[7].Color, ordered[10].Color });
            Assert.Equal(new long[] { 1, 2, 0, 3 }, draw.List);
        }
    }
}
