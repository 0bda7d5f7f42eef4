/*
 * Data holder for a point's three double coordinates X, Y, Z.
 */
namespace SpaceExplorer
{
    class PointS3D
    {
        public double X, Y, Z;
    }
}
