using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace Charts.Tests
{
	/// <summary>
	/// SaveChart's type codes, as both controls take them.
	/// </summary>
	internal static class Formats
	{
		/// <summary>Before it is shown the chart has no picture to save; once shown, each type is written.</summary>
		public static void Check(System.Windows.Forms.Control chart, Func<string, int, bool> saveChart)
		{
			Assert.False(saveChart(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), 4));
			Host.Show(chart, 400, 400);
			ImageFormat[] expected = { ImageFormat.Bmp, ImageFormat.Jpeg, ImageFormat.Gif, ImageFormat.Tiff, ImageFormat.Png, ImageFormat.Bmp };
			int[] types = { 0, 1, 2, 3, 4, 9 };
			for (int i = 0; i < types.Length; i++)
			{
				string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
				Assert.True(saveChart(path, types[i]));
				using (Image image = Image.FromFile(path))
					Assert.Equal(expected[i].Guid, image.RawFormat.Guid);
				File.Delete(path);
			}
			Assert.False(saveChart("/no/such/folder/chart.png", 4));
		}
	}
}
