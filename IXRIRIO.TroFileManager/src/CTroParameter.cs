namespace IXRIRIO.TroFileManager
{
	/// <summary>
	/// One parameter value of a file: the parameter's ID as text, its raw value and its data
	/// source state.
	/// </summary>
	public class CTroParameter
	{
		public string troItem { get; set; } = "";

		public string Value { get; set; } = "";

		public int state { get; set; }
	}
}
