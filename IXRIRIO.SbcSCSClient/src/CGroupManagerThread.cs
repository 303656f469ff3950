/*
 * Keeps the client's record of parameter groups registered with the server and polls the server
 * for their results on a background loop. addGroup, clearGroup and clearAllGroups send their
 * command first and change the local tables only afterwards, so a command that throws leaves the
 * tables as they were. workerMain visits one group per pass in round-robin order, waiting twice
 * the measured ping time between passes. It copies the returned data, error and timestamp into the
 * caller's own CReadWriteParameter objects. getAsyncGroupState reads those same objects back to
 * derive an error and a percent-done figure, and all three collections are guarded by locking
 * m_groupDict.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.SbcSCSClient
{
  class CGroupManagerThread : CMyBaseWorkerThread
  {
    CTCPClientConnection m_tcpClientConnection;
    /// <summary>
    /// Group name to that group's parameters keyed by id; the worker uses it to match update
    /// entries to the caller's objects, and its lock also guards the two collections below.
    /// </summary>
    Dictionary<string, Dictionary<string, CReadWriteParameter>> m_groupDict = new Dictionary<string, Dictionary<string, CReadWriteParameter>>();
    /// <summary>
    /// The same parameters as m_groupDict in the caller's order, returned by getGroupMembers and
    /// scanned by getAsyncGroupState.
    /// </summary>
    Dictionary<string, IList<CReadWriteParameter>> m_groupListsDict = new Dictionary<string, IList<CReadWriteParameter>>();
    /// <summary>
    /// Names in insertion order so the worker can pick a group by position; kept in step with the
    /// keys of m_groupDict.
    /// </summary>
    List<string> m_strGroupNames = new List<string>();

    internal CGroupManagerThread(CTCPClientConnection a_tcpClientConnection)
    {
      m_tcpClientConnection = a_tcpClientConnection;
    }

    protected override int workerMain()
    {

      // Position of the next group to poll, used only by this thread; it wraps to 0 when it runs
      // past the current count, for example after a group was removed.
      int nGroupIndex = 0;

      while (!m_bTerminate)
      {
        // With a ping time of 20 ms the loop waits 40 ms before each poll, including passes where
        // there are no groups.
        Thread.Sleep((int)(m_tcpClientConnection.pingTime.TotalMilliseconds * 2));

        string strGroupName;

        lock (m_groupDict)
        {
          // The continue leaves the lock normally, and the sleep runs again on the next pass, so a
          // manager with no groups just idles.
          if (m_groupDict.Count == 0)
          {
            continue;
          }

          if (nGroupIndex >= m_groupDict.Count)
          {
            nGroupIndex = 0;
          }

          // The name is copied out so the network call below runs without holding the lock,
          // letting addGroup and clearGroup proceed meanwhile.
          strGroupName = m_strGroupNames[nGroupIndex];
        }
        nGroupIndex++;

        TCPCommands.CGetGroupUpdateCommand getGroupUpdateCommand = new TCPCommands.CGetGroupUpdateCommand();
        getGroupUpdateCommand.groupName = strGroupName;

        try
        {
          getGroupUpdateCommand.execute(m_tcpClientConnection);

          Dictionary<string, CReadWriteParameter> paramDict = null;
          // The group is looked up again because it may have been cleared while the update was in
          // flight; if it is gone the reply is dropped.
          lock (m_groupDict)
          {
            if (m_groupDict.ContainsKey(strGroupName))
            {
              paramDict = m_groupDict[strGroupName];
            }
          }
          if (paramDict == null)
          {
            continue;
          }

          for (int i = 0; i < getGroupUpdateCommand.id.Length; i++)
          {
            // Each returned id is expected to be a member of the group; an unknown id makes the
            // dictionary throw, which lands in the catch and marks the whole group as failed.
            CReadWriteParameter paramRW = paramDict[getGroupUpdateCommand.id[i]];
            // data is null when the server sent no values; then only error and timestamp change
            // and the previous data is kept.
            if (getGroupUpdateCommand.data != null)
            {
              paramRW.data = getGroupUpdateCommand.data[i];
            }
            paramRW.error = new TParameterErrorInfo()
            {
              errorEnum = getGroupUpdateCommand.errorEnum[i],
              errorText = getGroupUpdateCommand.errorText[i]
            };
            // A nonzero timestamp is what getAsyncGroupState counts as done.
            paramRW.timeStamp = getGroupUpdateCommand.timeStamp[i];
          }
        }
        catch (Exception exception)
        {
          // Any failure, from the network or from handling the reply, is written into every
          // parameter of the polled group as OTHER_ERROR with the exception text and stamped with
          // the current time, so those parameters count as done.
          lock (m_groupDict)
          {
            if (m_groupDict.ContainsKey(strGroupName))
            {
              foreach (var r in m_groupDict[strGroupName].Values)
              {
                r.error = new TParameterErrorInfo()
                {
                  errorEnum = RWParameterErrorEnum.OTHER_ERROR,
                  errorText = exception.Message
                };
                r.timeStamp = CPerformanceCounter.getAbsoluteMS();
              }
            }
          }
        }
      }

      return 0;
    }

    /// <summary>
    /// Registers the group on the server, then records it locally. The caller's parameter objects
    /// themselves are stored, so later updates from the worker show up in them. A repeated id
    /// within the group or a group name already present makes Dictionary.Add throw, and both checks
    /// run after the server call.
    /// </summary>
    internal void addGroup(string a_strGroupName, IList<CReadWriteParameter> a_parameters, bool a_bSendData)
    {
      TCPCommands.CAddGroupCommand addGroupCommand = new TCPCommands.CAddGroupCommand();
      addGroupCommand.groupName = a_strGroupName;
      addGroupCommand.sendData = a_bSendData;
      addGroupCommand.parameters = a_parameters;
      addGroupCommand.execute(m_tcpClientConnection);

      // A new list, so later adding or removing items in the caller's list does not change the
      // group.
      List<CReadWriteParameter> tmpReads = new List<CReadWriteParameter>(a_parameters.Count);
      tmpReads.AddRange(a_parameters);
      Dictionary<string, CReadWriteParameter> tmpReadDict = new Dictionary<string, CReadWriteParameter>(a_parameters.Count);
      foreach (CReadWriteParameter r in a_parameters)
      {
        tmpReadDict.Add(r.id, r);
      }
      lock (m_groupDict)
      {
        m_groupDict.Add(a_strGroupName, tmpReadDict);
        m_strGroupNames.Add(a_strGroupName);

        m_groupListsDict.Add(a_strGroupName, tmpReads);
      }
    }

    /// <summary>
    /// Tells the server to drop the group, then removes it from all three collections; removing a
    /// name that is not there is a no-op locally.
    /// </summary>
    internal void clearGroup(string a_strGroupName)
    {
      TCPCommands.CClearGroupCommand clearGroupCommand = new TCPCommands.CClearGroupCommand();
      clearGroupCommand.groupName = a_strGroupName;
      clearGroupCommand.execute(m_tcpClientConnection);

      lock (m_groupDict)
      {
        m_groupDict.Remove(a_strGroupName);
        m_strGroupNames.Remove(a_strGroupName);

        m_groupListsDict.Remove(a_strGroupName);
      }
    }

    internal void clearAllGroups()
    {
      TCPCommands.CClearAllGroupsCommand clearGroupCommand = new TCPCommands.CClearAllGroupsCommand();
      clearGroupCommand.execute(m_tcpClientConnection);

      lock (m_groupDict)
      {
        m_groupDict.Clear();
        m_strGroupNames.Clear();

        m_groupListsDict.Clear();
      }
    }

    /// <summary>
    /// Returns the stored list itself, not a copy, in registration order; an unknown name throws
    /// ArgumentException.
    /// </summary>
    internal IList<CReadWriteParameter> getGroupMembers(string a_strGroupName)
    {
      if (!m_groupListsDict.ContainsKey(a_strGroupName))
      {
        throw new ArgumentException("There is no group:" + a_strGroupName, "a_strGroupName");
      }
      return m_groupListsDict[a_strGroupName];
    }

    /// <summary>
    /// A parameter counts as done once its timestamp is nonzero. The error is the first error seen,
    /// or OTHER_ERROR once done parameters disagree. Example: 4 parameters, 3 done, one reporting
    /// error A and one error B gives OTHER_ERROR and progress 3*100/4 = 75.
    /// </summary>
    internal void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_Error, out byte a_nProgress)
    {

      if (!m_groupListsDict.ContainsKey(a_strGroupName))
      {
        throw new ArgumentException("There is no group:" + a_strGroupName, "a_strGroupName");
      }
      a_Error = RWParameterErrorEnum.NO_ERROR;
      a_nProgress = 0;
      int nDone = 0;
      lock (m_groupDict)
      {
        foreach (CReadWriteParameter readWriteParameter in m_groupListsDict[a_strGroupName])
        {
          if (readWriteParameter.timeStamp != 0)
          {
            ++nDone;
            if (readWriteParameter.error.hasError)
            {
              if (a_Error == RWParameterErrorEnum.NO_ERROR)
              {
                a_Error = readWriteParameter.error.errorEnum;
              }
              else if (a_Error != readWriteParameter.error.errorEnum)
              {
                a_Error = RWParameterErrorEnum.OTHER_ERROR;
              }
            }
          }
        }
        // Integer division rounds down, so 2 of 3 done gives 66, and 100 is reached only when
        // every parameter is done.
        a_nProgress = (byte)(nDone * 100 / m_groupListsDict[a_strGroupName].Count);
      }
    }
  }
}
