using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IXRIRIO.LittleTools;
using IXRIRIO.LittleTools.Collections;
using Xunit;

namespace View4.Tests
{
    public class LittleToolsTests
    {
        private class CRecordingCommand : CBaseCommand
        {
            private readonly string m_strId;
            private readonly List<string> m_log;

            public CRecordingCommand(string a_strId, List<string> a_log)
            {
                m_strId = a_strId;
                m_log = a_log;
            }

            public int threadId { get; private set; }

            public override string id
            {
                get { return m_strId; }
            }

            protected override void execute()
            {
                threadId = Thread.CurrentThread.ManagedThreadId;
                lock (m_log)
                {
                    m_log.Add(m_strId);
                }
                if (m_strId == "fail")
                {
                    throw new InvalidOperationException("failed");
                }
            }
        }

        [Fact]
        public void asyncCommandsQueue_RunsQueuedCommandsInOrderOnItsThread()
        {
            List<string> log = new List<string>();
            using (CAsyncCommandsProcessingQueue queue = new CAsyncCommandsProcessingQueue())
            {
                CRecordingCommand first = new CRecordingCommand("1", log) { asyncDelay = 20 };
                CRecordingCommand failing = new CRecordingCommand("fail", log);
                CRecordingCommand cancelled = new CRecordingCommand("cancelled", log);
                cancelled.isCancelled = true;
                CRecordingCommand third = new CRecordingCommand("3", log);
                Assert.True(queue.queueCommand(first));
                Assert.True(queue.queueCommand(failing));
                Assert.True(queue.queueCommand(cancelled));
                Assert.True(queue.queueCommand(third));

                // a synchronous command runs on the caller's thread after the queued ones
                CRecordingCommand sync = new CRecordingCommand("sync", log) { isAsync = false };
                Assert.True(queue.queueCommand(sync));

                Assert.Equal(new[] { "1", "fail", "3", "sync" }, log);
                Assert.Equal(0, queue.queuedCommandsCount);
                Assert.True(failing.isFailed && failing.isExecuted);
                Assert.Equal("failed", failing.errorText);
                Assert.False(cancelled.isExecuted);
                Assert.Equal(first.threadId, third.threadId);
                Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, first.threadId);
                Assert.Equal(Thread.CurrentThread.ManagedThreadId, sync.threadId);
            }
        }

        [Fact]
        public void asyncCommandsQueue_RefusesCommandsWhenFullOrDisposed()
        {
            List<string> log = new List<string>();
            CAsyncCommandsProcessingQueue queue = new CAsyncCommandsProcessingQueue();
            queue.maxCommandsCount = 1;
            Assert.True(queue.queueCommand(new CRecordingCommand("slow", log) { asyncDelay = 300 }));
            Assert.False(queue.queueCommand(new CRecordingCommand("refused", log)));
            queue.waitForEmptyQueue();
            queue.Dispose();
            Assert.False(queue.queueCommand(new CRecordingCommand("late", log)));
            Assert.Equal(new[] { "slow" }, log);
        }
    }
}
