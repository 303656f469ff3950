using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.LittleTools.Collections
{
    /// <summary>
    /// The thread of a CAsyncCommandsProcessingQueue: processes the queued commands one after
    /// another in the order of queuing, each after its asyncDelay, on the invoke object's thread
    /// when one is set. Whenever the queue has run empty, the default command (if any) is
    /// processed once.
    /// </summary>
    public class CAsyncCommandsProcessingQueueThread : CMyWorkerThread
    {
        #region Members

        private readonly Queue<IAsyncProcessingQueueCommand> m_commands = new Queue<IAsyncProcessingQueueCommand>();
        private readonly AutoResetEvent m_commandQueuedEvent = new AutoResetEvent(false);
        private readonly ManualResetEvent m_emptyQueueEvent = new ManualResetEvent(true);
        private readonly IAsyncProcessingQueueCommand m_defaultCommand;
        private volatile int m_nQueueThreadId = -1;

        #endregion Members

        #region Constructor

        public CAsyncCommandsProcessingQueueThread(Guid a_guid, IAsyncProcessingQueueCommand a_defaultCommand)
        {
            this.guid = a_guid;
            this.m_defaultCommand = a_defaultCommand;
            this.parentQueueId = "CAsyncCommandsProcessingQueueThread";
            this.maxCommandsCount = int.MaxValue;
        }

        #endregion Constructor

        #region Properties

        public Guid guid { get; private set; }

        /// <summary>
        /// Id of the queue, used as trace category.
        /// </summary>
        public string parentQueueId { get; set; }

        /// <summary>
        /// When set, the commands are processed through it (on its thread).
        /// </summary>
        public IInvokeObject invokeObject
        {
            get { return this.m_IInvokeObject; }
            set { this.m_IInvokeObject = value; }
        }

        /// <summary>
        /// queueCommand refuses a command while this many are queued.
        /// </summary>
        public int maxCommandsCount { get; set; }

        /// <summary>
        /// The commands queued and not yet processed (the one being processed included).
        /// </summary>
        public int queuedCommandsCount
        {
            get
            {
                lock (this.m_commands)
                {
                    return this.m_commands.Count;
                }
            }
        }

        #endregion Properties

        #region Methods

        public override string getThreadName()
        {
            return "CAsyncCommandsProcessingQueueThread " + this.guid;
        }

        /// <summary>
        /// Queues the command; false when the queue holds maxCommandsCount commands already.
        /// </summary>
        public bool queueCommand(IAsyncProcessingQueueCommand a_command)
        {
            lock (this.m_commands)
            {
                if (this.m_commands.Count >= this.maxCommandsCount)
                {
                    CTracer.traceError(this.parentQueueId, "Command \"" + a_command.id + "\" refused, the queue is full (" + this.maxCommandsCount + ")");
                    return false;
                }
                this.m_commands.Enqueue(a_command);
                this.m_emptyQueueEvent.Reset();
            }
            this.m_commandQueuedEvent.Set();
            return true;
        }

        /// <summary>
        /// Returns when every queued command has been processed (at once on the queue thread
        /// itself, which cannot wait for itself).
        /// </summary>
        public void waitForEmptyQueue()
        {
            if (Thread.CurrentThread.ManagedThreadId == this.m_nQueueThreadId)
            {
                return;
            }
            this.m_emptyQueueEvent.WaitOne();
        }

        /// <summary>
        /// The commands not yet processed are dropped.
        /// </summary>
        public override void stopThread()
        {
            base.stopThread();
            this.m_commandQueuedEvent.Set();
        }

        protected override int workerMain()
        {
            this.m_nQueueThreadId = Thread.CurrentThread.ManagedThreadId;
            bool bHasProcessed = false;
            while (!this.isTerminating)
            {
                IAsyncProcessingQueueCommand command = null;
                lock (this.m_commands)
                {
                    if (this.m_commands.Count > 0)
                    {
                        command = this.m_commands.Peek();
                    }
                }
                if (command == null)
                {
                    if (bHasProcessed && this.m_defaultCommand != null)
                    {
                        this.processCommand(this.m_defaultCommand);
                    }
                    bHasProcessed = false;
                    lock (this.m_commands)
                    {
                        if (this.m_commands.Count == 0)
                        {
                            this.m_emptyQueueEvent.Set();
                        }
                    }
                    this.m_commandQueuedEvent.WaitOne();
                    continue;
                }
                if (command.asyncDelay > 0)
                {
                    this.sleep(command.asyncDelay);
                }
                if (!this.isTerminating)
                {
                    this.processCommand(command);
                    bHasProcessed = true;
                }
                lock (this.m_commands)
                {
                    this.m_commands.Dequeue();
                }
            }
            lock (this.m_commands)
            {
                this.m_commands.Clear();
                this.m_emptyQueueEvent.Set();
            }
            return 0;
        }

        /// <summary>
        /// A cancelled command is skipped; an exception of a command is traced and does not end
        /// the queue.
        /// </summary>
        private void processCommand(IAsyncProcessingQueueCommand a_command)
        {
            if (a_command.isCancelled)
            {
                CTracer.traceInfo(this.parentQueueId, "Command \"" + a_command.id + "\" skipped, it is cancelled");
                return;
            }
            try
            {
                IInvokeObject invokeObject = this.invokeObject;
                if (invokeObject != null)
                {
                    invokeObject.invoke(new Action(a_command.process));
                }
                else
                {
                    a_command.process();
                }
            }
            catch (Exception exception)
            {
                CTracer.traceException(this.parentQueueId, exception, a_command.id);
            }
        }

        #endregion Methods
    }
}
