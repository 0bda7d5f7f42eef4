/*
 * Data holder: float and double coordinates, RGB ints, intensity, two -1 indices.
 */
namespace SpaceExplorer
{
    class PointLight
    {
        public int Obi = -1;
        public int Lii = -1;
        public float PX, PY, PZ;
        public double X, Y, Z;
        public int R, G, B;
        public float Intensity = 0;
    }
}
