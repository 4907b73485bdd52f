using System;
using System.Collections;

using System.Drawing;

namespace RenreRix
{
	/// <summary>
	/// This class creates a grid as a cuboid with lines insides to build a isometric view.
	/// Here you can also change the perspective to create a perspective view.
	/// </summary>
	class Grid
	{
		// Borders of the cuboid:
		private My3DPatternLine[] m_border = new My3DPatternLine[6];

		// Lines inside the cuboid to build a isometric view:
		private My3DPatternLine[,] m_Xgrid = null;
		private My3DPatternLine[,] m_Ygrid = null;
		private My3DPatternLine[,] m_Zgrid = null;

		// Minimum and maximum Points for creating the scripts for
		// the lines
		private My3DPoint m_MinPoint = new My3DPoint();
		private My3DPoint m_MaxPoint = new My3DPoint();

		// Strings for scripting the lines
		private My3DString[] m_XString = null;
		private My3DString[] m_YString = null;
		private My3DString[] m_ZString = null;

		// Center point for perspective view:
		private My3DPoint m_CenterPoint = new My3DPoint();

		// Containes perspective view:
		private bool m_bPerspective = false;

		// Array containes all objects
		private System.Collections.ArrayList m_list = new System.Collections.ArrayList();

		//Decimal places shown in the scripts
		private int m_Decimals = 2;

		private System.Drawing.Color m_colorAxis = System.Drawing.Color.Black;
		private System.Drawing.Color m_color = System.Drawing.Color.Gray;

		#region Number of lines belonging to the grid
		// Number of lines in x direction / grid cells belonging to this cuboid:
		private int m_nX;
		// Number of lines in y direction / grid cells belonging to this cuboid:
		private int m_nY;
		// Number of lines in z direction / grid cells belonging to this cuboid:
		private int m_nZ;
		#endregion

		/// <summary>
		/// Rounds a double to a integer in string format
		/// </summary>
		private string GetDoubleFormat (double Val)
		{
			// designator becomes 10^m_Decimals. With m_Decimals 2, 3.14159 becomes 314 and then
			// "3.14". The cast to long truncates toward zero, so -2.567 gives "-2.56".
			long designator = 1;
			if (m_Decimals == 0)
			{	
				// Only when m_Decimals is 0, a fraction above one half adds 0.5 before truncation:
				// 2.7 gives "3", but 2.5 gives "2". A negative value has a negative fraction and is
				// never adjusted.
				if ( (Val - (long)Val) > 0.5)
					Val += 0.5;
			}	

			for (int i =0; i< m_Decimals; i++ )
				designator *= 10;
			
			return (((double)( (long)(Val*designator) ) )/designator).ToString();
		}

		/// <summary>
		/// Sets the color of the grid
		/// </summary>
		public System.Drawing.Color ColorGrid
		{
			set
			{
				m_color = value;
				// Before CreateGrid the arrays are null, so the colour is only stored and applied
				// when CreateGrid builds the lines. Once the grids exist, the borders exist too.
				if (m_Xgrid == null || m_Ygrid == null || m_Zgrid == null)
					return;
				// create borders of the cuboid:
				int i=0;
				for (; i < m_border.Length; i++)
					m_border[i].MyColor = m_color;

				// create lines inside the cuboid:
				for (int j=0; j<2; j++)
				{
					// x direction:
					i = 0;
					for (; i< m_nX; i++)
						m_Xgrid[j,i].MyColor = m_color;

					// y direction
					i = 0;
					for (; i< m_nY; i++)
						m_Ygrid[j,i].MyColor = m_color;

					// z direction
					i = 0;
					for (; i< m_nZ; i++)
						m_Zgrid[j,i].MyColor = m_color;
				}
			}
			get
			{
				return m_color;
			}
		}

