/*
 * Object parameter links as used by IBaseParameter.objectParameterLink. Each link has an id, name,
 * group and owning table; the table lists the links and finds one by name and group.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
	public interface IBaseObjectParameterLink
	{
		Int32 id { get; }

		string name { get; }

		string groupName { get; }

		IBaseObjectParameterTable parent { get; }
	}

	public interface IBaseObjectParameterTable
	{
		IList<IBaseObjectParameterLink> links { get; }

		IBaseObjectParameterLink getLink(string a_strName, string a_strGroup);
	}
}
