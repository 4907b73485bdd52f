/*
 * Builds a dotted or solid 3D line between two points as short segments in the inherited object
 * list. StartPoint, EndPoint, PenStyle and Step only store values; nothing changes until
 * CreateLine clears the old segments and picks a builder by style. Both builders split the line
 * into evenly spaced points; the dotted one keeps alternate segments, the solid one keeps them
 * all, each at pen width 1.
 */
using System;
using System.Drawing;

namespace RenreRix
{
    internal class My3DPatternLine:My3DObjectManager
    {
        public  Color MyColor
        {
            get
            {
                return m_color;
            }
            set
            {
                // Recolors the segments already built, and sets the color the next CreateLine
                // gives new ones.
                m_color= value;
                foreach(My3DObject o in m_list)
                {
                    o.MyColor=m_color;
                }

            }
        }

        private double     m_step=4;
        private My3DPoint   m_StartPoint;
        private My3DPoint   m_EndPoint;
        private Pen m_pen;
        private MyPenStyle m_PenStyle;

        public My3DPatternLine()
        {
            m_StartPoint = new My3DPoint();
            m_EndPoint = new My3DPoint();
            m_color = Color.Gray;
            m_pen = new Pen(m_color,1.0f);
            m_PenStyle=MyPenStyle.Dot;
        }

        public MyPenStyle PenStyle
        {
            get
            {
                return m_PenStyle;
            }
            set
            {
                m_PenStyle=value;
            }
        }

        public My3DPoint StartPoint
        {
            get
            {
                return m_StartPoint;
            }
            set
            {
                m_StartPoint=value;
            }
        }
        public My3DPoint EndPoint
        {
            get
            {
                return m_EndPoint;
            }
            set
            {
                 m_EndPoint=value;
            }
        }
        
        private void CreateDotLine()
        {
            double st= Math.Sqrt((m_StartPoint.X-m_EndPoint.X)*(m_StartPoint.X-m_EndPoint.X)+
                (m_StartPoint.Y-m_EndPoint.Y)*(m_StartPoint.Y-m_EndPoint.Y)+
                (m_StartPoint.Z-m_EndPoint.Z)*(m_StartPoint.Z-m_EndPoint.Z));
            // Below three steps (12 units at the default step) the whole line is one solid
            // segment, and the array holds the stored end point objects themselves rather than new
            // points.
            if(st<m_step*3)
            {
                m_points = new My3DPoint[2];
                {
                    m_points[0]=m_StartPoint;
                    m_points[1]=m_EndPoint;
                }
                My3DLine line1 = new My3DLine(ref m_points[0],ref m_points[1]);
                line1.MyColor = m_color;
                line1.PenWidth =1;
                m_list.Add(line1);  
            }
            else
            {
                // Here A is at least 3 because the length is at least three steps; the spacing
                // length/(A-1) comes out larger than Step.
                int A = (int)(st/m_step);
                m_points = new My3DPoint[A];
                double pX,pY,pZ;
                double d;

                for(int i=0; i<A; i++)
                {
                    d = (double)i/(double)(A-1);
                    pX = m_StartPoint.X+(m_EndPoint.X-m_StartPoint.X)*d;
                    pY = m_StartPoint.Y+(m_EndPoint.Y-m_StartPoint.Y)*d;
                    pZ = m_StartPoint.Z+(m_EndPoint.Z-m_StartPoint.Z)*d;
                    m_points[i]= new My3DPoint(pX,pY,pZ);
                }
                
                for(int i=0; i<A-1; i++)
                {
                    // Even segments are dashes and odd ones gaps, but the last segment is always
                    // kept so the line reaches its end. For length 20 and step 4: A = 5, points at
                    // 0, 5, 10, 15, 20, and segments 0, 2 and 3 are kept, leaving a gap from 5 to
                    // 10.
                    if((i%2==0) || (i==A-2))
                    {
                        My3DLine line1 = new My3DLine(ref m_points[i],ref m_points[i+1]);
                        line1.MyColor = m_color;
                        line1.PenWidth =1;
                        m_list.Add(line1);
                    }
                }
            }
        }


        private void CreateSolidLine()
        {
            double st= Math.Sqrt((m_StartPoint.X-m_EndPoint.X)*(m_StartPoint.X-m_EndPoint.X)+
                    (m_StartPoint.Y-m_EndPoint.Y)*(m_StartPoint.Y-m_EndPoint.Y)+
                    (m_StartPoint.Z-m_EndPoint.Z)*(m_StartPoint.Z-m_EndPoint.Z));
            int A = (int)(st/m_step);
            // Fewer than two points would make A-1 zero below, so a line shorter than two steps
            // keeps its two ends and is one segment.
            if(A<2) A = 2;
            m_points = new My3DPoint[A];
            double pX,pY,pZ;
            double d;

            for(int i=0; i<A; i++)
            {
                // d runs from 0 to 1 inclusive, so the first point has StartPoint's coordinates
                // and the last has EndPoint's.
                d = (double)i/(double)(A-1);
                pX = m_StartPoint.X+(m_EndPoint.X-m_StartPoint.X)*d;
                pY = m_StartPoint.Y+(m_EndPoint.Y-m_StartPoint.Y)*d;
                pZ = m_StartPoint.Z+(m_EndPoint.Z-m_StartPoint.Z)*d;
                m_points[i]= new My3DPoint(pX,pY,pZ);
            }
                
            for(int i=0; i<A-1; i++)
            {
                    My3DLine line1 = new My3DLine(ref m_points[i],ref m_points[i+1]);
                    line1.MyColor = m_color;
                    line1.PenWidth =1;
                    m_list.Add(line1);
            }
        }
        internal void CreateLine()
        {
            // Clearing first keeps repeated calls from piling up old segments.
            m_list.Clear();
            m_points =null;

            // Any style other than Dot is built solid.
            if(m_PenStyle==MyPenStyle.Dot)
                CreateDotLine();
            else//Solid
                CreateSolidLine();
        }

        public double Step
        {
            get
            {
                return m_step;
            }
            set
            {
                // Takes effect only on the next CreateLine; segments already built keep their
                // spacing.
                m_step = value;
            }
        }
    }


}
