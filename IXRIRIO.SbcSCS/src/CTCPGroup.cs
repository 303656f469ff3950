using System;
using System.Collections.Generic;

using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SbcSCS
{
	/// <summary>
	/// A parameter group of one TCP client, as the server keeps it between the client's commands.
	/// </summary>
	class CTCPGroup
	{
		/// <summary>
		/// time stamp of each parameter when it was last sent to the client
		/// </summary>
		private Dictionary<CReadWriteParameter, long> m_sentTimeStamps = new Dictionary<CReadWriteParameter, long>();

		internal CTCPGroup(string a_strGroupName, IList<CReadWriteParameter> a_parameters)
		{
			groupName = a_strGroupName;
			parameters = a_parameters;
		}

		internal string groupName { get; private set; }

		internal IList<CReadWriteParameter> parameters { get; private set; }

		/// <summary>
		/// what the client last started on this group
		/// </summary>
		internal GroupAction groupAction { get; set; }

		/// <summary>
		/// Returns the parameters whose time stamp changed since the last call, so each new value
		/// goes to the client once.
		/// </summary>
		internal void getUpdateGroupData(out string[] a_strParameterIDs, out string[] a_strData, out RWParameterErrorEnum[] a_errors, out string[] a_strErrorTexts, out Int64[] a_nTimeStamps)
		{
			List<CReadWriteParameter> updated = new List<CReadWriteParameter>();
			lock (this)
			{
				foreach (CReadWriteParameter parameter in parameters)
				{
					long nSent;
					if (parameter.timeStamp != 0 && (!m_sentTimeStamps.TryGetValue(parameter, out nSent) || nSent != parameter.timeStamp))
					{
						m_sentTimeStamps[parameter] = parameter.timeStamp;
						updated.Add(parameter);
					}
				}
			}
			a_strParameterIDs = new string[updated.Count];
			a_strData = new string[updated.Count];
			a_errors = new RWParameterErrorEnum[updated.Count];
			a_strErrorTexts = new string[updated.Count];
			a_nTimeStamps = new Int64[updated.Count];
			for (int i = 0; i < updated.Count; i++)
			{
				a_strParameterIDs[i] = updated[i].id;
				a_strData[i] = updated[i].data;
				a_errors[i] = updated[i].error.errorEnum;
				a_strErrorTexts[i] = updated[i].error.errorText;
				a_nTimeStamps[i] = updated[i].timeStamp;
			}
		}
	}
}
