using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Charts.Tests
{
	/// <summary>
	/// Hosts a chart control on a shown Form, as a program does, and reads its picture back.
	/// </summary>
	internal static class Host
	{
		public static Form Show(Control chart, int width, int height)
		{
			Form form = new Form();
			form.ClientSize = new Size(width, height);
			chart.SetBounds(0, 0, width, height);
			form.Controls.Add(chart);
			form.Show();
			Pump();
			return form;
		}

		public static void Pump()
		{
			for (int i = 0; i < 5; i++)
				Application.DoEvents();
		}

		/// <summary>The picture that SaveChart writes as PNG, or null when it writes none.</summary>
		public static Bitmap Picture(Func<string, int, bool> saveChart)
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
			if (!saveChart(path, 4))
				return null;
			using (Bitmap file = new Bitmap(path))
			{
				Bitmap copy = new Bitmap(file);
				File.Delete(path);
				return copy;
			}
		}

		/// <summary>What the screen shows of the control.</summary>
		public static Bitmap Screen(Control chart)
		{
			Pump();
			Bitmap screen = new Bitmap(chart.Width, chart.Height);
			using (Graphics g = Graphics.FromImage(screen))
				g.CopyFromScreen(chart.PointToScreen(Point.Empty), Point.Empty, chart.Size);
			return screen;
		}

		/// <summary>Sends a mouse event to the picture box inside the control, as the user's mouse does.</summary>
		public static void Mouse(Control chart, string handler, MouseButtons button, int x, int y)
		{
			Control box = chart.Controls[0];
			typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.Invoke(box, new object[] { new MouseEventArgs(button, 0, x, y, 0) });
		}

		public static int Count(Bitmap picture, Rectangle area, Func<Color, bool> match)
		{
			int n = 0;
			for (int x = Math.Max(0, area.Left); x < Math.Min(picture.Width, area.Right); x++)
				for (int y = Math.Max(0, area.Top); y < Math.Min(picture.Height, area.Bottom); y++)
					if (match(picture.GetPixel(x, y)))
						n++;
			return n;
		}

		public static bool Same(Color a, Color b)
		{
			return a.R == b.R && a.G == b.G && a.B == b.B;
		}
	}
}
