using System;
using System.Diagnostics;
using System.Threading;
using IXRIRIO.PureBaseTools;


namespace IXRIRIO.Common.Collections
{	
	///	<summary>
	///		This action queue is processed in its own thread.
	///	</summary>
	public class CAsyncInvokeActionQueue : CAsyncActionQueue<CAsyncInvokeActionQueueThread>, IInvokeObject
	{
		#region constructors
		/// <summary>
		///     Constructor
		/// </summary>
		[DebuggerStepThrough]
		public CAsyncInvokeActionQueue()
		: base()
		{
		}

		/// <summary>
		///     Constructor
		/// </summary>
		/// <param name="a_threadName"> Name for the queue thread, will be show in the thread monitor </param>
		[DebuggerStepThrough]
		public CAsyncInvokeActionQueue(string a_threadName)
		: base(a_threadName)
		{
		}

		/// <summary>
		///     Constructor
		/// </summary>
		/// <param name="a_apartmentState"> Aparment state for the queue thread </param>
		[DebuggerStepThrough]
		public CAsyncInvokeActionQueue(ApartmentState a_apartmentState)
		: base(a_apartmentState)
		{
		}

		/// <summary>
		///     Constructor
		/// </summary>
		/// <param name="a_threadName"> Name for the queue thread, will be show in the thread monitor </param>
		/// <param name="a_apartmentState"> Aparment state for the queue thread </param>
		[DebuggerStepThrough]
		public CAsyncInvokeActionQueue(string a_threadName, ApartmentState a_apartmentState)
		: base(a_threadName, a_apartmentState)
		{
		}
		#endregion

		#region implementation for base class
		/// <summary>
		///     Waits for the queue thread to terminate
		/// </summary>
		protected override void waitForTerminatedQueueThread()
		{
			// Passes true to the thread's waitForTerminate, which blocks until the queue thread
			// has ended.
			actionQueueThread.waitForTerminate(true);
		}
		#endregion

		#region implementation of interface IInvokeObject
		/// <summary>
		///   Calls a method on the m_invokeObject of the class and returns the result
		/// </summary>
		/// <remarks>
		///     <b>Attention:</b>
		///     The type of the return value of <paramref name="a_method"/> must be a reference type, because <c>Control.Invoke(Delegate method)</c>
		///     returns <c>object</c>, wich has to been able to be cast to the type of the return value of <paramref name="a_method"/> 
		///</remarks>
		/// <param name="a_method">
		///     Method delegate which holds the method to call for the controls thread. <i>This method must return type cannot be void</i>
		///</param>
		/// <returns>Return value of the called method.</returns>
		[DebuggerStepThrough]
		public object invoke(Delegate a_method)
		{
			// Blocks the caller until the queue thread has executed the delegate, unless already
			// called on that thread.
			return actionQueueThread.invoke(a_method);
		}

		///<summary>
		///  Calls a method on the m_invokeObject of the class and returns the result
		///</summary>
		///<remarks>
		///    <b>Attention:</b>
		///    The type of the return value of <paramref name="a_method"/> must be a reference type, because <c>Control.Invoke(Delegate method)</c>
		///    returns <c>object</c>, wich has to been able to be cast to the type of the return value of <paramref name="a_method"/> 
		///</remarks>
		///<param name="a_method">
		///     Method delegate which holds the method to call for the controls thread. <i>This method must return type cannot be void</i>
		///</param>
		///<param name="a_args">
		///     Arguments to call <paramref name="a_method"/> with
		///</param>
		///<returns>Return value of the called method.</returns>
		[DebuggerStepThrough]
		public object invoke(Delegate a_method, params object[] a_args)
		{
			// The arguments go to the queue thread unchanged; the result comes back as object.
			return actionQueueThread.invoke(a_method, a_args);
		}

		///<summary>
		/// Calls a method asynchronously from the within m_invokeObject
		///</summary>
		///<param name="a_method"> Method to call asynchrounously </param>
		[DebuggerStepThrough]
		public void beginInvoke(Delegate a_method)
		{
			// Enqueues without waiting; the delegate runs later on the queue thread in queue
			// order.
			actionQueueThread.beginInvoke(a_method);
		}

		///<summary>
		/// Calls a method asynchronously from the within m_invokeObject
		///</summary>
		///<param name="a_method"> Method to call asynchrounously </param>
		///<param name="a_args">
		///     Method arguments to call <paramref name="a_method"/> with.
		///</param>
		[DebuggerStepThrough]
		public void beginInvoke(Delegate a_method, params object[] a_args)
		{
			// The arguments array is held until the queued action runs.
			actionQueueThread.beginInvoke(a_method, a_args);
		}

		/// <summary>
		///     Returns <c> true </c> if an invoke is required
		/// </summary>
		/// <value>
		///     <c> False </c> if the current thread is the same as the holdingh thread of the m_invokeObject
		/// </value>
		public bool isInvokeRequired
		{
			get
			{
				// False only on the queue thread itself.
				return actionQueueThread.isInvokeRequired;
			}
		}     

		///<summary>
		/// Let the action queue thread pump invokes. This can be usefull for test enviroments when manual event handling is nescessary. 
		///</summary>
		[DebuggerStepThrough]
		public void pumpInvokes()
		{
			// Pumps messages on the calling thread through a stimulator owned by the queue thread
			// object.
			actionQueueThread.pumpInvokes();
		}
		
		/// <summary>
		/// <see cref="CAsyncInvokeActionQueueThread.releaseMessageLoopStimulation"> Method of class <c>CAsyncInvokeActionQueueThread</c> </see>
		/// </summary>
		[DebuggerStepThrough]
		public void releaseMessageLoopStimulation()
		{
			// Each release must match an earlier request; otherwise the counter drops below zero
			// and stimulation stays off.
			actionQueueThread.releaseMessageLoopStimulation();
		}

		/// <summary>
		/// <see cref="CAsyncInvokeActionQueueThread.requestMessageLoopStimulation"> Method of class <c>CAsyncInvokeActionQueueThread</c> </see>
		/// </summary>
		[DebuggerStepThrough]
		public void requestMessageLoopStimulation()
		{
			// Requests are counted, so nested requests need the same number of releases.
			actionQueueThread.requestMessageLoopStimulation();
		}
		#endregion
	}
}
