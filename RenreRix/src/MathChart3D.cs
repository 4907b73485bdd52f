/*
 * Provides a Windows Forms control that turns text formulas into evaluation trees and draws the
 * chart into a bitmap shown in a docked picture box. Each formula lives in a TermManager. Its
 * Compile checks the syntax, removes spaces, uppercases the text and builds a tree of ValueTerm,
 * UnaryTerm and BinaryTerm nodes; its Evaluate fills that tree with variable values and computes
 * the result. The control holds seven managers, hands them to the MathChart on every resize, and
 * compiles the set chosen by chartType. Variable names must be registered in Load before any
 * Compile, and the bitmap exists only after a resize to a nonzero size. Until then, drawing,
 * saving and the size-dependent setters skip their bitmap work. Mouse drags and RotateXZ/RotateYZ
 * rotate the chart and fold each rotation into m_Matrix, which some setters later pass back to the
 * chart.
 */
namespace RenreRix
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Globalization;
	using System.Windows.Forms;

	/// <summary>
	/// RenreRix is a Mathematic Graphics Rendering User Control.
	/// RenreRix can render Y=f(X,Y) kind of 3D Function Graphic,
	/// and X=f(U,V) Y=f(U,V) Z=f(U,V) kind of 3D Parametric Chart
	/// (Parameter surface chart), and X=f(T) Y=f(T) Z=f(T) kind of
	/// 3D Curve Chart.
	/// </summary>
	public class MathChart3D : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Docked to fill the control in Load. Render assigns the bitmap to it as its image. Its
		/// size change rebuilds the bitmap, and its mouse events drive rotation.
		/// </summary>
		private System.Windows.Forms.PictureBox pictureBox1;

		/// <summary>
		/// Disposed with the control when it is non-null.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Formula behind the Expression property. Load registers X and Y as its variables, so any
		/// other plain name in it fails to compile.
		/// </summary>
		private TermManager m_Direct = new TermManager();

		// Parametric equations
		private TermManager m_XManager = new TermManager();
		/// <summary>
		/// Together with m_XManager and m_ZManager, these are the three parametric formulas. Each
		/// has U and V registered in Load, and all three must compile for a parametric Compile to
		/// succeed.
		/// </summary>
		private TermManager m_YManager = new TermManager();
		private TermManager m_ZManager = new TermManager();

		// Curve equations
		private TermManager m_XCurve = new TermManager();
		/// <summary>
		/// Together with m_XCurve and m_ZCurve, these are the curve formulas. Only T is registered
		/// for them, so no other variable name parses.
		/// </summary>
		private TermManager m_YCurve = new TermManager();
		private TermManager m_ZCurve = new TermManager();

		/// <summary>
		/// Created in pictureBox1_SizeChanged at the control's size. It stays null while the width
		/// or height is zero, and every method here that draws or saves checks it first.
		/// </summary>
		private Bitmap m_bitmap = null;
		/// <summary>
		/// Receives the seven managers and the size on each resize. It also holds the colours,
		/// ranges, quality and chart type that this control's properties expose.
		/// </summary>
		private MathChart m_chart = new MathChart();
		/// <summary>
		/// Mouse position at the last MouseDown or at the last handled drag step. Drag rotation is
		/// measured from it.
		/// </summary>
		private Point m_StartPoint = new Point(0,0);
		/// <summary>
		/// True only while a rotation calls Render. While it is true, Render forces the picture box
		/// to repaint immediately.
		/// </summary>
		private bool m_bRefresh = false;
		/// <summary>
		/// Product of every rotation applied since the last reset in Compile. Each new rotation is
		/// multiplied on the left, so it applies after the earlier ones.
		/// </summary>
		private Matrix m_Matrix = new Matrix();

		/// <summary>
		/// Builds the picture box and hooks its events. Formula variables are not registered here
		/// but in Load.
		/// </summary>
		public MathChart3D()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Unary action (sin(), cos() ...)
		/// </summary>
		private delegate double UnaryAction(double a);

		/// <summary>
		/// Binary action (+,-,*,/)
		/// </summary>
		private delegate double BinaryAction(double a, double b);

		/// <summary>
		/// Sum Operation
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		private static double Sum(double a, double b) 
		{
			return a+b;
		}

		/// <summary>
		/// Difference Operation
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		private static double Dif(double a, double b)
		{
			return a-b;
		}

		/// <summary>
		/// Division Operation
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		private static double Div(double a, double b)
		{
			// Division by zero does not throw for doubles: 1/0 gives positive infinity and 0/0
			// gives NaN. That value then flows through the rest of the tree.
			return a/b;
		}

		/// <summary>
		/// Multiplication Operation
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		private static double Mul(double a, double b)
		{
			return a*b;
		}

		/// <summary>
		/// Return or set the A coefficient
		/// </summary>
		public double A
		{
			// The coefficients A to D are only forwarded to the chart. Setting them does not
			// redraw, so a later Compile or RePaint is what shows the change.
			get
			{
				return m_chart.A;
			}
			set
			{
				m_chart.A = value;
			}
		}

		/// <summary>
		/// Return or set the B coefficient
		/// </summary>
		public double B
		{
			get
			{
				return m_chart.B;
			}
			set
			{
				m_chart.B = value;
			}
		}

		/// <summary>
		/// Return or set the C coefficient
		/// </summary>
		public double C
		{
			get
			{
				return m_chart.C;
			}
			set
			{
				m_chart.C = value;
			}
		}

		/// <summary>
		/// Return or set the D coefficient
		/// </summary>
		public double D
		{
			get
			{
				return m_chart.D;
			}
			set
			{
				m_chart.D = value;
			}
		}

		/// <summary>
		/// Return or set the grid colr
		/// </summary>
		public Color GridColor
		{
			get
			{
				return m_chart.GridColor;
			}
			set
			{
				// The colour setters store the value in the chart and redraw at once through
				// RePaint. RePaint does nothing until the bitmap exists.
				m_chart.GridColor = value;
				RePaint();
			}
		}

		/// <summary>
		/// Return or set the graph axis color
		/// </summary>
		public Color AxisColor
		{
			get
			{
				return m_chart.AxisColor;
			}
			set
			{
				m_chart.AxisColor = value;
				RePaint();
			}
		}

		/// <summary>
		/// Return or set the background color
		/// </summary>
		public override Color BackColor
		{
			get
			{
				return m_chart.BackColor;
			}
			set
			{
				// The colour is kept in the chart and is not passed to the base control, so the
				// base class's own background value is left as it was.
				m_chart.BackColor = value;
				RePaint();
			}
		}

		/// <summary>
		/// Return or set the equation
		/// </summary>
		public string Expression
		{
			get
			{
				return m_Direct.Expression;
			}
			set
			{
				// Stores the text only. The tree is not rebuilt until Compile, so Evaluate keeps
				// using the last compiled formula.
				m_Direct.Expression = value;
			}
		}

		/// <summary>
		/// Return or set the equation of parameters (X matrix)
		/// (Ex) XExpression = "U"
		/// (Ex) XExpression = "cos(U)"
		/// </summary>
		public string XExpression
		{
			get
			{
				return m_XManager.Expression;
			}
			set
			{
				// The text is uppercased during Compile, so "cos(u)" matches the registered
				// variable U.
				m_XManager.Expression = value;
			}
		}

		/// <summary>
		/// Return or set the equation of parameters (Y matrix)
		/// (Ex) YExpression = "V"
		/// (Ex) YExpression = "cos(V)"
		/// </summary>
		public string YExpression
		{
			get
			{
				return m_YManager.Expression;
			}
			set
			{
				m_YManager.Expression = value;
			}
		}

		/// <summary>
		/// Return or set the equation of parameters (Z Matrix)
		/// (Ex) ZExpression = "V+U"
		/// (Ex) ZExpression = "sin(V)*cos(u)"
		/// </summary>
		public string ZExpression
		{
			get
			{
				return m_ZManager.Expression;
			}
			set
			{
				m_ZManager.Expression = value;
			}
		}

		/// <summary>
		/// Return or set the equation of curves
		/// (Ex) XCurve = "T"
		/// (Ex) XCurve = "sin(T)+cos(T)"
		/// </summary>
		public string XCurve
		{
			get
			{
				return m_XCurve.Expression;
			}
			set
			{
				// Curve formulas may use only T as a variable. Any other name must be a known
				// function, or the compile fails.
				m_XCurve.Expression = value;
			}
		}

		/// <summary>
		/// Return or set the curve Equation (Y Coordinate)
		/// (Ex) YCurve = "T"
		/// (Ex) YCurve = "sin(T)+cos(T)"
		/// </summary>
		public string YCurve
		{
			get
			{
				return m_YCurve.Expression;
			}
			set
			{
				m_YCurve.Expression = value;
			}
		}

		/// <summary>
		/// Return or set the curve equation (Z Coordinate)
		/// (Ex) ZCurve = "T"
		/// (Ex) ZCurve = "sin(T)+cos(T)"
		/// </summary>
		public string ZCurve
		{
			get
			{
				return m_ZCurve.Expression;
			}
			set
			{
				m_ZCurve.Expression = value;
			}
		}

		public void RePaint()
		{
			// Draws into the bitmap and sets it as the image. No immediate refresh is forced here,
			// because m_bRefresh is false outside rotations.
			Render();
		}

		/// <summary>
		/// Compile Equation
		/// </summary>
		public bool Compile()
		{
			// Only the managers for the current chart type are compiled. The other managers keep
			// whatever trees they already had.
			if(m_chart.chartType == ChartType.Direct)
			{
				if(m_Direct.Compile())
				{
					// calculate color
					if(m_bitmap != null && this.Width > 0 && this.Height > 0)
					{
						// SetupSize needs a Graphics for the bitmap, which is disposed straight
						// after. The accumulated rotation is then reset to identity, and the
						// colours are recomputed for the new formula.
						Graphics g1 = Graphics.FromImage(m_bitmap);	

						m_chart.SetupSize(this.Width, this.Height, ref g1);
						g1.Dispose();
						m_Matrix.LoadIdenty();
						m_chart.ComputeColors();
					}
					// The picture is drawn at once, as no Paint may follow the compile.
					RePaint();
					return true;
				}
			}
			else if(m_chart.chartType == ChartType.Parametric)
			{
				// The && stops at the first failing formula. If X fails, Y and Z are not
				// recompiled, and the method returns false without redrawing.
				if(m_XManager.Compile() && m_YManager.Compile() && m_ZManager.Compile())
				{
					// calculate color
					if(m_bitmap != null && this.Width > 0 && this.Height > 0)
					{
						Graphics g1 = Graphics.FromImage(m_bitmap);	

						m_chart.SetupSize(this.Width, this.Height, ref g1);
						g1.Dispose();
						m_Matrix.LoadIdenty();
						m_chart.ComputeColors();
					}
					RePaint();
					return true;
				}
			}
			else
			{
				// The curve branch does the same size setup and matrix reset as the other
				// branches, but it does not call ComputeColors.
				if(m_XCurve.Compile() && m_YCurve.Compile() && m_ZCurve.Compile())
				{
					if(m_bitmap != null && this.Width > 0 && this.Height > 0)
					{
						Graphics g1 = Graphics.FromImage(m_bitmap);	

						m_chart.SetupSize(this.Width, this.Height, ref g1);
						g1.Dispose();
						m_Matrix.LoadIdenty();
					}
					RePaint();
					return true;
				}
			}
			
			// Reached when the selected formula or formulas fail to compile. Nothing is redrawn in
			// this case.
			return false;

		}

		/// <summary>
		/// Save Chart to a file
		/// </summary>
		/// <param name="Path">Name</param>
		/// <param name="Type">Type</param>
		/// <returns></returns>
		public bool SaveChart(string Path, int Type)
		{
			// Nothing can be saved before the first nonzero resize has created a bitmap.
			if(m_bitmap == null)
				return false;

			try
			{
				// Type 0 selects BMP, 1 JPEG, 2 GIF, 3 TIFF and 4 PNG; any other number falls back
				// to BMP. The extension in Path is not consulted.
				if(Type == 0)
					m_bitmap.Save(Path, System.Drawing.Imaging.ImageFormat.Bmp);
				else if(Type==1)
					m_bitmap.Save(Path, System.Drawing.Imaging.ImageFormat.Jpeg);
				else if(Type == 2)
					m_bitmap.Save(Path, System.Drawing.Imaging.ImageFormat.Gif);
				else if(Type == 3)
					m_bitmap.Save(Path, System.Drawing.Imaging.ImageFormat.Tiff);
				else if(Type == 4)
					m_bitmap.Save(Path, System.Drawing.Imaging.ImageFormat.Png);
				else
					m_bitmap.Save(Path, System.Drawing.Imaging.ImageFormat.Bmp);
			}
			catch
			{
				// Any exception thrown by Save, for example for a path that cannot be written, is
				// turned into a false result.
				return false;
			}
			return true;

		}

		/// <summary>
		/// Rotate XZ Coordinates with the given angle
		/// </summary>
		/// <param name="angle">Angle (index) -4 ~ +4</param>
		public void RotateXZ(double angle)
		{
			Matrix m = new Matrix();

			// The chart is rotated directly, and the same rotation is recorded in m_Matrix. The
			// chart and the matrix therefore describe the same orientation.
			m_chart.RotateXZ(angle);
			m.LoadRotationXZ(angle);

			m_Matrix = m * m_Matrix;

			m_chart.PrepareSquare();

			// m_bRefresh is set only around this Render, so the picture box repaints immediately.
			// It is cleared afterwards, so ordinary repaints do not force a refresh.
			m_bRefresh = true;
			Render();
			m_bRefresh = false;
			return;
		}

		/// <summary>
		/// Rotate YZ coordinates with the given angle
		/// </summary>
		/// <param name="angle">Angle (-4 ~ +4)</param>
		public void RotateYZ(double angle)
		{
			Matrix m = new Matrix();

			// Same sequence as RotateXZ, using the YZ rotation for both the chart and the recorded
			// matrix.
			m_chart.RotateYZ(angle);
			m.LoadRotationYZ(angle);

			m_Matrix = m * m_Matrix;

			m_chart.PrepareSquare();

			m_bRefresh = true;
			Render();
			m_bRefresh = false;
			return;
		}
		
		/// <summary>
		/// Return or set the color of square
		/// </summary>
		public Color SquareColor
		{
			get
			{
				return m_chart.SquareColor;
			}
			set
			{
				m_chart.SquareColor = value;
				RePaint();
			}
		}

		/// <summary>
		/// Return or set the chart viewpoint. If it is asserted, 
		/// chart is viewed from visual perspective
		/// </summary>
		public bool Perspective
		{
			get
			{
				return m_chart.Perspective;
			}
			set
			{
				m_chart.Perspective = value;
				RePaint();
			}
		}

		/// <summary>
		/// Return or set the drawing quality
		/// </summary>
		public RenderQuality Quality
		{
			get
			{
				return m_chart.Quality;
			}
			set
			{
				m_chart.Quality = value;
				// Rebuilds the sizes first, then passes the accumulated m_Matrix to Transform, and
				// only then calls PrepareSquare. This order hands the rotations made since the
				// last Compile back to the chart.
				if(m_bitmap != null && this.Width > 0 && this.Height > 0)
				{
					Graphics g1 = Graphics.FromImage(m_bitmap);

					m_chart.SetupSize(this.Width, this.Height, ref g1);
					g1.Dispose();
					m_chart.Transform(m_Matrix);
					m_chart.PrepareSquare();
				}

				RePaint();
			}
		}

		/// <summary>
		/// Return or set the z Scale
		/// </summary>
		public int ZScale
		{
			get
			{
				return m_chart.ZLevel;
			}
			set
			{
				// A change of ZLevel goes through the same rebuild path as Quality before
				// redrawing.
				m_chart.ZLevel = value;
				if(m_bitmap != null && this.Width > 0 && this.Height > 0)
				{
					Graphics g1 = Graphics.FromImage(m_bitmap);

					m_chart.SetupSize(this.Width, this.Height, ref g1);
					g1.Dispose();
					m_chart.Transform(m_Matrix);
					m_chart.PrepareSquare();
				}

				RePaint();
			}
		}

		/// <summary>
		/// Return or set grid visibility
		/// </summary>
		public bool GridVisible
		{
			get
			{
				return m_chart.GridVisible;
			}
			set
			{
				// The grid visibility change also rebuilds the size and reapplies m_Matrix before
				// PrepareSquare.
				m_chart.GridVisible = value;
				if(m_bitmap != null && this.Width > 0 && this.Height > 0)
				{
					Graphics g1 = Graphics.FromImage(m_bitmap);

					m_chart.SetupSize(this.Width, this.Height, ref g1);
					g1.Dispose();
					m_chart.Transform(m_Matrix);
					m_chart.PrepareSquare();
				}
				
				RePaint();
			}
		}

		/// <summary>
		/// Return or set the type of chart
		/// </summary>
		public ChartType chartType
		{
			get
			{
				return m_chart.chartType;
			}
			set
			{
				// Changing the type neither compiles nor redraws. Compile must be called to build
				// and show the formulas for the new type.
				m_chart.chartType = value;
			}
		}

		/// <summary>
		/// Return or set the minimum value of parameter U
		/// </summary>
		public double Umin
		{
			get
			{
				return m_chart.Umin;
			}
			set
			{
				// The parameter ranges are only passed to the chart. Nothing is redrawn by these
				// setters.
				m_chart.Umin = value;
			}
		}

		/// <summary>
		/// Return or set the maximum value of parameter U
		/// </summary>
		public double Umax
		{
			get
			{
				return m_chart.Umax;
			}
			set
			{
				m_chart.Umax = value;
			}
		}

		/// <summary>
		/// Return or set the minimum value of parameter V
		/// </summary>
		public double Vmin
		{
			get
			{
				return m_chart.Vmin;
			}
			set
			{
				m_chart.Vmin = value;
			}
		}

		/// <summary>
		/// Return or set the maximum value of parameter V
		/// </summary>
		public double Vmax
		{
			get
			{
				return m_chart.Vmax;
			}
			set
			{
				m_chart.Vmax = value;
			}
		}

		/// <summary>
		/// Return or set the minimum value of parameter T (for curve)
		/// </summary>
		public double Tmin
		{
			get
			{
				return m_chart.Tmin;
			}
			set
			{
				m_chart.Tmin = value;
			}
		}

		/// <summary>
		/// Return or set the maximum value of parameter T (for curve)
		/// </summary>
		public double Tmax
		{
			get
			{
				return m_chart.Tmax;
			}
			set
			{
				m_chart.Tmax = value;
			}
		}

		/// <summary>
		/// Return or set the curve color
		/// </summary>
		public Color CurveColor
		{
			get
			{
				return m_chart.CurveColor;
			}
			set
			{
				m_chart.CurveColor = value;
				RePaint();
			}
		}

		/// <summary>
		/// Return or set the the width of curve pen
		/// </summary>
		public float CurvePenWidth
		{
			get
			{
				return m_chart.CurvePenWidth;
			}
			set
			{
				m_chart.CurvePenWidth = value;
				RePaint();
			}
		}

		/// <summary>
		/// Return or set gradient mode
		/// </summary>
		public bool Gradient
		{
			get
			{
				return m_chart.Gradient;
			}
			set
			{
				m_chart.Gradient = value;
				RePaint();
			}
		}
		
		/// <summary>
		/// Base node of a compiled formula tree. Leaves receive the variable values through SetX
		/// and SetY, inner nodes pass them down to their children, and Evaluate computes bottom-up
		/// and multiplies each node's result by its sign.
		/// </summary>
		private abstract class Term_Base
		{
			/// <summary>
			/// Either 1 or -1. Every Evaluate result is multiplied by it.
			/// </summary>
			protected int m_Sign = 1;

			/// <summary>
			/// Peform sign inversion (negatize)
			/// </summary>
			public void InvertSign()
			{
				// Toggles the sign, so inverting twice restores the original sign.
				m_Sign *= -1;
			}

			/// <summary>
			/// Set X value
			/// </summary>
			/// <param name="X"></param>
			public abstract void SetX(double X);

			/// <summary>
			/// Set Y value
			/// </summary>
			/// <param name="Y"></param>
			public abstract void SetY(double Y);

			/// <summary>
			/// Evaluate equation
			/// </summary>
			/// <returns></returns>
			public abstract double Evaluate();
		}

		/// <summary>
		/// Leaf of the tree, holding either a constant or a named variable. Evaluate returns m_A
		/// for the names UN, X, U and T, and m_B for any other name. So the first value given to
		/// TermManager.Evaluate feeds X, U or T, and the second feeds Y or V.
		/// </summary>
		private class ValueTerm : Term_Base
		{
			private const string c_Un = "UN";
			private const string c_sX = "X";
			private const string c_su = "U";
			private const string c_st = "T";
			private double m_A = 0.0;
			/// <summary>
			/// When set, SetX leaves m_A untouched. m_bB does the same for SetY.
			/// </summary>
			private bool m_bA = false;
			private double m_B = 0.0;
			private bool m_bB = false;
			private string m_Name = c_Un;
			public ValueTerm(string Name)
			{
				m_Name = Name;
			}
           
			/// <summary>
			/// A constant keeps the default name UN, so Evaluate returns m_A, which holds the
			/// value. Both flags block SetX and SetY; for example, ValueTerm(2.5) evaluates to 2.5
			/// whatever X and Y are.
			/// </summary>
			public ValueTerm(double Val)
			{
				m_A = Val;
				m_bA = true;
				m_bB = true;
			}

			public string Name
			{
				get{return m_Name;}
			}

			public override void SetX(double X)
			{
				if(!m_bA)
					m_A = X;
			}

			public override void SetY(double Y)
			{
				if(!m_bB)
					m_B = Y;
			}

			/// <summary>
			/// For example, a term named V given SetX(1) and SetY(4) returns m_B, which is 4. A
			/// term named U would return 1.
			/// </summary>
			public override double Evaluate()
			{
				double val;
				if(m_Name == c_Un || m_Name == c_sX || m_Name == c_su || m_Name == c_st)
					val = m_A;
				else
					val = m_B;

				return m_Sign * val;
			}
		}

		/// <summary>
		/// Applies one function, such as Math.Sin, to its child's value and then applies its own
		/// sign.
		/// </summary>
		private class UnaryTerm : Term_Base
		{
			private Term_Base m_term = null;
			private UnaryAction m_Action = null;

			public UnaryTerm(Term_Base term, UnaryAction Action)
			{
				m_term = term;
				m_Action = Action;
			}

			public override void SetX(double X)
			{
				if(m_term != null)
					m_term.SetX(X);
			}

			public override void SetY(double Y)
			{
				if(m_term != null)
					m_term.SetY(Y);
			}

			public override double Evaluate()
			{
				double val = 0.0;
				// Without a child the result is 0.0 times the sign.
				if(m_term != null)
					val = m_Action(m_term.Evaluate());
				
				return m_Sign * val;
			}
		}

		/// <summary>
		/// Combines two children with Sum, Dif, Div or Mul. The first child is always the left
		/// operand.
		/// </summary>
		private class BinaryTerm : Term_Base
		{
			private Term_Base m_term1 = null;
			private Term_Base m_term2 = null;
			private BinaryAction m_Action  =null;

			public BinaryTerm(Term_Base term1, Term_Base term2, BinaryAction Action)
			{
				m_term1 = term1;
				m_term2 = term2;
				m_Action = Action;
			}

			public override void SetX(double X)
			{
				if(m_term1 != null)
					m_term1.SetX(X);
				if(m_term2 != null)
					m_term2.SetX(X);
			}

			public override void SetY(double Y)
			{
				if(m_term1 != null)
					m_term1.SetY(Y);
				if(m_term2 != null)
					m_term2.SetY(Y);
			}

			public override  double Evaluate()
			{
				double val = 0.0;
				// If either child is missing, the node yields 0.0 instead of calling the action.
				if(m_term1 != null && m_term2 != null)
					val = m_Action(m_term1.Evaluate(), m_term2.Evaluate());
				
				return m_Sign * val;
			}
		}

		/// <summary>
		/// Term manager class to compile equation and make equation 
		/// tree and evaluate(interpretate) equation
		/// </summary>
		internal class TermManager
		{
			/// <summary>
			/// Raw text as the caller set it. The Expression getter returns it unchanged, even
			/// after Compile.
			/// </summary>
			private string m_Expression = "";
			/// <summary>
			/// Working copy read by ParseTerm, ExtractNumber and ExtractFunction. After Compile it
			/// holds the text with spaces removed and uppercased.
			/// </summary>
			private string m_InternalExp = "";
			/// <summary>
			/// Root of the compiled tree. It is null until a Compile reaches ParseTerm
			/// successfully, and it is set to null when parsing fails.
			/// </summary>
			private Term_Base m_term = null;
			private bool m_bCompiled = false;
			/// <summary>
			/// Set during parsing when the formula divides or uses TAN, SQRT, ACOS, ASIN, ATAN, LOG
			/// or LOG10. Compile clears it before parsing, and the Assimptote property reports it.
			/// </summary>
			private bool m_Assimptote = true;

			/// <summary>
			/// Names that parse as variables. They are compared with the uppercased text, so they
			/// must be added in upper case, as Load does.
			/// </summary>
			private ArrayList m_arVariables = new ArrayList();
			/// <summary>
			/// Check whether char is (+, -, /, *)
			/// </summary>
			/// <param name="ch"></param>
			/// <returns></returns>
			private bool IsSign(char ch)
			{
				// '-' counts as an operator here too, so IsCorrect rejects a minus placed next to
				// any other operator.
				return 	ch=='+' || ch=='-' || 
						ch=='/' || ch=='*';
			}

			/// <summary>
			/// Check whether char is (comma, dot)
			/// </summary>
			/// <param name="ch"></param>
			/// <returns></returns>
			private bool IsSeparator(char ch)
			{
				// A comma and a dot both count as the decimal point; ExtractNumber turns either
				// one into '.'.
				return 	ch == ',' || ch == '.';
			}

			/// <summary>
			/// Extract Function name
			/// </summary>
			/// <param name="StartPos">Start position fo extraction</param>
			/// <param name="EndPos">End position on interpreted function name</param>
			/// <param name="Function">Extracted function name</param>
			private void ExtractFunction(int StartPos, out int EndPos, out string Function)
			{
				// Collects the run of letters and digits starting at StartPos. So "LOG10" is read
				// as one name, and "X2" is read as the name X2 rather than X followed by 2. EndPos
				// is the first other character, or m_Expression.Length when the run reaches the
				// end.
				string func = "";
				int pos = m_Expression.Length;
				for(int i=StartPos;i<m_InternalExp.Length;i++)
				{
					if(char.IsLetterOrDigit(m_InternalExp[i]))
						func += m_InternalExp[i];
					else
					{
						pos = i;
						break;
					}
				}

				EndPos = pos;
				Function = func;
			}

			/// <summary>
			/// Interprete number and extract the number
			/// </summary>
			/// <param name="StartPos">Start position fo extraction</param>
			/// <param name="EndPos">End position on interpreted number</param>
			/// <param name="Value">Extracted value</param>
			/// <returns>Returns whether extraction of value is successful</returns>
			private bool ExtractNumber(int StartPos, out int EndPos, out double Value)
			{
				// Reads from m_InternalExp, not from ParseTerm's argument, so ParseTerm must be
				// given m_InternalExp, as Compile does. For example, "1,5*X" read from 0 collects
				// "1.5", giving Value 1.5 and EndPos 3.
				int nEndPos = m_Expression.Length;
				double val = 0;
				string number = "";
				bool bRst = false;
				for(int i=StartPos;i<m_InternalExp.Length;i++)
				{
					if(char.IsDigit(m_InternalExp[i]))
						number += m_InternalExp[i];
					else if(IsSeparator(m_InternalExp[i]))
						number += '.';
					else
					{
						nEndPos = i;
						break;
					}
				}
				
				Value = 0.0;
				EndPos = nEndPos;
				try
				{
					// The invariant culture makes '.' the decimal point on every system. A second
					// separator, as in "1.2.3", makes Parse throw, so the method returns false
					// with Value 0.
					val = double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
					Value = val;
					bRst = true;
				}
				catch
				{
					bRst = false;
				}
				
				return bRst;

			}
		
			/// <summary>
			/// Make function and equation tree from term
			/// </summary>
			/// <param name="Expression"></param>
			/// <param name="nStartPos"></param>
			/// <param name="EndPos"></param>
			/// <returns></returns>
			private Term_Base ParseTerm(string Expression, int nStartPos, out int EndPos)
			{
				// Recursive parser. It returns the tree for the text from nStartPos up to the
				// matching ')' or to the end, or null on any failure. The caller resumes at
				// EndPos. Operands joined by '*' and '/' are combined left to right as each one
				// arrives. On '+' or '-', the parser parses the whole rest of the level as the
				// right side and then stops.
				if(Expression.Length<1)
				{
					EndPos = 0;
					return null;
				}

				int i = nStartPos;

				char ch;
				double val = 0.0;
				// Pending operator: -1 means none, 0 follows '+' or '-', 2 is '/', 3 is '*'. While
				// it is -1, the first operand simply becomes oldterm.
				int oldSign = -1;

				int npos = 0;
				Term_Base oldterm = null, term=null, terms=null;

				// Set by a minus placed before a name, so the next variable or function result has
				// its sign inverted.
				bool bInvert = false;

				while(i<Expression.Length)
				{
					ch = Expression[i];

					// deal with double value
					if(char.IsDigit(ch))
					{
						if(ExtractNumber(i, out npos, out val))
						{
							// Worked example "2*X+1": 2 becomes oldterm, and '*' sets oldSign to
							// 3. X then builds Mul(2, X), and '+' parses "1" to give Sum(Mul(2,
							// X), 1), which is 7 at X = 3.
							if(oldterm == null)
							{
								oldterm = new ValueTerm(val);
								terms = oldterm;
							}

							i = npos;
							// With oldSign 2 or 3, oldterm already exists, so the number becomes
							// the right operand. The new node then becomes the left part for the
							// next operator.
							if(oldSign == 2)
							{
								term = new ValueTerm(val);
								terms = new BinaryTerm(oldterm, term, new BinaryAction(Div));
								oldterm = terms;

								// Division sets the flag that the Assimptote property reports.
								m_Assimptote = true;
							}
							else if(oldSign == 3)
							{
								term = new ValueTerm(val);
								terms = new BinaryTerm(oldterm, term, new BinaryAction(Mul));
								oldterm = terms;
							}
						}
						else
						{
							terms = null;
							break;
						}
					}
					else if(ch == '-' && oldterm == null)
					{
						// Only a minus with no left part yet reaches this branch, which happens at
						// the start of the text or of a group. A minus after an operand goes to
						// the operator branch further down.
						if(char.IsDigit(Expression[i+1]))
						{
							// deal with neg value
							if(ExtractNumber(i+1, out npos, out val))
							{
								// For example, "-3" gives ValueTerm(-3), and parsing continues
								// after the digits.
								oldterm = new ValueTerm(-val);
								terms = oldterm;
							}
							else
							{
								terms = null;
								break;
							}
						}
						else if(char.IsLetter(Expression[i+1]))
						{
							// The sign is applied to whatever the name parses into, once the name
							// branch below has run.
							bInvert = true;

							i++;
							continue;
						}
						else if(Expression[i+1] == '(')
						{
							// For example, "-(X+1)" parses X+1 from just after the parenthesis and
							// inverts the resulting Sum node, giving -4 at X = 3.
							oldterm = ParseTerm(Expression, i+2, out npos);
							if(oldterm != null)
							{
								oldterm.InvertSign();
								terms = oldterm;
							}
							else
							{
								terms = null;
								break;
							}
						}
						else
						{
							terms = null;
							break;
						}

						i = npos;
					}
					// deal with function
					else if(char.IsLetter(ch))
					{
						string func = "";
						// npos becomes the index after the name. For a function name it must point
						// at '('.
						ExtractFunction(i, out npos, out func);

						#region [Interprete Function]
						int jj;
						bool   bVar = false;
						 
						// A name is a variable only if it exactly matches a registered one;
						// otherwise it is looked up as a function name.
						for(jj=0;jj<m_arVariables.Count;jj++)
						{
							string sVar =(string)m_arVariables[jj];
							if(func == sVar)
							{
								bVar = true;
								break;
							}
						}

						if(bVar)
						{
							for(jj=0;jj<m_arVariables.Count;jj++)
							{
								string sVar =(string)m_arVariables[jj];
								if(func==sVar)
								{
									if(oldterm == null)
									{
										oldterm = new ValueTerm(sVar);
										terms = oldterm;
									}

									if(oldSign == 2)
									{
										term = new ValueTerm(sVar);
										terms = new BinaryTerm(oldterm, term, new BinaryAction(Div));
										oldterm = terms;

										m_Assimptote = true;
									}
									else if(oldSign == 3)
									{
										term = new ValueTerm(sVar);
										terms = new BinaryTerm(oldterm, term, new BinaryAction(Mul));
										oldterm = terms;
									}
									break;
								}
							}
						}
						else
						{
							// Every function branch has the same shape. The name must be followed
							// by '(', and the argument is parsed recursively up to its ')'. The
							// UnaryTerm then either starts the left part or becomes the right
							// operand of a pending '/' or '*'. A name at the end of the text, a
							// missing '(' or a failed argument returns null.
							if(func == "SIN")
							{
								if(npos>= Expression.Length)
								{
									i=npos;
									terms = null;
									break;
								}
								if(Expression[npos] == '(')
								{
									// npos is reused as the out index and now points just past the
									// argument's ')'. For example, in "SIN(X)*2", SIN parses X,
									// npos lands after ')', and then '*' and 2 build Mul(Sin(X),
									// 2).
									Term_Base tt = ParseTerm(Expression, npos+1, out npos);
									if(tt != null)
									{
										if(oldterm == null)
										{
											oldterm = new UnaryTerm(tt, new UnaryAction(Math.Sin));
											terms = oldterm;
										}
										else
										{
											term = new UnaryTerm(tt, new UnaryAction(Math.Sin));
											terms = term;
										}
									
										if(oldSign == 2)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Div));
											oldterm = terms;
										}
										else if(oldSign == 3)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Mul));
											oldterm = terms;
										}
									}
									else
									{
										i = npos;
										terms = null;
										break;
									}
								}
								else
								{
									i = npos;
									terms = null;
									break;
								}
							}
							else if(func == "COS")
							{
								if(npos>= Expression.Length)
								{
									i=npos;
									terms = null;
									break;
								}

								if(Expression[npos] == '(')
								{
									Term_Base tt = ParseTerm(Expression, npos+1, out npos);
									if(tt != null)
									{
										if(oldterm == null)
										{
											oldterm = new UnaryTerm(tt, new UnaryAction(Math.Cos));
											terms = oldterm;
										}
										else
										{
											term = new UnaryTerm(tt, new UnaryAction(Math.Cos));
											terms = term;
										}

										if(oldSign == 2)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Div));
											oldterm = terms;
										}
										else if(oldSign == 3)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Mul));
											oldterm = terms;
										}
									}
									else
									{
										i = npos;
										terms = null;
										break;
									}
								}
								else
								{
									i = npos;
									terms = null;
									break;
								}
							}
							else if(func == "TAN")
							{
								if(npos>= Expression.Length)
								{
									i=npos;
									terms = null;
									break;
								}

								// The flag is set before '(' is checked, so it stays set even if
								// the parse then fails.
								m_Assimptote = true;

								if(Expression[npos] == '(')
								{
									Term_Base tt = ParseTerm(Expression, npos+1, out npos);
									if(tt != null)
									{
										if(oldterm == null)
										{
											oldterm = new UnaryTerm(tt, new UnaryAction(Math.Tan));
											terms = oldterm;
										}
										else
										{
											term = new UnaryTerm(tt, new UnaryAction(Math.Tan));
											terms = term;
										}

										if(oldSign == 2)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Div));
											oldterm = terms;
										}
										else if(oldSign == 3)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Mul));
											oldterm = terms;
										}
									}
									else
									{
										i = npos;
										terms = null;
										break;
									}
								}
								else
								{
									i = npos;
									terms = null;
									break;
								}

							}
							else if(func == "ABS")
							{
								if(npos>= Expression.Length)
								{
									i=npos;
									terms = null;
									break;
								}

								if(Expression[npos] == '(')
								{
									Term_Base tt = ParseTerm(Expression, npos+1, out npos);
									if(tt != null)
									{
										if(oldterm == null)
										{
											oldterm = new UnaryTerm(tt, new UnaryAction(Math.Abs));
											terms = oldterm;
										}
										else
										{
											term = new UnaryTerm(tt, new UnaryAction(Math.Abs));
											terms = term;
										}

										if(oldSign == 2)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Div));
											oldterm = terms;
										}
										else if(oldSign == 3)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Mul));
											oldterm = terms;
										}
									}
									else
									{
										i = npos;
										terms = null;
										break;
									}
								}
								else
								{
									i = npos;
									terms = null;
									break;
								}
							}
							else if(func == "SINH")
							{
								if(npos>= Expression.Length)
								{
									i=npos;
									terms = null;
									break;
								}
								if(Expression[npos] == '(')
								{
									Term_Base tt = ParseTerm(Expression, npos+1, out npos);
									if(tt != null)
									{

										if(oldterm == null)
										{
											oldterm = new UnaryTerm(tt, new UnaryAction(Math.Sinh));
											terms = oldterm;
										}
										else
										{
											term = new UnaryTerm(tt, new UnaryAction(Math.Sinh));
											terms = term;
										}

										if(oldSign == 2)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Div));
											oldterm = terms;
										}
										else if(oldSign == 3)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Mul));
											oldterm = terms;
										}
									}
									else
									{
										i = npos;
										terms = null;
										break;
									}
								}
								else
								{
									i = npos;
									terms = null;
									break;
								}
							}
							else if(func == "COSH")
							{
								if(npos>= Expression.Length)
								{
									i=npos;
									terms = null;
									break;
								}

								if(Expression[npos] == '(')
								{
									Term_Base tt = ParseTerm(Expression, npos+1, out npos);
									if(tt != null)
									{
										if(oldterm == null)
										{
											oldterm = new UnaryTerm(tt, new UnaryAction(Math.Cosh));
											terms = oldterm;
										}
										else
										{
											term = new UnaryTerm(tt, new UnaryAction(Math.Cosh));
											terms = term;
										}

										if(oldSign == 2)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Div));
											oldterm = terms;
										}
										else if(oldSign == 3)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Mul));
											oldterm = terms;
										}
									}
									else
									{
										i = npos;
										terms = null;
										break;
									}
								}
								else
								{
									i = npos;
									terms = null;
									break;
								}
							}
							else if(func == "SQRT")
							{
								if(npos>= Expression.Length)
								{
									i=npos;
									terms = null;
									break;
								}

								m_Assimptote = true;

								if(Expression[npos] == '(')
								{
									Term_Base tt = ParseTerm(Expression, npos+1, out npos);
									if(tt != null)
									{
										if(oldterm == null)
										{
											// Math.Sqrt of a negative value returns NaN rather
											// than throwing.
											oldterm = new UnaryTerm(tt, new UnaryAction(Math.Sqrt));
											terms = oldterm;
										}
										else
										{
											term = new UnaryTerm(tt, new UnaryAction(Math.Sqrt));
											terms = term;
										}

										if(oldSign == 2)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Div));
											oldterm = terms;
										}
										else if(oldSign == 3)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Mul));
											oldterm = terms;
										}
									}
									else
									{
										i = npos;
										terms = null;
										break;
									}
								}
								else
								{
									i = npos;
									terms = null;
									break;
								}
							}
							else if(func == "TANH")
							{
								if(npos>= Expression.Length)
								{
									i=npos;
									terms = null;
									break;
								}

								if(Expression[npos] == '(')
								{
									Term_Base tt = ParseTerm(Expression, npos+1, out npos);
									if(tt != null)
									{
										if(oldterm == null)
										{
											oldterm = new UnaryTerm(tt, new UnaryAction(Math.Tanh));
											terms = oldterm;
										}
										else
										{
											term = new UnaryTerm(tt, new UnaryAction(Math.Tanh));
											terms = term;
										}

										if(oldSign == 2)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Div));
											oldterm = terms;
										}
										else if(oldSign == 3)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Mul));
											oldterm = terms;
										}
									}
									else
									{
										i = npos;
										terms = null;
										break;
									}
								}
								else
								{
									i = npos;
									terms = null;
									break;
								}

							}
							else if(func == "ACOS")
							{
								if(npos>= Expression.Length)
								{
									i=npos;
									terms = null;
									break;
								}

								m_Assimptote = true;

								if(Expression[npos] == '(')
								{
									Term_Base tt = ParseTerm(Expression, npos+1, out npos);
									if(tt != null)
									{
										if(oldterm == null)
										{
											oldterm = new UnaryTerm(tt, new UnaryAction(Math.Acos));
											terms = oldterm;
										}
										else
										{
											term = new UnaryTerm(tt, new UnaryAction(Math.Acos));
											terms = term;
										}

										if(oldSign == 2)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Div));
											oldterm = terms;
										}
										else if(oldSign == 3)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Mul));
											oldterm = terms;
										}
									}
									else
									{
										i = npos;
										terms = null;
										break;
									}
								}
								else
								{
									i = npos;
									terms = null;
									break;
								}
							}
							else if(func == "ASIN")
							{
								if(npos>= Expression.Length)
								{
									i=npos;
									terms = null;
									break;
								}

								m_Assimptote = true;

								if(Expression[npos] == '(')
								{
									Term_Base tt = ParseTerm(Expression, npos+1, out npos);
									if(tt != null)
									{
										if(oldterm == null)
										{
											oldterm = new UnaryTerm(tt, new UnaryAction(Math.Asin));
											terms = oldterm;
										}
										else
										{
											term = new UnaryTerm(tt, new UnaryAction(Math.Asin));
											terms = term;
										}
										if(oldSign == 2)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Div));
											oldterm = terms;
										}
										else if(oldSign == 3)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Mul));
											oldterm = terms;
										}
									}
									else
									{
										i = npos;
										terms = null;
										break;
									}
								}
								else
								{
									i = npos;
									terms = null;
									break;
								}
							}
							else if(func == "ATAN")
							{
								if(npos>= Expression.Length)
								{
									i=npos;
									terms = null;
									break;
								}

								m_Assimptote = true;

								if(Expression[npos] == '(')
								{
									Term_Base tt = ParseTerm(Expression, npos+1, out npos);
									if(tt != null)
									{
										if(oldterm == null)
										{
											oldterm = new UnaryTerm(tt, new UnaryAction(Math.Atan));
											terms = oldterm;
										}
										else
										{
											term = new UnaryTerm(tt, new UnaryAction(Math.Atan));
											terms = term;
										}

										if(oldSign == 2)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Div));
											oldterm = terms;
										}
										else if(oldSign == 3)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Mul));
											oldterm = terms;
										}
									}
									else
									{
										i = npos;
										terms = null;
										break;
									}
								}
								else
								{
									i = npos;
									terms = null;
									break;
								}
							}
							else if(func == "LOG")
							{
								if(npos>= Expression.Length)
								{
									i=npos;
									terms = null;
									break;
								}

								m_Assimptote = true;

								if(Expression[npos] == '(')
								{
									Term_Base tt = ParseTerm(Expression, npos+1, out npos);
									if(tt != null)
									{
										if(oldterm == null)
										{
											// Math.Log is the natural logarithm. LOG(0) gives
											// negative infinity and a negative argument gives NaN,
											// without an exception.
											oldterm = new UnaryTerm(tt, new UnaryAction(Math.Log));
											terms = oldterm;
										}
										else
										{
											term = new UnaryTerm(tt, new UnaryAction(Math.Log));
											terms = term;
										}

										if(oldSign == 2)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Div));
											oldterm = terms;
										}
										else if(oldSign == 3)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Mul));
											oldterm = terms;
										}
									}
									else
									{
										i = npos;
										terms = null;
										break;
									}
								}
								else
								{
									i = npos;
									terms = null;
									break;
								}
							}
							else if(func == "LOG10")
							{
								// ExtractFunction also reads the digits, so "LOG10" never equals
								// "LOG" and reaches this branch.
								if(npos>= Expression.Length)
								{
									i=npos;
									terms = null;
									break;
								}
								m_Assimptote = true;
								if(Expression[npos] == '(')
								{
									Term_Base tt = ParseTerm(Expression, npos+1, out npos);
									if(tt != null)
									{
										if(oldterm == null)
										{
											oldterm = new UnaryTerm(tt, new UnaryAction(Math.Log10));
											terms = oldterm;
										}
										else
										{
											term = new UnaryTerm(tt, new UnaryAction(Math.Log10));
											terms = term;
										}
										
										if(oldSign == 2)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Div));
											oldterm = terms;
										}
										else if(oldSign == 3)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Mul));
											oldterm = terms;
										}
									}
									else
									{
										i = npos;
										terms = null;
										break;
									}
								}
								else
								{
									i = npos;
									terms = null;
									break;
								}
							}
							else if(func == "EXP")
							{
								if(npos>= Expression.Length)
								{
									i=npos;
									terms = null;
									break;
								}

								if(Expression[npos] == '(')
								{
									Term_Base tt = ParseTerm(Expression, npos+1, out npos);
									if(tt != null)
									{
										if(oldterm == null)
										{
											oldterm = new UnaryTerm(tt, new UnaryAction(Math.Exp));
											terms = oldterm;
										}
										else
										{
											term = new UnaryTerm(tt, new UnaryAction(Math.Exp));
											terms = term;
										}

										if(oldSign == 2)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Div));
											oldterm = terms;
										}
										else if(oldSign == 3)
										{
											terms = new BinaryTerm(oldterm, term, new BinaryAction(Mul));
											oldterm = terms;
										}
									}
									else
									{
										i = npos;
										terms = null;
										break;
									}
								}
								else
								{
									i = npos;
									terms = null;
									break;
								}
							}
							else
							{
								// An unknown name fails the whole formula. This includes a
								// variable that was not registered in Load.
								i = npos;
								terms = null;
								break;									
							}
						}

						// For example, "-X" sets bInvert, the variable branch builds ValueTerm(X),
						// and the inversion here makes it -X.
						if(bInvert)
						{
							if(terms != null)
								terms.InvertSign();
							bInvert = false;
						}

						i = npos;

						#endregion
					}
					// deal with +,-
					else if(IsSign(ch)) 
					{
						// '+' parses everything after it as the right operand and ends this level.
						// For example, "1+2*X" gives Sum(1, Mul(2, X)).
						if(ch == '+')
						{
							oldSign = 0;
							term = ParseTerm(Expression, i+1, out npos);
							if(term != null)
							{
								i = npos;
								terms = new BinaryTerm(oldterm, term, new BinaryAction(Sum));
								oldterm = terms;
							}
							else
								terms = null;
							break;
						}

						if( ch == '-')
						{
							oldSign = 0;
							// Subtraction is built as adding a negated term. The recursive call
							// starts at the '-' itself, where oldterm is null, so the
							// leading-minus branch negates the next operand. For example, "2-X"
							// gives Sum(2, -X), which is -3 at X = 5.
							term = ParseTerm(Expression, i, out npos);
							if(term != null)
							{
								i = npos;
								terms = new BinaryTerm(oldterm, term, new BinaryAction(Sum));
								oldterm = terms;
							}
							else
								terms = null;
							break;
						}

						// '/' and '*' only record the pending operator; the next operand is what
						// builds the node.
						if( ch == '/')
						{
							oldSign = 2;
							i++;
						}
						else if(ch == '*')
						{
							oldSign = 3;
							i++;
						}
					}
					// deal with ( )
					else if(ch == '(')
					{
						// A group with nothing before it becomes the left part. Otherwise it
						// becomes the right operand of the pending operator.
						if(oldterm == null)
						{
							oldterm = ParseTerm(Expression, i+1, out npos);
							terms = oldterm;
							// a parenthesis that cannot be parsed fails the whole equation
							if(oldterm == null)
								break;
						}
						else
						{
							term = ParseTerm(Expression, i+1, out npos);
							if(term == null)
							{
								terms = null;
								break;
							}
						}

						i = npos;
						if(term != null)
						{
							// oldSign chooses the node: 0 gives Sum, 1 gives Dif, 2 gives Div and
							// also sets the Assimptote flag, and 3 gives Mul. With -1, no node is
							// built.
							if(oldSign == 0)
								terms = new BinaryTerm(oldterm, term, new BinaryAction(Sum));
							else if(oldSign == 1)
								terms = new BinaryTerm(oldterm, term, new BinaryAction(Dif));
							else if(oldSign == 2)
							{
								terms = new BinaryTerm(oldterm, term, new BinaryAction(Div));
								m_Assimptote = true;
							}
							else if(oldSign == 3)
								terms = new BinaryTerm(oldterm, term, new BinaryAction(Mul));
							
							oldterm = terms;
						}
					}
					else if(ch == ')')
					{
						// At a closing parenthesis, EndPos becomes the index after it, and the
						// caller resumes from there.
						npos = i+1;
						break;
					}
				}
				
				EndPos = npos;
				return terms;
			}

			/// <summary>
			/// Check whether the equation is correct
			/// </summary>
			/// <returns></returns>
			private bool IsCorrect()
			{
				// The text is checked as Compile parses it, without spaces.
				string Expression = m_Expression.Replace(" ", "").ToUpper();

				// Empty text, or text made only of spaces, is rejected before any parsing.
				if(Expression.Length<1)
					return false;

				#region [Syntax Checking is not well checked]

				char[] delOpen = {'('};
				char[] delClose = {')'};

				// Split yields one more piece than there are separators, so equal piece counts
				// mean equal counts of '(' and ')'. For example, "SIN(X" gives 2 and 1 pieces and
				// is rejected.
				string[] open = Expression.Split(delOpen);
				string[] close = Expression.Split(delClose);

				if(open.Length != close.Length)
					return false;

				// A leading '-' is allowed because ParseTerm handles negation, but a trailing
				// operator of any kind is not.
				if(Expression.StartsWith("+") || Expression.StartsWith("*") || Expression.StartsWith("/") )
					return false;
				if(Expression.EndsWith("+") || Expression.EndsWith("*") || Expression.EndsWith("/") ||Expression.EndsWith("-"))
					return false;

				// Characters outside the supported syntax are rejected outright. '^' is among
				// them, so powers cannot be written with it.
				if(Expression.IndexOf(";") >= 0)
					return false;
				if(Expression.IndexOf("[") >= 0)
					return false;
				if(Expression.IndexOf("]") >= 0)
					return false;
				if(Expression.IndexOf("{") >= 0)
					return false;
				if(Expression.IndexOf("}") >= 0)
					return false;
				if(Expression.IndexOf("`") >= 0)
					return false;
				if(Expression.IndexOf("~") >= 0)
					return false;
				if(Expression.IndexOf("!") >= 0)
					return false;
				if(Expression.IndexOf("@") >= 0)
					return false;
				if(Expression.IndexOf("#") >= 0)
					return false;
				if(Expression.IndexOf("$") >= 0)
					return false;
				if(Expression.IndexOf("&") >= 0)
					return false;
				if(Expression.IndexOf("<") >= 0)
					return false;
				if(Expression.IndexOf(">") >= 0)
					return false;
				if(Expression.IndexOf("=") >= 0)
					return false;
				if(Expression.IndexOf("|") >= 0)
					return false;
				if(Expression.IndexOf("?") >= 0)
					return false;
				if(Expression.IndexOf("^") >= 0)
					return false;

				char ch;
				char chNext;

				for(int i=0;i<Expression.Length-1;i++)
				{
					ch = Expression[i];
					chNext = Expression[i+1];

					// Two operators in a row are rejected, for example "X*-2" or "X--1". A digit
					// directly followed by a letter, as in "2X", is rejected as well.
					if(IsSign(ch) && IsSign(chNext))
						return false;
					if(char.IsDigit(ch) && char.IsLetter(chNext))
						return false;
					if(ch =='(') 
					{
						// An operator other than '-' may not open a group, and no operator may
						// close one.
						if( chNext == '+' || chNext == '*' || chNext == '/')
							return false;
					}
					if( chNext == ')') 
					{
						if( ch == '+' || ch == '*' || ch == '/' || ch == '-')
							return false;
					}
				}
				#endregion
				return true;
			}
	
			/// <summary>
			/// Add variable
			/// </summary>
			/// <param name="sVar">Variable name</param>
			public void AddVariable(string sVar)
			{
				// Duplicate names are stored as given; the lookup in ParseTerm stops at the first
				// match.
				m_arVariables.Add(sVar);
			}
		
			/// <summary>
			/// Clear variable list
			/// </summary>
			public void ClearVariableList()
			{
				// After clearing, every name is treated as a function name, so compiling fails
				// unless the name is a known function.
				m_arVariables.Clear();
			}

			/// <summary>
			/// Return or set the equation
			/// </summary>
			public string Expression
			{
				get
				{
					return m_Expression;
				}
				set
				{
					// Resets the working copy as well, but not the compiled tree or IsCompiled.
					m_Expression = m_InternalExp =  value;
				}
			}
		
			/// <summary>
			/// Compile equation
			/// </summary>
			/// <returns></returns>
			public bool Compile()
			{
				// If the syntax check fails, the previously compiled tree and IsCompiled stay as
				// they were. Only a parse that reaches ParseTerm replaces them.
				if(!IsCorrect())
					return false;

				int nEndPos = 0;

				char[] sep = new char[1];
				sep[0] = ' ';
				// Space characters are removed by splitting on them and joining the pieces again.
				string[] arExp = m_Expression.Split(sep);

				string sExp = "";

				for(int i=0;i<arExp.Length;i++)
					sExp += arExp[i];

				// Cleared before parsing, so only the operations found in this formula set it
				// again.
				m_Assimptote = false;

				// Uppercasing makes function and variable names case-insensitive, so "sin(x)"
				// compiles as SIN(X).
				m_InternalExp = sExp.ToUpperInvariant();

				m_term = ParseTerm(m_InternalExp, 0, out nEndPos);

				m_bCompiled = m_term != null;
				return m_bCompiled;
			}

			/// <summary>
			/// Return whether equation is compiled
			/// </summary>
			public bool IsCompiled
			{
				get
				{
					return m_bCompiled;
				}
			}

			/// <summary>
			/// Perform evaluation
			/// </summary>
			/// <param name="X"></param>
			/// <param name="Y"></param>
			/// <returns></returns>
			public double Evaluate(double X, double Y)
			{
				double result = 0.0;

				if(m_term != null)
				{
					// SetX and then SetY push the two values into every leaf before evaluating.
					// For example, Evaluate(2, 3) on "X*Y" returns 6, and a curve formula in T
					// reads only the first value. With no tree, the result is 0.0.
					m_term.SetX(X);
					m_term.SetY(Y);
					result = m_term.Evaluate();
				}
				return result;
			}
		
			/// <summary>
			/// Return or set whether this mansequation has aasimptote
			/// </summary>
			public bool Assimptote
			{
				get
				{
					return m_Assimptote;
				}
				set
				{
					// Writable from outside, but the next Compile clears it again before parsing.
					m_Assimptote = value;
				}
			}
		}
		/// <summary>
		/// Component designer generated code
		/// </summary>
		private void InitializeComponent()
		{
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(32, 32);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(88, 88);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.SizeChanged += new System.EventHandler(this.pictureBox1_SizeChanged);
			this.pictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseUp);
			this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseMove);
			this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
			// 
			// MathChart3D
			// 
			this.Controls.Add(this.pictureBox1);
			this.Name = "MathChart3D";
			this.Load += new System.EventHandler(this.MathChart3D_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.MathChart3D_Paint);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Disposes the designer components when called with disposing true, then runs the base
		/// cleanup.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null ) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// This is called when Math Chart3D control is loaded
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MathChart3D_Load(object sender, System.EventArgs e)
		{
			// Docking makes the picture box follow the control's size, and each of its size
			// changes rebuilds the bitmap.
			this.pictureBox1.Dock = DockStyle.Fill;

			// Variables must be registered before any Compile: X and Y for Expression, U and V for
			// each parametric formula, and T for each curve formula. The names are upper case to
			// match the uppercased text.
			m_Direct.AddVariable("X");
			m_Direct.AddVariable("Y");

			m_XManager.AddVariable("U");
			m_XManager.AddVariable("V");
			
			m_YManager.AddVariable("U");
			m_YManager.AddVariable("V");
			
			m_ZManager.AddVariable("U");
			m_ZManager.AddVariable("V");

			m_XCurve.AddVariable("T");
			m_YCurve.AddVariable("T");
			m_ZCurve.AddVariable("T");

		}

		/// <summary>
		/// This is called when picturebox has changed its size
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void pictureBox1_SizeChanged(object sender, System.EventArgs e)
		{
			// The old bitmap is dropped first, so a resize to zero leaves none and drawing is
			// skipped.
			m_bitmap = null;
			if(Width>0 && Height>0)
			{
				// Creating a Bitmap throws for a zero width or height, hence the guard above. The
				// bitmap is sized from the control, which the docked picture box fills. It has 32
				// bits a pixel, as libgdiplus shows no 24-bit image on an X11 screen.
				m_bitmap = new Bitmap(base.Width, base.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
				if(m_bitmap != null)
				{
					Graphics g1 = Graphics.FromImage(m_bitmap);	
					// The managers are handed to the chart again on every resize, followed by the
					// new size and PrepareSquare. m_Matrix is not reset here.
					m_chart.SetupTermManager(ref m_Direct);
					m_chart.SetupParametric(ref m_XManager, ref m_YManager, ref m_ZManager);		
					m_chart.SetupCurve(ref m_XCurve, ref m_YCurve, ref m_ZCurve);	

					m_chart.SetupSize(this.Width, this.Height, ref g1);									
					g1.Dispose();
					m_chart.PrepareSquare();
				}
			}
		}

		/// <summary>
		/// This is called when control is redrawn
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MathChart3D_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Each Paint redraws the whole chart into the bitmap.
			Render();
		}

		/// <summary>
		/// Core procedure of graphic rendering
		/// </summary>
		private void Render()
		{
			if(m_bitmap == null)
				return;
			Graphics g1 = Graphics.FromImage(m_bitmap);					
			m_chart.Render(ref g1);												
			g1.Dispose();
			// Setting Image lets the picture box show the bitmap. Refresh then forces an immediate
			// repaint, but only during rotations.
			pictureBox1.Image = m_bitmap;

			if(m_bRefresh)
				pictureBox1.Refresh();
		}

		/// <summary>
		/// This method is called when mouse is down on the picturebox
		/// </summary> 
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void pictureBox1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Starting point for the drag rotation handled in MouseMove.
			m_StartPoint.X = e.X;
			m_StartPoint.Y = e.Y;
		}

		/// <summary>
		/// This method is called when mouse is moved on the picturebox
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void pictureBox1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Raised for every move, whether or not a button is pressed, and it carries pixel
			// coordinates.
			RaiseMouseMoveEvent(e.X, e.Y);

			if(e.Button == MouseButtons.Left)
			{
				Matrix mXZRot = new Matrix();
				Matrix mYZRot = new Matrix();

				if(m_StartPoint.X != e.X)
				{
					// The horizontal drag distance in pixels is scaled by 1/128. For example,
					// moving 64 pixels left gives 64/128 = 0.5, and moving right gives a negative
					// angle.
					double fRst = (m_StartPoint.X - e.X);
					fRst /= 128.0;
					m_chart.RotateXZ(fRst);											// Rotation_XZ

					mXZRot.LoadRotationXZ(fRst);
				}

				if(m_StartPoint.Y != e.Y)
				{
					// Vertical drag, scaled the same way: moving 128 pixels up gives 1.0.
					double fRst = (m_StartPoint.Y - e.Y);
					fRst /= 128.0;
					m_chart.RotateYZ(fRst);											// Rotation_YZ
					
					mYZRot.LoadRotationYZ(fRst);
				}

				// Both rotations are folded into m_Matrix, with XZ applied first. An axis with no
				// movement keeps its Matrix exactly as constructed.
				m_Matrix = mYZRot * mXZRot * m_Matrix;

				m_chart.PrepareSquare();
				
				m_bRefresh = true;
				Render();
				m_bRefresh = false;

				// The start point moves forward on every step, so each move rotates only by the
				// distance since the previous one.
				m_StartPoint.X = e.X;
				m_StartPoint.Y = e.Y;
				return;
			}
		}

		public delegate void ChartMouseMove(double X, double Y);

		public event ChartMouseMove OnChartMouseMove;

		/// <summary>
		/// Sends the pixel position converted to doubles. Nothing is sent when there is no
		/// subscriber.
		/// </summary>
		private void RaiseMouseMoveEvent(int X, int Y)
		{
			if(OnChartMouseMove != null)
				OnChartMouseMove(X, Y);
		}

		/// <summary>
		/// This method is called when mouse is up on the picturebox
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void pictureBox1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}
	}
}
