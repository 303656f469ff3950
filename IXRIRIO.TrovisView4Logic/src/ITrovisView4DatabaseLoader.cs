using System;
using System.Threading.Tasks;

namespace IXRIRIO.TrovisView4Logic
{
	/// <summary>
	/// Loads a module's database in the background and hands on the kernel made from it.
	/// </summary>
	public interface ITrovisView4DatabaseLoader
	{
		event EventHandler loadCompletedEvent;
		CTV4ApplicationControlManager applicationControlManager { get; }
		void beginLoad();
		void waitForLoadCompleted();
		Task waitForLoadCompletedAsync();
	}
}
