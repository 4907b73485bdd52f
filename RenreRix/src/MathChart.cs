using System;
using System.Drawing;
using System.Collections;

namespace RenreRix
{
	/// <summary>
	/// Builds, transforms, depth-sorts and draws one of three chart kinds. Direct is z = f(x, y),
	/// parametric is a surface in U and V, and curve is a line in t. Everything drawn is kept in
	/// m_SortedList.
	/// </summary>
	internal class MathChart
	{
		private const double c_pi = Math.PI;

		//Offsetx
		private int	m_sx = 100;
		//Offsety
		private int m_sy = 100;
		//Width
		private int	m_Width = 0;
		//Height
		private int	m_Height = 0;
		//Z coord
		private double m_Z = 0;

		//0->System X
		private double m_A = -Math.PI;
		//1->System X
		private double m_B = Math.PI;
		//0->System Y
		private double m_C = -Math.PI;
		//1->System Y
		private double m_D = Math.PI;

		//Min Parameter
		private double m_Tmin = 0;
		//Max Parameter
		private double m_Tmax = 2*Math.PI;

		//Min Parameter
		private double m_Umin = 0;
		//Max Parameter
		private double m_Umax = 2*Math.PI;

		//Min Parameter
		private double m_Vmin = 0;
		//Max Parameter
		private double m_Vmax = 2*Math.PI;
		
		//Perspective level
		private int m_ZLevel = 50;
		private double ZLevelMax = 16;
		private double ZLevelMin = 6;
		
		//Quality of rendering
		private RenderQuality m_RenderQuality = RenderQuality.Medium;

		//for direct 
		private int m_step = 8;

		//Show a Grid
		private bool m_bGridVisible = true;

		//Coordinate Vectors
		private Axis[] m_axis = null;
		//Script of Coordinate Vector
		private My3DString[] m_scripts = null;

		//Surface
		private Square m_square = new Square();
		//Container for Surface triangles
		private My3DObjectManager	m_triangles = new My3DObjectManager();
		//Grid
		private Grid m_grid = new Grid();
		//curve
		private My3DCurve m_curve = new My3DCurve();

		//Direct term manager
		private MathChart3D.TermManager m_Direct = null;
		//Parametric X term manager
		private MathChart3D.TermManager m_XManager = null;
		//Parametric Y term manager
		private MathChart3D.TermManager m_YManager = null;
		//Parametric Z term manager
		private MathChart3D.TermManager m_ZManager = null;
		//Curve X coord term manager
		private MathChart3D.TermManager m_XCurve = null;
		//curve Y coord term manager
		private MathChart3D.TermManager m_YCurve = null;
		//curve Z coord term manager
		private MathChart3D.TermManager m_ZCurve = null;

		//List for sort algorithm
		private ArrayList		m_SortedList = new ArrayList();

		//TRUE if 3D perspective is used
		private bool m_bPerspective = false;
		//true if gradient is used
		private bool m_bGradient = false;
		
		//Colors
		private Color m_colorBack = Color.White;
		private Color m_colorAxis = Color.Black;
		private Color m_colorGrid = Color.Gray;
		private Color m_colorCurve = Color.Red;

		//Chart type
		private ChartType m_ChartType = ChartType.Direct;

		public ChartType chartType
		{
			get {return m_ChartType;}
			set {m_ChartType = value;}
		}

		public bool Gradient
		{
			get {return m_bGradient;}
			set {m_bGradient = value;}
		}

		//Min value of Parameter U for Parametric surface
		public double Umin
		{
			get {return m_Umin;}
			set {m_Umin = value;}
		}
		//Max value of Parameter U for Parametric surface
		public double Umax
		{
			get {return m_Umax;}
			set {m_Umax = value;}
		}
		//Min value of Parameter V for Parametric surface
		public double Vmin
		{
			get {return m_Vmin;}
			set {m_Vmin = value;}
		}
		//Max value of Parameter V for Parametric surface
		public double Vmax
		{
			get {return m_Vmax;}
			set {m_Vmax = value;}
		}

		//Back Color property
		public Color BackColor
		{
			get{return m_colorBack;}
			set{m_colorBack = value;}
		}

		//Min value of System X
		public double A
		{
			get {return m_A;}
			set {m_A = value;}
		}
		//Max value of System X
		public double B
		{
			get {return m_B;}
			set {m_B = value;}
		}
		//Min value of System Y
		public double C
		{
			get {return m_C;}
			set {m_C = value;}
		}
		//max value of System Y
		public double D
		{
			get {return m_D;}
			set {m_D = value;}
		}

		//Min value of parameter for a curve
		public double Tmin
		{
			get {return m_Tmin;}
			set {m_Tmin = value;}
		}

		//Max value of parameter for a curve
		public double Tmax
		{
			get {return m_Tmax;}
			set {m_Tmax = value;}
		}

		//Visibility of a grid
		public bool GridVisible
		{
			get{return m_bGridVisible;}
			set{m_bGridVisible = value;}
		}


		//Perspective level value
		public int ZLevel
		{
			get {return m_ZLevel;}
			set 
			{
				// The value is clamped into 0..100 and never rejected.
				if (value<0) m_ZLevel = 0;
				else if (value >100) m_ZLevel = 100;
				else m_ZLevel = value;
				
			}
		}

		//Function that sets Up A Direct Term Manager
		public void SetupTermManager(ref MathChart3D.TermManager Manager)
		{
			m_Direct = Manager;
		}

		//Function that sets Up Parametric Term Managers
		public void SetupParametric(ref MathChart3D.TermManager XManager, 
			ref MathChart3D.TermManager YManager, ref MathChart3D.TermManager ZManager)
		{
			m_XManager = XManager;
			m_YManager = YManager;
			m_ZManager = ZManager;
		}

		//Function that sets Up Curve Term Managers
		public void SetupCurve(ref MathChart3D.TermManager XManager, ref MathChart3D.TermManager YManager,
			ref MathChart3D.TermManager ZManager)
		{
			m_XCurve = XManager;
			m_YCurve = YManager;
			m_ZCurve = ZManager;
		}

		public MathChart()
		{
			//Array of Axisde
			m_axis = new Axis[3];
			//Axis columns
			m_axis[0] = new Axis();
			m_axis[1] = new Axis();
			m_axis[2] = new Axis();
			//strings from axises
			m_scripts = new My3DString[3];
			m_scripts[0] = new My3DString();
			m_scripts[1] = new My3DString();
			m_scripts[2] = new My3DString();
			m_scripts[0].Script = "X";
			m_scripts[1].Script = "Y";
			m_scripts[2].Script = "Z";
		}

		//Function that sets the Width and Height properties
		public void SetupSize(int Width, int Height, ref Graphics g)
		{
			m_Width = Width;
			m_Height = Height;

			// The old contents are cleared first, because each setup only appends to these lists.
			m_SortedList.Clear();
			//clear surfaces
			m_square.Clear();
			//clear triangles
			m_triangles.Clear();
			m_curve.Clear();
			//ther different functions depending on Chart Type
			if (m_ChartType == ChartType.Direct) DirectSetup(ref g);
			else if (m_ChartType == ChartType.Parametric) ParametricSetup(ref g);
			else CurveSetup(ref g);
		}

		//Function that computes the colors of the Surface
		public void ComputeColors()
		{
			if (m_square.LigthModel == LigthModel.Guro)
			{
				m_square.ComputeColors();
				SetColors();
			}
		}

