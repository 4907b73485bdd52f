/*
 * Kinds of plot held by MathChart's chartType property.
 */
namespace MelveNor
{
	public enum ChartType
	{
		Direct,
		Parametric,
		Polar

	}
}
