/*
 * Runs delayed-operation action methods at once, handing each an empty list of delayed operations.
 * A Delayed result is treated as unsupported and throws NotImplementedException. The bool
 * overloads return true only for TResult.OK, while invokeEditActionMethod returns the result
 * object itself.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
  public class CSimpleDelayMethodInvoker : IDelayMethodInvoker
  {
    public bool invokeActionMethod(Func<IList<IDelayedOperation>, IActionResult> a_method)
    {
      // A fresh zero-length array each call. Arrays are fixed-size, so a method that tries to add
      // through IList gets NotSupportedException.
      IActionResult res = a_method(new IDelayedOperation[0]);
      if (res.result == TResult.Delayed)
        throw new NotImplementedException();
      return res.result == TResult.OK;
    }

    public bool invokeActionMethod(Func<IList<IBaseParameter>, IList<IDelayedOperation>, IActionResult> a_method, IList<IBaseParameter> a_paramList)
    {
      IActionResult res = a_method(a_paramList, new IDelayedOperation[0]);
      if (res.result == TResult.Delayed)
        throw new NotImplementedException();
      return res.result == TResult.OK;
    }

    /// <summary>
    /// Returns the whole result, not a bool, so the caller sees more than success or failure.
    /// </summary>
    public IEditActionResult invokeEditActionMethod(Func<IBaseTreeNode, IList<IDelayedOperation>, IEditActionResult> a_method, IBaseTreeNode a_ParameterTreeNode)
    {
      IEditActionResult res = a_method(a_ParameterTreeNode, new IDelayedOperation[0]);
      if (res.result == TResult.Delayed)
        throw new NotImplementedException();
      return res;
    }

    public bool invokeVersionConversionMethod(Func<int, int, IList<IDelayedOperation>, IActionResult> a_method, int a_nFrom, int a_nTo)
    {
      IActionResult res = a_method(a_nFrom, a_nTo, new IDelayedOperation[0]);
      if (res.result == TResult.Delayed)
        throw new NotImplementedException();
      return res.result == TResult.OK;
    }

    public bool invokeActionMethod(Func<int, IList<IDelayedOperation>, IActionResult> a_method, int a_nIndex)
    {
      IActionResult res = a_method(a_nIndex, new IDelayedOperation[0]);
      if (res.result == TResult.Delayed)
        throw new NotImplementedException();
      return res.result == TResult.OK;
    }
  }
}
