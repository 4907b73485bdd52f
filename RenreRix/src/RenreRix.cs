/*
 * Declares four enumerations with default zero-based values, used as option sets elsewhere; the
 * file holds no logic.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using System.Windows.Forms;

namespace RenreRix
{
    /// <summary>
    /// Internal, so only this assembly can use it, unlike the three public enumerations below.
    /// </summary>
    internal enum MyPenStyle
    {
        Solid,
        Dot

    }

    public enum ChartType
    {
        Direct,
        Parametric,
        Curve

    }

    public enum LigthModel
    {
        Simple,
        Guro
    }
    public enum RenderQuality
    {
        Low,
        Medium,
        High

    }        
}
