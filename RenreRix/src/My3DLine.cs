/*
 * Draws one 3D segment as a 2D line between the X,Y of its two end points. When perspective is on,
 * the points are first mapped through PerspectiveTransform.GetVal. The end points are held as
 * references, so a segment built on shared points moves when those objects change in place. Colour
 * and width live in one Pen that is rebuilt whenever either changes.
 */
using System.Drawing;

namespace RenreRix
{
    class My3DLine: My3DObject
    {
        private My3DPoint m_StartPoint=new My3DPoint();
        private My3DPoint m_EndPoint=new My3DPoint();
        private Pen m_pen=new Pen(Color.Black,2.0f);
        public My3DLine()
        {
            m_StartPoint=new My3DPoint();
            m_EndPoint=new My3DPoint();
        }
        public My3DLine(My3DPoint StartPoint, My3DPoint EndPoint)
        {
            m_StartPoint=StartPoint; m_EndPoint=EndPoint;
        }
        /// <summary>
        /// Stores the same references as the plain constructor; the point objects are not copied.
        /// </summary>
        public My3DLine(ref My3DPoint StartPoint, ref My3DPoint EndPoint)
        {
            m_StartPoint=StartPoint; m_EndPoint=EndPoint;
        }

        public My3DPoint StartPoint
        {
            get{return m_StartPoint;}
            set{m_StartPoint=value;}
        }

        public My3DPoint EndPoint
        {
            get{return m_EndPoint;}
            set{m_EndPoint=value;}
        }

        /// <summary>
        /// Widths outside 1..16 are ignored without notice. An accepted width disposes the old pen
        /// and builds one in the current m_color.
        /// </summary>
        public float PenWidth
        {
            get
            {
                return m_pen.Width;
            }
            set
            {
                if (value >= 1.0f && value <= 16.0f)
                {
                    m_pen.Dispose();
                    m_pen = new Pen(m_color, value);
                }
            }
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
                float w = m_pen.Width;
                m_pen.Dispose();
                m_pen = new Pen(m_color, w);
            }
        }
        /// <summary>
        /// Ends at Z 3 and -2 give -2.
        /// </summary>
        public override double GetZ()
        { //выдать определяющую Z-координату
            return m_StartPoint.Z < m_EndPoint.Z ? m_StartPoint.Z : m_EndPoint.Z;
        }
        public override void Render(ref Graphics g)
        {
            if (!m_bPerspective)
                g.DrawLine(m_pen, m_StartPoint.RealPoint, m_EndPoint.RealPoint);
            else
            {
                My3DPoint P1T = PerspectiveTransform.GetVal(m_StartPoint);
                My3DPoint P2T = PerspectiveTransform.GetVal(m_EndPoint);
                g.DrawLine(m_pen, P1T.RealPoint, P2T.RealPoint);
            } 
        }
        public override void RotateYZ(double angle)
        {
            m_StartPoint = RotateYZPoint(angle, m_StartPoint);
            m_EndPoint = RotateYZPoint(angle, m_EndPoint);
        }

        public override void RotateXZ(double angle)
        {
            m_StartPoint = RotateXZPoint(angle, m_StartPoint);
            m_EndPoint = RotateXZPoint(angle, m_EndPoint);
        }

        /// <summary>
        /// Swaps in new point objects, so afterwards this segment no longer follows points it
        /// shared with a curve.
        /// </summary>
        public override void Transform(Matrix A)
        {
            m_StartPoint = A * m_StartPoint;
            m_EndPoint = A * m_EndPoint;
        }

        /// <summary>
        /// Moves the point objects themselves, so a point shared by two segments is shifted once
        /// for each segment translated.
        /// </summary>
        public override void Transform(double dX, double dY)
        {
            m_StartPoint.Translate(dX, dY);
            m_EndPoint.Translate(dX, dY);
        }

    }
}
