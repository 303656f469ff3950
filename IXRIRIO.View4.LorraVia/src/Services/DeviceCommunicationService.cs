using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.View4.LorraVia.Services {
  /// <summary>
  /// Device access through the application's remote control; a parameter ID is the numeric ID of a
  /// TV4 parameter.
  /// </summary>
  public class DeviceCommunicationService : IDeviceCommunicationService, IDisposable {
    #region Fields

    private readonly IApplicationInfo m_applicationInfo;
    private readonly Guid m_guid = Guid.NewGuid();
    private bool m_isConnected;

    #endregion

    public DeviceCommunicationService(IApplicationInfo a_applicationInfo) {
      m_applicationInfo = a_applicationInfo ?? throw new ArgumentNullException("The application info may not be null!");
    }

    private IApplicationRemoteControl RemoteControl => (IApplicationRemoteControl)m_applicationInfo.getAdditionalValue("ApplicationRemoteControl");

    #region Methods

    public void BeginConnectToDevice(Action<bool, string> a_callback) {
      RemoteControl.beginConnectToDevice(m_guid, (a_result, a_versionConverted, a_tag) => {
        m_isConnected = a_result == AsyncCommResult.Ok;
        a_callback(m_isConnected, a_result.ToString());
      }, true, null);
    }

    public void BeginDisconnectFromDevice(Action<bool, string> a_callback) {
      RemoteControl.beginDisconnectFromDevice(m_guid, (a_result, a_versionConverted, a_tag) => {
        m_isConnected = false;
        a_callback(a_result == AsyncCommResult.Ok, a_result.ToString());
      }, null);
    }

    /// <summary>
    /// Reads one parameter and hands its value on; an unknown parameter ID fails at once.
    /// </summary>
    public void BeginRead(string a_parameterId, Action<bool, string, string> a_callback) {
      var database = m_applicationInfo.getDatabase();
      IBaseParameter parameter = null;
      var treeNode = int.TryParse(a_parameterId, out var id) && database.currentParameterTable.parameters.TryGetValue(id, out parameter) ? database.currentTreeTable.getParameterTreeNodes(parameter).FirstOrDefault() : null;
      if (treeNode == null) {
        a_callback(false, $"Unknown parameter \"{a_parameterId}\"", null);
        return;
      }

      BeginReadTreeNodes(new[] { treeNode }, (a_success, a_message) => a_callback(a_success, a_message, parameter.Value));
    }

    public void BeginReadDevice(Action<bool, string> a_callback) {
      RemoteControl.beginReadCompleteDevice((a_result, a_versionConverted, a_tag) => a_callback(a_result == AsyncCommResult.Ok, a_result.ToString()), null);
    }

    public void BeginReadTreeNodes(IList<IBaseTreeNode> a_treeNodes, Action<bool, string> a_callback) {
      RemoteControl.beginReadTreeNodes(a_treeNodes, false, true, true, false, (a_result, a_versionConverted, a_tag) => a_callback(a_result == AsyncCommResult.Ok, a_result.ToString()), null);
    }

    public void BeginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, Action<bool, string> a_callback) {
      RemoteControl.beginWriteTreeNodes(a_treeNodes, false, true, true, false, (a_result, a_versionConverted, a_tag) => a_callback(a_result == AsyncCommResult.Ok, a_result.ToString()), true, null);
    }

    /// <summary>
    /// Closes a connection that this service opened.
    /// </summary>
    public void Dispose() {
      if (m_isConnected) {
        BeginDisconnectFromDevice((a_success, a_message) => { });
      }
    }

    #endregion
  }
}
