/*
 * Models a crack as 3D end, middle and survey points, an image region and a serial number, on top
 * of the 2D data in WebCrack. The StartPt and EndPt setters refresh the inherited 2D points from X
 * and Y, so the two views stay in step only when callers go through these setters.
 * DeepCloneMembers copies the WebCrack part first, then copies the Crack members only when the
 * source is itself a Crack.
 */
using GARTEBEX.Imaging.Model.Geometry;

namespace GARTEBEX.Imaging.Model
{
    public class Crack : WebCrack
    {
        private Point3D _startPt3D;
        private Point3D _endPt3D;

        public Crack()
        {
        }

        /// <summary>
        /// A plain WebCrack source leaves the 3D points, region and serial number at their
        /// defaults.
        /// </summary>
        public Crack(WebCrack other)
        {
            DeepCloneMembers(other);
        }

        /// <summary>
        /// The arguments come in the order end, start, mid, then surveyEnd, surveyStart, surveyMid.
        /// The base constructor and the StartPt and EndPt setters both set the 2D points from the
        /// same values.
        /// </summary>
        public Crack(Crack.Roi roi, float width, Point3D end, Point3D start, Point3D mid, Point3D surveyEnd,
            Point3D surveyStart, Point3D surveyMid) : base(width, start, end)
        {
            RoiValue = roi;
            EndPt = end;
            MidPt = mid;
            StartPt = start;
            SurveyEndPt = surveyEnd;
            SurveyMidPt = surveyMid;
            SurveyStartPt = surveyStart;
        }

        public Point3D EndPt
        {
            get => _endPt3D;
            set
            {
                _endPt3D = value;
                // Z is dropped, and X and Y are narrowed to float.
                EndPt2D = new Pointf((float) _endPt3D.X, (float) _endPt3D.Y);
            }
        }

        public Point3D StartPt
        {
            get => _startPt3D;
            set
            {
                _startPt3D = value;
                StartPt2D = new Pointf((float) _startPt3D.X, (float) _startPt3D.Y);
            }
        }

        public Point3D MidPt { get; set; }

        public Roi RoiValue { get; set; }

        public Point3D SurveyEndPt { get; set; }

        public Point3D SurveyMidPt { get; set; }

        public Point3D SurveyStartPt { get; set; }

        public uint SerialNumber { get; set; }

        internal override void DeepCloneMembers(WebCrack other)
        {
            // This runs first so that the setters below rewrite the 2D points from the source's 3D
            // points.
            base.DeepCloneMembers(other);

            if (!(other is Crack otherC)) return;

            // A source with no region yields a zeroed Roi, because new Roi(null) copies nothing.
            // RoiValue is therefore never null and never shared with the source.
            RoiValue = new Roi(otherC.RoiValue);
            EndPt = otherC.EndPt;
            MidPt = otherC.MidPt;
            StartPt = otherC.StartPt;
            SurveyEndPt = otherC.SurveyEndPt;
            SurveyMidPt = otherC.SurveyMidPt;
            SurveyStartPt = otherC.SurveyStartPt;
            SerialNumber = otherC.SerialNumber;
        }

        public class Roi
        {
            public Roi()
            {
            }

            public Roi(Roi other)
            {
                DeepCloneMembers(other);
            }

            public Roi(int heigh, int width, int x0, int x1, int y0, int y1)
            {
                Height = heigh;
                Width = width;
                X0 = x0;
                X1 = x1;
                Y0 = y0;
                Y1 = y1;
            }

            public int Height { get; set; }

            public int Width { get; set; }

            public int X0 { get; set; }

            public int X1 { get; set; }

            public int Y0 { get; set; }

            public int Y1 { get; set; }

            internal void DeepCloneMembers(Roi other)
            {
                if (other == null) return;

                Height = other.Height;
                Width = other.Width;
                X0 = other.X0;
                X1 = other.X1;
                Y0 = other.Y0;
                Y1 = other.Y1;
            }
        }
    }
}
