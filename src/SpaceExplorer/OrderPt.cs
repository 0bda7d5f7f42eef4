/*
 * Holds a double pz and a long id, defaulting to -1.
 */
namespace SpaceExplorer
{
    class OrderPt
    {
        public double pz = 0;
        public long id = -1;
    }
}
