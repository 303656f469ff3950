/*
 * Declares the byte-order choice and the contract that every read or write command type must meet.
 * The command types are generic over a read/write pair, so parameter dictionaries and structs can
 * be typed to that same pair. A command fills itself from a table row or a binary stream. It
 * writes itself back to a table or a stream, and it reports its size.
 */
using IXRIRIO.TurboDataSet;
using System.Collections.Generic;
using System.IO;

namespace IXRIRIO.CommunicationDatabase
{
    public enum TByteOrder
    {
        Intel,
        Motorola
    }

    /// <summary>
    /// Both type arguments must implement this same interface for the same pair and have a
    /// parameterless constructor, so the read type and the write type are always created together.
    /// </summary>
    public interface IReadWriteCommand<TReadCommand,TWriteCommand>
        where TReadCommand : IReadWriteCommand<TReadCommand, TWriteCommand>,new()
        where TWriteCommand : IReadWriteCommand<TReadCommand, TWriteCommand>,new()
    {
        void parse(CTurboDataTable a_CommandTable, int a_nRow, Dictionary<string, CParameter<TReadCommand, TWriteCommand>> a_parameterDict);
        int size { get; }
        void addTableColumns(CTurboDataTable a_commandTable);
        void setTableRowItems(CTurboDataTable a_commandTable,int a_nRow);
        void saveCommandBinary(BinaryWriter a_binaryWriter);
        void loadCommandBinary(BinaryReader a_binaryReader, Dictionary<string, CParameter<TReadCommand, TWriteCommand>> a_parameterDict);
    }

}
