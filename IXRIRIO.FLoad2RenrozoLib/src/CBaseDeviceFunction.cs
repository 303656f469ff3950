/*
 * Provides the shared run cycle for device functions. run resets the status, calls the derived
 * runInternal, turns any exception into DF_INTERNAL_ERROR, sets progress to 100 and queues the
 * finished event on the thread pool. Derived functions talk to the device through readParams and
 * writeParams. Both start an asynchronous group on the shared communication object, keyed by the
 * function name, and poll it until it completes, fails or is cancelled. runFunctionAndWait runs
 * another function inline on the same communication object and copies its error into this status.
 * Readers get snapshots through getStatusCopy instead of the live status object.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2RenrozoLib.DeviceFunctions
{
	/// <summary>
	/// Derived classes supply name, the three action descriptions and runInternal.
	/// setClientDeviceCommunication must be called before run, because readParams and writeParams
	/// use the communication object without a null check.
	/// </summary>
	public abstract class CBaseDeviceFunction
	{
		#region Fields / Properties

		protected const int THREAD_SLEEP_TIME_IN_MS = 10;
		/// <summary>
		/// Holds the last group state written by the polling loops; readParams and writeParams both
		/// use it.
		/// </summary>
		private RWParameterErrorEnum m_currentParamErrorEnum;
		private byte m_nCurrentParamActionProgress;
		private int m_finishedProgressStepsCount;
		private CDeviceFunctionStatusInfo m_statusInfo;

		public event DeviceFunctionFinishedEventHandler functionFinishedEvent;

		/// <summary>
		/// The setter raises finishedProgressStepsCountChanged on every assignment, so each ++ in a
		/// derived class notifies listeners once.
		/// </summary>
		public int finishedProgressStepsCount
		{
			get
			{
				return m_finishedProgressStepsCount;
			}
			protected set
			{
				m_finishedProgressStepsCount = value;
				if(finishedProgressStepsCountChanged != null)
				{
					finishedProgressStepsCountChanged(this, EventArgs.Empty);
				}
			}
		}

		internal abstract string currentActionDescription
		{
			get;
			set;
		}

		internal abstract string executedActionDescription
		{
			get;
		}

		internal abstract string executingActionDescription
		{
			get;
		}

		internal event EventHandler finishedProgressStepsCountChanged;

		/// <summary>
		/// Set by cancel and by the worker thread's stopThread, and polled by the read/write loops
		/// and by derived runInternal code. run never resets it, so a cancelled instance stays
		/// cancelled on any later run.
		/// </summary>
		public virtual bool isCancelled
		{
			get;
			set;
		}

		public abstract string name
		{
			get;
		}

		protected IClientDeviceCommunication clientDeviceCommunication
		{
			get;
			private set;
		}

		public CDeviceFunctionStatusInfo statusInfo
		{
			get
			{
				return m_statusInfo;
			}
		}

		public int totalProgressStepsCount
		{
			get;
			protected set;
		}

		#endregion

		/// <summary>
		/// name is read through the derived override before the derived constructor body runs, so
		/// overrides must not depend on derived fields.
		/// </summary>
		public CBaseDeviceFunction()
		{
			m_statusInfo = new CDeviceFunctionStatusInfo(
				name,
				0,
				EDeviceFunctionErrorEnum.DF_NONE,
				string.Empty);
		}

		internal void cancel()
		{
			isCancelled = true;

			CTracer.traceInfo(
				"CBaseDeviceFunction.cancel",
				"Device function marked as cancelled.");
		}

		public CDeviceFunctionStatusInfo getStatusCopy()
		{
			// The name and error text below are changed on the cloned object, not on m_statusInfo.
			CDeviceFunctionStatusInfo statusCopy = (CDeviceFunctionStatusInfo) m_statusInfo.Clone();

			// Below 100 the executing text is used, and at 100 or above the executed text; an
			// empty description keeps the name the status already holds.
			if(statusCopy.progress < 100)
			{
				if(!string.IsNullOrEmpty(executingActionDescription))
				{
					statusCopy.name = executingActionDescription;
				}
			}
			else
			{
				if(!string.IsNullOrEmpty(executedActionDescription))
				{
					statusCopy.name = executedActionDescription;
				}
			}

			// An empty error text is filled from the enum. For example, errorEnum DF_NONE with an
			// empty errorText yields errorText "DF_NONE".
			if(string.IsNullOrEmpty(statusCopy.errorText))
			{
				// Getting string out of enum won't work
				if(statusCopy.errorEnum == EDeviceFunctionErrorEnum.DF_TIMEOUT)
				{
					statusCopy.errorText = CRenrozoLibLanguageManager.getString(
						"Timeout");
				}
				else
				{
					statusCopy.errorText = statusCopy.errorEnum.ToString();
				}
			}

			return statusCopy;
		}

		protected void readParams(IList<CReadWriteParameter> a_paramsList)
		{
			// The group is keyed by name, so polling and clearGroup must use the same key.
			clientDeviceCommunication.readGroupAsync(name, a_paramsList);

			// Polls every THREAD_SLEEP_TIME_IN_MS until progress reaches 100, the group reports an
			// error or the function is cancelled; callers check each parameter's own error
			// afterwards.
			do
			{
				clientDeviceCommunication.getAsyncGroupState(
					name,
					out m_currentParamErrorEnum,
					out m_nCurrentParamActionProgress);

				if(m_nCurrentParamActionProgress < 100)
				{
					Thread.Sleep(THREAD_SLEEP_TIME_IN_MS);
				}
			} while(m_nCurrentParamActionProgress < 100
				&& m_currentParamErrorEnum == RWParameterErrorEnum.NO_ERROR
				&& !isCancelled);

			// Reached on every exit from the loop, including error and cancellation.
			clientDeviceCommunication.clearGroup(name);
		}

		internal void run()
		{
			// Resets the status before each run but leaves isCancelled and
			// finishedProgressStepsCount unchanged.
			m_statusInfo.progress = 0;
			m_statusInfo.errorEnum = EDeviceFunctionErrorEnum.DF_NONE;
			m_statusInfo.errorText = string.Empty;
			m_statusInfo.name = executingActionDescription;

			try
			{
				runInternal();
			}
			catch(Exception ex)
			{
				m_statusInfo.errorEnum = EDeviceFunctionErrorEnum.DF_INTERNAL_ERROR;
				m_statusInfo.errorText = ex.Message;
				CTracer.traceException("CBaseDeviceFunction.run", ex);
			}
			finally
			{
				CTracer.traceInfo(
					"CBaseDeviceFunction.run",
					"Function \"" + name + "\" finished" +
					(m_statusInfo.errorEnum != EDeviceFunctionErrorEnum.DF_NONE
						? " - ErrorEnum: \"" + m_statusInfo.errorEnum.ToString() + "\", ErrorMessage: \"" + m_statusInfo.errorText + "\""
						: string.Empty));
			}

			// Progress becomes 100 whether or not the run failed, so getStatusCopy switches to the
			// executed text in both cases.
			m_statusInfo.name = executedActionDescription;
			m_statusInfo.progress = 100;

			DeviceFunctionFinishedEventHandler finishedHandler = functionFinishedEvent;
			if(finishedHandler != null)
			{
				// The handler runs on a pool thread, so run returns without waiting for it; the
				// status copy is taken when that thread runs, not when the work item is queued.
				ThreadPool.QueueUserWorkItem((a_obj) =>
					{
						finishedHandler(
							this,
							new CDeviceFunctionFinishedEventArgs(
								getStatusCopy()));
					});
			}
		}

		//call this to run another function from within this functions runInternal
		protected bool runFunctionAndWait(CBaseDeviceFunction a_function)
		{
			// Runs a_function synchronously on the calling thread and returns true only when it
			// ended with DF_NONE.
			CTracer.traceMethodBegin("CBaseDeviceFunction.runFunctionAndWait", $"Function Name: {a_function.name}");

			try
			{
				// function shares the current com lib
				a_function.setClientDeviceCommunication(clientDeviceCommunication);
				statusInfo.name = a_function.executingActionDescription;
				a_function.run();
				statusInfo.name = a_function.executedActionDescription;

				// forward status
				statusInfo.errorEnum = a_function.statusInfo.errorEnum;
				statusInfo.errorText = a_function.statusInfo.errorText;
				return a_function.statusInfo.errorEnum == EDeviceFunctionErrorEnum.DF_NONE;
			}
			finally
			{
				CTracer.traceMethodEnd("CBaseDeviceFunction.runFunctionAndWait");
			}
		}

		protected abstract void runInternal();

		internal void setClientDeviceCommunication(IClientDeviceCommunication a_clientDeviceCommunication)
		{
			clientDeviceCommunication = a_clientDeviceCommunication;
		}

		/// <summary>
		/// Polls and clears the group exactly as readParams does, but starts a write group.
		/// </summary>
		protected void writeParams(IList<CReadWriteParameter> a_paramsList)
		{
			clientDeviceCommunication.writeGroupAsync(
				name,
				a_paramsList);

			do
			{
				clientDeviceCommunication.getAsyncGroupState(
					name,
					out m_currentParamErrorEnum,
					out m_nCurrentParamActionProgress);


				if(m_nCurrentParamActionProgress < 100)
				{
					Thread.Sleep(THREAD_SLEEP_TIME_IN_MS);
				}
			} while(m_nCurrentParamActionProgress < 100
				&& m_currentParamErrorEnum == RWParameterErrorEnum.NO_ERROR
				&& !isCancelled);

			clientDeviceCommunication.clearGroup(name);
		}
	}

	public abstract class CBaseResultDeviceFunction<TResult> : CBaseDeviceFunction
	{
		public TResult result
		{
			get;
			set;
		}

		public CBaseResultDeviceFunction()
			: base()
		{
		}
	}
}
