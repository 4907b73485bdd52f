/*
 * Holds a grid of 3D points for a surface and works out one smoothed color per grid point from the
 * triangles around it. CreateSquare must run first: it sizes the grid, fills it with fresh points
 * and clears the inherited list. Once the points are placed with SetPoint, ComputeColors averages
 * the colors the surrounding triangles give each point, and SetColors then hands a triangle the
 * averaged colors of its three corners.
 */
using System.Windows.Forms;
using System.Drawing;

namespace RenreRix
{
    internal class Square:My3DObjectManager
    {
        private int m_DimX =0;
        private int m_DimY =0;

        /// <summary>
        /// One averaged color per grid point, filled by ComputeColors and read by SetColors.
        /// </summary>
        private System.Drawing.Color [] m_colors=null;

        private LigthModel m_ligthModel=LigthModel.Simple; 

        public Square()
        {
            m_color = Color.LightGreen;
        }
        public Color MyColor
        {
            get
            {
                return m_color;
            }
            set
            {
                // Only stored here; it reaches the vertex colors on the next ComputeColors.
                m_color = value;
            }
        }
        public void SetPoint(int i, int j ,My3DPoint point)
        {
            // Stores the given object itself, so later changes to it move this grid point too; the
            // other overload instead writes coordinates into the point CreateSquare put in the
            // slot.
            m_points[i*m_DimY+ j] = point;
        }
        public void SetPoint(int i, int j, double X, double Y, double Z)
        {
            m_points[i*m_DimY+ j].X =X;
            m_points[i*m_DimY + j].Y=Y;
            m_points[i*m_DimY + j].Z =Z;
        }
        
        
        public My3DPoint GetPoint(int i, int j)
        {
            return m_points[i*m_DimY+ j];
        }

        public LigthModel LigthModel
        {
            get
            {
                return m_ligthModel;
            }
            set
            {
                m_ligthModel=value;
            }
        }

        public void CreateSquare(int nX , int nY)
        {
            m_DimX = nX;
            m_DimY = nY;
            m_list.Clear();

            m_points = new My3DPoint[m_DimX* m_DimY];
            m_colors = new Color[m_DimX* m_DimY];

            // Each slot gets its own point so SetPoint(i, j, X, Y, Z) has an object to write into.
            for(int i=0; i< m_DimX* m_DimY; i++)
                m_points[i] = new My3DPoint();
        }

