/*
 * Draws a text at a 3D anchor point. The anchor's X and Y give the text's top-left corner, after
 * PerspectiveTransform.GetVal when perspective is on. The anchor's Z orders the text among other
 * objects through GetZ. Setting MyColor rebuilds the brush; the font and script are drawn as set.
 */
using System.Drawing;

namespace RenreRix
{
    class My3DString:My3DObject
    {
        private My3DPoint m_Anchor = new My3DPoint();
        private Font m_font = new Font("ARIAL", 12.0f, FontStyle.Bold);
        /// <summary>
        /// Stays black, whatever m_color holds, until MyColor is set.
        /// </summary>
        private Brush m_brush = new SolidBrush(Color.Black);
        private string m_script="";
        
        public My3DString()
        {
        }
        public string Script
        {
            get { return m_script; }
            set { m_script = value; }
        }
        public My3DPoint Anchor
        {
            get { return m_Anchor; }
            set { m_Anchor = value; }
        }
        /// <summary>
        /// The size depends on the given Graphics as well as on the script and font.
        /// </summary>
        public SizeF GetBoundRect(ref Graphics g)
        {
            return g.MeasureString(m_script, m_font);
        }
        public Font MyFont
        {
            get{return m_font;}
            set
            {
                m_font = value;
            }
        }

        public override Color MyColor
        {
            get
            {
                return m_color;
            }
            set
            {
                m_color = value;
                m_brush.Dispose();
                m_brush = new SolidBrush(m_color);
            }
        }

        public override double GetZ()
        { //выдать определяющую Z-координату
            return m_Anchor.Z;
        }
        public override void Render(ref Graphics g)
        {
            if (!m_bPerspective)
                g.DrawString(m_script, m_font, m_brush, (float)m_Anchor.X, (float)m_Anchor.Y);
            else
            {
                My3DPoint TR = PerspectiveTransform.GetVal(m_Anchor);
                g.DrawString(m_script, m_font, m_brush, TR.RealPoint);
            }
        }

        public override void RotateYZ(double angle)
        {
            m_Anchor = RotateYZPoint(angle, m_Anchor);
        }

        public override void RotateXZ(double angle)
        {
            m_Anchor = RotateXZPoint(angle, m_Anchor);
        }

        /// <summary>
        /// Swaps in a new anchor object, so a point shared with other items no longer moves with
        /// this one. Transform(dX, dY), by contrast, moves the shared object itself.
        /// </summary>
        public override void Transform(Matrix A)
        {
            m_Anchor = A * m_Anchor;
        }

        public override void Transform(double dX, double dY)
        {
            m_Anchor.Translate(dX, dY);
        }


    }
}
