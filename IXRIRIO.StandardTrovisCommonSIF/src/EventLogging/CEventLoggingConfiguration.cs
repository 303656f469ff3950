using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.StandardTrovisCommonSIF.EventLogging
{
    /// <summary>
    /// One column of the event log: its name, the first parameter index of its values in the
    /// device, the size of a value and how the value is shown.
    /// </summary>
    public class CEventLoggingField
    {
        public enum DataType { BYTE, WORD, INT16, DWORD, INT32 }
        public enum DataTypeClass { DeltaTime, Processed, ProcessedWithUnit }

        public string name { get; set; }
        public int startReadID { get; set; }
        public DataType type { get; set; }
        public DataTypeClass dataTypeClass { get; set; }
    }

    /// <summary>
    /// The event log of a device as the SIF's create parameters describe it: name, object ID and
    /// ring size, the communication IDs of the counters, the device time and the read limit,
    /// then the fields (name, start read ID, data type, data type class each).
    /// </summary>
    public class CEventLoggingConfiguration
    {
        public CEventLoggingConfiguration(IList<ITreeItem> a_params)
        {
            int nPos = 0;
            sifName = a_params[nPos++].Value;
            objectID = a_params[nPos++].intValue;
            parameterCount = a_params[nPos++].intValue;
            totalCounterObjectID = a_params[nPos++].Value;
            comparerCounterObjectID = a_params[nPos++].Value;
            deviceTimeObjectID = a_params[nPos++].Value;
            maxReadObjectID = a_params[nPos++].Value;
            int nFieldCount = a_params[nPos++].intValue;
            for (int i = 0; i < nFieldCount; i++)
            {
                eventLoggingFields.Add(new CEventLoggingField()
                {
                    name = a_params[nPos].Value,
                    startReadID = a_params[nPos + 1].intValue,
                    type = (CEventLoggingField.DataType)System.Enum.Parse(typeof(CEventLoggingField.DataType), a_params[nPos + 2].Value, true),
                    dataTypeClass = (CEventLoggingField.DataTypeClass)System.Enum.Parse(typeof(CEventLoggingField.DataTypeClass), a_params[nPos + 3].Value, true)
                });
                nPos += 4;
            }
        }

        public string sifName { get; private set; }
        /// <summary>The object whose parameters hold the log (upper 16 bits of their keys).</summary>
        public int objectID { get; private set; }
        /// <summary>The number of entries of the device's ring.</summary>
        public int parameterCount { get; private set; }
        public string totalCounterObjectID { get; private set; }
        public string comparerCounterObjectID { get; private set; }
        public string deviceTimeObjectID { get; private set; }
        public string maxReadObjectID { get; private set; }
        public List<CEventLoggingField> eventLoggingFields { get; } = new List<CEventLoggingField>();

        /// <summary>The index of the field with this name, or -1.</summary>
        public int getFieldIndex(string a_strName)
        {
            return eventLoggingFields.FindIndex(f => f.name == a_strName);
        }
    }

    /// <summary>
    /// One read request of the event log: the values of a field for the ring slots firstIndex to
    /// lastIndex.
    /// </summary>
    public struct TEventLoggingCommunicationItem
    {
        public TEventLoggingCommunicationItem(CEventLoggingField a_field, string a_strReadString, int a_nFirstIndex, int a_nLastIndex)
        {
            field = a_field;
            readString = a_strReadString;
            firstIndex = a_nFirstIndex;
            lastIndex = a_nLastIndex;
        }

        public CEventLoggingField field { get; private set; }
        public string readString { get; private set; }
        public int firstIndex { get; private set; }
        public int lastIndex { get; private set; }
        /// <summary>The start read ID of the field; fields with the same ID share their values.</summary>
        public int id => this.field.startReadID;
    }

    public enum EventLoggingStatusBarArbitraryMessages
    {
        None,
        ReadingSuccess,
        ReadingAbort,
        ReadingError,
        NoMessages,
        DataError,
        ExportData,
        WriteToFile
    }

    /// <summary>The SIF side of the event log, as its view uses it.</summary>
    public interface IEventLoggingSIF
    {
        IEventLoggingGUI gui { get; set; }
        CEventLoggingControlViewModel viewModel { get; }
        CEventLoggingConfiguration eventLoggingConfiguration { get; }
        IList<IBaseParameter[]> createEventLoggingItemsList();
        string translateEventLoggingItem(IBaseParameter a_parameter, string a_strEventLoggingFieldName);
    }

    /// <summary>The view of the event log, called back by its SIF.</summary>
    public interface IEventLoggingGUI
    {
        bool isVisible { get; }
        /// <summary>The number of entries the user chose to read.</summary>
        int itemsCountSelection { get; }
        void clearData();
        void updateData();
        void updateLanguage();
        void enableControls(bool a_bEnable);
    }
}
