namespace IXRIRIO.LittleTools
{
    /// <summary>
    /// A command or event that a CAsyncCommandsProcessingQueue processes.
    /// </summary>
    public interface IAsyncProcessingQueueCommand
    {
        string id { get; }

        /// <summary>
        /// Delay in ms before the queue processes the command.
        /// </summary>
        int asyncDelay { get; set; }

        /// <summary>
        /// False: the command is processed at once on the queuing thread, after the queue has
        /// run empty.
        /// </summary>
        bool isAsync { get; set; }

        /// <summary>
        /// A cancelled command is skipped by the queue.
        /// </summary>
        bool isCancelled { get; set; }

        void process();
    }
}
