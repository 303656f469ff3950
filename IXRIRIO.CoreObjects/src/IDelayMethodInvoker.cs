using System;
using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
	/// <summary>
	/// CoreObjects does not know anything about a communication interface. In some situations these method delegates are called and the integrator should connect the implemented methods with these delegates. The integrator must ensure that the method will cause some delayed communication polls so that the whole system will continue working.
	/// </summary>
	public interface IDelayMethodInvoker
	{
		/// <summary>
		/// Invokes a general method (this is for actions mainly).
		/// </summary>
		/// <param name="a_method">Method, should return TResult.Delayed on delayed procedure.</param>
		/// <returns>OK, Abort or Delayed</returns>
		bool invokeActionMethod(Func<IList<IDelayedOperation>, IActionResult> a_method);

		/// <summary>
		/// Invokes a general method (this is for actions mainly).
		/// </summary>
		/// <param name="a_method">Method, should return IActionResult on done or TResult.Delayed on delayed procedure.</param>
		/// <param name="a_paramList">a list of parameters for the method</param>
		/// <returns>OK, Abort or Delayed</returns>
		bool invokeActionMethod(Func<IList<IBaseParameter>, IList<IDelayedOperation>, IActionResult> a_method, IList<IBaseParameter> a_paramList);

		/// <summary>
		/// Invokes a general method (this is for actions mainly).
		/// </summary>
		/// <param name="a_method">Method, should return TResult.Delayed on delayed procedure.</param>
		/// <param name="a_nIndex">index of method</param>
		/// <returns>OK, Abort or Delayed</returns>
		bool invokeActionMethod(Func<int, IList<IDelayedOperation>, IActionResult> a_method, int a_nIndex);

		/// <summary>
		/// Invokes a general method (this is for actions mainly).
		/// </summary>
		/// <param name="a_method">Method, should return TResult.Delayed on delayed procedure.</param>
		/// <param name="a_ParameterTreeNode">parameter selected for edit</param>
		/// <returns>edit result object and info about succeeded (OK), aborted (Abort) or delayed (Delayed) this method did end.</returns>
		IEditActionResult invokeEditActionMethod(Func<IBaseTreeNode, IList<IDelayedOperation>, IEditActionResult> a_method, IBaseTreeNode a_ParameterTreeNode);

		/// <summary>
		/// Invokes a custom delayed method for a version conversion.
		/// </summary>
		/// <param name="a_nFrom">Version before converting.</param>
		/// <param name="a_nTo">Version after converting.</param>
		bool invokeVersionConversionMethod(Func<int, int, IList<IDelayedOperation>, IActionResult> a_method, int a_nFrom, int a_nTo);
	}
}
