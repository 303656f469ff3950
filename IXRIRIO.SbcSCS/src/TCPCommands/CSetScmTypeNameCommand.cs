namespace IXRIRIO.SbcSCS.TCPCommands
{
	/// <summary>
	/// Command to set the SCM type name.
	/// </summary>
	class CSetScmTypeNameCommand : CTCPCommand
	{
		/// <summary>
		/// Sets the SCM type name.
		/// </summary>
		override internal void execute()
		{
			// read SCM type name
			string scmTypeName = this.m_tcpConnection.sbc.readStringFromInputBuffer("scmTypeName");

			// The name is passed on unchanged; no check is made on it here.
			this.m_tcpConnection.clientConnnection.setScmTypeName(scmTypeName);
		}
	}
}
