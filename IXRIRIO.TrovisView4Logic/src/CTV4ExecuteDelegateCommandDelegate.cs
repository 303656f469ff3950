namespace IXRIRIO.TrovisView4Logic
{
	/// <summary>
	/// What a CTV4ExecuteDelegateCommand runs, with its one state object.
	/// </summary>
	internal delegate void CTV4ExecuteDelegateCommandDelegate(object a_state);
}
