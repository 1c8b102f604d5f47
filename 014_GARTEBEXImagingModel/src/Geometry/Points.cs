namespace GARTEBEX.Imaging.Model.Geometry
{
    /// <summary>
    /// A point in 3D space (grid, survey or station coordinates). It is a value type, so copying a
    /// model copies its points.
    /// </summary>
    public struct Point3D
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }
    }

    /// <summary>
    /// A 2D point in single precision, the image-plane form of a crack's end points.
    /// </summary>
    public struct Pointf
    {
        public float X { get; set; }

        public float Y { get; set; }

        public Pointf(float x, float y)
        {
            X = x;
            Y = y;
        }
    }
}
