/*
 * Plane is a struct, so it is copied on each assignment. Point is a class holding integer X and Y,
 * so assignments share one object.
 */
namespace GARTEBEX.Imaging.Model.Geometry
{
    public struct Plane
    {
        public double A { get; set; }

        public double B { get; set; }

        public double C { get; set; }

        public double D { get; set; }
    }

    public class Point
    {
        public int X { get; set; }

        public int Y { get; set; }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
