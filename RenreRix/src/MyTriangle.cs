/*
 * Fills a triangle whose three vertices are My3DPoint references, shading it from m_LightPoint.
 * GetColor derives a vertex colour from the angle between the face normal and the light direction,
 * optionally adds a highlight, and clamps each channel to 0..255. Render projects the vertices,
 * then either fills flat with vertex 0's colour or blends three vertex colours with gradient
 * brushes. Those colours come from lighting or from SetColors.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RenreRix
{
    class MyTriangle : My3DObject
    {
        /// <summary>
        /// The default constructor leaves all three entries null, so vertices must be set before
        /// any coordinate is read.
        /// </summary>
        private My3DPoint[] m_points=null;
        
        //Для обсчета освещения.
        private const double c_Specular = 30;// for specular highlight
        private const double c_Gamma = 16;// for specular highlight
        /// <summary>
        /// Returns false only for a null array or three points that coincide within tolerance;
        /// three distinct points in a line still pass. A null vertex makes != throw.
        /// </summary>
        public bool IsCorrect()
        {
            if (m_points == null) return false;
            else
            {
                bool res = false;
                res = res || m_points[0] != m_points[1];
                res = res || m_points[1] != m_points[2];
                res = res || m_points[2] != m_points[0];
                return res;
            }
        }

        /// <summary>
        /// The normal is (p[i2] − p[index]) × (p[i1] − p[index]), and the light vector runs from
        /// the vertex to m_LightPoint. cos_o is the cosine between them. A near-zero length of
        /// either gives black.
        /// </summary>
        public Color GetColor(int index)
        {
            int i1 = (index + 1) % 3, i2 = (index + 2) % 3;
            double x1 = m_points[i2].X - m_points[index].X,
                y1 = m_points[i2].Y - m_points[index].Y,
                z1 = m_points[i2].Z - m_points[index].Z;
            
            double x2 = m_points[i1].X - m_points[index].X,
                y2 = m_points[i1].Y - m_points[index].Y,
                z2 = m_points[i1].Z - m_points[index].Z;
            
            double a = y1 * z2 - z1 * y2,
                b = z1 * x2 - x1 * z2,
                c = x1 * y2 - y1 * x2;
            
            double x1l = m_LightPoint.X - m_points[index].X,
                y1l = m_LightPoint.Y - m_points[index].Y,
                z1l = m_LightPoint.Z - m_points[index].Z;
            
            double nx, ny, nz;//normal
            nx = a; ny = b; nz = c;
            double lx = x1l, ly = y1l, lz = z1l;

            double nlen = Math.Sqrt(nx * nx + ny * ny + nz * nz);
            double llen = Math.Sqrt(lx * lx + ly * ly + lz * lz);
            if (llen < 0.0001 || nlen < 0.0001) return Color.Black;
            double cos_o = (nx * lx + ny * ly + nz * lz) / (llen * nlen);
            double fillcoef;//for "adding" some another color in surface

            // When nz ≥ 0, cos_o is mapped from −1..1 onto 0..1, so a face turned from the light
            // keeps some colour; otherwise negative values clamp to 0. For example, cos_o = 0 with
            // red 200 gives 100 if nz ≥ 0 and 0 otherwise.
            if (nz >=0) fillcoef = (1+cos_o) / 2d;
            else fillcoef = cos_o;
            double rC = m_color.R * fillcoef, gC = m_color.G * fillcoef, bC = m_color.B * fillcoef;
            if (rC < 0) rC = 0;
            if (gC < 0) gC = 0;
            if (bC < 0) bC = 0;
            if (m_bSpecular && cos_o > 0)
            { // use Phong lighting model
                // Scales the normal to the light vector's projection on it, so q = 2n − l is l
                // reflected about the normal. q keeps l's length, which the earlier check keeps
                // above 0.0001, so qlen is never zero.
                fillcoef = llen * cos_o;
                nx = nx / nlen * fillcoef; ny = ny / nlen * fillcoef; nz = nz / nlen * fillcoef;
                double qx, qy, qz, qlen, cos_b;
                qx = 2 * nx - lx; qy = 2 * ny - ly; qz = 2 * nz - lz;
                qlen = Math.Sqrt(qx * qx + qy * qy + qz * qz);
                // Positive only when the reflected ray points toward −Z.
                cos_b = -qz / qlen;
                if (cos_b > 0)
                {
                    // Adds at most 30 to each channel, at cos_b = 1. For example, cos_b = 0.75
                    // gives 30·e^−1 ≈ 11.0.
                    fillcoef = c_Specular * Math.Exp(-(1-cos_b) * (1-cos_b) * c_Gamma);
                    rC += fillcoef;
                    gC += fillcoef;
                    bC += fillcoef;
                }
            }
            if (rC > 255) rC = 255;
            if (gC > 255) gC = 255;
            if (bC > 255) bC = 255;

                return Color.FromArgb((int)rC, (int)gC, (int)bC);
        }
        
        public MyTriangle()
        {
            m_points = new My3DPoint[3];
        }

        public bool Specular
        {
            get { return m_bSpecular; }
            set { m_bSpecular = value; }
        }
        private bool m_bSpecular=true;
        private Color[] m_colors = null;
        /// <summary>
        /// The array itself is kept. When non-null, gradient rendering uses its first three entries
        /// instead of the lighting; the flat model ignores it.
        /// </summary>
        public void SetColors(Color[] colors)
        {
            m_colors = colors;
        }
        public MyTriangle(My3DPoint point1, My3DPoint point2, My3DPoint point3)
        {
            m_points = new My3DPoint[3];
            m_points[0] = point1;
            m_points[1] = point2;
            m_points[2] = point3;
        }
        public My3DPoint GetPoint(int index)
        {
            return m_points[index];
        }
        public void SetPoint(int index, My3DPoint point)
        {
            m_points[index] = point;
        }
        /// <summary>
        /// Keeps the caller's array, not a copy, so later writes to that array change this
        /// triangle.
        /// </summary>
        public void SetPoints(ref My3DPoint[] points)
        {
            m_points = points;
        }
        public void SetPoints(ref My3DPoint point1, ref My3DPoint point2, ref My3DPoint point3)
        {
            m_points[0] = point1;
            m_points[1] = point2;
            m_points[2] = point3;
        }
        /// <summary>
        /// Unnormalized: its length is twice the triangle's area, and its direction follows the
        /// vertex order.
        /// </summary>
        public My3DPoint GetNormal(int index)
        {
            int i1 = (index + 1) % 3, i2 = (index + 2) % 3;
            double x1 = m_points[i2].X - m_points[index].X,
                y1 = m_points[i2].Y - m_points[index].Y,
                z1 = m_points[i2].Z - m_points[index].Z;
            
            double x2 = m_points[i1].X - m_points[index].X,
                y2 = m_points[i1].Y - m_points[index].Y,
                z2 = m_points[i1].Z - m_points[index].Z;
            
            double a = y1 * z2 - z1 * y2,
                b = z1 * x2 - x1 * z2,
                c = x1 * y2 - y1 * x2;
            
            return new My3DPoint(a, b, c);
        }

        public override Color MyColor
        {
            get
            {
                return m_color;
            }
            set
            {
                m_color = value;
            }
        }

        public override double GetZ()
        { //выдать определяющую Z-координату
            // Самую дальнюю...
            double result = m_points[0].Z;
            if (m_points[1].Z < result) result = m_points[1].Z;
            if (m_points[2].Z < result) result = m_points[2].Z;
            return result;
        }
        /// <summary>
        /// Only the drawn coordinates are projected; GetColor still lights the unprojected 3D
        /// vertices.
        /// </summary>
        public override void Render(ref Graphics g)
        {
            PointF[] ptrList = new PointF[3];
            if (m_bPerspective)
                for (int i = 0; i < 3; i++)
                {
                    My3DPoint PT = PerspectiveTransform.GetVal(m_points[i]);
                    ptrList[i] = PT.RealPoint;
                }
            else for (int i = 0; i < 3; i++)
                {
                    ptrList[i] = m_points[i].RealPoint;
                }
            if (m_ligthModel == LigthModel.Simple)
                using (SolidBrush brush = new SolidBrush(GetColor(0)))
                    g.FillPolygon(brush, ptrList);
            else
            {
                // Strokes each edge with a 2-pixel pen blending its two vertex colours. The fill,
                // drawn after the edges, is a path gradient centred on vertex 0 and blending
                // toward the other vertex colours.
                if (m_colors == null)
                {
                    PathGradientBrush brush = new PathGradientBrush(ptrList);
                    Color color1 = GetColor(0), color2 = GetColor(1), color3 = GetColor(2);
                    Color[] colors = new Color[3] { color1, color2, color3 };
                    brush.SurroundColors = colors;
                    brush.CenterPoint = ptrList[0];
                    brush.CenterColor = color1;
                    for (int i = 0; i < 3; i++)
                    {
                        LinearGradientBrush lb = new LinearGradientBrush(ptrList[i], ptrList[(i + 1) % 3], colors[i], colors[(i + 1) % 3]);
                        g.DrawLine(new Pen(lb, 2.0f), ptrList[i].X, ptrList[i].Y, ptrList[(i + 1) % 3].X, ptrList[(i + 1) % 3].Y);
                    }
                    g.FillPolygon(brush, ptrList);

                }
                else
                {
                    // The edge loop reads m_colors[0..2], so at least three entries are needed.
                    PathGradientBrush brush = new PathGradientBrush(ptrList);
                    brush.SurroundColors = m_colors;
                    brush.CenterPoint = ptrList[0];
                    brush.CenterColor = m_colors[0];
                    for (int i = 0; i < 3; i++)
                    {
                        LinearGradientBrush lb = new LinearGradientBrush(ptrList[i], ptrList[(i + 1) % 3], m_colors[i], m_colors[(i + 1) % 3]);
                        g.DrawLine(new Pen(lb, 2.0f), ptrList[i].X, ptrList[i].Y, ptrList[(i + 1) % 3].X, ptrList[(i + 1) % 3].Y);
                    }
                    g.FillPolygon(brush, ptrList);
                }
            }
        }
        public override void RotateYZ(double angle)
        {
            for (int i = 0; i < 3; i++) m_points[i] = RotateYZPoint(angle, m_points[i]);
        }

        public override void RotateXZ(double angle)
        {
            for (int i = 0; i < 3; i++) m_points[i] = RotateXZPoint(angle, m_points[i]);
        }

        public override void Transform(Matrix A)
        {
            // New point objects replace the vertices, so this triangle stops sharing them with
            // other items.
            for (int i = 0; i < 3; i++) m_points[i] = A * m_points[i];
        }
        
        public override void Transform(double dX, double dY)
        {
            // Moves the shared vertex objects in place, so a vertex held by several triangles is
            // shifted once per triangle translated.
            for (int i = 0; i < 3; i++) m_points[i].Translate(dX, dY);
        }

        /// <summary>
        /// Compares vertices in stored order, so the same triangle listed from another starting
        /// vertex is unequal. Null operands throw.
        /// </summary>
        static public bool operator ==(MyTriangle tr1, MyTriangle tr2)
        {
            bool result = true;
            for (int i = 0; i < 3; i++)
            {
                result = result && tr1.m_points[i] == tr2.m_points[i];
                if (!result) { break; }
            }
            return result;
        }

        static public bool operator !=(MyTriangle tr1, MyTriangle tr2)
        {
            bool result = false;
            for (int i = 0; i < 3; i++)
            {
                result = result || tr1.m_points[i] != tr2.m_points[i];
                if (result) { break; }
            }
            return result;
        }

        public override bool Equals(object obj)
        {
            bool result = false;
            if (obj is MyTriangle) result = obj as MyTriangle == this;
            return result;
        }
        public override int GetHashCode()
        { return 1;
        }

        public override string ToString()
        {
            return "MyTriangle";
        }
    }
}
