using IXRIRIO.GenericSCM2;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace IXRIRIO.SSPSCM2
{
	/// <summary>
	/// This thread reads all "cyclic" parameters in a loop
	/// </summary>
	internal class CSSPCyclicThread : CCommunicationThread
	{
		/// <summary>
		/// Set under the list lock, but it is read and cleared without the lock by the worker.
		/// </summary>
		private bool m_bCyclicListChanged;

        private List<CReadWriteParameter> m_cyclicList = new List<CReadWriteParameter>();

        /// <summary>
        /// Worker main loop.
        /// </summary>
        override protected int workerMain()
		{
			//While not terminated
			while (!m_bTerminate)
			{
                //Safe point before cyclic list is used)
                safePoint();
				//Break if terminated...
				if (m_bTerminate)
					break;

				// Stays null when the watch list is empty, which selects the idle branch below.
				CReadWriteParameter[] parameterList = null;

				//Lock access to cyclic list
				lock (m_cyclicList)
				{
					//Copy the list
					if (m_cyclicList.Count != 0)
						parameterList = m_cyclicList.ToArray();

					//Unlock the lists
				}

				// With an empty list the loop passes two safe points and then repeats, with no
				// sleep between cycles.
				if (parameterList == null)
				{
                    //safe point is necessary only for code safety - otherwise ok, because this thread has no lock
                    safePoint();
                    continue;
				}

				//Reset the change state
				m_bCyclicListChanged = false;

                //Run delay operations
                m_sspscm.doDelayOperationsAtSafePoint();

                // Any failure during a cycle is recorded on the parameters instead of ending the
                // thread.
                try
				{
					//Let plugin extension do some single run specific things
                    TParameterErrorInfo errorInfo = m_sspscm.preCommandAction();
					// A plugin error is copied to every watched parameter with one shared time
					// stamp, and no device read is made in that cycle.
					if (errorInfo.hasError)
					{
                        long stamp = CPerformanceCounter.getAbsoluteMS();
                        foreach (var parameter in parameterList)
						{
                            parameter.error = errorInfo;
							parameter.timeStamp = stamp;
						}
					}
					else
					{
                        // Reads a snapshot copy, so readParametersCyclic can replace the list
                        // during the read without changing this array.
                        m_sspscm.SspCore.readParametersFromDevice(parameterList, true, new ProgressDelegate(progress));
					}
				}
				catch (Exception exception)
				{
                    long stamp = CPerformanceCounter.getAbsoluteMS();
					foreach (var parameter in parameterList)
					{
                        // Each parameter gets its own error object holding the exception message.
                        parameter.error = new TParameterErrorInfo { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = exception.Message };
						parameter.timeStamp = stamp;
					}
				}

				//If the list has not changed, have a break for other things
				if (!m_bCyclicListChanged)
				{
                    // The pause is skipped when the list changed, so a new watch list is read at
                    // once.
                    Thread.Sleep(100);
				}
			} //while

			//Success (for thread termination mostly)
			return 0;
		}

		/// <summary>
		/// Progress feedback for SSP
		/// </summary>
		/// <param name="a_sender"></param>
		/// <param name="a_args"></param>
		private void progress(object a_sender, CProgressEventArgs a_args)
		{
            //Check if plugin has an abort in the pipeline for us
            TParameterErrorInfo errorInfo = m_sspscm.preCommandAction();
			// On a plugin error the current list, not the snapshot being read, is marked, and the
			// read is cancelled.
			if (errorInfo.hasError)
			{
                CReadWriteParameter[] parameterList;
                lock (m_cyclicList)
				{
					parameterList = m_cyclicList.ToArray();
				}

                long stamp = CPerformanceCounter.getAbsoluteMS();
                foreach (var parameter in parameterList)
				{
					parameter.error = errorInfo;
					parameter.timeStamp = stamp;
				}
				a_args.cancel = true;
			}

            // Each progress step may hand the port to the other worker here before the read
            // continues.
            safePoint();

			//If not open, the port was closed from the main thread, so abort now
            if (!m_sspscm.SspCore.isOpen)
				a_args.cancel = true;

			//If the list has changed stop the operation (restart with the next one
			if (m_bCyclicListChanged)
				a_args.cancel = true;

			//If we have been terminated, abort operation
			if (m_bTerminate)
				a_args.cancel = true;

            // Runs on every progress step, including cancelled ones.
            m_sspscm.checkBaudrateFallback();
		}

        /// <summary>
        /// set cyclic read parameters
        /// </summary>
        /// <param name="a_ParameterList">IParameters</param>
		public void readParametersCyclic(IList<CReadWriteParameter> a_ParameterList)
		{
            //Lock access to cyclic list
            lock (m_cyclicList)
			{
				//Copy all parameter to the cyclic list
				m_cyclicList.Clear();
				// Capacity is set to the exact count to avoid growth while adding; a null list
				// would throw here before anything is added.
				m_cyclicList.Capacity = a_ParameterList.Count;
				m_cyclicList.AddRange(a_ParameterList);

                //Mark the list as changed
                m_bCyclicListChanged = true;
            }
		}

        /// <summary>
        /// true, if thread has any work to do
        /// </summary>
        public override bool hasWork
        {
            get
            {
                //Lock access to cyclic list
                lock (m_cyclicList)
                {
                    // Read under the lock so the count matches a finished replacement of the list.
                    return m_cyclicList.Count > 0;
                }
            }
        } //hasWork

        internal CSSPCyclicThread(SspScm2Controller a_sspscm) : base(a_sspscm) { }
    }
}
