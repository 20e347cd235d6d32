/*
 * Builds closed GraphicsPath outlines of rectangles with any chosen corners rounded, for controls
 * to fill. Corners are added clockwise from the top-left. Each corner is either a quarter arc of
 * the given radius or, when its flag is absent, two straight legs meeting at the square corner.
 * GraphicsPath joins consecutive pieces with straight lines, which form the edges. Corner flags
 * are bits and combine with |.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;


namespace WD_SmartWare_Upgrader.Controls
{
    public struct GraphicsUtilities
    {
        /// <summary>
        /// Corner of a rectangle
        /// </summary>
        public enum RectangleCorners
        {
            None = 0,
            TopLeft = 1,
            TopRight = 2,
            BottomLeft = 4,
            BottomRight = 8,
            /// <summary>
            /// All is the four bits together: 1|2|4|8.
            /// </summary>
            All = 15
        }

        /// <summary>
        /// Get a rounded rectangle path with all corners rounded.
        /// </summary>
        /// <param name="r">The starting rectangle (will be used for width/height)</param>
        /// <param name="radius">Rounded corner radius</param>
        public static GraphicsPath GetRoundPath(Rectangle r, float radius)
        {
            return GetRoundPath(r, radius, RectangleCorners.All);
        }

        /// <summary>
        /// Each rounded corner's arc lies in a 2*radius square at that corner. For r = (0,0,100,22)
        /// and radius 4, the top-right box spans x 92..100, y 0..8 and sweeps from 270 to 360
        /// degrees. Square corners use legs of length radius, so they end where an arc would and
        /// the edges between corners stay the same.
        /// </summary>
        public static GraphicsPath GetRoundPath(Rectangle r, float radius, RectangleCorners corners)
        {
            float width = r.Width;
            float height = r.Height;
            float X = r.X;
            float Y = r.Y;

            float rX2 = radius * 2f;

            GraphicsPath path = new GraphicsPath();
            path.StartFigure();

            if ((RectangleCorners.TopLeft & corners) == RectangleCorners.TopLeft)
            {
                path.AddArc(X, Y, rX2, rX2, 180, 90);
            }
            else
            {
                PointF[] p1 = new PointF[3];
                p1[0] = new PointF(r.Left, r.Top + radius);
                p1[1] = new PointF(r.Left, r.Top);
                p1[2] = new PointF(r.Left + radius, r.Top);
                path.AddLines(p1);
            }
            // Places a marker after each corner, so a GraphicsPathIterator can step through the
            // path corner by corner.
            path.SetMarkers();

            if ((RectangleCorners.TopRight & corners) == RectangleCorners.TopRight)
            {
                path.AddArc(X + width - rX2, Y, rX2, rX2, 270, 90);
            }
            else
            {
                PointF[] p1 = new PointF[3];
                p1[0] = new PointF(r.Right - radius, r.Top);
                p1[1] = new PointF(r.Right, r.Top);
                p1[2] = new PointF(r.Right, r.Top + radius);
                path.AddLines(p1);
            }
            path.SetMarkers();

            if ((RectangleCorners.BottomRight & corners) == RectangleCorners.BottomRight)
            {
                path.AddArc(X + width - rX2, Y + height - rX2, rX2, rX2, 0, 90);
            }
            else
            {
                PointF[] p1 = new PointF[3];
                p1[0] = new PointF(r.Right, r.Bottom - radius);
                p1[1] = new PointF(r.Right, r.Bottom);
                p1[2] = new PointF(r.Right - radius, r.Bottom);
                path.AddLines(p1);
            }
            path.SetMarkers();

            if ((RectangleCorners.BottomLeft & corners) == RectangleCorners.BottomLeft)
            {
                path.AddArc(X, Y + height - rX2, rX2, rX2, 90, 90);
            }
            else
            {
                PointF[] p1 = new PointF[3];
                p1[0] = new PointF(r.Left + radius, r.Bottom);
                p1[1] = new PointF(r.Left, r.Bottom);
                p1[2] = new PointF(r.Left, r.Bottom - radius);
                path.AddLines(p1);
            }
            // Adds the left edge back to the start point.
            path.CloseFigure();

            return path;
        }

        /// <summary>
        /// Arc positions use width and height reduced by delta, while the square-corner legs still
        /// use r.Right and r.Bottom. With delta 1 on a 100x22 rectangle, a rounded top-right arc
        /// ends at x 99 but a square one reaches 100. The figure is neither started nor closed
        /// here, so a fill closes it implicitly but a stroke leaves the left edge undrawn.
        /// </summary>
        public static GraphicsPath GetRoundPath(Rectangle r, float radius, float delta, RectangleCorners corners)
        {
            float width = r.Width - delta;
            float height = r.Height - delta;
            float X = r.X;
            float Y = r.Y;
            float rX2 = radius * 2f;
            GraphicsPath path = new GraphicsPath();
            if ((RectangleCorners.TopLeft & corners) == RectangleCorners.TopLeft)
            {
                path.AddArc(X, Y, rX2, rX2, 180, 90);
            }
            else
            {
                PointF[] p1 = new PointF[3];
                p1[0] = new PointF(r.Left, r.Top + radius);
                p1[1] = new PointF(r.Left, r.Top);
                p1[2] = new PointF(r.Left + radius, r.Top);
                path.AddLines(p1);
            }
            path.SetMarkers();
            if ((RectangleCorners.TopRight & corners) == RectangleCorners.TopRight)
            {
                path.AddArc(X + width - rX2, Y, rX2, rX2, 270, 90);
            }
            else
            {
                PointF[] p1 = new PointF[3];
                p1[0] = new PointF(r.Right - radius, r.Top);
                p1[1] = new PointF(r.Right, r.Top);
                p1[2] = new PointF(r.Right, r.Top + radius);
                path.AddLines(p1);
            }
            path.SetMarkers();
            if ((RectangleCorners.BottomRight & corners) == RectangleCorners.BottomRight)
            {
                path.AddArc(X + width - rX2, Y + height - rX2, rX2, rX2, 0, 90);
            }
            else
            {
                PointF[] p1 = new PointF[3];
                p1[0] = new PointF(r.Right, r.Bottom - radius);
                p1[1] = new PointF(r.Right, r.Bottom);
                p1[2] = new PointF(r.Right - radius, r.Bottom);
                path.AddLines(p1);
            }
            path.SetMarkers();
            if ((RectangleCorners.BottomLeft & corners) == RectangleCorners.BottomLeft)
            {
                path.AddArc(X, Y + height - rX2, rX2, rX2, 90, 90);
            }
            else
            {
                PointF[] p1 = new PointF[3];
                p1[0] = new PointF(r.Left + radius, r.Bottom);
                p1[1] = new PointF(r.Left, r.Bottom);
                p1[2] = new PointF(r.Left, r.Bottom - radius);
                path.AddLines(p1);
            }

            return path;
        }
      
    }
}