		/// <summary>
		/// Sets the color of the axis PLEASE NOTE that the axes ARE NOT the
		/// border of the cuboid!!!!!
		/// </summary>
		public System.Drawing.Color ColorAxis
		{
			set
			{
				m_colorAxis = value;
				// Before CreateGrid the labels do not exist, so the colour is only stored and used
				// when CreateGrid creates them.
				if (m_XString == null || m_YString == null || m_ZString == null)
					return;
				int i = 0;

				for (; i < m_nX; i++)
					m_XString[i].MyColor = m_colorAxis;

				i = 0;
				for (; i < m_nY; i++)
					m_YString[i].MyColor = m_colorAxis;
				
				i = 0;
				for (; i < m_nZ; i++)
					m_ZString[i].MyColor = m_colorAxis;				
			}
			get
			{
				return m_colorAxis;
			}
		}
	
		/// <summary>
		/// Sets the 'anchor point' for every string
		/// </summary>
		public void SetupScripts(ref System.Drawing.Graphics g)
		{
			// Label sizes are measured with g, so this must run after CreateGrid. Otherwise it
			// returns without placing anything.
			if ( g == null )
				return;
			if (m_XString == null || m_YString == null || m_ZString == null)
				return;
			int i;
			System.Drawing.SizeF rect;

			// space between anchor point and string
			const int space = 2;
			// axis x:
			i = 0;
			// X labels end `space` left of the start point shared by both lines of index i,
			// centred vertically on it.
			for (; i < m_nX; i++ )
			{
				rect = m_XString[i].GetBoundRect(ref g);
				m_XString[i].Anchor.X = m_Xgrid[0, i].StartPoint.X - rect.Width - space;
				m_XString[i].Anchor.Y = m_Xgrid[0, i].StartPoint.Y -rect.Height/2;
				m_XString[i].Anchor.Z = m_Xgrid[0,i].StartPoint.Z;
			}

			// axis y:
			i = 0;
			// Y labels are centred horizontally on the start point, with their bottom `space`
			// above it.
			for (; i < m_nY; i ++)
			{
				rect = m_YString[i].GetBoundRect(ref g);
				m_YString[i].Anchor.X = m_Ygrid[0, i].StartPoint.X - rect.Width/2;
				m_YString[i].Anchor.Y = m_Ygrid[0, i].StartPoint.Y - rect.Height - space;
				m_YString[i].Anchor.Z = m_Ygrid[0,i].StartPoint.Z;
			}

			// axis z:
			i = 0;
			// Z labels sit left of and above the start point, raised in Z by half the text height.
			for (; i< m_nZ; i++)
			{
				rect = m_ZString[i].GetBoundRect(ref g);
				m_ZString[i].Anchor.X = m_Zgrid[0, i].StartPoint.X - rect.Width - space;
				m_ZString[i].Anchor.Y = m_Zgrid[0, i].StartPoint.Y - rect.Height - space;
				m_ZString[i].Anchor.Z = m_Zgrid[0, i].StartPoint.Z + rect.Height/2;
			}

		}

		/// <summary>
		/// set Minimimum point
		/// </summary>
		public My3DPoint MinPoint
		{
			set
			{
				m_MinPoint = value;
			}
			get
			{
				return m_MinPoint;
			}
		}

		/// <summary>
		/// set Maximimum point
		/// </summary>
		public My3DPoint MaxPoint
		{
			set
			{
				m_MaxPoint = value;
			}
			get
			{
				return m_MaxPoint;
			}
		}