		//LigthModel property
		public LigthModel LigthModel
		{
			get 
			{
				return m_square.LigthModel;
			}
			set 
			{
				// The light model is pushed to triangles that already exist, so a rebuild is not
				// needed.
				m_square.LigthModel = value;
				for (int i = 0; i<m_triangles.Count;i++)
				{
					MyTriangle Tr = (MyTriangle)m_triangles.GetMy3DObject(i);
					Tr.LigthModel = m_square.LigthModel;
				}
			}
		}

		//FUnction that sets up the colors in triangles
		//used in Guro Ligth model
		private void SetColors()
		{
			int nSqr = -1;
			for (int i = 0; i < m_square.DimX - 1; i++)
			{
				for (int j = 0; j < m_square.DimY - 1; j++)
				{
					// Only cells with four visible corners have triangles, and the first of
					// them holds corner (i+1,j) second; other cells take no slot.
					MyTriangle Tr1 = (MyTriangle)m_triangles.GetMy3DObject(nSqr+1);
					if ((object)Tr1==null || !object.ReferenceEquals(Tr1.GetPoint(1), m_square.GetPoint(i+1,j)))
						continue;
					nSqr++;
					m_square.SetColors(i,j,ref Tr1, 0);
					nSqr++;
					MyTriangle Tr2 = (MyTriangle)m_triangles.GetMy3DObject(nSqr);
					if ((object)Tr2!=null)
						m_square.SetColors(i,j,ref Tr2, 1);
				}
			}
		}

		//Rendering of Chart
		public void Render(ref Graphics g)
		{
			//first clear the back
			if (!m_bGradient) g.Clear(m_colorBack);
			else
			{
				double R = m_colorBack.R;
				double G = m_colorBack.G;
				double B = m_colorBack.B;

				// The background colour is normalised to a direction and moved 40 units along it
				// each way, giving a lighter top and a darker bottom. For white, F is about 441.7
				// and each channel shifts by about 23.1, so c1 clamps to 255 and c2 becomes 231.
				// Black has no direction, so F is kept at least 1 and both ends stay black.
				double F = Math.Max(1, Math.Sqrt(R*R + G*G + B*B));
				double r = R/F;
				double g1 = G/F;
				double b = B/F;

				//gradient
				double d = 40;
				double nr1 = R + r*d;
				double ng = G + g1*d;
				double nb = B + b*d;

				double nr2 = R - r*d;
				double nG = G - g1*d;
				double nB = B - b*d;

				// The channels are clamped into 0..255 before Color.FromArgb, which rejects values
				// outside that range.
				if (nr1 > 255) nr1 = 255;
				if (ng > 255) ng = 255;
				if (nb > 255) nb = 255;

				if (nr2 < 0) nr2 = 0;
				if (nG < 0) nG = 0;
				if (nB < 0) nB = 0;

				Color c1 = Color.FromArgb((int)nr1, (int)ng, (int)nb);
				Color c2 = Color.FromArgb((int)nr2, (int)nG, (int)nB);
				Rectangle rect  = new Rectangle(0,0,m_Width,m_Height);
				Brush myGradient = new System.Drawing.Drawing2D.LinearGradientBrush(rect,
					c1,c2,System.Drawing.Drawing2D.LinearGradientMode.Vertical);
				g.FillRectangle(myGradient,0,0,m_Width,m_Height);
				myGradient.Dispose();
			}
			//render all of the Objects
			foreach( My3DObject my in m_SortedList)
				my.Render(ref g);

			// The message is drawn only when neither a surface nor a curve has any points.
			if (m_square.PointCount==0 && m_curve.Count==0)
			{
				String s = "MelvoTec: No data";
				SizeF ms =g.MeasureString(s,new Font("VERDANA", 10, FontStyle.Bold));
				g.DrawString(s, new Font("VERDANA", 10, FontStyle.Bold),
					new SolidBrush(Color.Black),
					new PointF((m_Width-ms.Width)/2,m_Height/2));
			}
		}

		//FUnction that rotates all objects in YZ axis
		public void RotateYZ(double angle)
		{
			for (int i = 0; i < 3; i++)
			{
				m_axis[i].RotateYZ(angle);
				m_scripts[i].RotateYZ(angle);
			}
			// Only the object of the current chart type is rotated. The axes, labels and grid
			// always are.
			if (m_ChartType == ChartType.Curve) 
				m_curve.RotateYZ(angle);
			else
				m_square.RotateYZ(angle);
			m_grid.RotateYZ(angle);
		}

		//FUnction that rotates all objects in XZ axis
		public void RotateXZ(double angle)
		{
			for (int i = 0; i < 3; i++)
			{
				m_axis[i].RotateXZ(angle);
				m_scripts[i].RotateXZ(angle);
			}
			if (m_ChartType == ChartType.Curve) 
				m_curve.RotateXZ(angle);
			else
				m_square.RotateXZ(angle);
			m_grid.RotateXZ(angle);
		}

		//Surface color property
		public Color SquareColor
		{
			get {return m_square.MyColor;}
			// A new colour is copied to every existing triangle and the shading is recomputed.
			set {
				m_square.MyColor = value;
				for (int i = 0; i < m_triangles.Count; i++)
				{
					My3DObject my = m_triangles.GetMy3DObject(i);
					my.MyColor = m_square.MyColor;
				}
				ComputeColors();
			}
		}

		//Axis color property
		public Color AxisColor
		{
			get {return m_colorAxis;}
			set {
				m_colorAxis = value;
				// Only the labels in the draw list take the new colour. The axes themselves are
				// recoloured below.
				IEnumerator en = m_SortedList.GetEnumerator();
				while (en.MoveNext())
				{
					My3DObject my = (My3DObject)en.Current;
					if (my is My3DString) my.MyColor = m_colorAxis;
				}

				for (int i=0;i<m_axis.Length;i++)
				{
					for (int j = 0; j < m_axis[i].Count; j++)
						m_axis[i].MyColor = m_colorAxis;
				}

				m_grid.ColorAxis = m_colorAxis;
			}
		}

		public Color GridColor
		{
			get {return m_colorGrid;}
			set {
				m_colorGrid = value;
				m_grid.ColorGrid = m_colorGrid;
			}
		}

		public Color CurveColor
		{
			get {return m_colorCurve;}
			set 
			{
				m_colorCurve = value;
				m_curve.MyColor = m_colorCurve;
			}
		}

		//TRUE if perspective is used
		public bool Perspective
		{
			get{return m_bPerspective;}
			// This reaches only objects already in the draw list. Later setups read m_bPerspective
			// themselves.
			set
			{
				m_bPerspective = value;
				IEnumerator en = m_SortedList.GetEnumerator();
				while (en.MoveNext())
				{
					My3DObject my = (My3DObject)en.Current;
					my.Perspective = m_bPerspective;
				}
			}
		}
		//quality of Rendering property
		public RenderQuality Quality
		{
			get {return m_RenderQuality;}
			set 
			{
				m_RenderQuality = value; 
				// A smaller step gives more direct-mode cells: 10, 8 and 6 pixels for Low, Medium
				// and High.
				if (m_RenderQuality == RenderQuality.Low) m_step = 10;
				else if (m_RenderQuality == RenderQuality.Medium) m_step = 8;
				else m_step = 6;
			}
		}

		//Function that Computes the colors Sorts the triangle List, 
		//before rendering
		public void PrepareSquare()
		{
			ComputeColors();
			BubbleSort();
		}

