namespace RenreRix
{
	/// <summary>
	/// This class provide the transformation from 3 to 2 dimensions.
	/// </summary>
	class PerspectiveTransform
	{
		/// <summary>
		/// point for "origin" (view of the camera)
		/// </summary>
		static private My3DPoint m_CenterPoint = new My3DPoint();

		/// <summary>
		/// Set Camera point
		/// </summary>
		public My3DPoint CenterPoint
		{
			set
			{
				// The field is static, so setting it through any instance changes the camera for
				// every GetVal call.
				m_CenterPoint = value;
			}
			get
			{
				return m_CenterPoint;
			}	
		}

		/// <summary>
		/// Calculates the 2D point on the plane z = 0
		/// </summary>
		static public My3DPoint GetVal(My3DPoint point) 
		{
			// Central projection onto z = 0: with camera (0,0,100), point (10,0,50) gives x = 20.
			// A point at the camera's Z divides by zero.
			double x = m_CenterPoint.Z/(m_CenterPoint.Z - point.Z) * (point.X- m_CenterPoint.X) + m_CenterPoint.X;
			double y = m_CenterPoint.Z/(m_CenterPoint.Z - point.Z) * (point.Y- m_CenterPoint.Y) + m_CenterPoint.Y;
			return new My3DPoint(x, y, 0);
		}
		
	}
}
