namespace IXRIRIO.TroDatabase
{
	/// <summary>
	/// Persistenztypen
	/// </summary>
	/// 
	public enum PersistenceType
	{
		/// tempräre Variable
		FALSE,
		/// normal persistente Variable
		TRUE,
		/// nicht lokal persistente Variable
		DIRECT
	}
}