		//Transformation of Chart Objects
		public void Transform(Matrix A)
		{
			int i;
			//inicialy all objects are translated to the center of chart
			double sx =m_Width/2;
			double sy =m_Height/2;
			for (i = 0; i<3; i++)
			{
				m_axis[i].Transform(-sx,-sy);
				m_scripts[i].Transform(-sx,-sy);
			}
			if (m_ChartType == ChartType.Curve) 
				m_curve.Transform(-sx,-sy);
			else
				m_square.Transform(-sx,-sy);
			m_grid.Transform(-sx,-sy);

			//second they are rotated
			for (i = 0; i<3; i++)
			{
				m_axis[i].Transform(A);
				m_scripts[i].Transform(A);
			}
			if (m_ChartType == ChartType.Curve) 
				m_curve.Transform(A);
			else
				m_square.Transform(A);
			m_grid.Transform(A);

			//Third they are translated to the original position
			for (i = 0; i<3; i++)
			{
				m_axis[i].Transform(sx,sy);
				m_scripts[i].Transform(sx,sy);
			}
			if (m_ChartType == ChartType.Curve) 
				m_curve.Transform(sx,sy);
			else
				m_square.Transform(sx,sy);
			m_grid.Transform(sx,sy);
		}

		//Function that sorts the List with triangles to obtain the right rendering
		//Z order
		public void BubbleSort()
		{
			int i;
			bool sorted = false;
			//To obtain the right rendering we sort the triangles 
			//by the Z coord
			//Bubble sort method is used
			int Max = m_SortedList.Count;
			while (!sorted)//until the List is sorted
			{
				sorted = true;
				for (i = 0; i<Max-1;i++)//one cicle
				{
					My3DObject my1 =(My3DObject)m_SortedList[i];
					My3DObject my2 = (My3DObject)m_SortedList[i+1];

					double z1 = my1.GetZ();
					double z2 = my2.GetZ();

					if (z1>z2)//the List is not sorted
					{
						My3DObject my = my1;
						m_SortedList[i] = my2;
						m_SortedList[i+1] = my;
						sorted = false;//the List is not yet sorted
					}
				}
			}
		}

		//FUnction that computes the level of Z coordinate, depending of the value
		//of Perspective level property
		private double ComputeZLevel(int MinSize)
		{
			// The divisor runs from 16 at ZLevel 0 down to 6 at ZLevel 100, so a higher level
			// gives a deeper cube.
			double Temp = (ZLevelMin - ZLevelMax)/100*m_ZLevel + ZLevelMax;
			return MinSize/Temp;
		}

		//Function that sorts objects for the right perspective rendering
		//Used directly
		private void BubbleSort(int StartIndex, int EndIndex)
		{
			int i;
			bool sorted = false;
			//To obtain the right rendering we sort the triangles 
			//by the Z coord
			//Bubble sort method is used
			int Max = m_SortedList.Count;
			while (!sorted)//until the List is sorted
			{
				sorted = true;
				for (i = StartIndex; i<EndIndex;i++)//one cicle
				{
					My3DObject my1 =(My3DObject)m_SortedList[i%Max];
					My3DObject my2 = (My3DObject)m_SortedList[(i+1)%Max];

					double z1 = my1.GetZ();
					double z2 = my2.GetZ();

					if (z1>z2)//the List is not sorted
					{
						My3DObject my = my1;
						m_SortedList[i%Max] = my2;
						m_SortedList[(i+1)%Max] = my;
						sorted = false;//the List is not yet sorted
					}
				}
			}
		}

