namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// The struct of a command that transfers a single parameter (the Details column names a
    /// parameter instead of a STRUCT_/CMD_ table). It carries the parameter's ID as its name, so
    /// that saving and loading find the parameter again; it is not saved as a struct table.
    /// </summary>
    public class CItemStruct<TReadCommand, TWriteCommand> : CStruct<TReadCommand, TWriteCommand>
        where TReadCommand : IReadWriteCommand<TReadCommand, TWriteCommand>, new()
        where TWriteCommand : IReadWriteCommand<TReadCommand, TWriteCommand>, new()
    {
        public CItemStruct(CParameter<TReadCommand, TWriteCommand> a_parameter)
        {
            m_strName = a_parameter.id;
            addParameter(a_parameter);
        }

        public override bool isRealStruct
        {
            get { return false; }
        }
    }
}
