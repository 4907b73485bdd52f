/*
 * Opens a 1000 by 500 window with a MelveNor 2D chart on the left half and a RenreRix 3D chart on
 * the right. The Load handler gives each chart its formula and then compiles it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Example
{
	/// <summary>
	/// Hosts MathChart2D and MathChart3D side by side, each with a formula compiled on load.
	/// </summary>
	public class ExampleForm : Form
	{
		private MelveNor.MathChart2D m_chart2D = new MelveNor.MathChart2D();
		private RenreRix.MathChart3D m_chart3D = new RenreRix.MathChart3D();

		public ExampleForm()
		{
			Text = "MathChart2D and MathChart3D";
			ClientSize = new Size(1000, 500);
			m_chart2D.SetBounds(0, 0, 500, 500);
			m_chart3D.SetBounds(500, 0, 500, 500);
			Controls.Add(m_chart2D);
			Controls.Add(m_chart3D);
			Load += new EventHandler(ExampleForm_Load);
		}

		private void ExampleForm_Load(object sender, EventArgs e)
		{
			m_chart2D.SetDirect("sin(x)*x");
			// The range A..B, here -10 to 10, is set before Compile, so it is in place when the
			// formula is compiled.
			m_chart2D.A = -10;
			m_chart2D.B = 10;
			m_chart2D.Compile();

			// Compile comes last for the 3D chart too, after the chart kind and formula are set.
			m_chart3D.chartType = RenreRix.ChartType.Direct;
			m_chart3D.Expression = "sin(x)*cos(y)";
			m_chart3D.Compile();
		}

		[STAThread]
		static void Main()
		{
			Application.Run(new ExampleForm());
		}
	}
}
