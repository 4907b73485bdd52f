/*
 * Holds a 3x3 matrix of doubles used as a linear map on My3DPoint coordinates about the origin. A
 * new matrix starts as identity and can be reloaded as a rotation, inverted through determinant
 * and adjugate, or multiplied by another matrix. ApplyTransform rewrites the passed point objects
 * in place. The * operators return new points and leave their inputs unchanged.
 */
using System;

namespace RenreRix
{
    class Matrix
    {
        private double[,] m_a;
        /// <summary>
        /// Starting as identity means a fresh Matrix leaves points unchanged until a Load method or
        /// product replaces its entries.
        /// </summary>
        public Matrix(){
            m_a = new double[3, 3];
            LoadIdenty();
        }
        public void LoadIdenty()
        {
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                    if (i == j) m_a[i, j] = 1.0; else m_a[i, j] = 0.0;
            }
        }
        /// <summary>
        /// Rotates about the Y axis, so X and Z mix and Y is kept. With angle π/2 the point (1,0,0)
        /// maps to (0,0,1). The angle is in radians, and all nine entries are overwritten.
        /// </summary>
        public void LoadRotationXZ(double angle)
        {
            double sin_q = Math.Sin(angle);
            double cos_q = Math.Cos(angle);
            m_a[0, 0] = cos_q; m_a[0, 1] = 0.0; m_a[0, 2] = -sin_q;
            m_a[1, 0] = 0.0; m_a[1, 1] = 1.0; m_a[1, 2] = 0.0;
            m_a[2, 0] = sin_q; m_a[2, 1] = 0.0; m_a[2, 2] = cos_q;
        }
        /// <summary>
        /// Rotates about the X axis, so Y and Z mix and X is kept. With angle π/2 the point (0,1,0)
        /// maps to (0,0,1).
        /// </summary>
        public void LoadRotationYZ(double angle)
        {
            double sin_q = Math.Sin(angle);
            double cos_q = Math.Cos(angle);
            m_a[0, 0] = 1.0; m_a[0, 1] = 0.0; m_a[0, 2] = 0.0;
            m_a[1, 0] = 0.0; m_a[1, 1] = cos_q; m_a[1, 2] = -sin_q;
            m_a[2, 0] = 0.0; m_a[2, 1] = sin_q; m_a[2, 2] = cos_q;
        }
        /// <summary>
        /// Uses the rule of Sarrus: three diagonal products are added and three anti-diagonal
        /// products subtracted. Identity and any rotation give 1.
        /// </summary>
        public double Det()
        {
            double det = 0.0;
            det += m_a[0, 0] * m_a[1, 1] * m_a[2, 2];
            det += m_a[1, 0] * m_a[0, 2] * m_a[2, 1];
            det += m_a[0, 1] * m_a[1, 2] * m_a[2, 0];
            det -= m_a[0, 2] * m_a[1, 1] * m_a[2, 0];
            det -= m_a[0, 0] * m_a[1, 2] * m_a[2, 1];
            det -= m_a[0, 1] * m_a[2, 2] * m_a[1, 0];
            return det;
        }
        /// <summary>
        /// Fills result with the cofactor of each entry, transposes it into the adjugate, then
        /// divides by Det(). A determinant of zero throws nothing; the division yields infinities
        /// or NaN. For a rotation the result is the rotation by the negative angle.
        /// </summary>
        public Matrix GetInvert()
        {
            Matrix result = new Matrix();
            result.m_a[0, 0] = m_a[1, 1] * m_a[2, 2] - m_a[1, 2] * m_a[2, 1];
            result.m_a[0, 1] = m_a[1, 2] * m_a[2, 0] - m_a[1, 0] * m_a[2, 2];
            result.m_a[0, 2] = m_a[1, 0] * m_a[2, 1] - m_a[1, 1] * m_a[2, 0];
            result.m_a[1, 0] = m_a[0, 2] * m_a[2, 1] - m_a[0, 1] * m_a[2, 2];
            result.m_a[1, 1] = m_a[0, 0] * m_a[2, 2] - m_a[0, 2] * m_a[2, 0];
            result.m_a[1, 2] = m_a[0, 1] * m_a[2, 0] - m_a[0, 0] * m_a[2, 1];
            result.m_a[2, 0] = m_a[0, 1] * m_a[1, 2] - m_a[1, 1] * m_a[0, 2];
            result.m_a[2, 1] = m_a[0, 2] * m_a[1, 0] - m_a[0, 0] * m_a[1, 2];
            result.m_a[2, 2] = m_a[0, 0] * m_a[1, 1] - m_a[0, 1] * m_a[1, 0];
            // Without these three swaps the result would be the transpose of the inverse.
            double val = result.m_a[0, 1]; result.m_a[0, 1] = result.m_a[1, 0]; result.m_a[1, 0] = val;
            val = result.m_a[0, 2]; result.m_a[0, 2] = result.m_a[2, 0]; result.m_a[2, 0] = val;
            val = result.m_a[1, 2]; result.m_a[1, 2] = result.m_a[2, 1]; result.m_a[2, 1] = val;
            double det = Det();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    result.m_a[i, j] = result.m_a[i, j] / det;
                }
            }
            return result;
        }
        /// <summary>
        /// Each point object is rewritten in place, so every line, triangle or curve holding it
        /// sees the change. dummy holds all three new values until the end, because each row reads
        /// the old X, Y and Z.
        /// </summary>
        public void ApplyTransform(ref My3DPoint[] v)
        { //подставлять предварительно создвнный массив не очень хорошо!
            for (int i = 0; i < v.Length; i++)
            {
                My3DPoint dummy = new My3DPoint();
                dummy.X = m_a[0, 0] * v[i].X + m_a[0, 1] * v[i].Y + m_a[0, 2] * v[i].Z;
                dummy.Y = m_a[1, 0] * v[i].X + m_a[1, 1] * v[i].Y + m_a[1, 2] * v[i].Z;
                dummy.Z = m_a[2, 0] * v[i].X + m_a[2, 1] * v[i].Y + m_a[2, 2] * v[i].Z;
                v[i].X = dummy.X;
                v[i].Y = dummy.Y;
                v[i].Z = dummy.Z;
            }
        }
        public void ApplyTransform(ref My3DPoint v)
        {
            My3DPoint dummy = new My3DPoint();
            dummy.X = m_a[0, 0] * v.X + m_a[0, 1] * v.Y + m_a[0, 2] * v.Z;
            dummy.Y = m_a[1, 0] * v.X + m_a[1, 1] * v.Y + m_a[1, 2] * v.Z;
            dummy.Z = m_a[2, 0] * v.X + m_a[2, 1] * v.Y + m_a[2, 2] * v.Z;
            v.X = dummy.X;
            v.Y = dummy.Y;
            v.Z = dummy.Z;
        }
        /// <summary>
        /// v itself is not modified; the product A·v is returned as a new point.
        /// </summary>
        static public My3DPoint operator*(Matrix A, My3DPoint v)
        {
            My3DPoint vT = new My3DPoint();
                vT.X = A.m_a[0, 0] * v.X + A.m_a[0, 1] * v.Y + A.m_a[0, 2] * v.Z;
                vT.Y = A.m_a[1, 0] * v.X + A.m_a[1, 1] * v.Y + A.m_a[1, 2] * v.Z;
                vT.Z = A.m_a[2, 0] * v.X + A.m_a[2, 1] * v.Y + A.m_a[2, 2] * v.Z;
            return vT;
        }
        /// <summary>
        /// Returns a new array of new points, so nothing is shared with v. An empty v gives an
        /// empty array.
        /// </summary>
        static public My3DPoint[] operator* (Matrix A, My3DPoint[] v)
        {
            My3DPoint[] vT = new My3DPoint[v.Length];
            for (int i = 0; i < v.Length; i++)
            {
                vT[i] = new My3DPoint();
                vT[i].X = A.m_a[0, 0] * v[i].X + A.m_a[0, 1] * v[i].Y + A.m_a[0, 2] * v[i].Z;
                vT[i].Y = A.m_a[1, 0] * v[i].X + A.m_a[1, 1] * v[i].Y + A.m_a[1, 2] * v[i].Z;
                vT[i].Z = A.m_a[2, 0] * v[i].X + A.m_a[2, 1] * v[i].Y + A.m_a[2, 2] * v[i].Z;
            }
            return vT;
        }
        static public Matrix operator* (Matrix A, Matrix B)
        {
            // Ordinary 3x3 product: (A * B) applied to v is A applied to (B applied to v).
            Matrix C = new Matrix();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                    C.m_a[i, j] = A.m_a[i, 0] * B.m_a[0, j] + A.m_a[i, 1] * B.m_a[1, j] + A.m_a[i, 2] * B.m_a[2, j];
            }
            return C;
        }
        
    }
}
