using IXRIRIO.View4.CommonTreeAddOn;

namespace IXRIRIO.View4.UserTreeAddOn
{
	/// <summary>
	/// This class implements the <see cref="IXRIRIO.TV4Interfaces.ITV4AddOn"/> interface. It provides the user tree,
	/// as the common tree add-on provides its tree.
	/// </summary>
	public class CUserTreeAddOn : CCommonTreeAddOn
	{
		public CUserTreeAddOn() : base(new CUserTreeControl())
		{
		}
	}
}