		//Function that sets up Direct mode
		private void DirectSetup(ref Graphics g)
		{
			// The cube half-depth comes from the smaller window side, so the Z extent scales with
			// the plot area. With MinSize 600 and ZLevel 50 it is 600 / 11, about 54.5.
			int MinSize = Math.Min(m_Width, m_Height);
			m_Z = ComputeZLevel(MinSize);
			
			PerspectiveTransform pt = new PerspectiveTransform();
			pt.CenterPoint =new My3DPoint(m_Width/2, m_Height/2,m_Z + 700);
			double cv;
			// The shorter side gets a fixed 108 pixel margin and the plot is a square of side cv
			// centred on the longer side. For 800 x 600 this gives m_sy 108, cv 384 and m_sx 208.
			if (m_Width>m_Height)
			{
				//vertical and horizontal margins
				m_sy = 108;
				cv = m_Height - 2*m_sy;
				m_sx = (int)((m_Width - cv) / 2);
			}
			else
			{
				//vertical and horizontal margins
				m_sx = 108;
				cv = m_Width - 2*m_sx;
				m_sy = (int)((m_Height - cv) / 2);
			}

			// Below 40 pixels the setup stops before any axis, grid or surface is built. The lists
			// cleared by SetupSize stay empty.
			if (cv<40) return;

			//we compute the center point as the middle of the width and height
			My3DPoint CenterPoint =new My3DPoint(m_Width/2, m_Height/2,0);
			//left axis
			m_axis[0].CreateAxis(new My3DPoint(m_sx,m_sy,-m_Z),
				new My3DPoint(m_sx,m_Height-m_sy,-m_Z));
			m_axis[0].CenterPoint = CenterPoint;
			m_axis[0].Perspective = m_bPerspective;
			m_axis[0].MyColor = m_colorAxis;

			//left axid script
			m_scripts[0].CenterPoint = CenterPoint;
			m_scripts[0].Anchor = new My3DPoint(m_sx - 20,m_Height-m_sy+20,-m_Z);
			m_scripts[0].Perspective = m_bPerspective;
			m_scripts[0].MyColor = m_colorAxis;


			//Right Axis
			m_axis[1].CreateAxis(new My3DPoint(m_sx,m_sy,-m_Z),new My3DPoint(m_Width - m_sx,m_sy,-m_Z));
			m_axis[1].CenterPoint = CenterPoint;
			m_axis[1].Perspective = m_bPerspective;
			m_axis[1].MyColor = m_colorAxis;

			//Right axis script
			m_scripts[1].CenterPoint = CenterPoint;
			m_scripts[1].Anchor = new My3DPoint(m_Width - m_sx+1,m_sy - 22,-m_Z);
			m_scripts[1].Perspective = m_bPerspective;
			m_scripts[1].MyColor = m_colorAxis;


			//Vertical Axis
			m_axis[2].CreateAxis(new My3DPoint(m_sx,m_sy,m_Z),new My3DPoint(m_sx,m_sy,-m_Z));
			m_axis[2].CenterPoint = CenterPoint;
			m_axis[2].Perspective = m_bPerspective;
			m_axis[2].MyColor = m_colorAxis;

			//Vertical axis script
			m_scripts[2].CenterPoint = CenterPoint;
			m_scripts[2].Anchor = new My3DPoint(m_sx-20,m_sy-22,m_Z+20);
			m_scripts[2].Perspective = m_bPerspective;
			m_scripts[2].MyColor = m_colorAxis;

			if (m_Direct!=null)
			{
				if (m_Direct.IsCompiled)
				{
					//we create the direct surface at the center of the
					//windows with width = height, and margins
					double width = cv;
					double height = cv;

					int I = (int)(width/m_step);
					int J = (int)(height/m_step);

					m_square.CreateSquare(I,J);
					m_square.CenterPoint = CenterPoint;			
					//Compute the real coords
					double MINZ = double.MaxValue;
					double MAXZ = double.MinValue;
					
					int i,j;
					double x,y,z;

					// Each point stays visible unless the asymptote test rejects it. Rejected
					// points are also kept out of the Z range, so a spike does not flatten the
					// rest of the surface.
					bool[,] Visible = new bool[I,J];

					double h = 0.01;
					for (i = 0; i < I ; i++)
					{
						x = (m_B - m_A)/(I-1)*i + m_A;
						for (j = 0; j < J ; j++)
						{
							y = (m_D - m_C)/(J-1)*j + m_C;
							z = m_Direct.Evaluate(x,y);
							Visible[i,j] = true;
							// A point counts as near an asymptote when the function or a
							// difference quotient with step h is NaN or infinite, or has a slope
							// above 15. The quotient is taken along x, along y and along the three
							// diagonals.
							if (m_Direct.Assimptote)
							{
								if (double.IsNaN(z) || double.IsInfinity(z))
								{
									Visible[i,j] = false;
									continue;
								}

								//we check the first derivace in 2 directions
								double nz = (m_Direct.Evaluate(x+h,y)-z)/h;
								if (double.IsNaN(nz) || double.IsInfinity(nz))
								{
									Visible[i,j] = false;
									continue;
								}
								if (Math.Abs(nz)>15)
								{
									Visible[i,j] = false;
									continue;
								}

								nz = (m_Direct.Evaluate(x,y+h)-z)/h;
								if (double.IsNaN(nz) || double.IsInfinity(nz))
								{
									Visible[i,j] = false;
									continue;
								}
								if (Math.Abs(nz)>15)
								{
									Visible[i,j] = false;
									continue;
								}
								//we check second derivate
								nz = (m_Direct.Evaluate(x+h,y+h)-z)/h;
								if (double.IsNaN(nz) || double.IsInfinity(nz))
								{
									Visible[i,j] = false;
									continue;
								}
								if (Math.Abs(nz)>15)
								{
									Visible[i,j] = false;
									continue;
								}

								nz = (m_Direct.Evaluate(x+h,y-h)-z)/h;
								if (double.IsNaN(nz) || double.IsInfinity(nz))
								{
									Visible[i,j] = false;
									continue;
								}
								if (Math.Abs(nz)>15)
								{
									Visible[i,j] = false;
									continue;
								}

								nz = (m_Direct.Evaluate(x-h,y+h)-z)/h;
								if (double.IsNaN(nz) || double.IsInfinity(nz))
								{
									Visible[i,j] = false;
									continue;
								}
								if (Math.Abs(nz)>15)
								{
									Visible[i,j] = false;
									continue;
								}
							}
							if (z<MINZ) MINZ = z;
							if (z>MAXZ) MAXZ = z;
						}
					}

					// A flat surface, or a range where nothing was recorded, is widened by one on
					// each side. This keeps the (MAXZ - MINZ) divisor in rz from being zero.
					if (MAXZ <= MINZ)
					{
						MAXZ ++;
						MINZ --;
					}

					//grid conf
					if (m_bGridVisible)
					{
						int grow = 1;
						My3DPoint _x1 = new My3DPoint(m_sx-grow, m_Height-m_sy+grow,-m_Z-grow);
						My3DPoint _x2 = new My3DPoint(m_Width - m_sx+grow,m_sy-grow,-m_Z-grow);
						My3DPoint _z1 = new My3DPoint(m_sx-grow, m_sy-grow,m_Z+grow);
						My3DPoint _z2 = new My3DPoint(m_sx-grow, m_sy-grow,-m_Z-grow);

						m_grid.CenterPoint = CenterPoint;
						m_grid.Perspective = m_bPerspective;
						// In this mode the grid labels use the user's X and Y range and the
						// computed Z range.
						m_grid.MaxPoint =new My3DPoint(m_B,m_D,MAXZ);
						m_grid.MinPoint = new My3DPoint(m_A,m_C,MINZ);
						m_grid.CreateGrid(_x1,_x2,_z1,_z2);
						m_grid.SetupScripts(ref g);
					}

					// The light sits beyond the far corner of the plot square and in front of the
					// back plane at -m_Z.
					My3DPoint LightPoint = new My3DPoint(width + 60,height + 60, -m_Z-100);
					m_square.LightPoint = LightPoint;//set up ligth source

					//Up Coordinates of every point
					for (i = 0; i < I ; i++)
					{
						x = (m_B - m_A)/(I-1)*i + m_A;
						// This maps [A, B] linearly onto the pixel span [m_sx, m_Width - m_sx].
						// Example: x = 0 with the default range of -pi to pi and 800 pixels wide
						// gives 400.
						double rx = (m_Width - 2*m_sx)/(m_B - m_A)*(x - m_A) + m_sx;

						for (j = 0; j < J ; j++)
						{
							// Hidden points still get a slot, at the origin, so grid indices stay
							// aligned. Triangles are never built on them.
							if (Visible[i,j]==false) 
								m_square.SetPoint(i,j,0,0,0);
							else
							{
								y = (m_D - m_C)/(J-1)*j + m_C;
								z = m_Direct.Evaluate(x,y);
								double ry = (m_Height - 2*m_sy)/(m_D - m_C)*(y - m_C) + m_sy;
								// Z is mapped from [MINZ, MAXZ] onto [-m_Z, m_Z], so the lowest
								// value lies on the back plane of the axis cube.
								double rz = 2*m_Z/(MAXZ - MINZ)*(z - MINZ) - m_Z;
								//return the objects to the original position
								double _ry = ry - CenterPoint.Y + CenterPoint.X;
								double _rx = rx - CenterPoint.X + CenterPoint.Y;
								//Up Coordinates of every point
								m_square.SetPoint(i,j,_ry,_rx,rz);
							}
						}
					}

					//we create the triangles of every visible square
					for (i = 0; i<I-1;i++)
					{
						for (j = 0; j<J-1;j++)
						{
							// A cell becomes two triangles only when all four of its corners are
							// visible. Any hidden corner leaves a hole in the surface.
							if (!Visible[i,j])continue;
							if (!Visible[i+1,j])continue;
							if (!Visible[i+1,j+1])continue;
							if (!Visible[i,j+1])continue;

							//Triangles for left bottom corner
							MyTriangle Tr1 = new MyTriangle();
							//triangle for rigth top corner
							MyTriangle Tr2 = new MyTriangle();

							//points of the Triangles
							My3DPoint P1 = m_square.GetPoint(i,j);
							My3DPoint P2 = m_square.GetPoint(i+1,j);
							My3DPoint P3 = m_square.GetPoint(i+1,j+1);
							My3DPoint P4 = m_square.GetPoint(i,j+1);

							//set Up the points
							Tr1.SetPoints(ref P3,ref P2,ref P1);
							Tr2.SetPoints(ref P4,ref P3,ref P1);

							//set Up Ligth model
							Tr1.LigthModel = m_square.LigthModel;
							Tr2.LigthModel = m_square.LigthModel;

							//set Up the light source point
							Tr1.LightPoint = LightPoint;
							Tr2.LightPoint = LightPoint;

							//set up the center point so the object sould be 
							//translated to the right position
							Tr1.CenterPoint = CenterPoint;
							Tr2.CenterPoint = CenterPoint;

							//put the color to the objects
							Tr1.MyColor = m_square.MyColor;
							Tr2.MyColor = m_square.MyColor;
							//Switch the perspective
							Tr1.Perspective = m_bPerspective;
							Tr2.Perspective = m_bPerspective;
							//add the objects to the container of triangles
							//this container is used to compute the colors
							m_triangles.Add(Tr1);
							m_triangles.Add(Tr2);
							//add the objects to the list of the 3DObject for rendering
							m_SortedList.Add(Tr1);
							m_SortedList.Add(Tr2);
						}
					}

					//AXIS
					for (i = 0; i < 3; i++)
					{
						for (j = 0; j< m_axis[i].Count; j++)
							m_SortedList.Add(m_axis[i].GetMy3DObject(j));
						m_SortedList.Add(m_scripts[i]);
					}

					//GRID
					if (m_bGridVisible)
					{
						for (i = 0; i<m_grid.Count; i++)
						{
							My3DObject my = m_grid.GetMy3DObject(i);
							m_SortedList.Add(my);
						}
					}
				}
			}
		}

