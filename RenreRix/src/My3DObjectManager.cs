/*
 * Keeps a list of My3DObject items plus an optional shared point array. The Perspective,
 * LightPoint and CenterPoint setters store the value and then assign it to every item currently
 * listed; items added later do not receive it. Rotations and transforms act only on m_points,
 * changing point objects in place. They therefore reach only items that refer to those same
 * objects, and do nothing while m_points is null.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;

namespace RenreRix
{
    class My3DObjectManager
    {
        protected ArrayList m_list = new ArrayList();
        protected My3DPoint m_LightPoint=new My3DPoint();
        protected My3DPoint m_CenterPoint=new My3DPoint();
        /// <summary>
        /// Remains null unless a subclass fills it, as My3DCurve.CreateCurve does.
        /// </summary>
        protected My3DPoint[] m_points = null;
        protected bool m_bPerspective = false;

        protected Color m_color = Color.Black;
        public bool Perspective
        {
            get { return m_bPerspective; }
            set
            {
                m_bPerspective = value;
                System.Collections.IEnumerator myEnumerator = m_list.GetEnumerator();
                while (myEnumerator.MoveNext())
                {
                    My3DObject i = (My3DObject)myEnumerator.Current;
                    i.Perspective = m_bPerspective;
                }
            }
        }
        public My3DPoint LightPoint
        {
            get { return m_LightPoint; }
            set
            {
                m_LightPoint = value;
                System.Collections.IEnumerator myEnumerator = m_list.GetEnumerator();
                while (myEnumerator.MoveNext())
                {
                    My3DObject i = (My3DObject)myEnumerator.Current;
                    i.LightPoint = m_LightPoint;
                }
            }
        }
        public My3DPoint CenterPoint
        {
            get
            { return m_CenterPoint; }
            set
            {
                m_CenterPoint = value;
                System.Collections.IEnumerator myEnumerator = m_list.GetEnumerator();
                while (myEnumerator.MoveNext())
                {
                    My3DObject i = (My3DObject)myEnumerator.Current;
                    i.CenterPoint = m_CenterPoint;
                }
            }
        }

        public int Count
        {
            get { return m_list.Count; }
        }

        /// <summary>
        /// An index at or past Count gives null. A negative index reaches ArrayList, which throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public My3DObject GetMy3DObject(int index)
        {
            return index < m_list.Count ? (My3DObject)m_list[index] : null;
        }
        /// <summary>
        /// Rotates each point's offset from m_CenterPoint in the YZ plane, then adds the centre
        /// back. With centre (0,0,0) and angle π/2, the point (0,1,0) becomes (0,0,1). All three
        /// values are computed before any is written, because V is the same object as m_points[i].
        /// </summary>
        public void RotateYZ(double angle)
        {
            if (m_points == null) return;
            double sin_q = Math.Sin(angle);
            double cos_q = Math.Cos(angle);
            for (int i = 0; i < m_points.Length; i++)
            {
                My3DPoint V = m_points[i];
                double x1 = V.X, y1 = cos_q * (V.Y - m_CenterPoint.Y) - sin_q * (V.Z - m_CenterPoint.Z) + m_CenterPoint.Y,
                    z1 = sin_q * (V.Y - m_CenterPoint.Y) + cos_q * (V.Z - m_CenterPoint.Z) + m_CenterPoint.Z;
                m_points[i].X = x1; m_points[i].Y = y1; m_points[i].Z = z1;
            }
        }
        /// <summary>
        /// With centre (1,0,0) and angle π/2, the point (2,0,0) becomes (1,0,1).
        /// </summary>
        public void RotateXZ(double angle)
        {
            if (m_points == null) return;
            double sin_q = Math.Sin(angle);
            double cos_q = Math.Cos(angle);
            for (int i = 0; i < m_points.Length; i++)
            {
                My3DPoint V = m_points[i];
                double x1 = cos_q * (V.X - m_CenterPoint.X) - sin_q * (V.Z - m_CenterPoint.Z) + m_CenterPoint.X; 
                double y1 = V.Y;
                double z1 = sin_q * (V.X - m_CenterPoint.X) + cos_q * (V.Z - m_CenterPoint.Z) + m_CenterPoint.Z;

                m_points[i].X = x1; m_points[i].Y = y1; m_points[i].Z = z1;
            }
        }
        public void Add(My3DObject ob)
        {
            m_list.Add(ob);
        }
        /// <summary>
        /// Empties the item list but keeps m_points.
        /// </summary>
        public void Clear()
        {
            m_list.Clear();
        }
        public int PointCount
        { get { return m_points != null ? m_points.Length : 0; } }
  
        /// <summary>
        /// Applies A about the origin, not about m_CenterPoint.
        /// </summary>
        public void Transform(Matrix A)
        {
            if (m_points == null) return;
            A.ApplyTransform(ref m_points);
        }

        /// <summary>
        /// Moves only X and Y; Z is kept.
        /// </summary>
        public void Transform(double dX, double dY)
        {
            if (m_points == null) return;
            for (int i = 0; i < m_points.Length; i++)
            {
                m_points[i].Translate(dX, dY);
            }
        }
    }
}