        public void ComputeColors()
        {
            for(int i=0; i<m_DimX; i++)
            {
                for(int j =0; j<m_DimY; j++)
                {
                
                    // Up to six triangles share vertex (i,j), as in the sketch below; each block
                    // adds only those lying inside the grid, so a corner such as (0,0) gets just
                    // two. Every triangle takes the current color and the inherited light point,
                    // and the index passed to GetColor is always the position of (i,j) among that
                    // triangle's corners.
                    int r=0,g=0,b=0,totnum=0;
                        // 5-6
                        // |\|
                        // 1-2-3
                        //  \|\|
                        //   0-4
                    if(i-1>=0  && j-1>=0)
                    {
                        MyTriangle tr = new MyTriangle(this.GetPoint(i-1,j-1),this.GetPoint(i,j-1),this.GetPoint(i,j));
                        tr.MyColor = m_color;
                        tr.LightPoint = m_LightPoint;
                        Color cl = tr.GetColor(2);
                        // Here and in each block below, an all-black result is left out of the
                        // average rather than darkening it.
                        if(cl.R>0 || cl.G>0 || cl.B>0)
                        {
                            r+=cl.R;
                            g+=cl.G;
                            b+=cl.B;
                            totnum++;
                        }

                        tr = new MyTriangle(this.GetPoint(i-1,j-1),this.GetPoint(i,j),this.GetPoint(i-1,j));
                        tr.MyColor = m_color;
                        tr.LightPoint = m_LightPoint;
                        cl = tr.GetColor(1);
                        if(cl.R>0 || cl.G>0 || cl.B>0)
                        {
                            r+=cl.R;
                            g+=cl.G;
                            b+=cl.B;
                            totnum++;
                        }

                    }
                    if(i+1<m_DimX && j-1>=0)
                    {

                         MyTriangle tr = new MyTriangle(this.GetPoint(i,j-1),this.GetPoint(i+1,j),this.GetPoint(i,j));
                        tr.MyColor = m_color;
                        tr.LightPoint = m_LightPoint;
                        Color cl = tr.GetColor(2);
                        if(cl.R>0 || cl.G>0 || cl.B>0)
                        {
                            r+=cl.R;
                            g+=cl.G;
                            b+=cl.B;
                            totnum++;
                        }
                    }
                    if(i+1<m_DimX && j+1<m_DimY)
                    {
                        MyTriangle tr = new MyTriangle(this.GetPoint(i,j),this.GetPoint(i+1,j),this.GetPoint(i+1,j+1));
                        tr.MyColor = m_color;
                        tr.LightPoint = m_LightPoint;
                        Color cl = tr.GetColor(0);
                        if(cl.R>0 || cl.G>0 || cl.B>0)
                        {
                            r+=cl.R;
                            g+=cl.G;
                            b+=cl.B;
                            totnum++;
                        }

                        tr = new MyTriangle(this.GetPoint(i,j),this.GetPoint(i+1,j+1),this.GetPoint(i,j+1));
                        tr.MyColor = m_color;
                        tr.LightPoint = m_LightPoint;
                        Color cl1 = tr.GetColor(0);
                        if(cl1.R>0 || cl1.G>0 || cl1.B>0)
                        {
                            r+=cl1.R;
                            g+=cl1.G;
                            b+=cl1.B;
                            totnum++;
                        }
                    }
                    if(i-1>=0 && j+1<m_DimY)
                    {
                        MyTriangle tr = new MyTriangle(this.GetPoint(i-1,j),this.GetPoint(i,j),this.GetPoint(i,j+1));
                        tr.MyColor = m_color;
                        tr.LightPoint = m_LightPoint;
                        Color cl = tr.GetColor(1);
                        if(cl.R>0 || cl.G>0 || cl.B>0)
                        {
                            r+=cl.R;
                            g+=cl.G;
                            b+=cl.B;
                            totnum++;
                        }
                    }
                    // Integer average of the kept results: (200,100,0) and (100,50,0) give
                    // (150,75,0). If none were kept the vertex stays black.
                    if(totnum>0)
                    {
                        r/=totnum;
                        g/=totnum;
                        b/=totnum;
                    }
                    // Written at j*DimX+i, the layout SetColors reads, not the i*DimY+j layout
                    // used for the points.
                    m_colors[j*m_DimX+i] =  Color.FromArgb(r,g,b);
                }
            }
        
        }


        public void SetColors(int i, int j, ref MyTriangle tr, int N)
        {
            // N = 0 takes corners (i,j), (i+1,j), (i+1,j+1) and any other N takes (i,j),
            // (i+1,j+1), (i,j+1), the two triangles ComputeColors builds over each cell, in that
            // corner order. ComputeColors must have run first, and i+1 < DimX and j+1 < DimY must
            // hold.
            if(N==0)
            {
                Color[] cl ={m_colors[j*m_DimX+i],m_colors[j*m_DimX+i+1],m_colors[(j+1)*m_DimX+i+1]};
                tr.SetColors(cl);
            }
            else
            {
                Color[] cl ={m_colors[j*m_DimX+i],m_colors[(j+1)*m_DimX+i+1],m_colors[(j+1)*m_DimX+i]};
                tr.SetColors(cl);
            }
        }
        public int DimX
        {
            get
            {
                return m_DimX;}
        }
        public int DimY
        {
            get
            {
                return m_DimY;}
        }
    }
}
