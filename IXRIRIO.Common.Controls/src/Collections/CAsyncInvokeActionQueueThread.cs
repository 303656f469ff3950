using System;
using System.Diagnostics;
using System.Threading;
using IXRIRIO.Common.Controls;
using IXRIRIO.PureBaseTools;


namespace IXRIRIO.Common.Collections
{
	/// <summary>
	///     Use this if you want to implement a thread wich is able to handle Invokes like a window thread
	///</summary>
	public sealed class CAsyncInvokeActionQueueThread : CAsyncActionQueueThread, IInvokeObject
	{
		#region construction / destruction
		///	<summary>
		///		Default constructor for this class.
		///	</summary>
		public CAsyncInvokeActionQueueThread()
		{
			// The thread acts as its own invoke object.
			m_IInvokeObject = this;
		}
		#endregion


		#region override from base class
		/// <summary>
		/// Overridden workermethod.
		/// </summary>
		/// <returns>Always zero</returns>
		protected override int workerMain()
		{
			// Set on the worker thread itself; until then the id is -1 and every caller counts as
			// a foreign thread.
			m_ownThreadID = Thread.CurrentThread.ManagedThreadId;
			// Created on the worker thread so that its events are pumped for this thread.
			CMessageLoopStimulator localMessageLoopStimulator = new CMessageLoopStimulator();

			while(!isTerminating)
			{
				// Drains all pending actions before pumping or sleeping.
				while(actionQueueCount > 0)
				{
					dequeueAction().execute();
				}
				
				bool   bLocalIsMessageLoopStimulationRequested;
				lock(m_messageLoopStimulatorLock)
				{
					// The counter is copied under its lock, so the decision is made without
					// holding the lock.
					bLocalIsMessageLoopStimulationRequested = (m_messageLoopStimulationRequestsCount > 0);
				}
				
				if(bLocalIsMessageLoopStimulationRequested)
				{
					// While stimulation is requested the thread pumps instead of blocking, so it
					// loops without waiting.
					localMessageLoopStimulator.doEvents();
				}
				else
				{
					// Sleeps until a new action or a stimulation request sets the event.
					autoResetEvent.waitNonPumping(Timeout.Infinite);
				}
			}
		
			// The worker result is always 0.
			return 0;
		}
		#endregion

		#region implementation of interface IInvokeObject
		/// <summary>
		/// <see cref ="IInvokeObject.invoke(Delegate)">IInvokeObject.Invoke(Delegate)</see> for documentation.
		/// </summary>
		[DebuggerStepThrough]
		public object invoke(Delegate a_method)
		{
			return invoke(a_method, (object[])null);
		}
		
		/// <summary>
		/// <see cref ="IInvokeObject.invoke(Delegate,object[])">IInvokeObject.invoke(Delegate,object[])</see> for documentation.
		/// </summary>
		public object invoke(Delegate a_method, params object[] a_args)
		{
			// On the queue thread the delegate runs directly, because waiting on its own queue
			// would deadlock.
			if(!isInvokeRequired)
			{
				return a_method.DynamicInvoke(a_args);
			}

			// Serializes synchronous invokes from different callers, so only one waits on the
			// queue at a time.
			lock(m_invokeLock)
			{
				var	actionResult = enqueueAction(a_method, a_args);
				// A non-pumping wait, so messages on the calling thread are not processed while it
				// blocks.
				actionResult.AsyncWaitHandle.waitNonPumping(Timeout.Infinite);
				
				// The delegate's result is read from AsyncState once the action has completed.
				return actionResult.AsyncState; 
			}					
		}

		/// <summary>
		/// <see cref ="IInvokeObject.beginInvoke(Delegate)">IInvokeObject.beginInvoke(Delegate)</see> for documentation.
		/// </summary>
		[DebuggerStepThrough]
		public void beginInvoke(Delegate a_method)
		{
			enqueueAction(a_method);
		}
		/// <summary>
		/// <see cref ="IInvokeObject.beginInvoke(Delegate,object[])">IInvokeObject.beginInvoke(Delegate,object[])</see> for documentation.
		/// </summary>
		[DebuggerStepThrough]
		public void beginInvoke(Delegate a_method, params object[] a_args)
		{
			enqueueAction(a_method, a_args);
		}

		/// <summary>
		/// <see cref ="IInvokeObject.isInvokeRequired">IInvokeObject.isInvokeRequired</see> for documentation.
		/// </summary>
		public bool isInvokeRequired
		{
			get
			{
				// Compares against the id stored when the worker started.
				return (Thread.CurrentThread.ManagedThreadId != m_ownThreadID);
			}
		}

		/// <summary>
		///     <see cref="IInvokeObject.pumpInvokes()">IInvokeObject.pumpInvokes()</see> for documentation.
		///     Let the action queue thread pump invokes. 
		///     This can be usefull for test enviroments when manual event handling is nescessary. 
		///</summary>
		public void pumpInvokes()
		{
			m_pumpInvokesMessageLoopStimulator.doEvents();
		}

		/// <summary>        
		///     Releases a stimulation request, <c>CAsyncInvokeActionQueueThread</c> stops calling <c>Application.DoEvents()</c> if there
		///     are no more valid stimulation requests
		/// </summary>
		internal void releaseMessageLoopStimulation()
		{
			lock(m_messageLoopStimulatorLock)
			{
				// No lower bound is enforced here.
				m_messageLoopStimulationRequestsCount--;
			}
		}

		/// <summary>
		///     Notifies <c>CAsyncInvokeActionQueueThread</c>  of a stimulation request, <c>CAsyncInvokeActionQueueThread</c>
		///     will start calling <c>Application.DoEvents()</c> once if there is no stimulation request so far
		/// </summary>
		internal void requestMessageLoopStimulation()
		{
			lock(m_messageLoopStimulatorLock)
			{
				// start to stimulate the queue thread only if its not already started
				if(1 == ++m_messageLoopStimulationRequestsCount)
				{
					// Wakes the worker only on the first request; the worker then polls the
					// counter while it keeps pumping.
					autoResetEvent.Set();
				}
			}
		}
		#endregion


		#region private member variables
		private int                        m_messageLoopStimulationRequestsCount;
		private object                     m_invokeLock = new object();
		private object                     m_messageLoopStimulatorLock = new object();
		private int                        m_ownThreadID = -1;
		private CMessageLoopStimulator     m_pumpInvokesMessageLoopStimulator = new CMessageLoopStimulator();
		#endregion
	}
}
