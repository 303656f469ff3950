namespace IXRIRIO.LittleTools
{
    /// <summary>
    /// Handler of an event that is raised on a processing queue.
    /// </summary>
    public delegate void AsyncEventHandler<SenderType, EventArgsType>(SenderType a_sender, EventArgsType a_eventArgs);
}
