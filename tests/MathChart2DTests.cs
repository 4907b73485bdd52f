/*
 * Checks MathChart2D by hosting it on a shown form, saving its picture as PNG and reading the
 * pixels back. The line in the default colour is picked out as blue pixels. Its bounding box, the
 * mean row in a column and the values that mouse moves report turn the picture back into chart
 * numbers. End ties the two together: it finds an end column of the line and its row, then asks
 * OnChartMouseMove which value that pixel stands for. The tests cover direct, parametric and polar
 * plots, refused formulas, the break at an asymptote, appearance setters, save formats, mouse
 * events and operator precedence.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MelveNor;
using Xunit;

namespace Charts.Tests
{
	public class MathChart2DTests
	{
		private static bool Blue(Color c)
		{
			// The bounds are loose so that anti-aliased edge pixels of the blue line still count.
			// Light grey grid pixels fail R < 120 and the black frame fails B > 150.
			return c.B > 150 && c.R < 120 && c.G < 120;
		}

		/// <summary>
		/// The 420 x 320 control is shown first, and only then is the formula set and compiled. A
		/// refused formula fails the test with its own text as the message.
		/// </summary>
		private static MathChart2D Direct(string expression)
		{
			MathChart2D chart = new MathChart2D();
			Host.Show(chart, 420, 320);
			chart.SetDirect(expression);
			Assert.True(chart.Compile(), expression);
			return chart;
		}

		private static Bitmap Picture(MathChart2D chart)
		{
			// Host.Picture saves as PNG (type 4) and returns a bitmap copy, so the temporary file
			// can be deleted.
			return Host.Picture(chart.SaveChart);
		}

		/// <summary>The pixels of the plot line, in the default chart colour.</summary>
		private static List<Point> Line(Bitmap picture)
		{
			// The scan goes column by column, each top to bottom, so the list is ordered by x. End
			// and the mouse test rely on line[0] being a leftmost pixel and the last item a
			// rightmost one.
			List<Point> line = new List<Point>();
			for (int x = 0; x < picture.Width; x++)
				for (int y = 0; y < picture.Height; y++)
					if (Blue(picture.GetPixel(x, y)))
						line.Add(new Point(x, y));
			return line;
		}

		/// <summary>The smallest rectangle around the line's pixels, edges included.</summary>
		private static Rectangle Bounds(List<Point> line)
		{
			int left = int.MaxValue, right = 0, top = int.MaxValue, bottom = 0;
			foreach (Point p in line)
			{
				left = Math.Min(left, p.X);
				right = Math.Max(right, p.X);
				top = Math.Min(top, p.Y);
				bottom = Math.Max(bottom, p.Y);
			}
			// FromLTRB makes Right the rightmost pixel itself, so Width is one less than the pixel
			// span. AssertEllipse halves it to get the distance between the outermost pixel
			// centres.
			return Rectangle.FromLTRB(left, top, right, bottom);
		}

		/// <summary>The middle row of the line in a column.</summary>
		private static double RowAt(List<Point> line, int column)
		{
			// A column can hold several pixels of a thick or anti-aliased line, so their mean row
			// is taken. Assert.NotEmpty fails the test if the line misses the column.
			List<Point> found = line.FindAll(p => p.X == column);
			Assert.NotEmpty(found);
			double sum = 0;
			foreach (Point p in found)
				sum += p.Y;
			return sum / found.Count;
		}

		/// <summary>The chart coordinates that OnChartMouseMove reports for a pixel, or null.</summary>
		private static double[] Pointer(MathChart2D chart, int x, int y)
		{
			double[] seen = null;
			// Only the last report is kept. The handler is removed again so that repeated calls on
			// one chart don't pile up handlers. seen stays null when nothing is reported, as for a
			// pixel in the margin.
			MathChart2D.ChartMouseMove handler = delegate(double X, double Y) { seen = new double[] { X, Y }; };
			chart.OnChartMouseMove += handler;
			// Host.Mouse raises the protected OnMouseMove by reflection on the chart's first child
			// control, not on the chart itself.
			Host.Mouse(chart, "OnMouseMove", MouseButtons.None, x, y);
			chart.OnChartMouseMove -= handler;
			return seen;
		}

		/// <summary>The value that the plot shows at its left (A) or right (B) end.</summary>
		private static double End(MathChart2D chart, bool right)
		{
			List<Point> line = Line(Picture(chart));
			// The column is one step in from the outermost line pixel, and the 0.05 tolerances
			// absorb that step. Index [1] of the reported pair is the y value.
			int column = right ? line[line.Count - 1].X - 1 : line[0].X + 1;
			return Pointer(chart, column, (int)Math.Round(RowAt(line, column)))[1];
		}

		[Fact]
		public void DirectPlotFollowsTheFormula()
		{
			MathChart2D chart = Direct("x*x");
			Assert.Equal("x*x", chart.GetDirect());
			List<Point> line = Line(Picture(chart));
			Rectangle b = Bounds(line);
			int left = b.Left, right = b.Right, top = b.Top, bottom = b.Bottom;
			// y = 0 at the middle, at the bottom; y = 0.25 at x = -0.5, a quarter of the way up
			Assert.InRange(RowAt(line, (left + right) / 2), bottom - 3, bottom);
			// x = -0.5 lies a quarter of the way from the left edge, so its row should be a
			// quarter of the line height above the bottom, within 3 pixels.
			Assert.InRange(RowAt(line, (3 * left + right) / 4), bottom - (bottom - top) / 4.0 - 3, bottom - (bottom - top) / 4.0 + 3);
			// At x = -1 the value is 1, the top of the 0..1 range, so the left end sits on the top
			// row.
			Assert.InRange(RowAt(line, left + 1), top, top + 4);
			// The saved picture and a screen copy must hold the same number of blue pixels, so
			// SaveChart writes what the control shows.
			Assert.Equal(line.Count, Line(Host.Screen(chart)).Count);
		}

		/// <summary>Every pixel of the line lies on the ellipse that its bounds frame.</summary>
		private static void AssertEllipse(Bitmap picture)
		{
			List<Point> line = Line(picture);
			// Over 500 pixels makes sure a real curve was drawn. Every pixel must then lie within
			// 3% of the ellipse equation. An ellipse rather than a circle allows for unequal x and
			// y pixel scales.
			Assert.True(line.Count > 500);
			Rectangle b = Bounds(line);
			double cx = (b.Left + b.Right) / 2.0, cy = (b.Top + b.Bottom) / 2.0, rx = b.Width / 2.0, ry = b.Height / 2.0;
			foreach (Point p in line)
			{
				// d is 1 on the ellipse with centre (cx, cy) and half-axes rx and ry. For example,
				// the pixel (cx + rx, cy) gives exactly 1.
				double d = Math.Sqrt((p.X - cx) * (p.X - cx) / (rx * rx) + (p.Y - cy) * (p.Y - cy) / (ry * ry));
				Assert.InRange(d, 0.97, 1.03);
			}
		}

		[Fact]
		public void ParametricPlotDrawsTheCircle()
		{
			MathChart2D chart = new MathChart2D();
			Host.Show(chart, 420, 320);
			chart.SetParamertic("cos(t)", "sin(t)");
			chart.A = 0;
			// t runs one full turn, 0 to 2π, so the circle closes.
			chart.B = 2 * Math.PI;
			Assert.True(chart.Compile());
			Assert.Equal("cos(t)", chart.GetParameterX());
			Assert.Equal("sin(t)", chart.GetParameterY());
			AssertEllipse(Picture(chart));
		}

		[Fact]
		public void PolarPlotDrawsTheCircleOfItsRadius()
		{
			MathChart2D chart = new MathChart2D();
			Host.Show(chart, 420, 320);
			chart.SetPolar("2");
			chart.A = 0;
			chart.B = 2 * Math.PI;
			Assert.True(chart.Compile());
			Assert.Equal("2", chart.GetPolar());
			// The leftmost point of a radius-2 circle is at angle π, the point (-2, 0), so End
			// reads a y near 0 there.
			AssertEllipse(Picture(chart));
			// the plot spans x = -2..2
			Assert.InRange(End(chart, false), -0.1, 0.1);
		}

		[Fact]
		public void MalformedFormulaIsRefusedAndTheLastPlotStays()
		{
			MathChart2D chart = Direct("x");
			Bitmap before = Picture(chart);
			// Each text breaks one rule: unbalanced brackets, the implicit product 2x, ^, a sign
			// after an operator, a leading +, a trailing operator, the variable t, a function
			// without brackets, empty text and an unknown function name.
			foreach (string expression in new string[] { "sin(x", "x)", "2x", "x^2", "x*-1", "+x", "x/", "t", "sin x", "", "2*(sinn(x))", "(sinn(x))+1", "x- ", "x* -1" })
			{
				chart.SetDirect(expression);
				Assert.False(chart.Compile(), expression);
			}
			// After the refusals, every second pixel each way must match the first picture, so a
			// refused Compile leaves the earlier plot of x in place.
			chart.RePaint();
			Bitmap after = Picture(chart);
			for (int x = 0; x < before.Width; x += 2)
				for (int y = 0; y < before.Height; y += 2)
					Assert.True(Host.Same(before.GetPixel(x, y), after.GetPixel(x, y)));
		}

		[Fact]
		public void AsymptoteIsNotCrossedByAStroke()
		{
			// At x = 0, 1/x jumps from the bottom of the plot to the top. The check below finds no
			// pixel within 3 columns and 15 rows of the centre, so no vertical stroke joins the
			// two branches.
			MathChart2D chart = Direct("1/x");
			List<Point> line = Line(Picture(chart));
			Rectangle b = Bounds(line);
			int top = b.Top, bottom = b.Bottom, centre = (b.Left + b.Right) / 2, middle = (top + bottom) / 2;
			// both branches reach the top and the bottom, but nothing joins them across x = 0
			Assert.Empty(line.FindAll(p => Math.Abs(p.X - centre) <= 3 && Math.Abs(p.Y - middle) <= 15));
			// Negative x gives negative values, so the left branch must reach the bottom edge and
			// the right branch the top.
			Assert.NotEmpty(line.FindAll(p => p.X < centre && p.Y > bottom - 3));
			Assert.NotEmpty(line.FindAll(p => p.X > centre && p.Y < top + 3));
		}

		[Fact]
		public void AppearanceSettersShowInThePicture()
		{
			MathChart2D chart = Direct("x");
			// Each part gets a colour that no other part uses, so a count of exactly that colour
			// measures one part.
			chart.ColorBack = Color.Yellow;
			chart.ColorGrid = Color.Lime;
			chart.ColorAxis = Color.Magenta;
			chart.ChartQuality = 0;
			chart.ChartWidth = 1;
			chart.ColorChart = Color.Red;
			Bitmap picture = Picture(chart);
			Rectangle all = new Rectangle(0, 0, 420, 320);
			Assert.True(Host.Same(Color.Yellow, picture.GetPixel(1, 1)));
			Assert.True(Host.Count(picture, all, c => Host.Same(c, Color.Lime)) > 500);
			Assert.True(Host.Count(picture, all, c => Host.Same(c, Color.Magenta)) > 500);
			// without anti-aliasing the line is red alone, with no blended pixels beside it
			int thin = Host.Count(picture, all, c => Host.Same(c, Color.Red));
			Assert.True(thin > 300);
			// Red drawn over yellow keeps R at 255 and B at 0, with G somewhere between; half
			// coverage gives about (255, 128, 0). These bounds catch such pixels but reject pure
			// red, yellow and lime.
			Func<Color, bool> blend = c => c.R > 200 && c.G > 20 && c.G < 230 && c.B < 100;
			// The rectangle stays inside the frame, away from the margins that hold the grid
			// values, so only the line can give blended pixels there.
			Rectangle plot = new Rectangle(55, 15, 340, 275);
			Assert.Equal(0, Host.Count(picture, plot, blend));

			chart.ChartQuality = 1;
			// Turning anti-aliasing back on must add over 100 such blended pixels.
			Assert.True(Host.Count(Picture(chart), plot, blend) > 100);
			chart.ChartWidth = 5;
			// A 5-pixel pen must give more than three times the pure red of the 1-pixel line.
			Assert.True(Host.Count(Picture(chart), all, c => Host.Same(c, Color.Red)) > 3 * thin);

			chart.Gradient = true;
			picture = Picture(chart);
			// With Gradient set, the top-left pixel must be brighter than the pixel in row 318 of
			// 320.
			Assert.True(picture.GetPixel(1, 1).GetBrightness() > picture.GetPixel(1, 318).GetBrightness());
		}

		[Fact]
		public void SaveChartWritesEachFormat()
		{
			MathChart2D chart = new MathChart2D();
			// The chart is passed in before it is shown. Formats.Check tests saving both before
			// and after Host.Show.
			Formats.Check(chart, chart.SaveChart);
		}

		[Fact]
		public void MouseMoveReportsTheChartCoordinatesUnderThePointer()
		{
			MathChart2D chart = Direct("x*x");
			List<Point> line = Line(Picture(chart));
			// A quarter of the way across the line lies x = -0.5 on the -1..1 range, where x*x is
			// 0.25. The reported pair must match that within 0.02.
			int column = (3 * line[0].X + line[line.Count - 1].X) / 4;
			double[] seen = Pointer(chart, column, (int)Math.Round(RowAt(line, column)));
			Assert.InRange(seen[0], -0.52, -0.48);
			Assert.InRange(seen[1], seen[0] * seen[0] - 0.02, seen[0] * seen[0] + 0.02);
			// the margin is outside the plot
			Assert.Null(Pointer(chart, 1, 1));

			// OnChartMouseLeave must fire exactly once for one leave event raised on the inner
			// box.
			int left = 0;
			chart.OnChartMouseLeave += delegate { left++; };
			Host.Mouse(chart, "OnMouseLeave", MouseButtons.None, 0, 0);
			Assert.Equal(1, left);
		}

		[Fact]
		public void ParserGivesProductsPrecedenceAndReadsSignsAndCommas()
		{
			// each plot is a straight line from f(-1) to f(1), read back at its ends
			string[] expressions = { "1+2*x", "x/2/2", "-x+2", "x-3", "1,5*x", "-(x+1)*2", "2*abs(x)-sin(0)" };
			// These are f(-1) and f(1). For example, "1+2*x" gives -1 and 3 only if * binds before
			// +, and "1,5*x" gives ±1.5 only if the comma is read as a decimal point.
			double[] left = { -1, -0.25, 3, -4, -1.5, 0, 2 };
			double[] right = { 3, 0.25, 1, -2, 1.5, -4, 2 };
			// One chart is recompiled for each formula, and End reads the new plot each time.
			MathChart2D chart = Direct("x");
			for (int i = 0; i < expressions.Length; i++)
			{
				chart.SetDirect(expressions[i]);
				Assert.True(chart.Compile(), expressions[i]);
				Assert.InRange(End(chart, false), left[i] - 0.05, left[i] + 0.05);
				Assert.InRange(End(chart, true), right[i] - 0.05, right[i] + 0.05);
			}
		}
	}
}