		//ParametricModeSetup
		private void ParametricSetup(ref Graphics g)
		{
			int MinSize = Math.Min(m_Width, m_Height);
			m_Z = ComputeZLevel(MinSize);
			
			PerspectiveTransform pt = new PerspectiveTransform();
			pt.CenterPoint =new My3DPoint(m_Width/2, m_Height/2,m_Z + 700);
			double cv;
			if (m_Width>m_Height)
			{
				//vertical and horizontal margins
				m_sy = 108;
				cv = m_Height - 2*m_sy;
				m_sx = (int)((m_Width - cv) / 2);
			}
			else
			{
				//vertical and horizontal margins
				m_sx = 108;
				cv = m_Width - 2*m_sx;
				m_sy = (int)((m_Height - cv) / 2);
			}


			if (cv<40) return;

			//we compute the center point as the middle of the width and height
			My3DPoint CenterPoint =new My3DPoint(m_Width/2, m_Height/2,0);
			//left axis
			m_axis[0].CreateAxis(new My3DPoint(m_sx,m_sy,-m_Z),
				new My3DPoint(m_sx,m_Height-m_sy,-m_Z));
			m_axis[0].CenterPoint = CenterPoint;
			m_axis[0].Perspective = m_bPerspective;
			m_axis[0].MyColor = m_colorAxis;

			//left axid script
			m_scripts[0].CenterPoint = CenterPoint;
			m_scripts[0].Anchor = new My3DPoint(m_sx - 20,m_Height-m_sy+20,-m_Z);
			m_scripts[0].Perspective = m_bPerspective;
			m_scripts[0].MyColor = m_colorAxis;


			//Right Axis
			m_axis[1].CreateAxis(new My3DPoint(m_sx,m_sy,-m_Z),new My3DPoint(m_Width - m_sx,m_sy,-m_Z));
			m_axis[1].CenterPoint = CenterPoint;
			m_axis[1].Perspective = m_bPerspective;
			m_axis[1].MyColor = m_colorAxis;

			//Right axis script
			m_scripts[1].CenterPoint = CenterPoint;
			m_scripts[1].Anchor = new My3DPoint(m_Width - m_sx+1,m_sy - 22,-m_Z);
			m_scripts[1].Perspective = m_bPerspective;
			m_scripts[1].MyColor = m_colorAxis;


			//Vertical Axis
			m_axis[2].CreateAxis(new My3DPoint(m_sx,m_sy,m_Z),new My3DPoint(m_sx,m_sy,-m_Z));
			m_axis[2].CenterPoint = CenterPoint;
			m_axis[2].Perspective = m_bPerspective;
			m_axis[2].MyColor = m_colorAxis;

			//Vertical axis script
			m_scripts[2].CenterPoint = CenterPoint;
			m_scripts[2].Anchor = new My3DPoint(m_sx-20,m_sy-22,m_Z+20);
			m_scripts[2].Perspective = m_bPerspective;
			m_scripts[2].MyColor = m_colorAxis;
			
			if (m_XManager != null && m_YManager != null && m_ZManager != null &&
				m_XManager.IsCompiled && m_YManager.IsCompiled && m_ZManager.IsCompiled)
			{
				double width = cv;
				double height = cv;
				
				//Quality of rendering, more squares more velocity and quality
				//depends of the renderingQuality properties
				int nSquareSize;
				if (m_RenderQuality == RenderQuality.Low)
					nSquareSize = 32;
				else if (m_RenderQuality == RenderQuality.Medium)
					nSquareSize = 48;
				else nSquareSize = 64;

				//the step of the U and V parameter if funtion of the size of parameter intervals
				double Step;
				// The step is sized so that the longer parameter interval gets nSquareSize cells.
				// The shorter one then gets proportionally fewer.
				if (Math.Abs(m_Umax - m_Umin)>Math.Abs(m_Vmax - m_Vmin))
					Step =  (m_Umax - m_Umin)/nSquareSize;
				else
					Step =  (m_Vmax - m_Vmin)/nSquareSize;
				
				//we compute the number of squares using the step
				int I = (int)(Math.Abs(m_Umax - m_Umin)/Step);
				int J = (int)(Math.Abs(m_Vmax - m_Vmin)/Step);

				m_square.CreateSquare(I,J);
				m_square.CenterPoint = CenterPoint;			
				//Compute the real coords
				double MINX = double.MaxValue;
				double MAXX = double.MinValue;
				double MINY = double.MaxValue;
				double MAXY = double.MinValue;
				double MINZ = double.MaxValue;
				double MAXZ = double.MinValue;
				
				//to discriminate a assimptote we see the 
				//increment of X,Y,Z coords in the direction of 
				//U and V
				int i,j;
				double U, V, x, y, z, nx, ny, nz;
				bool[,] Visible = new bool[I,J];

				double h = 0.01;
				double temp = 0;
				//we select the visible points. If the point is an
				//assimptote we don't select it
				for (i = 0; i < I ; i++)
				{
					U = (m_Umax - m_Umin)/(I-1)*i + m_Umin;
					for (j = 0; j < J ; j++)
					{
						V = (m_Vmax - m_Vmin)/(J-1)*j + m_Vmin;
						x = m_XManager.Evaluate(U,V);
						y = m_YManager.Evaluate(U,V);
						z = m_ZManager.Evaluate(U,V);

						//-- Assimptote detection
						if (m_XManager.Assimptote)
							if (double.IsInfinity(x) || double.IsNaN(x))
							{
								Visible[i,j] = false;
								continue;
							}
						if (m_YManager.Assimptote)
							if (double.IsInfinity(y) || double.IsNaN(y))
							{
								Visible[i,j] = false;
								continue;
							}
						if (m_ZManager.Assimptote)
							if (double.IsInfinity(z) || double.IsNaN(z))
							{
								Visible[i,j] = false;
								continue;
							}
						//--check the first derivate, 2 directions

						nx = m_XManager.Evaluate(U+h,V);
						ny = m_YManager.Evaluate(U+h,V);
						nz = m_ZManager.Evaluate(U+h,V);

						if (m_XManager.Assimptote)
						{
							temp = (nx-x)/h;
							if (Math.Abs(temp)>20)
							{
								Visible[i,j] = false;
								continue;
							}
						}
						if (m_YManager.Assimptote)
						{
							temp = (ny-y)/h;
							if (Math.Abs(temp)>20)
							{
								Visible[i,j] = false;
								continue;
							}
						}

						if (m_ZManager.Assimptote)
						{
							temp = (nz-z)/h;
							if (Math.Abs(temp)>20)
							{
								Visible[i,j] = false;
								continue;
							}
						}
						nx = m_XManager.Evaluate(U,V+h);
						ny = m_YManager.Evaluate(U,V+h);
						nz = m_ZManager.Evaluate(U,V+h);

						if (m_XManager.Assimptote)
						{
							temp = (nx-x)/h;
							if (Math.Abs(temp)>20)
							{
								Visible[i,j] = false;
								continue;
							}
						}
						if (m_YManager.Assimptote)
						{
							temp = (ny-y)/h;
							if (Math.Abs(temp)>20)
							{
								Visible[i,j] = false;
								continue;
							}
						}
						if (m_ZManager.Assimptote)
						{
							temp = (nz-z)/h;
							if (Math.Abs(temp)>20)
							{
								Visible[i,j] = false;
								continue;
							}	
						}
						Visible[i,j] = true;

						//we obtain the MAX and MIN values
						if (x<MINX) MINX = x;
						if (x>MAXX) MAXX = x;
						if (y<MINY) MINY = y;
						if (y>MAXY) MAXY = y;
						if (z<MINZ) MINZ = z;
						if (z>MAXZ) MAXZ = z;
					}
				}

				// Each degenerate range is widened by one on each side so that the scaling below
				// never divides by zero.
				if (MAXX <= MINX)
				{
					MAXX ++;
					MINX --;
				}
				if (MAXY <= MINY)
				{
					MAXY ++;
					MINY --;
				}
				if (MAXZ <= MINZ)
				{
					MAXZ ++;
					MINZ --;
				}

				//grid conf
				if (m_bGridVisible)
				{
					int grow = 1;
					My3DPoint _x1 = new My3DPoint(m_sx-grow, m_Height-m_sy+grow,-m_Z-grow);
					My3DPoint _x2 = new My3DPoint(m_Width - m_sx+grow,m_sy-grow,-m_Z-grow);
					My3DPoint _z1 = new My3DPoint(m_sx-grow, m_sy-grow,m_Z+grow);
					My3DPoint _z2 = new My3DPoint(m_sx-grow, m_sy-grow,-m_Z-grow);

					m_grid.CenterPoint = CenterPoint;
					m_grid.Perspective = m_bPerspective;
					// Parametric grid labels show the ranges of the computed x, y and z, not of U
					// and V.
					m_grid.MaxPoint =new My3DPoint(MAXX,MAXY,MAXZ);
					m_grid.MinPoint = new My3DPoint(MINX,MINY,MINZ);
					m_grid.CreateGrid(_x1,_x2,_z1,_z2);
					m_grid.SetupScripts(ref g);
				}

				My3DPoint LightPoint = new My3DPoint(width + 60,height + 60, -m_Z-100);
				m_square.LightPoint = LightPoint;//set up ligth source

				//Up Coordinates of every point
				for (i = 0; i < I ; i++)
				{
					U = (m_Umax - m_Umin)/(I-1)*i + m_Umin;
					for (j = 0; j < J ; j++)
					{
						if (Visible[i,j]==false) 
							m_square.SetPoint(i,j,0,0,0);
						else
						{
							V = (m_Vmax - m_Vmin)/(J-1)*j + m_Vmin;
							x = m_XManager.Evaluate(U,V);
							y = m_YManager.Evaluate(U,V);
							z = m_ZManager.Evaluate(U,V);
							//we transform the real coords to the chart coords
							double rx = (m_Width - 2*m_sx)/(MAXX - MINX)*(x - MINX) + m_sx;
							double ry = (m_Height - 2*m_sy)/(MAXY - MINY)*(y - MINY) + m_sy;
							double rz = 2*m_Z/(MAXZ- MINZ)*(z - MINZ) - m_Z;
							//return the objects to the original position
							double _ry = ry - CenterPoint.Y + CenterPoint.X;
							double _rx = rx - CenterPoint.X + CenterPoint.Y;
							//Up Coordinates of every point
							m_square.SetPoint(i,j,_ry,_rx,rz);
						}
					}
				}

				//we create the triangles of every visible square
				for (i = 0; i<I-1;i++)
				{
					for (j = 0; j<J-1;j++)
					{
						if (!Visible[i,j])continue;
						if (!Visible[i+1,j])continue;
						if (!Visible[i+1,j+1])continue;
						if (!Visible[i,j+1])continue;

						//Triangles for left bottom corner
						MyTriangle Tr1 = new MyTriangle();
						//triangle for rigth top corner
						MyTriangle Tr2 = new MyTriangle();

						//points of the Triangles
						My3DPoint P1 = m_square.GetPoint(i,j);
						My3DPoint P2 = m_square.GetPoint(i+1,j);
						My3DPoint P3 = m_square.GetPoint(i+1,j+1);
						My3DPoint P4 = m_square.GetPoint(i,j+1);

						//set Up the points
						Tr1.SetPoints(ref P1,ref P2,ref P3);
						Tr2.SetPoints(ref P1,ref P3,ref P4);

						//set Up Ligth model
						Tr1.LigthModel = m_square.LigthModel;
						Tr2.LigthModel = m_square.LigthModel;

						//set Up the light source point
						Tr1.LightPoint = LightPoint;
						Tr2.LightPoint = LightPoint;

						//set up the center point so the object sould be 
						//translated to the right position
						Tr1.CenterPoint = CenterPoint;
						Tr2.CenterPoint = CenterPoint;

						//put the color to the objects
						Tr1.MyColor = m_square.MyColor;
						Tr2.MyColor = m_square.MyColor;
						//Switch the perspective
						Tr1.Perspective = m_bPerspective;
						Tr2.Perspective = m_bPerspective;
						//add the objects to the list of the 3DObject for rendering
						m_SortedList.Add(Tr1);
						m_SortedList.Add(Tr2);
						//add the objects to the container of triangles
						//this container is used to compute the colors
						m_triangles.Add(Tr1);
						m_triangles.Add(Tr2);
					}
				}
				


				//AXIS
				for (i = 0; i < 3; i++)
				{
					for (j = 0; j< m_axis[i].Count; j++)
						m_SortedList.Add(m_axis[i].GetMy3DObject(j));
					m_SortedList.Add(m_scripts[i]);
				}

				//GRID
				if (m_bGridVisible)
				{
					for (i = 0; i<m_grid.Count; i++)
					{
						My3DObject my = m_grid.GetMy3DObject(i);
						m_SortedList.Add(my);
					}
				}
			}
		}

