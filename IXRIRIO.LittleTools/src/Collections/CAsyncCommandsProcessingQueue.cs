using System;
using System.Diagnostics;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.LittleTools.Collections
{
    /// <summary>
    /// Class implements a general purpose, asynchronous command pipeline usable for
    /// timed execution of either synchronous or asynchronous functions in a separate thread.
    /// <para>
    /// Possible uses for the processing queue:
    /// One-way (void) functions which
    /// a) don't return anything calculated to the invoker and
    /// b) don't require a state response and
    /// c) don't need to be ordered guaranteed.
    /// </para>
    /// </summary>
    [DebuggerDisplay("ID: {id}, Guid: {guid}")]
    public class CAsyncCommandsProcessingQueue : IDisposable
    {
        #region Members

        private readonly CAsyncCommandsProcessingQueueThread
            m_queueThread;


#endregion Members

        #region Properties

        public Guid guid { get; private set; }

        public string id
        {
            get { return this.m_queueThread.parentQueueId; }
            set { this.m_queueThread.parentQueueId = value; }
        }

        public IInvokeObject invokeObject
        {
            get { return this.m_queueThread.invokeObject; }
            set { this.m_queueThread.invokeObject = value; }
        }

        public bool isQueuingEnabled { get; set; }

        /// <summary>
        /// Upper limit for the commands queue busy size.
        /// </summary>
        public int maxCommandsCount
        {
            get { return this.m_queueThread.maxCommandsCount; }
            set { this.m_queueThread.maxCommandsCount = value; }
        }

        /// <summary>
        /// Busy size of the queue.
        /// </summary>
        public int queuedCommandsCount
        {
            get { return this.m_queueThread.queuedCommandsCount; }
        }

#endregion Properties

        #region Constructor

        public CAsyncCommandsProcessingQueue() : this(Guid.NewGuid(), null)
        {
        }

        public CAsyncCommandsProcessingQueue(Guid a_guid) : this(a_guid, null)
        {
        }

        public CAsyncCommandsProcessingQueue(IAsyncProcessingQueueCommand a_defaultCommand) : this(Guid.NewGuid(), a_defaultCommand)
        {
        }

        /// <summary>
        /// CAsyncCommandsProcessingQueue constructor
        /// </summary>
        /// <param name="a_guid">Unique identifier of the queue</param>
        /// <param name="a_defaultCommand">Default command</param>
        public CAsyncCommandsProcessingQueue(Guid a_guid, IAsyncProcessingQueueCommand a_defaultCommand)
        {
            this.guid = a_guid;
            this.isQueuingEnabled = true;

            // The thread starts in the constructor, before id is set, so early traces use the
            // thread's default id.
            this.m_queueThread = new CAsyncCommandsProcessingQueueThread(a_guid, a_defaultCommand);

            this.m_queueThread.startThread();
            this.id = "CAsyncCommandsProcessingQueue";
        }

#endregion Constructor

        #region Destructor

        /// <summary>
        /// Stops the queue and its thread
        /// </summary>
        public void Dispose()
        {
            // Dispose can run more than once; effects of a second call depend on the queue thread.
            CTracer.traceMethodBegin("CAsyncCommandsProcessingQueue.Dispose");

            try
            {
                // STOP THE INCOMING FLOW OF COMMANDS
                this.isQueuingEnabled = false;

                // STOP THE QUEUE THREAD
                this.m_queueThread.stopThread();

                // WAIT FOR THREAD END
                this.m_queueThread.waitForTerminate(this.m_queueThread.invokeObject != null);
            }
            finally
            {
                CTracer.traceMethodEnd("CAsyncCommandsProcessingQueue.Dispose");
            }
        }
#endregion Destructor

        #region Methods

        /// <summary>
        /// This method adds a command to the asynchronous command queue.
        /// <para>
        /// Synchronous commands are processed immediately after the queue has been emptied.
        /// </para>
        /// </summary>
        /// <param name="a_command">IAsyncProcessingQueueCommand to execute at next processing queue run.</param>
        /// <returns>true on success</returns>
        public bool queueCommand(IAsyncProcessingQueueCommand a_command)
        {
            // After Dispose every command is refused, returning false without running it.
            if (!this.isQueuingEnabled)
            {
                return false;
            }

            // Synchronous commands run on the caller's thread only after all queued commands
            // finish, which keeps them behind earlier work.
            if (!a_command.isAsync)
            {
                this.m_queueThread.waitForEmptyQueue();

                a_command.process();
            }
            else
            {
                // else only asynchronous commands are passed to the processing queue
                // there is no reason not to also log the queueing process
                CTracer.traceInfo(this.id,
                                  new[] { "Queuing command \"" + a_command.id + "\"; Items in Queue: " + this.m_queueThread.queuedCommandsCount });
                // Returns the thread's result, which may be false when the queue is full against
                // maxCommandsCount.
                return this.m_queueThread.queueCommand(a_command);
            }

            // Synchronous commands report true even if they fail; their errors live on the command
            // itself.
            return true;
        }

        /// <summary>
        /// Wait for queue flush, so that all issued processing queue commands
        /// have had completed until returning from this call.
        /// </summary>
        public void waitForEmptyQueue()
        {
            this.m_queueThread.waitForEmptyQueue();
        }

#endregion Methods
    }
}
