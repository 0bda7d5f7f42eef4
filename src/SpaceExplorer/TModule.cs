/*
 * Data holder: an int h, a float c, float triples RX–RZ and RadiX–RadiZ, and Rel1.
 */
namespace SpaceExplorer
{
    class TModule
    {
        public int h;
        public float c;
        public float RX;
        public float RY;
        public float RZ;
        public float RadiX;
        public float RadiY;
        public float RadiZ;
        public float Rel1 = 0;
    }
}
