using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIO.PureBaseTools;
using Xunit;

namespace View4.Tests
{
	public class PureBaseToolsTests
	{
		class CLoopWorker : CMyWorkerThread
		{
			public CLoopWorker(IInvokeObject a_invokeObject) : base(a_invokeObject) { }
			public int loops;
			public bool loopForever = true;
			protected override int workerMain()
			{
				while (loopForever && !m_bTerminate)
				{
					loops++;
					sleep(10);
				}
				return 0;
			}
		}

		class CBaseLoopWorker : CMyBaseWorkerThread
		{
			public int loops;
			protected override int workerMain()
			{
				while (!m_bTerminate)
				{
					loops++;
					Thread.Sleep(5);
				}
				return 0;
			}
		}

		static void waitUntil(Func<bool> a_condition)
		{
			Stopwatch sw = Stopwatch.StartNew();
			while (!a_condition() && sw.ElapsedMilliseconds < 5000)
				Thread.Sleep(1);
		}

		[Fact]
		public void awaitContinuationRunsOnTheThreadThatDispatches()
		{
			CDispatcher dispatcher = new CDispatcher();
			SynchronizationContext old = SynchronizationContext.Current;
			int nContinuationThread = -1;
			Task task;
			SynchronizationContext.SetSynchronizationContext(new CDispatcherSynchronisationContext(dispatcher));
			try
			{
				task = ((Func<Task>)(async () =>
				{
					await Task.Delay(10);
					nContinuationThread = Thread.CurrentThread.ManagedThreadId;
				}))();
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(old);
			}

			waitUntil(() => !dispatcher.isDispatcherEmpty);
			Assert.False(task.IsCompleted);
			dispatcher.dispatch();

			Assert.True(task.IsCompleted);
			Assert.Equal(Thread.CurrentThread.ManagedThreadId, nContinuationThread);
			Assert.True(dispatcher.isDispatcherEmpty);
		}

		[Fact]
		public void sendBlocksUntilDispatched()
		{
			CDispatcher dispatcher = new CDispatcher();
			int nState = 0;
			Task sender = Task.Run(() => dispatcher.send(s => nState = (int)s, 5));

			waitUntil(() => !dispatcher.isDispatcherEmpty);
			Assert.False(sender.Wait(50));
			dispatcher.dispatch();

			Assert.True(sender.Wait(5000));
			Assert.Equal(5, nState);
		}

		[Fact]
		public void itemsAfterAThrowingCallbackRunOnTheNextDispatch()
		{
			CDispatcher dispatcher = new CDispatcher();
			int nRan = 0;
			dispatcher.post(s => { throw new InvalidOperationException(); }, null);
			dispatcher.post(s => nRan++, null);

			Assert.Throws<InvalidOperationException>(() => dispatcher.dispatch());
			dispatcher.dispatch();

			Assert.Equal(1, nRan);
			Assert.True(dispatcher.isDispatcherEmpty);
		}

		[Fact]
		public void stopThreadEndsWorkerLoop()
		{
			CLoopWorker worker = new CLoopWorker(new CDirectExecuteInvokeWrapper());
			bool bSelfTerminated = false;
			worker.addOnThreadSelfTerminate((s, e) => bSelfTerminated = true);
			worker.startThread();
			waitUntil(() => worker.loops > 0);
			Assert.True(worker.isRunning);

			worker.stopThread();
			worker.waitForTerminate(true);

			Assert.False(worker.isRunning);
			Assert.False(bSelfTerminated);
		}

		[Fact]
		public void baseWorkerStopsAndStartsAgain()
		{
			CBaseLoopWorker worker = new CBaseLoopWorker();
			Assert.False(worker.isRunning);
			for (int nRun = 0; nRun < 2; nRun++)
			{
				worker.loops = 0;
				worker.startThread();
				waitUntil(() => worker.loops > 0);
				Assert.True(worker.isRunning);
				Assert.False(worker.isTerminating);

				worker.stopThread();
				worker.waitForTerminate();

				Assert.False(worker.isRunning);
			}
		}

		[Fact]
		public void workerEndingByItselfRaisesSelfTerminateThroughInvokeObject()
		{
			CLoopWorker worker = new CLoopWorker(new CDirectExecuteInvokeWrapper()) { loopForever = false };
			ManualResetEvent selfTerminated = new ManualResetEvent(false);
			object sender = null;
			worker.addOnThreadSelfTerminate((s, e) => { sender = s; selfTerminated.Set(); });
			worker.startThread();

			Assert.True(selfTerminated.WaitOne(5000));
			Assert.Same(worker, sender);
			Assert.False(worker.isRunning);
		}

		[Fact]
		public void consoleLoggingKeepsLastCompletedLines()
		{
			CConsoleLoggingOutput log = CConsoleLoggingOutput.singelton;
			log.dequeueLogEntries();
			log.queueSize = 2;
			try
			{
				log.write("a");
				log.writeLine("b", ConsoleColor.Red);
				log.writeLine("c");
				log.write("d");
				log.writeLine("e");
				log.write("unfinished");

				TLogEntry[] entries = log.dequeueLogEntries();
				Assert.Equal(new[] { "c", "de" }, entries.Select(e => e.logText).ToArray());
				Assert.Equal("e", log.lastConsoleWrite);
				Assert.Empty(log.dequeueLogEntries());
			}
			finally
			{
				log.writeLine();
				log.dequeueLogEntries();
				log.queueSize = 0;
			}
		}

		[Fact]
		public void mmSleepWaitsAtLeastTheGivenTime()
		{
			using (CMMSleep sleep = new CMMSleep())
			{
				Stopwatch sw = Stopwatch.StartNew();
				sleep.sleep(12);
				Assert.True(sw.Elapsed.TotalMilliseconds >= 12);
				Assert.True(sw.ElapsedMilliseconds < 1000);
			}
		}
	}
}
