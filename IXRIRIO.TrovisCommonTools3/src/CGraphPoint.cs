namespace IXRIRIO.TrovisCommonTools3
{
	/// <summary>
	/// Represents a a 2D point in the graphical world.
	/// When the character graph  is in AUTOMATIC point editing mode, 
	/// the value of the flag CGraphPoint.bActive is used to decide whether the respective 
	/// point is edited automatically or has to be edited manually. 
	/// In all other point editing modes, the value of CGraphPoint.bActive is ignored.
	/// </summary>
	public struct CGraphPoint
	{
		#region constructors
		/// <summary>
		/// Create a new CGraph point
		/// </summary>
		/// <param name="a_X">the X-position of the CGraphPoint</param>
		/// <param name="a_Y">the Y-position of the CGraphPoint</param>
		/// <remarks>
		/// the Flag bActive is set to true
		/// </remarks>
		public CGraphPoint (double a_X, double a_Y)
		{
			// bActive defaults to true with this constructor.
			X = a_X;
			Y = a_Y;
			bActive = true;
		}

		/// <summary>
		/// Create a new CGraph point
		/// </summary>
		/// <param name="a_X"></param>
		/// <param name="a_Y"></param>
		/// <param name="a_bActive"></param>
		public CGraphPoint (double a_X, double a_Y, bool a_bActive)
		{
			X = a_X;
			Y = a_Y;
			this.bActive = a_bActive;
		}
		#endregion

		#region public methods
		/// <summary>
		/// string representation of this object
		/// </summary>
		/// <returns>a string with X coordinate, slash, Y coordinate</returns>
		public override string ToString ()
		{
			// The text uses the current culture, so the decimal separator varies by culture.
			return X.ToString () + "/" + Y.ToString ();
		}
		#endregion

		#region public fields
		public double X;
		public double Y;
		/// <summary>
		/// a flag specifying how the respective point is edited when automatic point editing is enabled.
		/// </summary>
		public bool bActive;
		#endregion //public fields
	}
}
