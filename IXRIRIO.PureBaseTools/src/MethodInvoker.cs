namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// A method without arguments or result, as handed to IInvokeObject.invoke.
	/// </summary>
	public delegate void MethodInvoker();
}
