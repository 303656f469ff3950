/*
 * Holds settable data for one icon: raw value, file name, default marker, tooltip text,
 * OK/warning/error class and command.
 */
namespace IXRIRIO.TrovisCommonTools3
{
	internal class CIconInfo
	{
		public enum IconClass
		{
			OK = 0,
			WARNING = 1,
			ERROR = 2,
		};


		public int rawValue { get; set; }
		public string iconFileName { get; set; }
		public bool isDefault { get; set; }
		public string toolTipText { get; set; }
		public IconClass iconClass { get; set; }
		public string command { get; set; }
	}
}
