/*
 * Models a crack in 2D with start and end points, a width, a user-defined flag and a point path.
 * It copies these from another crack through a virtual step that Crack extends.
 */
using GARTEBEX.Imaging.Model.Geometry;
using System;

namespace GARTEBEX.Imaging.Model
{
    public class WebCrack
    {
        public bool IsUserDefined { get; set; }

        public float CrackWidthMM { get; set; }

        public Pointf StartPt2D { get; set; }

        public Pointf EndPt2D { get; set; }

        public Point[] Path { get; set; }

        public WebCrack()
        {
        }

        /// <summary>
        /// The Z of both points is dropped, and X and Y are narrowed to float.
        /// </summary>
        public WebCrack(float width, Point3D start, Point3D end)
        {
            StartPt2D = new Pointf((float)start.X, (float)start.Y);
            EndPt2D = new Pointf((float)end.X, (float)end.Y);
            CrackWidthMM = width;
        }

        /// <summary>
        /// Pointf values are assigned as they stand. A null source Path leaves this one unchanged,
        /// and null entries in the path stay null.
        /// </summary>
        internal virtual void DeepCloneMembers(WebCrack other)
        {
            if (other == null)
                return;

            StartPt2D = other.StartPt2D;
            EndPt2D = other.EndPt2D;
            CrackWidthMM = other.CrackWidthMM;
            IsUserDefined = other.IsUserDefined;

            if (other.Path != null)
            {
                // Point is a class, so each point is copied too; the clone's Path shares none of them.
                Path = new Point[other.Path.Length];
                for (var i = 0; i < Path.Length; i++)
                    if (other.Path[i] != null) Path[i] = new Point(other.Path[i].X, other.Path[i].Y);
            }
        }
    }
}
