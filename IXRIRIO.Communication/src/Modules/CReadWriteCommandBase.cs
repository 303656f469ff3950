using System.Collections.Generic;
using System.IO;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.Communication.Modules
{
    /// <summary>
    /// A read or write command of a communication database that carries its own exchange: the
    /// data bytes sent or received and the error of the last exchange.
    /// </summary>
    public abstract class CReadWriteCommandBase<TReadCommand, TWriteCommand> : IReadWriteCommand<TReadCommand, TWriteCommand>
        where TReadCommand : CReadWriteCommandBase<TReadCommand, TWriteCommand>, new()
        where TWriteCommand : CReadWriteCommandBase<TReadCommand, TWriteCommand>, new()
    {
        public byte[] dataBytes { get; set; } = new byte[0];
        public RWParameterErrorEnum errorEnum { get; set; }
        public string errorText { get; set; }
        public bool isVirtualCommand { get; set; }

        public abstract int size { get; }
        public abstract void parse(CTurboDataTable a_CommandTable, int a_nRow, Dictionary<string, CParameter<TReadCommand, TWriteCommand>> a_parameterDict);
        public abstract void addTableColumns(CTurboDataTable a_commandTable);
        public abstract void setTableRowItems(CTurboDataTable a_commandTable, int a_nRow);
        public abstract void saveCommandBinary(BinaryWriter a_binaryWriter);
        public abstract void loadCommandBinary(BinaryReader a_binaryReader, Dictionary<string, CParameter<TReadCommand, TWriteCommand>> a_parameterDict);
    }
}
