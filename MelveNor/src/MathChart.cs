using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MelveNor
{
	/// <summary>
	/// Draws the points that MathChart2D samples: background, grid with its values, frame, the
	/// x = 0 and y = 0 lines and the plot line. It samples nothing itself.
	/// </summary>
	internal class MathChart
	{
		//Margins around the plotting area, with room for the grid values on the left and below
		private const int c_left = 50;
		private const int c_top = 12;
		private const int c_right = 16;
		private const int c_bottom = 24;

		//Size of the picture
		private int m_Width = 0;
		private int m_Height = 0;
		//Plotting area
		private int m_sx = c_left;
		private int m_sy = c_top;
		private int m_WorkWidth = 0;
		private int m_WorkHeight = 0;

		//Samples in chart units, null for none
		private double[] m_X = null;
		private double[] m_Y = null;
		//Bounds of the finite samples
		private double m_MinX = -1;
		private double m_MaxX = 1;
		private double m_MinY = -1;
		private double m_MaxY = 1;

		private ChartType m_ChartType = ChartType.Direct;
		private bool m_bAssimptote = false;
		private bool m_bGradient = false;

		//Colors
		private Color m_colorChart = Color.Blue;
		private Color m_colorGrid = Color.LightGray;
		private Color m_colorAxis = Color.Black;
		private Color m_colorBack = Color.White;
		private int m_ChartWidth = 2;
		private int m_ChartQuality = 1;

		public ChartType chartType
		{
			get {return m_ChartType;}
			set {m_ChartType = value;}
		}

		//TRUE if the line is broken across an assimptote
		public bool Assimptote
		{
			get {return m_bAssimptote;}
			set {m_bAssimptote = value;}
		}

		public bool Gradient
		{
			get {return m_bGradient;}
			set {m_bGradient = value;}
		}

		public Color ColorChart
		{
			get {return m_colorChart;}
			set {m_colorChart = value;}
		}

		public Color ColorGrid
		{
			get {return m_colorGrid;}
			set {m_colorGrid = value;}
		}

		public Color ColorAxis
		{
			get {return m_colorAxis;}
			set {m_colorAxis = value;}
		}

		public Color ColorBack
		{
			get {return m_colorBack;}
			set {m_colorBack = value;}
		}

		//Width of the line in pixels
		public int ChartWidth
		{
			get {return m_ChartWidth;}
			set {m_ChartWidth = value;}
		}

		//0 draws the line without anti-aliasing, above 0 anti-aliased
		public int ChartQuality
		{
			get {return m_ChartQuality;}
			set {m_ChartQuality = value;}
		}

		//Left edge of the plotting area
		public int SX
		{
			get {return m_sx;}
		}

		//Top edge of the plotting area
		public int SY
		{
			get {return m_sy;}
		}

		public int WorkWidth
		{
			get {return m_WorkWidth;}
		}

		public int WorkHeight
		{
			get {return m_WorkHeight;}
		}

		//Function that sets the size of the picture and the plotting area inside the margins
		public void SetupSize(int Width, int Height)
		{
			m_Width = Width;
			m_Height = Height;
			m_WorkWidth = Math.Max(0, Width - c_left - c_right);
			m_WorkHeight = Math.Max(0, Height - c_top - c_bottom);
		}

		//Function that takes the samples and computes the bounds of the finite ones
		public void SetArrays(double[] X, double[] Y)
		{
			m_X = null;
			m_Y = null;
			if (X == null || Y == null) return;

			double MINX = double.MaxValue;
			double MAXX = double.MinValue;
			double MINY = double.MaxValue;
			double MAXY = double.MinValue;
			for (int i = 0; i < X.Length && i < Y.Length; i++)
			{
				if (!IsFinite(X[i]) || !IsFinite(Y[i])) continue;
				if (X[i] < MINX) MINX = X[i];
				if (X[i] > MAXX) MAXX = X[i];
				if (Y[i] < MINY) MINY = Y[i];
				if (Y[i] > MAXY) MAXY = Y[i];
			}
			//no finite sample: nothing to draw
			if (MINX > MAXX) return;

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
			m_X = X;
			m_Y = Y;
			m_MinX = MINX;
			m_MaxX = MAXX;
			m_MinY = MINY;
			m_MaxY = MAXY;
		}

		private static bool IsFinite(double Val)
		{
			return !double.IsNaN(Val) && !double.IsInfinity(Val);
		}

		//Pixel coords of a point in chart units, larger Y higher up
		private PointF ToScreen(double x, double y)
		{
			return new PointF((float)(m_WorkWidth/(m_MaxX - m_MinX)*(x - m_MinX) + m_sx),
				(float)(m_sy + m_WorkHeight - m_WorkHeight/(m_MaxY - m_MinY)*(y - m_MinY)));
		}

		//Function that gives the chart coords of a pixel, the inverse of ToScreen
		public bool GetRealPoint(int X, int Y, out double x, out double y)
		{
			x = 0;
			y = 0;
			if (m_X == null || m_WorkWidth == 0 || m_WorkHeight == 0) return false;
			if (X < m_sx || X > m_sx + m_WorkWidth || Y < m_sy || Y > m_sy + m_WorkHeight) return false;
			x = (double)(X - m_sx)/m_WorkWidth*(m_MaxX - m_MinX) + m_MinX;
			y = (double)(m_sy + m_WorkHeight - Y)/m_WorkHeight*(m_MaxY - m_MinY) + m_MinY;
			return true;
		}

		//Rendering of Chart
		public void Render(ref Graphics g)
		{
			//first clear the back
			if (!m_bGradient) g.Clear(m_colorBack);
			else
			{
				// The background colour is moved 40 units along its own direction each way,
				// giving a lighter top and a darker bottom.
				double R = m_colorBack.R;
				double G = m_colorBack.G;
				double B = m_colorBack.B;
				double F = Math.Max(1, Math.Sqrt(R*R + G*G + B*B));
				double d = 40;
				Color c1 = Color.FromArgb((int)Math.Min(255, R + R/F*d), (int)Math.Min(255, G + G/F*d), (int)Math.Min(255, B + B/F*d));
				Color c2 = Color.FromArgb((int)Math.Max(0, R - R/F*d), (int)Math.Max(0, G - G/F*d), (int)Math.Max(0, B - B/F*d));
				Rectangle rect = new Rectangle(0, 0, Math.Max(1, m_Width), Math.Max(1, m_Height));
				Brush myGradient = new LinearGradientBrush(rect, c1, c2, LinearGradientMode.Vertical);
				g.FillRectangle(myGradient, rect);
				myGradient.Dispose();
			}
			if (m_WorkWidth == 0 || m_WorkHeight == 0) return;

			g.SmoothingMode = SmoothingMode.None;
			bool bData = m_X != null;
			//GRID, ten parts each way where there is room
			int nX = Math.Max(1, Math.Min(10, m_WorkWidth/30));
			int nY = Math.Max(1, Math.Min(10, m_WorkHeight/25));
			Pen gridPen = new Pen(m_colorGrid, 1);
			Font font = new Font("ARIAL", 7);
			Brush textBrush = new SolidBrush(m_colorAxis);
			for (int i = 0; i <= nX; i++)
			{
				float px = m_sx + (float)m_WorkWidth*i/nX;
				g.DrawLine(gridPen, px, m_sy, px, m_sy + m_WorkHeight);
				if (!bData) continue;
				string s = ((m_MaxX - m_MinX)*i/nX + m_MinX).ToString("0.##");
				SizeF ms = g.MeasureString(s, font);
				g.DrawString(s, font, textBrush, px - ms.Width/2, m_sy + m_WorkHeight + 4);
			}
			for (int i = 0; i <= nY; i++)
			{
				float py = m_sy + m_WorkHeight - (float)m_WorkHeight*i/nY;
				g.DrawLine(gridPen, m_sx, py, m_sx + m_WorkWidth, py);
				if (!bData) continue;
				string s = ((m_MaxY - m_MinY)*i/nY + m_MinY).ToString("0.##");
				SizeF ms = g.MeasureString(s, font);
				g.DrawString(s, font, textBrush, m_sx - ms.Width - 4, py - ms.Height/2);
			}

			//FRAME and the x = 0, y = 0 lines
			Pen axisPen = new Pen(m_colorAxis, 1);
			g.DrawRectangle(axisPen, m_sx, m_sy, m_WorkWidth, m_WorkHeight);
			if (!bData) return;
			PointF zero = ToScreen(0, 0);
			if (m_MinX <= 0 && 0 <= m_MaxX) g.DrawLine(axisPen, zero.X, m_sy, zero.X, m_sy + m_WorkHeight);
			if (m_MinY <= 0 && 0 <= m_MaxY) g.DrawLine(axisPen, m_sx, zero.Y, m_sx + m_WorkWidth, zero.Y);

			//CHART, drawn in runs that an assimptote breaks
			if (m_ChartQuality > 0) g.SmoothingMode = SmoothingMode.AntiAlias;
			Pen chartPen = new Pen(m_colorChart, m_ChartWidth);
			System.Collections.ArrayList run = new System.Collections.ArrayList();
			for (int i = 0; i <= m_X.Length && i <= m_Y.Length; i++)
			{
				bool bLast = i == m_X.Length || i == m_Y.Length;
				bool bFinite = !bLast && IsFinite(m_X[i]) && IsFinite(m_Y[i]);
				PointF pt = bFinite ? ToScreen(m_X[i], m_Y[i]) : PointF.Empty;
				bool bBreak = bLast || (m_bAssimptote && !bFinite);
				if (m_bAssimptote && bFinite && run.Count > 0 &&
					Math.Abs(pt.Y - ((PointF)run[run.Count - 1]).Y) > m_WorkHeight/2.0) bBreak = true;
				if (bBreak)
				{
					if (run.Count > 1) g.DrawLines(chartPen, (PointF[])run.ToArray(typeof(PointF)));
					run.Clear();
				}
				if (bFinite) run.Add(pt);
			}
		}
	}
}