		/// <summary>
		/// Here the lines will be created
		/// </summary>
		public void CreateGrid(My3DPoint XPoint , My3DPoint YPoint, My3DPoint ZPoint, My3DPoint ZeroPoint)
		{
			#region create borders of the cuboid
			// The six borders form one closed path: XPoint, the point above it at ZPoint's Z,
			// ZPoint, the point at YPoint's X/Y and ZPoint's Z, YPoint, the corner (YPoint.X,
			// XPoint.Y, ZeroPoint.Z), and back to XPoint. Each end equals the next start.
			m_border[0] = new My3DPatternLine();
			m_border[0].StartPoint = XPoint;
			m_border[0].EndPoint = new My3DPoint(XPoint.X, XPoint.Y, ZPoint.Z);
			m_border[0].PenStyle = MyPenStyle.Solid;
			m_border[0].Step = 20;
			m_border[0].MyColor = m_color;
			m_border[0].CreateLine();

			m_border[1] = new My3DPatternLine();
			m_border[1].StartPoint = new My3DPoint(XPoint.X, XPoint.Y, ZPoint.Z);
			m_border[1].EndPoint = ZPoint;
			m_border[1].PenStyle = MyPenStyle.Solid;
			m_border[1].Step = 20;
			m_border[1].MyColor = m_color;
			m_border[1].CreateLine();

			m_border[2] = new My3DPatternLine();
			m_border[2].Clear();
			m_border[2].StartPoint = ZPoint;
			m_border[2].EndPoint = new My3DPoint(YPoint.X, YPoint.Y, ZPoint.Z);
			m_border[2].PenStyle = MyPenStyle.Solid;
			m_border[2].Step = 20;
			m_border[2].MyColor = m_color;
			m_border[2].CreateLine();

			m_border[3] = new My3DPatternLine();
			m_border[3].StartPoint = new My3DPoint(YPoint.X, YPoint.Y, ZPoint.Z);
			m_border[3].EndPoint = YPoint;
			m_border[3].PenStyle = MyPenStyle.Solid;
			m_border[3].Step = 20;
			m_border[3].MyColor = m_color;
			m_border[3].CreateLine();

			m_border[4] = new My3DPatternLine();
			m_border[4].StartPoint = YPoint;
			m_border[4].EndPoint = new My3DPoint(YPoint.X, XPoint.Y, ZeroPoint.Z);
			m_border[4].PenStyle = MyPenStyle.Solid;
			m_border[4].Step = 20;
			m_border[4].MyColor = m_color;
			m_border[4].CreateLine();

			m_border[5] = new My3DPatternLine();
			m_border[5].StartPoint = new My3DPoint(YPoint.X, XPoint.Y, ZeroPoint.Z);
			m_border[5].EndPoint = XPoint;
			m_border[5].PenStyle = MyPenStyle.Solid;
			m_border[5].Step = 20;
			m_border[5].MyColor = m_color;
			m_border[5].CreateLine();
			#endregion
			int i, j;

			// calculate the number of lines of the grid:
			double l1 = System.Math.Sqrt(
				(XPoint.X - ZeroPoint.X) * (XPoint.X - ZeroPoint.X) + (XPoint.Y - ZeroPoint.Y) *
				(XPoint.Y - ZeroPoint.Y) + (XPoint.Z - ZeroPoint.Z) * (XPoint.Z - ZeroPoint.Z)
				);
			// l1, l2 and l3 are the straight lengths from ZeroPoint to XPoint, YPoint and ZPoint.
			double l2 = System.Math.Sqrt(
				(YPoint.X - ZeroPoint.X) * (YPoint.X - ZeroPoint.X) + (YPoint.Y - ZeroPoint.Y) *
				(YPoint.Y - ZeroPoint.Y) + (YPoint.Z - ZeroPoint.Z) * (YPoint.Z - ZeroPoint.Z)
				);
			double l3 = System.Math.Sqrt(
				(ZPoint.X - ZeroPoint.X) * (ZPoint.X - ZeroPoint.X) + (ZPoint.Y - ZeroPoint.Y) *
				(ZPoint.Y - ZeroPoint.Y) + (ZPoint.Z - ZeroPoint.Z) * (ZPoint.Z - ZeroPoint.Z)
				);
			
			// one each 60 pixels		
			m_nX = (int) (l1/60);		
			// Truncation means an edge of 250 gives 4 lines. An edge shorter than 60 gives 0,
			// leaving empty arrays so every later loop for that direction is skipped.
			m_nY = (int) (l2/60);
			m_nZ = (int) (l3/60);
			// create arrays for grid:
			m_Xgrid = null;
			m_Ygrid = null;
			m_Zgrid = null;
			// New arrays are made on every call, dropping earlier lines and labels. Both rows
			// share each start point; row 0 and row 1 end on two different faces of the cuboid.
			m_Xgrid = new My3DPatternLine[2, m_nX];
			m_Ygrid = new My3DPatternLine[2, m_nY];
			m_Zgrid = new My3DPatternLine[2, m_nZ];
			m_XString = null;
			m_YString = null;
			m_ZString = null;
			m_XString = new My3DString[m_nX];
			m_YString = new My3DString[m_nY];
			m_ZString = new My3DString[m_nZ];
			// Lines in x direction:
			i = 0;
			for (; i < m_nX; i++)
			{
				m_Xgrid[0, i] = new My3DPatternLine();
				m_Xgrid[1, i] = new My3DPatternLine();
				// set color for this two lines:
				m_Xgrid[0, i].MyColor = m_color;
				m_Xgrid[1, i].MyColor = m_color;

				// calculate the point for the line:
				double r =(double)(i+1)/(double)(m_nX+1);
				// r = (i+1)/(n+1) spaces the lines evenly and keeps them off both ends of the
				// edge: n=4 gives 0.2, 0.4, 0.6, 0.8. Y instead steps by a fixed 60 per index.
				double x0 = ZeroPoint.X + (XPoint.X - ZeroPoint.X) * r;
				double y0 = ZeroPoint.Y + 60 * (i+1);
				double z0 = ZeroPoint.Z + (XPoint.Z - ZeroPoint.Z) * r;
				// calculate the script string for the line:
				double val = m_MinPoint.X + ((y0 - ZeroPoint.Y)*(m_MaxPoint.X - m_MinPoint.X)/(XPoint.Y - ZeroPoint.Y));

				// create the scripts:
				m_XString[i] = new My3DString();
				// val maps the line's Y offset from ZeroPoint linearly into
				// MinPoint.X..MaxPoint.X. For example, an edge Y span of 300 and a range of 0..10
				// make the first line (offset 60) read "2". MinPoint and MaxPoint must be set
				// before CreateGrid. A zero span gives Infinity or NaN for doubles, not an
				// exception.
				m_XString[i].Script = GetDoubleFormat(val);
				m_XString[i].MyFont = new System.Drawing.Font( "ARIAL", 10f, System.Drawing.FontStyle.Regular );
				m_XString[i].Name = "GRID";
				m_XString[i].MyColor = m_colorAxis;

				// set the start point for the lines:
				m_Xgrid[0,i].StartPoint = new My3DPoint(x0, y0 , z0);
				m_Xgrid[1, i].StartPoint = new My3DPoint(x0, y0, z0);

				// set the end point for the lines:
				double x1 = ZPoint.X + (XPoint.X - ZPoint.X) * r;
				double y1 = ZPoint.Y + 60 * (i+1);
				double z1 = ZPoint.Z + (ZPoint.Z - ZPoint.Z) * r;
				m_Xgrid[0, i].EndPoint = new My3DPoint(x1, y1, z1);
				double x2 = YPoint.X + (YPoint.X - YPoint.X) * r;
				double y2 = YPoint.Y + 60 * (i+1);
				double z2 = YPoint.Z + (ZeroPoint.Z - YPoint.Z) * r;
				m_Xgrid[1, i].EndPoint = new My3DPoint(x2, y2, z2);

				// set the pen style:
				m_Xgrid[0, i].PenStyle = MyPenStyle.Dot;
				m_Xgrid[1, i].PenStyle = MyPenStyle.Dot;
				m_Xgrid[0, i].Step = 5;
				m_Xgrid[1, i].Step = 5;
				// create line
				m_Xgrid[0, i].CreateLine();
				m_Xgrid[1, i].CreateLine();
			}

			// lines in y direction 
			i = 0;
			for (; i < m_nY; i++)
			{
				m_Ygrid[0, i] = new My3DPatternLine();
				m_Ygrid[1, i] = new My3DPatternLine();
				// set colors:
				m_Ygrid[0, i].MyColor = m_color;
				m_Ygrid[1, i].MyColor = m_color;

				// set start point:
				double t =(double)(i+1)/(double)(m_nY+1);
				// Y lines step X by a fixed 60 per index and interpolate Y and Z by t.
				double x0 = ZeroPoint.X + 60 * (i+1);
				double y0 = ZeroPoint.Y + (YPoint.Y - ZeroPoint.Y) * t;
				double z0 = ZeroPoint.Z + (YPoint.Z - ZeroPoint.Z) * t;
				// calculate the script:
				double val = m_MinPoint.Y + ((x0 - ZeroPoint.X)*(m_MaxPoint.Y - m_MinPoint.Y)/(YPoint.X - ZeroPoint.X));

				// create scriptstrings:
				m_YString[i] = new My3DString();
				// The label maps the X offset into MinPoint.Y..MaxPoint.Y, dividing by YPoint.X -
				// ZeroPoint.X.
				m_YString[i].Script = GetDoubleFormat(val);
				m_YString[i].MyFont = new System.Drawing.Font( "ARIAL", 10f, System.Drawing.FontStyle.Regular );
				m_YString[i].Name = "GRID";
				m_YString[i].MyColor = m_colorAxis;

				m_Ygrid[0, i].StartPoint = new My3DPoint(x0, y0 , z0);
				m_Ygrid[1, i].StartPoint = new My3DPoint(x0, y0, z0);

				// set end point:
				double x1 = ZPoint.X + 60 * (i+1);
				double y1 = ZPoint.Y + (YPoint.Y - ZPoint.Y) * t;
				double z1 = ZPoint.Z + (ZPoint.Z - ZPoint.Z) * t;
				m_Ygrid[0, i].EndPoint = new My3DPoint(x1, y1, z1);
				double x2 = XPoint.X + 60 * (i+1);
				double y2 = XPoint.Y + (XPoint.Y - XPoint.Y) * t;
				double z2 = XPoint.Z + (ZeroPoint.Z - XPoint.Z) * t;
				m_Ygrid[1, i].EndPoint = new My3DPoint(x2, y2, z2);
				m_Ygrid[0, i].PenStyle = MyPenStyle.Dot;
				m_Ygrid[1, i].PenStyle = MyPenStyle.Dot;
				m_Ygrid[0, i].Step = 5;
				m_Ygrid[1, i].Step = 5;
				// create line:
				m_Ygrid[0, i].CreateLine();
				m_Ygrid[1, i].CreateLine();
			}

			// lines in z direction:
			i = 0;
			for (; i < m_nZ; i++)
			{
				m_Zgrid[0, i] = new My3DPatternLine();
				m_Zgrid[1, i] = new My3DPatternLine();
				// set colors:
				m_Zgrid[0, i].MyColor = m_color;
				m_Zgrid[1, i].MyColor = m_color;

				// set the start point:
				double t =(double)(i+1)/(double)(m_nZ+1);
				double x0 = ZeroPoint.X + (ZPoint.X - ZeroPoint.X) * t;
				double y0 = ZeroPoint.Y + (ZPoint.Y - ZeroPoint.Y) * t;
				// Z lines step Z by a fixed 60 per index, and the label maps that offset into
				// MinPoint.Z..MaxPoint.Z.
				double z0 = ZeroPoint.Z + 60* (i+1);
				// calculate the script:
				double val = m_MinPoint.Z + ((z0 - ZeroPoint.Z)*(m_MaxPoint.Z - m_MinPoint.Z)/(ZPoint.Z - ZeroPoint.Z));

				// create scriptstrings:
				m_ZString[i] = new My3DString();
				m_ZString[i].Script = GetDoubleFormat(val);
				m_ZString[i].MyFont = new System.Drawing.Font( "ARIAL", 10f, System.Drawing.FontStyle.Regular );
				m_ZString[i].Name = "GRID";
				m_ZString[i].MyColor = m_colorAxis;

				m_Zgrid[0, i].StartPoint = new My3DPoint(x0, y0 , z0);
				m_Zgrid[1, i].StartPoint = new My3DPoint(x0, y0 , z0);

				// set end point:
				double x1 = XPoint.X + (XPoint.X - XPoint.X) * t;
				double y1 = XPoint.Y + (XPoint.Y - XPoint.Y) * t;
				double z1 = XPoint.Z + 60 * (i+1);
				m_Zgrid[0, i].EndPoint = new My3DPoint(x1, y1, z1);
				double x2 = YPoint.X + (YPoint.X - YPoint.X) * t;
				double y2 = YPoint.Y + (YPoint.Y - YPoint.Y) * t;
				double z2 = YPoint.Z + 60 * (i+1);
				m_Zgrid[1, i].EndPoint = new My3DPoint(x2, y2, z2);
				m_Zgrid[0, i].PenStyle = MyPenStyle.Dot;
				m_Zgrid[1, i].PenStyle = MyPenStyle.Dot;
				m_Zgrid[0, i].Step = 5;
				m_Zgrid[1, i].Step = 5;
				// create line:
				m_Zgrid[0, i].CreateLine();
				m_Zgrid[1, i].CreateLine();
			}

			// The list is rebuilt from scratch: the border pieces come first, then for each index
			// both lines' pieces followed by that label. The current perspective flag and centre
			// point are copied into each object here, so values set before CreateGrid still apply.
			m_list.Clear();
			// insert all borders:
			i=0;
			for (; i < 6; i++)
			{
				for (j = 0; j < m_border[i].Count; j++)
				{
					My3DObject tmp = m_border[i].GetMy3DObject(j);
					tmp.Perspective = m_bPerspective;
					tmp.CenterPoint = m_CenterPoint;
					m_list.Add(tmp);
				}
			}

			//insert the lines:
			i = 0;
			for (; i < m_nX; i++)
			{
				for (j = 0; j<2; j++)
				{
					for (int k = 0; k < m_Xgrid[j, i].Count; k ++)
					{
						My3DObject tmp = m_Xgrid[j, i].GetMy3DObject(k);
						tmp.Perspective = m_bPerspective;
						tmp.CenterPoint = m_CenterPoint;
						m_list.Add(tmp);
					}
				}
				// set properties of the script:
				m_XString[i].CenterPoint = m_CenterPoint;
				m_XString[i].Perspective = m_bPerspective;
				m_list.Add(m_XString[i]);
			}

			i = 0;
			for (; i < m_nY; i++)
			{
				for (j = 0; j<2; j++)
				{
					for (int k = 0; k < m_Ygrid[j, i].Count; k ++)
					{
						My3DObject tmp = m_Ygrid[j, i].GetMy3DObject(k);
						tmp.Perspective = m_bPerspective;
						tmp.CenterPoint = m_CenterPoint;
						m_list.Add(tmp);
					}
				}
				// set properties of the script:
				m_YString[i].CenterPoint = m_CenterPoint;
				m_YString[i].Perspective = m_bPerspective;
				m_list.Add(m_YString[i]);
			}

			i = 0;
			for (; i < m_nZ; i++)
			{
				for (j = 0; j<2; j++)
				{
					for (int k = 0; k < m_Zgrid[j, i].Count; k ++)
					{
						My3DObject tmp = m_Zgrid[j, i].GetMy3DObject(k);
						tmp.Perspective = m_bPerspective;
						tmp.CenterPoint = m_CenterPoint;
						m_list.Add(tmp);
					}
				}
				// set properties of the script:
				m_ZString[i].CenterPoint = m_CenterPoint;
				m_ZString[i].Perspective = m_bPerspective;
				m_list.Add(m_ZString[i]);
			}
		}

