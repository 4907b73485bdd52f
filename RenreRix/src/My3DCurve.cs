/*
 * Builds a polyline of My3DLine segments over the inherited point array. CreateCurve links each
 * neighbouring pair of points by a segment that holds those same point objects. SetupPoint and the
 * inherited rotations then move the segments by changing m_points in place. Revision drops
 * segments touching a point still at the origin, and the colour and width setters push one value
 * to every segment.
 */
using System.Collections.Generic;
using System.Collections;
using System.Drawing;

namespace RenreRix
{
    class My3DCurve:My3DObjectManager
    {

        public Color MyColor
        {
            get
            {   return m_color; }
            set
            {
                m_color = value;
                System.Collections.IEnumerator myEnumerator = m_list.GetEnumerator();
                while (myEnumerator.MoveNext())
                {
                    My3DObject i = (My3DObject)myEnumerator.Current;
                    i.MyColor = m_color;
                }
            }
        }

       

        

        /// <summary>
        /// Appends to m_list without clearing it, so a second call keeps the old segments. N = 1
        /// gives one point and no segment.
        /// </summary>
        public void CreateCurve(int N)
        {
            m_points = new My3DPoint[N];
            for (int i = 0; i < N; i++) m_points[i] = new My3DPoint();
            for (int i = 0; i < N-1; i++)
            {
                My3DLine line = new My3DLine(ref m_points[i], ref m_points[i+1]);
                m_list.Add(line);
            }
        }
        /// <summary>
        /// Removes one segment per scan and rescans until none has an end exactly at (0,0,0), which
        /// is where points never set by SetupPoint remain. Every item must be a My3DLine or the
        /// cast throws.
        /// </summary>
        public void Revision()
        {
            while (true)
            {
                int idx = -1;
                for (int i = 0; i < m_list.Count; i++)
                {
                    My3DLine line = (My3DLine)m_list[i];
                    if ( line.StartPoint.X==0 && line.StartPoint.Y==0 && line.StartPoint.Z==0)
                    {
                        idx = i; break;
                    }
                    if ( line.EndPoint.X == 0 && line.EndPoint.Y == 0 && line.EndPoint.Z == 0)
                    {
                        idx = i; break;
                    }
                }
                if (idx >= 0) m_list.RemoveAt(idx);
                else break;
            }
        }
        /// <summary>
        /// Coordinates are copied into the existing object, not replaced, so both segments sharing
        /// this point stay attached to it.
        /// </summary>
        public void SetupPoint(int index, My3DPoint point)
        {
            m_points[index].X = point.X;
            m_points[index].Y = point.Y;
            m_points[index].Z = point.Z;
        }
        /// <summary>
        /// With no segments, a default My3DLine reports its width of 2; otherwise the first
        /// segment's width is returned. Each segment ignores values outside 1..16.
        /// </summary>
        public float PenWidth
        {
            get
            {
                My3DLine line;
                if (m_list.Count == 0) line = new My3DLine();
                else line = (My3DLine)m_list[0];
                return line.PenWidth;
            }
            set
            {
                System.Collections.IEnumerator myEnumerator = m_list.GetEnumerator();
                while (myEnumerator.MoveNext())
                {
                    My3DLine i = (My3DLine)myEnumerator.Current;
                    i.PenWidth = value;
                }
            }
        }
    }
}
