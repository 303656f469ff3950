/*
 * Device operations in begin-with-callback form: connect, disconnect, read one parameter, read the
 * whole device, and read or write tree nodes. Every callback receives a Boolean and a String; the
 * single-parameter read adds a second String.
 */
using IXRIRIO.Common;
using IXRIRIO.CoreObjects;

using System;
using System.Collections.Generic;

namespace IXRIRIO.View4.LorraVia.Services {
  public interface IDeviceCommunicationService {
    #region Methods

    void BeginConnectToDevice(Action<Boolean,String> a_callback);
    void BeginDisconnectFromDevice(Action<Boolean,String> a_callback);
    void BeginRead(String a_parameterId,Action<Boolean,String,String> a_callback);
    void BeginReadDevice(Action<Boolean,String> a_callback);
    void BeginReadTreeNodes(IList<IBaseTreeNode> a_treeNodes,Action<Boolean,String> a_callback);
    void BeginWriteTreeNodes( IList<IBaseTreeNode> a_treeNodes,Action<Boolean,String> a_callback);
    #endregion
  }
}
