/*
 * Worker loop that drives CDeviceCommunication.sendReceive at a fixed period while start has set
 * it working, and records the intervals between cycles for the average and standard deviation
 * queries. A failure clears the device info and pauses one second before the next attempt. The
 * cycle counter resets on failure and while idle, which restarts both timing and statistics.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.EmulatorIOCommunication
{
	internal class CDeviceCommunicationThread : CMyWorkerThread
	{
		internal CDeviceCommunicationThread(CDeviceCommunication a_deviceCommunication, IInvokeObject a_invokeObject) : base(a_invokeObject)
		{
			m_deviceCommunication = a_deviceCommunication;
		}

		protected override int workerMain()
		{
			using (CMMSleep sleepObj = new CMMSleep())
			{
				long cycle = 0;
				long nStartCycle = CPerformanceCounter.getAbsoluteMS();
				long lastCycleTime = CPerformanceCounter.getAbsoluteMS();
				while (!m_bTerminate)
				{
					try
					{
						if (m_bWorking)
						{
							m_deviceCommunication.sendReceive((int)CPerformanceCounter.getAbsoluteMS());
						}
						else
						{
							cycle = 0; //reset cylce
						}
					}
					catch (Exception)
					{
						m_deviceCommunication.clearDeviceInfo();
						cycle = 0;
						System.Threading.Thread.Sleep(1000); //wait a little bit before reconnecting
					}
					if (cycle == 0)
					{
						nStartCycle = CPerformanceCounter.getAbsoluteMS();
						m_cycleTimes.Clear();
					}
					cycle++;
					long time = CPerformanceCounter.getAbsoluteMS();

					//sleep a little bit
					long sleepTime = cycle * m_deviceCommunication.cycleTime - (time - nStartCycle);
					if (sleepTime < 0)
						sleepTime = 1;
					sleepObj.sleepUs(sleepTime * 1000);

					// Intervals are recorded from the second cycle on; past cycle 1000 each new
					// one evicts the oldest, keeping 999.
					lock (m_cycleTimes)
					{
						if (cycle > 1)
							m_cycleTimes.AddLast((int)(time - lastCycleTime));
						if (cycle > 1000)
							m_cycleTimes.RemoveFirst();
					}
					lastCycleTime = time;
				}
				return 153;
			}
		}

		internal void start()
		{
			m_bWorking = true;
		}

		internal void stop()
		{
			m_bWorking = false;
		}

		internal double calculateAverageCycleTime()
		{
			double sum = 0;
			lock (m_cycleTimes)
			{
				foreach (int value in m_cycleTimes)
				{
					sum += value;
				}
				return sum / m_cycleTimes.Count;
			}
		}

		internal double calculateStandardDeviation()
		{
			double avgCycleTime = calculateAverageCycleTime();
			double sum = 0;
			lock (m_cycleTimes)
			{
				foreach (int value in m_cycleTimes)
				{
					double fValue = value;
					fValue = (avgCycleTime - fValue) * (avgCycleTime - fValue);
					sum += fValue;
				}
				return Math.Sqrt(sum / m_cycleTimes.Count);
			}
		}

		private CDeviceCommunication m_deviceCommunication;
		private bool m_bWorking;
		private LinkedList<int> m_cycleTimes = new LinkedList<int>();
	}
}
