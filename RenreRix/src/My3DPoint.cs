/*
 * Mutable 3D point shared by reference among lines, strings and triangles. Setting X, Y or Z, or
 * calling Translate, is seen by every holder. Equality compares coordinates within a tolerance,
 * not object identity.
 */
using System;
using System.Drawing;

namespace RenreRix
{
    class My3DPoint
    {
        private double m_X;
        private double m_Y;
        private double m_Z;
        public My3DPoint()
        { m_X = m_Y = m_Z = 0.0; }
        public My3DPoint(double X, double Y, double Z)
        {
            m_X = X; m_Y = Y; m_Z = Z;
        }

        /// <summary>
        /// Drops Z and narrows X and Y to float.
        /// </summary>
        public PointF RealPoint
        {
            get { return new PointF((float)m_X, (float)m_Y); }
        }


        public double X
        {
            get { return m_X; }
            set { m_X = value; }
        }
        public double Y
        {
            get{return m_Y;}
            set{m_Y=value;}
        }
        public double Z
        {
            get { return m_Z; }
            set { m_Z = value; }
        }

        /// <summary>
        /// Both operands are dereferenced, so comparing with null throws NullReferenceException. A
        /// difference of exactly 0.0001 makes both == and != false.
        /// </summary>
        static public bool operator==(My3DPoint point1, My3DPoint point2)
        {
            double eps=0.0001;
                bool result=true;
                result=result&&Math.Abs(point1.X - point2.X) < eps;
                result=result&&Math.Abs(point1.Y - point2.Y) < eps;
                result=result&&Math.Abs(point1.Z - point2.Z) < eps;
            	return result;
        }
        static public bool operator !=(My3DPoint point1, My3DPoint point2)
        {
            double eps=0.0001;
            bool result = false;
            result = result || Math.Abs(point1.X - point2.X) > eps;
            result = result || Math.Abs(point1.Y - point2.Y) > eps;
            result = result || Math.Abs(point1.Z - point2.Z) > eps;
            return result;
        }

        public override bool Equals(object obj)
        {
            bool result = false;
            if (obj is My3DPoint) result = obj as My3DPoint == this;
            return result;
        }
        /// <summary>
        /// Must be constant, because points equal within tolerance can differ slightly; as a result
        /// all points share one hash bucket.
        /// </summary>
        public override int GetHashCode()
        { return 0;
        }

        public override string ToString()
        {
            return "My3DPoint";
        }

        public void Translate(double dX, double dY, double dZ)
        {
            m_X += dX;
            m_Y += dY;
            m_Z += dZ;
        }
        /// <summary>
        /// Leaves Z unchanged.
        /// </summary>
        public void Translate(double dX, double dY)
        {
            m_X += dX;
            m_Y += dY;
        }
    }
}