		/// <summary>
		/// Change the property of the view to isometric or perspective
		/// </summary>
		public bool Perspective
		{
			set
			{
				// Before CreateGrid the list is empty, so only the flag is stored. CreateGrid
				// picks it up later.
				m_bPerspective = value;
				System.Collections.IEnumerator enumerator = m_list.GetEnumerator();
				My3DObject tmp;
				while (enumerator.MoveNext())
				{
					tmp = (My3DObject)enumerator.Current;
					tmp.Perspective = m_bPerspective;
				}
			}
			get
			{
				return m_bPerspective;
			}
		}

		/// <summary>
		/// Get the amount of lines and scripts
		/// </summary>
		public int Count
		{
			get
			{
				return m_list.Count;
			}
		}

		/// <summary>
		/// get the object at index "index"
		/// </summary>
		public My3DObject GetMy3DObject(int index)
		{
			// ArrayList throws ArgumentOutOfRangeException for an index outside 0..Count-1.
			return (My3DObject)m_list[index];
		}

		/// <summary>
		/// Set the center point for perspective view
		/// </summary>
		public My3DPoint CenterPoint
		{
			set
			{
				// The value is pushed to every existing object, and CreateGrid copies it into
				// objects made later.
				m_CenterPoint = value;
				System.Collections.IEnumerator enumerator = m_list.GetEnumerator();
				My3DObject tmp;
				while (enumerator.MoveNext())
				{
					tmp =(My3DObject) enumerator.Current;
					tmp.CenterPoint = m_CenterPoint;
				}
			}
			get
			{
				return m_CenterPoint;
			}
		}

