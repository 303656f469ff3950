namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// Flags denoting which action this property change invokes in the Visual System.
	/// </summary>
	[System.Flags]
    public enum UIDependencyPropertyFlags
	{
		/// <summary>
		/// No flags.
		/// </summary>
		UIDPF_NONE							= 0
		/// <summary>
		/// Change of property value invalidates measurement.
		/// </summary>
		, UIDPF_MEASURE						= 1 << 0
		/// <summary>
		/// Change of property value invalidates arrangement.
		/// </summary>
		, UIDPF_ARRANGE						= 1 << 1
		/// <summary>
		/// Change of property value invalidates rendering.
		/// </summary>
		, UIDPF_RENDER						= 1 << 2
		, UIDPF_PARENT_MEASURE				= 1 << 3
		, UIDPF_PARENT_ARRANGE				= 1 << 4
		/// <summary>
		/// Change of property may affect the element's focus.
		/// </summary>
		, UIDPF_FOCUS_RELEVANT				= 1 << 5
	};
}
