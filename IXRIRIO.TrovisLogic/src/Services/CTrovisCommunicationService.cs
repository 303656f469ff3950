/*
 * Communication service that reads a single parameter value through an adapter fetched from
 * application info on first use. ReadParameterAsync subscribes to the adapter's error and result
 * events, starts the read, and blocks a pool thread until an event for that parameter ID arrives.
 * Dispose releases the adapter only if it was ever created.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXRIRIO.TrovisLogic.Services
{
  public class CTrovisCommunicationService : CTrovisServiceBase, IDisposable, ITrovisCommunicationService
  {

    private Lazy<IEasyCommunicationAdapter> m_lazyEasyCommunicationAdapter;

    public CTrovisCommunicationService(IApplicationInfo a_applicationInfo) : base(a_applicationInfo)
    {
      // Resolved on first access, so building the service does not touch the adapter.
      m_lazyEasyCommunicationAdapter = new Lazy<IEasyCommunicationAdapter>(() =>
      {
        return (IEasyCommunicationAdapter)applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
      });
    }

    public void Dispose()
    {
      if (m_lazyEasyCommunicationAdapter.IsValueCreated)
      {
        m_lazyEasyCommunicationAdapter.Value?.Dispose();
      }
    }


    public bool IsOnlineModeActive
    {
      get { return applicationRemoteControl.isOnlineMode; }
    }

    /// <summary>
    /// Do not await the Task you get back! Use ContinueWith() instead! Await should only be used in IXRIRIO plugins!
    /// </summary>
    public Task<string> ReadParameterAsync(string a_parameterId)
    {
      return Task.Run(() =>
      {
        string paramValue = String.Empty, errorMessage = String.Empty;
        AutoResetEvent readAsyncAutoResetEvent = new AutoResetEvent(false);
        // Both handlers filter on the requested ID, so events for other reads in flight do not
        // release this wait.
        ErrorEventHandler errorHandler = (object sender, IErrorEventArg e) =>
        {
          if (e.item == a_parameterId)
          {
            errorMessage = e.error;
            readAsyncAutoResetEvent.Set();
          }
        };
        ReadResultEventHandler readResultHandler = (object sender, IReadItemEventArg e) =>
        {
          if (e.item == a_parameterId)
          {
            paramValue = e.Value;
            readAsyncAutoResetEvent.Set();
          }
        };
        // Subscribing before readAsync means an event raised during the call itself is still
        // caught.
        m_lazyEasyCommunicationAdapter.Value.errorResultEvent += errorHandler;
        m_lazyEasyCommunicationAdapter.Value.readAsyncResultEvent += readResultHandler;
        try
        {
          m_lazyEasyCommunicationAdapter.Value.readAsync(a_parameterId);
          // Waits with no timeout; the task finishes only when one of the two events fires for
          // this ID.
          readAsyncAutoResetEvent.WaitOne();
        }
        finally
        {
          m_lazyEasyCommunicationAdapter.Value.errorResultEvent -= errorHandler;
          m_lazyEasyCommunicationAdapter.Value.readAsyncResultEvent -= readResultHandler;
        }
        // A blank error counts as success, and the value read, possibly empty, is returned.
        if (!String.IsNullOrWhiteSpace(errorMessage))
        {
          throw new Exception(errorMessage);
        }
        return paramValue;
      });
    }
  }
}