		/// <summary>
		/// Calculate all points acording to the Matrix A
		/// </summary>
		public void Transform(Matrix A)
		{
			// This works on the line objects and labels, not on m_list. Before CreateGrid the
			// borders are null and the counts are zero, so nothing changes.
			int i = 0;
			// first all borders:
			for (; i < 6; i++)
				if (m_border[i] != null)
					m_border[i].Transform(A);

			for (i = 0; i < m_nX; i++)
			{
				// lines in x direction:
				for (int j=0; j<2; j++)
					if (m_Xgrid[j, i] != null)
						m_Xgrid[j, i].Transform(A);
				
				// set script:
				m_XString[i].Transform(A);
			}

			// lines in y direction:
			for (i = 0; i < m_nY; i++)
			{
				// lines in y direction:
				for (int j=0; j<2; j++)
					if (m_Ygrid[j, i] != null)
						m_Ygrid[j, i].Transform(A);
				// set script:
				m_YString[i].Transform(A);
			}

			// lines in z direction:
			for (i = 0; i < m_nZ; i++)
			{
				// lines in z direction:
				for (int j=0; j< 2; j++)
					if (m_Zgrid[j, i] != null)
						m_Zgrid[j, i].Transform(A);

				// set script:
				m_ZString[i].Transform(A);
			}
		}