		//Curve mode setup
		private void CurveSetup(ref Graphics g)
		{
			int MinSize = Math.Min(m_Width, m_Height);
			m_Z = ComputeZLevel(MinSize);
			
			PerspectiveTransform pt = new PerspectiveTransform();
			pt.CenterPoint =new My3DPoint(m_Width/2, m_Height/2,m_Z + 700);
			double cv;
			if (m_Width>m_Height)
			{
				//vertical and horizontal margins
				m_sy = 108;
				cv = m_Height - 2*m_sy;
				m_sx = (int)((m_Width - cv) / 2);
			}
			else
			{
				//vertical and horizontal margins
				m_sx = 108;
				cv = m_Width - 2*m_sx;
				m_sy = (int)((m_Height - cv) / 2);
			}


			if (cv<40) return;

			//we compute the center point as the middle of the width and height
			My3DPoint CenterPoint =new My3DPoint(m_Width/2, m_Height/2,0);
			//left axis
			m_axis[0].CreateAxis(new My3DPoint(m_sx,m_sy,-m_Z),
				new My3DPoint(m_sx,m_Height-m_sy,-m_Z));
			m_axis[0].CenterPoint = CenterPoint;
			m_axis[0].Perspective = m_bPerspective;
			m_axis[0].MyColor = m_colorAxis;

			//left axid script
			m_scripts[0].CenterPoint = CenterPoint;
			m_scripts[0].Anchor = new My3DPoint(m_sx - 20,m_Height-m_sy+20,-m_Z);
			m_scripts[0].Perspective = m_bPerspective;
			m_scripts[0].MyColor = m_colorAxis;


			//Right Axis
			m_axis[1].CreateAxis(new My3DPoint(m_sx,m_sy,-m_Z),new My3DPoint(m_Width - m_sx,m_sy,-m_Z));
			m_axis[1].CenterPoint = CenterPoint;
			m_axis[1].Perspective = m_bPerspective;
			m_axis[1].MyColor = m_colorAxis;

			//Right axis script
			m_scripts[1].CenterPoint = CenterPoint;
			m_scripts[1].Anchor = new My3DPoint(m_Width - m_sx+1,m_sy - 22,-m_Z);
			m_scripts[1].Perspective = m_bPerspective;
			m_scripts[1].MyColor = m_colorAxis;


			//Vertical Axis
			m_axis[2].CreateAxis(new My3DPoint(m_sx,m_sy,m_Z),new My3DPoint(m_sx,m_sy,-m_Z));
			m_axis[2].CenterPoint = CenterPoint;
			m_axis[2].Perspective = m_bPerspective;
			m_axis[2].MyColor = m_colorAxis;

			//Vertical axis script
			m_scripts[2].CenterPoint = CenterPoint;
			m_scripts[2].Anchor = new My3DPoint(m_sx-20,m_sy-22,m_Z+20);
			m_scripts[2].Perspective = m_bPerspective;
			m_scripts[2].MyColor = m_colorAxis;

			if (m_XCurve != null && m_YCurve != null && m_ZCurve != null &&
				m_XCurve.IsCompiled && m_YCurve.IsCompiled && m_ZCurve.IsCompiled)
			{
				double width = cv;
				double height = cv;

				//X,Y,Z coords
				double x,y,z;
				//first compute the MIN and MAX values to compute the Z level
				//of perspective and to know in Max and Min values for grid
				double MINX = double.MaxValue;
				double MAXX = double.MinValue;
				double MINY = double.MaxValue;
				double MAXY = double.MinValue;
				double MINZ = double.MaxValue;
				double MAXZ = double.MinValue;

				//number of points for computing
				int I = 100;

				//h is the increment used to compute 1st derivates
				double h = 0.001;
				double der = 0;
				int i;
				//the computation of MAX and MIN value
				for (i = 0; i<I;i++)
				{
					//compute the t parameter
					double t = (m_Tmax - m_Tmin)/I*i + m_Tmin;
					x = m_XCurve.Evaluate(t,0);
					y = m_YCurve.Evaluate(t,0);
					z = m_ZCurve.Evaluate(t,0);
					if (m_XCurve.Assimptote && (double.IsInfinity(x) ||double.IsNaN(x))) continue;
					if (m_YCurve.Assimptote && (double.IsInfinity(y) ||double.IsNaN(y))) continue;
					if (m_ZCurve.Assimptote && (double.IsInfinity(z) ||double.IsNaN(z))) continue;
					//direct derivate
					double xx = m_XCurve.Evaluate(t+h,0);
					double yx = m_YCurve.Evaluate(t+h,0);
					double zx = m_ZCurve.Evaluate(t+h,0);
					
					if (m_XCurve.Assimptote && (double.IsInfinity(xx) ||double.IsNaN(xx))) continue;
					if (m_YCurve.Assimptote && (double.IsInfinity(yx) ||double.IsNaN(yx))) continue;
					if (m_ZCurve.Assimptote && (double.IsInfinity(zx) ||double.IsNaN(zx))) continue;

					//first derivate check Up to 50 units
					if (m_XCurve.Assimptote){der = (xx - x)/h; if (Math.Abs(der)>50) continue;}
					//first derivate check Up to 50 units
					if (m_YCurve.Assimptote){der = (yx - y)/h; if (Math.Abs(der)>50) continue;}
					//first derivate check Up to 50 units
					if (m_ZCurve.Assimptote){der = (zx - z)/h; if (Math.Abs(der)>50) continue;}

					if (x<MINX) MINX = x;
					if (x>MAXX) MAXX = x;
					if (y<MINY) MINY = y;
					if (y>MAXY) MAXY = y;
					if (z<MINZ) MINZ = z;
					if (z>MAXZ) MAXZ = z;
				}

				if (MAXX <= MINX)
				{
					MAXX ++;
					MINX --;
				}
				if (MAXY <= MINY)
				{
					MAXY ++;
					MINY --;
				}
				if (MAXZ <= MINZ)
				{
					MAXZ ++;
					MINZ --;
				}

				//Compute the length of curve in real coords
				double p = 0;
				for (i = 0; i<I-1;i++)
				{
					double t = (m_Tmax - m_Tmin)/I*i + m_Tmin;
					x = m_XCurve.Evaluate(t,0);
					y = m_YCurve.Evaluate(t,0);
					z = m_ZCurve.Evaluate(t,0);
					if (m_XCurve.Assimptote && (double.IsInfinity(x) ||double.IsNaN(x))) continue;
					if (m_YCurve.Assimptote && (double.IsInfinity(y) ||double.IsNaN(y))) continue;
					if (m_ZCurve.Assimptote && (double.IsInfinity(z) ||double.IsNaN(z))) continue;
					//first derivate check Up to 50 units, so that a sample left out as an assimptote adds no length
					if (m_XCurve.Assimptote){der = (m_XCurve.Evaluate(t+h,0) - x)/h; if (Math.Abs(der)>50) continue;}
					if (m_YCurve.Assimptote){der = (m_YCurve.Evaluate(t+h,0) - y)/h; if (Math.Abs(der)>50) continue;}
					if (m_ZCurve.Assimptote){der = (m_ZCurve.Evaluate(t+h,0) - z)/h; if (Math.Abs(der)>50) continue;}
					t = (m_Tmax - m_Tmin)/I*(i+1) + m_Tmin;
					double nx = m_XCurve.Evaluate(t,0);
					double ny = m_YCurve.Evaluate(t,0);
					double nz = m_ZCurve.Evaluate(t,0);
					if (m_XCurve.Assimptote && (double.IsInfinity(nx) ||double.IsNaN(nx))) continue;
					if (m_YCurve.Assimptote && (double.IsInfinity(ny) ||double.IsNaN(ny))) continue;
					if (m_ZCurve.Assimptote && (double.IsInfinity(nz) ||double.IsNaN(nz))) continue;
					if (m_XCurve.Assimptote){der = (m_XCurve.Evaluate(t+h,0) - nx)/h; if (Math.Abs(der)>50) continue;}
					if (m_YCurve.Assimptote){der = (m_YCurve.Evaluate(t+h,0) - ny)/h; if (Math.Abs(der)>50) continue;}
					if (m_ZCurve.Assimptote){der = (m_ZCurve.Evaluate(t+h,0) - nz)/h; if (Math.Abs(der)>50) continue;}

					//Compute the equivalent screen coords
					double xx = (m_Width - 2*m_sx)/(MAXX - MINX)*(x - MINX) + m_sx;
					double yx = (m_Height - 2*m_sy)/(MAXY - MINY)*(y - MINY) + m_sy;
					double zx = 2*m_Z/(MAXZ- MINZ)*(z - MINZ) - m_Z;

					double nnx = (m_Width - 2*m_sx)/(MAXX - MINX)*(nx - MINX) + m_sx;
					double nny = (m_Height - 2*m_sy)/(MAXY - MINY)*(ny - MINY) + m_sy;
					double nnz = 2*m_Z/(MAXZ- MINZ)*(nz - MINZ) - m_Z;
					//add the length
					p = p + Math.Sqrt( (xx-nnx)*(xx-nnx) + (yx-nny)*(yx-nny) + (zx-nnz)*(zx-nnz));
				}

				//compute the number of curve points, not more than screen pixels;
				//at least two, so that the samples run from Tmin to Tmax
				I = Math.Max(2, (int)(p/4) + 1);
				//Re compute the MIN and MAX values
				for (i = 0; i<I;i++)
				{
					//compute the t parameter
					double t = (m_Tmax - m_Tmin)/(I-1)*i + m_Tmin;
					x = m_XCurve.Evaluate(t,0);
					y = m_YCurve.Evaluate(t,0);
					z = m_ZCurve.Evaluate(t,0);
					if (m_XCurve.Assimptote && (double.IsInfinity(x) ||double.IsNaN(x))) continue;
					if (m_YCurve.Assimptote && (double.IsInfinity(y) ||double.IsNaN(y))) continue;
					if (m_ZCurve.Assimptote && (double.IsInfinity(z) ||double.IsNaN(z))) continue;
					//direct derivate
					double xx = m_XCurve.Evaluate(t+h,0);
					double yx = m_YCurve.Evaluate(t+h,0);
					double zx = m_ZCurve.Evaluate(t+h,0);

					if (m_XCurve.Assimptote && (double.IsInfinity(xx) ||double.IsNaN(xx))) continue;
					if (m_YCurve.Assimptote && (double.IsInfinity(yx) ||double.IsNaN(yx))) continue;
					if (m_ZCurve.Assimptote && (double.IsInfinity(zx) ||double.IsNaN(zx))) continue;
					//first derivate check Up to 50 units
					if (m_XCurve.Assimptote){der = (xx - x)/h; if (Math.Abs(der)>50) continue;}
					//first derivate check Up to 50 units
					if (m_YCurve.Assimptote){der = (yx - y)/h; if (Math.Abs(der)>50) continue;}
					//first derivate check Up to 50 units
					if (m_ZCurve.Assimptote){der = (zx - z)/h; if (Math.Abs(der)>50) continue;}

					if (x<MINX) MINX = x;
					if (x>MAXX) MAXX = x;
					if (y<MINY) MINY = y;
					if (y>MAXY) MAXY = y;
					if (z<MINZ) MINZ = z;
					if (z>MAXZ) MAXZ = z;
				}

				if (MAXX <= MINX)
				{
					MAXX ++;
					MINX --;
				}
				if (MAXY <= MINY)
				{
					MAXY ++;
					MINY --;
				}
				if (MAXZ <= MINZ)
				{
					MAXZ ++;
					MINZ --;
				}

				//Compute the Visibility of points
				bool[] visible = new bool[I];
				for (i = 0; i<I;i++)
				{
					//compute the t parameter
					double t = (m_Tmax - m_Tmin)/(I-1)*i + m_Tmin;
					x = m_XCurve.Evaluate(t,0);
					y = m_YCurve.Evaluate(t,0);
					z = m_ZCurve.Evaluate(t,0);
					visible[i] = true;
					if (m_XCurve.Assimptote)
						if (double.IsInfinity(x) ||double.IsNaN(x)) {visible[i] = false;continue;};
					if (m_YCurve.Assimptote)
						if (double.IsInfinity(y) ||double.IsNaN(y)) {visible[i] = false;continue;};
					if (m_ZCurve.Assimptote)
						if (double.IsInfinity(z) ||double.IsNaN(z)) {visible[i] = false;continue;};

					//direct derivate
					double xx = m_XCurve.Evaluate(t+h,0);
					double yx = m_YCurve.Evaluate(t+h,0);
					double zx = m_ZCurve.Evaluate(t+h,0);

					//first derivate check Up to 50 units
					if (m_XCurve.Assimptote){der = (xx - x)/h; if (Math.Abs(der)>50){visible[i] = false;continue;}}
					//first derivate check Up to 50 units
					if (m_YCurve.Assimptote){der = (yx - y)/h; if (Math.Abs(der)>50){visible[i] = false;continue;}}
					//first derivate check Up to 50 units
					if (m_ZCurve.Assimptote){der = (zx - z)/h; if (Math.Abs(der)>50) {visible[i] = false;}}
				}

				//grid conf
				if (m_bGridVisible)
				{
					int grow = 1;
					My3DPoint _x1 = new My3DPoint(m_sx-grow, m_Height-m_sy+grow,-m_Z-grow);
					My3DPoint _x2 = new My3DPoint(m_Width - m_sx+grow,m_sy-grow,-m_Z-grow);
					My3DPoint _z1 = new My3DPoint(m_sx-grow, m_sy-grow,m_Z+grow);
					My3DPoint _z2 = new My3DPoint(m_sx-grow, m_sy-grow,-m_Z-grow);

					m_grid.CenterPoint = CenterPoint;
					m_grid.Perspective = m_bPerspective;
					m_grid.MaxPoint =new My3DPoint(MAXX,MAXY,MAXZ);
					m_grid.MinPoint = new My3DPoint(MINX,MINY,MINZ);
					m_grid.CreateGrid(_x1,_x2,_z1,_z2);
					m_grid.SetupScripts(ref g);
				}

				My3DPoint LightPoint = new My3DPoint(width + 60,height + 60, -m_Z-100);

				//we reset up the curve object
				m_curve.Clear();
				m_curve.CreateCurve(I);
				m_curve.CenterPoint = CenterPoint;
				m_curve.Perspective = m_bPerspective;
				m_curve.MyColor = m_colorCurve;
				//Up Coordinates of every point
				for (i = 0; i < I ; i++)
				{
					if (!visible[i])continue;
					double t = (m_Tmax - m_Tmin)/(I-1)*i + m_Tmin;
					x = m_XCurve.Evaluate(t,0);
					y = m_YCurve.Evaluate(t,0);
					z = m_ZCurve.Evaluate(t,0);

					//we transform the real coords to the chart coords
					double rx = (m_Width - 2*m_sx)/(MAXX - MINX)*(x - MINX) + m_sx;
					double ry = (m_Height - 2*m_sy)/(MAXY - MINY)*(y - MINY) + m_sy;
					double rz = 2*m_Z/(MAXZ- MINZ)*(z - MINZ) - m_Z;
					//return the objects to the original position
					double _ry = ry - CenterPoint.Y + CenterPoint.X;
					double _rx = rx - CenterPoint.X + CenterPoint.Y;
					//Up Coordinates of every point
					m_curve.SetupPoint(i,new My3DPoint(_ry,_rx,rz));
				}
				// Revision runs only when some coordinate has its asymptote flag set.
				if (m_XCurve.Assimptote || m_YCurve.Assimptote || m_ZCurve.Assimptote) m_curve.Revision();
				for (i=0;i<m_curve.Count;i++)
				{
					My3DObject myob = m_curve.GetMy3DObject(i);
					m_SortedList.Add(myob);
				}
				
				//AXIS
				for (i = 0; i < 3; i++)
				{
					for (int j = 0; j< m_axis[i].Count; j++)
						m_SortedList.Add(m_axis[i].GetMy3DObject(j));
					m_SortedList.Add(m_scripts[i]);
				}

				//GRID
				if (m_bGridVisible)
				{
					for (i = 0; i<m_grid.Count; i++)
					{
						My3DObject my = m_grid.GetMy3DObject(i);
						m_SortedList.Add(my);
					}
				}
			}
		}

		public float CurvePenWidth
		{
			get {return m_curve.PenWidth;}
			set {m_curve.PenWidth = value;}
		}
	}
}
