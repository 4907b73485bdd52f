/*
 * Abstract base for drawable 3D objects that holds shared settings: name, light point, centre
 * point, light model, perspective flag and base colour. Subclasses supply drawing, rotation,
 * transforms, the colour property and a depth value. The two protected helpers rotate a single
 * point about the stored CenterPoint, so that point should be set before they are used.
 */
using System;
using System.Drawing;

namespace RenreRix
{
    abstract class My3DObject
    {
        public string Name
        {
            set
            {
                m_Name = value;
            }
            get
            {
                return m_Name;
            }
        }

        public My3DPoint LightPoint
        {
            set
            {
                m_LightPoint = value;
            }
            get
            {
                return m_LightPoint;
            }
        }

        /// <summary>
        /// Pivot for both rotation helpers; reassigning it changes the centre of every later
        /// rotation.
        /// </summary>
        public My3DPoint CenterPoint
        {
            set
            {
                m_CenterPoint = value;
            }
            get
            {
                return m_CenterPoint;
            }
        }

        //实现函数
        public abstract void Render(ref Graphics g);
        public abstract void RotateYZ(double angle);
        public abstract void RotateXZ(double angle);
        public LigthModel LigthModel
        {
            set
            {
                m_ligthModel = value;
            }
            get
            {
                return m_ligthModel;
            }
        }

        public bool Perspective
        {
            set
            {
                m_bPerspective = value;
            }
            get
            {
                return m_bPerspective;
            }
        }


        public abstract Color MyColor { set; get; }
        public abstract void Transform(Matrix A);
        public abstract void Transform(double dX, double dY);

        // 在XZ平面内绕CenterPoint旋转point
        protected My3DPoint RotateXZPoint(double angle, My3DPoint point)
        {
            // Angle is in radians; the point turns about the centre with Y unchanged.
            double sinZ = Math.Sin(angle);
            double cosZ = Math.Cos(angle);
            // The offset from the centre is turned by the standard 2D rotation matrix and then
            // shifted back; for example, with the centre at (0,0,0), point (1,0,0) and angle π/2
            // this gives x=0, z=1.
            double x = cosZ * (point.X - m_CenterPoint.X) - sinZ * (point.Z - m_CenterPoint.Z) + m_CenterPoint.X;
            double y = point.Y;
            double z = sinZ * (point.X - m_CenterPoint.X) + cosZ * (point.Z - m_CenterPoint.Z) + m_CenterPoint.Z;

            return new My3DPoint(x, y, z);
        }

        // 在YZ平面内绕CenterPoint旋转point
        protected My3DPoint RotateYZPoint(double angle, My3DPoint point)
        {
            // Angle is in radians.
            double sinY = Math.Sin(angle);
            double cosY = Math.Cos(angle);

            double x = point.X;
            // X is kept and the (Y,Z) offset is rotated; for example, with the centre at (0,0,0),
            // point (0,1,0) and angle π/2 this gives y=0, z=1.
            double y = cosY * (point.Y - m_CenterPoint.Y) - sinY * (point.Z - m_CenterPoint.Z) + m_CenterPoint.Y;
            double z = sinY * (point.Y - m_CenterPoint.Y) + cosY * (point.Z - m_CenterPoint.Z) + m_CenterPoint.Z;
            return new My3DPoint(x, y, z);
        }

        public abstract double GetZ();
        protected My3DPoint m_LightPoint = new My3DPoint();//光源点
        protected My3DPoint m_CenterPoint = new My3DPoint();//中心点
        /// <summary>
        /// MyColor is abstract, so each subclass decides whether it reads or writes this field.
        /// </summary>
        protected Color m_color = Color.Black;//原颜色
        /// <summary>
        /// Objects start with the Simple light model until LigthModel is set.
        /// </summary>
        protected LigthModel m_ligthModel = LigthModel.Simple;
        protected bool m_bPerspective = false;
        protected string m_Name = "";
    }
}