		/// <summary>
		/// Calculate all points acording to dX, dY
		/// </summary>
		public void Transform(double dX, double dY)
		{
			// Same order and null handling as Transform(Matrix).
			int i = 0;
			// first all borders:
			for (; i < 6; i++)
				if (m_border[i] != null)
					m_border[i].Transform(dX, dY);

			for (i = 0; i < m_nX; i++)
			{
				// lines in x direction:
				for (int j=0; j<2; j++)
					if (m_Xgrid[j, i] != null)
						m_Xgrid[j, i].Transform(dX, dY);
				
				// set script:
				m_XString[i].Transform(dX, dY);
			}

			// lines in y direction:
			for (i = 0; i < m_nY; i++)
			{
				// lines in y direction:
				for (int j=0; j<2; j++)
					if (m_Ygrid[j, i] != null)
						m_Ygrid[j, i].Transform(dX, dY);
				// set script:
				m_YString[i].Transform(dX, dY);
			}

			// lines in z direction:
			for (i = 0; i < m_nZ; i++)
			{
				// lines in z direction:
				for (int j=0; j< 2; j++)
					if (m_Zgrid[j, i] != null)
						m_Zgrid[j, i].Transform(dX, dY);

				// set script:
				m_ZString[i].Transform(dX, dY);
			}
		}

		/// <summary>
		/// Rotate Axis about angle in the YZ-Plane
		/// </summary>
		public void RotateYZ(double angle)
		{
			// Rotation acts on each object held in m_list, including labels.
			System.Collections.IEnumerator enumerator = m_list.GetEnumerator();
			My3DObject tmp;
			while (enumerator.MoveNext())
			{
				tmp =(My3DObject) enumerator.Current;
				tmp.RotateYZ(angle);
			}
		}

		/// <summary>
		/// Rotate Axis about angle in the XZ-Plane
		/// </summary>
		public void RotateXZ(double angle)
		{
			System.Collections.IEnumerator enumerator = m_list.GetEnumerator();
			My3DObject tmp;
			while (enumerator.MoveNext())
			{
				tmp =(My3DObject) enumerator.Current;
				tmp.RotateXZ(angle);
			}
		}
	}
}
