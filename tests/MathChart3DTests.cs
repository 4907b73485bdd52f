/*
 * Checks MathChart3D on a 400 x 400 control through its saved PNG, a screen copy and mouse events
 * raised by reflection. Green pixels stand for the shaded surface, and Box is the square where the
 * tests expect the axis box to lie. The tests cover direct and parametric surfaces, curves with
 * their width and breaks, refused formulas, turning the view by call and by drag, appearance
 * setters, save formats and mouse reports. Differ compares two pictures as the share of pixels
 * with a channel that differs by more than 24.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenreRix;
using Xunit;

namespace Charts.Tests
{
	public class MathChart3DTests
	{
		// A 400 x 400 control keeps 108 pixels each side, so the axis box spans 108..292.
		private static readonly Rectangle Box = Rectangle.FromLTRB(108, 108, 292, 292);

		private static bool Green(Color c)
		{
			// Any pixel whose G beats both R and B by more than 20 counts, so every shade of the
			// surface counts, however light or dark.
			return c.G > c.R + 20 && c.G > c.B + 20;
		}

		private static Bitmap Picture(MathChart3D chart)
		{
			return Host.Picture(chart.SaveChart);
		}

		private static MathChart3D Surface(string expression)
		{
			MathChart3D chart = new MathChart3D();
			Host.Show(chart, 400, 400);
			// This ChartType is RenreRix's, which also has Curve, not the MelveNor enum.
			chart.chartType = ChartType.Direct;
			chart.Expression = expression;
			Assert.True(chart.Compile());
			return chart;
		}

		private static MathChart3D Curve(string x, string y, string z)
		{
			MathChart3D chart = new MathChart3D();
			Host.Show(chart, 400, 400);
			chart.chartType = ChartType.Curve;
			chart.XCurve = x;
			chart.YCurve = y;
			chart.ZCurve = z;
			// Unlike Surface, Curve does not compile, so a caller can also assert a refusal.
			return chart;
		}

		[Fact]
		public void SurfaceIsShadedInsideTheBoxWhereTheFormulaIsDefined()
		{
			// x runs down the box: sqrt(x) exists for the lower half only.
			MathChart3D chart = Surface("sqrt(x)");
			chart.AxisColor = Color.Red;
			Bitmap picture = Picture(chart);
			// Rows 190 to 210 around the middle are left out of both halves, so the edge of the
			// shaded region may fall there.
			Rectangle upper = Rectangle.FromLTRB(Box.Left, Box.Top, Box.Right, 190);
			Rectangle lower = Rectangle.FromLTRB(Box.Left, 210, Box.Right, Box.Bottom);
			Assert.Equal(0, Host.Count(picture, upper, Green));
			// Over three quarters of the lower area must be green, both in the saved picture and
			// on screen.
			Assert.True(Host.Count(picture, lower, Green) > lower.Width * lower.Height * 3 / 4);
			Assert.True(Host.Count(Host.Screen(chart), lower, Green) > lower.Width * lower.Height * 3 / 4);
			// Almost all the green lies inside Box: the whole picture may hold at most 9 green
			// pixels more than Box does.
			Assert.True(Host.Count(picture, new Rectangle(0, 0, 400, 400), Green) < Host.Count(picture, Box, Green) + 10);
			// the shading follows the slope of the surface
			Assert.NotEqual(picture.GetPixel(200, 215), picture.GetPixel(200, 285));
			// X, Y, Z and the grid values are written outside the box in the axis colour
			Func<Color, bool> red = c => c.R > 200 && c.G < 60 && c.B < 60;
			// The left strip up to x = 100 and the top strip up to y = 105 lie outside Box, where
			// the labels must be.
			Assert.True(Host.Count(picture, new Rectangle(0, 0, 100, 400), red) > 50);
			Assert.True(Host.Count(picture, new Rectangle(0, 0, 400, 105), red) > 50);
		}

		[Fact]
		public void ParametricSurfaceFillsTheDiskItDescribes()
		{
			MathChart3D chart = new MathChart3D();
			Host.Show(chart, 400, 400);
			chart.chartType = ChartType.Parametric;
			chart.XExpression = "V*cos(U)";
			chart.YExpression = "V*sin(U)";
			chart.ZExpression = "V";
			chart.Vmin = 0;
			chart.Vmax = 1;
			Assert.True(chart.Compile());
			Bitmap picture = Picture(chart);
			// The centre square holds 1600 pixels, so more than 1500 green ones means the disk's
			// middle is filled.
			Assert.True(Host.Count(picture, new Rectangle(180, 180, 40, 40), Green) > 1500);
			// the corners of the box lie outside the disk
			Assert.Equal(0, Host.Count(picture, new Rectangle(Box.Left + 3, Box.Top + 3, 20, 20), Green));
			Assert.Equal(0, Host.Count(picture, new Rectangle(Box.Right - 23, Box.Bottom - 23, 20, 20), Green));
		}

		[Fact]
		public void CurveIsDrawnInItsColourAndWidth()
		{
			MathChart3D chart = Curve("cos(t)", "sin(t)", "t");
			Assert.True(chart.Compile());
			// CurveColor is set after Compile and must still show in the next picture.
			chart.CurveColor = Color.Blue;
			Func<Color, bool> blue = c => c.B > 150 && c.R < 100 && c.G < 100;
			Bitmap thin = Picture(chart);
			// a helix seen from above is a circle: nothing at its centre, its ring on the box
			Assert.Equal(0, Host.Count(thin, new Rectangle(170, 170, 60, 60), blue));
			// Rows just inside the top and bottom edges of the box, at the middle columns, must
			// hold the ring, so a circle of radius 1 reaches the box.
			Assert.True(Host.Count(thin, new Rectangle(190, Box.Top - 2, 20, 10), blue) > 0);
			Assert.True(Host.Count(thin, new Rectangle(190, Box.Bottom - 8, 20, 10), blue) > 0);
			chart.CurvePenWidth = 6;
			// A 6-pixel pen must more than double the blue pixels inside Box.
			Assert.True(Host.Count(Picture(chart), Box, blue) > 2 * Host.Count(thin, Box, blue));
		}

		[Fact]
		public void CurveThroughAnAsymptoteIsDrawnWithoutAStrokeAcrossIt()
		{
			// The curve x = t, y = tan(t), z = 0 is flat, and tan jumps from large positive to
			// large negative values at t = ±π/2.
			MathChart3D chart = Curve("t", "tan(t)", "0");
			Assert.True(chart.Compile());
			Bitmap picture = Picture(chart);
			// No CurveColor is set here, so the test counts the red it expects by default.
			Func<Color, bool> red = c => c.R > 150 && c.G < 100 && c.B < 100;
			Assert.True(Host.Count(picture, Box, red) > 100);
			// t = pi/2 lies near row 154: no stroke joins the branches across the box there
			Assert.Equal(0, Host.Count(picture, new Rectangle(175, 148, 45, 14), red));
		}

		[Fact]
		public void MalformedFormulasAreRefused()
		{
			MathChart3D chart = new MathChart3D();
			Host.Show(chart, 400, 400);
			// A surface takes x and y but not t, and a curve takes t but not x, so each one
			// refuses the other's variable.
			foreach (string expression in new string[] { "sin(x", "2x", "x^2", "t*x" })
			{
				chart.Expression = expression;
				Assert.False(chart.Compile(), expression);
			}
			Assert.False(Curve("t", "x", "t").Compile());
		}

		private static double Differ(Bitmap a, Bitmap b)
		{
			int n = 0;
			for (int x = 0; x < a.Width; x++)
				for (int y = 0; y < a.Height; y++)
				{
					Color c = a.GetPixel(x, y), d = b.GetPixel(x, y);
					// A difference over 24 in any channel counts. The result is a share of all
					// pixels, so 0.002 of a 400 x 400 picture allows 320 pixels.
					if (Math.Abs(c.R - d.R) > 24 || Math.Abs(c.G - d.G) > 24 || Math.Abs(c.B - d.B) > 24)
						n++;
				}
			return (double)n / (a.Width * a.Height);
		}

		[Fact]
		public void TurnedViewStaysWhenTheChartIsRebuilt()
		{
			MathChart3D chart = Surface("x*y");
			Bitmap flat = Picture(chart);
			// The other chart below applies the same two angles in the opposite order and must
			// differ, so the order of the turns matters.
			chart.RotateXZ(0.5);
			chart.RotateYZ(0.25);
			Bitmap turned = Picture(chart);
			Assert.True(Differ(flat, turned) > 0.05);
			// Changing Quality or ZScale rebuilds the picture, but the turned view must stay,
			// within 0.2% of the pixels.
			chart.Quality = RenderQuality.High;
			Assert.True(Differ(turned, Picture(chart)) < 0.002);
			chart.ZScale = 50;
			Assert.True(Differ(turned, Picture(chart)) < 0.002);

			// turning the other way round gives another view
			MathChart3D other = Surface("x*y");
			other.RotateYZ(0.25);
			other.RotateXZ(0.5);
			Assert.True(Differ(turned, Picture(other)) > 0.02);
		}

		[Fact]
		public void DraggingTurnsTheChartAsRotateDoes()
		{
			MathChart3D turned = Surface("x*y");
			turned.RotateXZ(0.5);
			turned.RotateYZ(0.25);
			// 128 pixels of drag are one radian: 64 left and 32 up
			MathChart3D dragged = Surface("x*y");
			// The drag gives 64/128 = 0.5 and 32/128 = 0.25, the same angles that turned was
			// given.
			Host.Mouse(dragged, "OnMouseDown", MouseButtons.Left, 200, 200);
			Host.Mouse(dragged, "OnMouseMove", MouseButtons.Left, 136, 168);
			Assert.True(Differ(Picture(turned), Picture(dragged)) < 0.002);
			// a move without the button turns nothing
			Bitmap before = Picture(dragged);
			Host.Mouse(dragged, "OnMouseMove", MouseButtons.None, 100, 100);
			// Differ must be exactly 0: a move without a button must change nothing.
			Assert.Equal(0, Differ(before, Picture(dragged)));
		}

		[Fact]
		public void AppearanceSettersShowInThePicture()
		{
			MathChart3D chart = Surface("x*y");
			// Each setter gets a colour that no other part uses, so exact-colour counts measure
			// one part each.
			chart.BackColor = Color.Yellow;
			chart.AxisColor = Color.Magenta;
			chart.GridColor = Color.Blue;
			chart.SquareColor = Color.Red;
			Bitmap picture = Picture(chart);
			Assert.True(Host.Same(Color.Yellow, picture.GetPixel(2, 2)));
			Assert.True(Host.Count(picture, new Rectangle(0, 0, 400, 400), c => Host.Same(c, Color.Magenta)) > 50);
			Assert.True(Host.Count(picture, Box, c => Host.Same(c, Color.Blue)) > 50);
			// The middle of the box shows the surface, which SquareColor must make red-dominated.
			Color centre = picture.GetPixel(200, 200);
			Assert.True(centre.R > centre.G + 40 && centre.R > centre.B + 40);

			chart.Gradient = true;
			picture = Picture(chart);
			// With Gradient set, the top-left pixel must be brighter than the pixel in row 397 of
			// 400.
			Assert.True(picture.GetPixel(2, 2).GetBrightness() > picture.GetPixel(2, 397).GetBrightness());

			chart.GridVisible = false;
			Bitmap flat = Picture(chart);
			Assert.Equal(0, Host.Count(flat, Box, c => Host.Same(c, Color.Blue)));

			chart.Perspective = true;
			Bitmap perspective = Picture(chart);
			// Perspective must change more than 0.5% of the pixels, and with it on, ZScale must
			// change the picture too.
			Assert.True(Differ(flat, perspective) > 0.005);
			chart.ZScale = 100;
			Assert.True(Differ(perspective, Picture(chart)) > 0.005);

			chart.Perspective = false;
			chart.Quality = RenderQuality.Low;
			// Colours counts distinct ARGB values inside Box. High quality must show more of them
			// than Low.
			int low = Colours(Picture(chart));
			chart.Quality = RenderQuality.High;
			Assert.True(Colours(Picture(chart)) > low);
		}

		private static int Colours(Bitmap picture)
		{
			System.Collections.Generic.HashSet<int> seen = new System.Collections.Generic.HashSet<int>();
			for (int x = Box.Left; x < Box.Right; x++)
				for (int y = Box.Top; y < Box.Bottom; y++)
					seen.Add(picture.GetPixel(x, y).ToArgb());
			return seen.Count;
		}

		[Fact]
		public void SaveChartWritesEachFormat()
		{
			MathChart3D chart = new MathChart3D();
			Formats.Check(chart, chart.SaveChart);
		}

		[Fact]
		public void MouseMoveOverTheChartIsReported()
		{
			MathChart3D chart = Surface("x*y");
			int calls = 0;
			double seenX = 0, seenY = 0;
			chart.OnChartMouseMove += delegate(double X, double Y) { calls++; seenX = X; seenY = Y; };
			// The reported values are the raw pixel coordinates (120, 250), not chart units as
			// MathChart2D reports.
			Host.Mouse(chart, "OnMouseMove", MouseButtons.None, 120, 250);
			Assert.Equal(1, calls);
			Assert.Equal(120, seenX);
			Assert.Equal(250, seenY);
		}
	}
}
