/*
 * Builds a straight 3D axis as a chain of short line segments between two points, held in the
 * inherited list so they are drawn and recolored together. The two-point constructor and
 * CreateAxis store the ends and call CreateLine, which rebuilds everything from scratch; the
 * default constructor builds nothing until CreateAxis runs. MyColor and PenWidth update the
 * segments already built and also set the values later rebuilds use.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


namespace RenreRix
{
    internal class Axis : My3DObjectManager
    {

        private My3DPoint   m_StartPoint=null;
        private My3DPoint   m_EndPoint=null;
        /// <summary>
        /// Target segment length: the axis gets one point for each whole 16 units of its length.
        /// </summary>
        private const double c_step =16;
        private void CreateLine()
        {
            m_points = null;
            m_list.Clear();
            double st= Math.Sqrt((m_StartPoint.X-m_EndPoint.X)*(m_StartPoint.X-m_EndPoint.X)+
                (m_StartPoint.Y-m_EndPoint.Y)*(m_StartPoint.Y-m_EndPoint.Y)+
                (m_StartPoint.Z-m_EndPoint.Z)*(m_StartPoint.Z-m_EndPoint.Z));
            int A = (int)(st/c_step);
            // Under 32 units the axis gets no segments at all and m_points stays null. For ends
            // (0,0,0) and (100,0,0): length 100, A = 6, points at x = 0, 20, 40, 60, 80, 100,
            // giving 5 segments.
            if(A<2) return;
            m_points = new My3DPoint[A];
            double d;
            
            for(int i=0; i<A; i++)
            {
                My3DPoint p = new My3DPoint();
                
                d = (double)i/(double)(A-1);
                 p.X = m_StartPoint.X+(m_EndPoint.X-m_StartPoint.X)*d;
                p.Y = m_StartPoint.Y+(m_EndPoint.Y-m_StartPoint.Y)*d;
                p.Z = m_StartPoint.Z+(m_EndPoint.Z-m_StartPoint.Z)*d;
                m_points[i]= p;
            }
                
            for(int i=0; i<A-1; i++)
            {
                    My3DLine line1 = new My3DLine(ref m_points[i],ref m_points[i+1]);
                    line1.MyColor = m_color;
                    line1.PenWidth =m_PenWidth;
                    m_list.Add(line1);
            }
        }

        /// <summary>
        /// Its initializer runs before either constructor body, so the CreateLine call in the
        /// two-point constructor already sees width 2.
        /// </summary>
        private int m_PenWidth=2;

        public  Axis()
        {
            m_StartPoint = new My3DPoint();
            m_EndPoint = new My3DPoint();
            m_color = Color.Black;
        }

        public Axis(My3DPoint StartPoint , My3DPoint EndPoint)
        {
            m_StartPoint = StartPoint;
            m_EndPoint = EndPoint;
            m_color = Color.Black;
            CreateLine();
        }


        public Color MyColor
        {
            get
            {
                return m_color;
            }
            set
            {
                m_color= value;
                foreach(My3DObject o in m_list)
                {
                    o.MyColor=m_color;
                }

            }
        }


        public void CreateAxis(My3DPoint StartPoint, My3DPoint EndPoint)
        {
            m_StartPoint = StartPoint;
            m_EndPoint = EndPoint;
            CreateLine();

        }
        public int PenWidth
        {
            get
            {
                return m_PenWidth;
            }
            set
            {
                m_PenWidth = value;
                foreach(My3DObject o in m_list)
                {
                    if( o is My3DLine)
                        ((o as My3DLine)).PenWidth = m_PenWidth;
                }
            }
        }
    }

}
