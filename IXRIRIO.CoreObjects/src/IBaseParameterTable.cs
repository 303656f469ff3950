/*
 * Named table of parameters keyed by id, plus an array of status parameters.
 */
using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
	public interface IBaseParameterTable
	{
		string name { get; }

		IDictionary<int, IBaseParameter> parameters { get; }

		IBaseParameter[] statusParameters { get; }
	}
}
