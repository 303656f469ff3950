/*
 * Models a struct as an ordered list of parameters whose values are packed into and unpacked from
 * a byte buffer, one after the other. It is built from a table whose Parameter column names
 * entries in a shared parameter dictionary. Names not found there become new dummy parameters,
 * which are also added to that dictionary. A name index keeps IDs unique within the struct. The
 * linked command and the byte rate give the estimated read and write durations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.TurboDataSet;
using System.Diagnostics;

namespace IXRIRIO.CommunicationDatabase
{
    [DebuggerDisplay("{m_strName}, Parameter={parameters.Count}")]
    public class CStruct<TReadCommand, TWriteCommand> : IComparable<CStruct<TReadCommand, TWriteCommand>>
        where TReadCommand : IReadWriteCommand<TReadCommand, TWriteCommand>, new()
        where TWriteCommand : IReadWriteCommand<TReadCommand, TWriteCommand>, new()
    {
        protected string m_strName;
        private CCommunicationCommand<TReadCommand, TWriteCommand> m_command;
        private int m_nReadDuration;
        private int m_nWriteDuration;
        protected List<CParameter<TReadCommand, TWriteCommand>> m_Parameters;
        protected Dictionary<string, CParameter<TReadCommand, TWriteCommand>> m_NameParamsHash;

        /// <summary>
        /// Characters refused in a struct name, such as spaces, tabs, line breaks, commas,
        /// semicolons and double quotes.
        /// </summary>
        private static readonly char[] INVALID_CHARS = new[] {' ', '\t', '\r', '\n', ',', ';', '\"'};

        /// <summary>
        /// Is a real struct. (All parameters defined in the struct). 
        /// </summary>
        public virtual bool isRealStruct
        {
            get { return true; }
        }

        /// <summary>
        /// is fixed size
        /// </summary>
        public virtual bool isFixedSize
        {
            get { return m_Parameters.All(p => p.isFixedSize); }
        }

        /// <summary>
        /// is read size known
        /// </summary>
        public bool isReadFixedSize
        {
            get { return m_Parameters.All(p => p.isReadFixedSize); }
        }

        public string name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        /// <summary>
        /// Recomputed on every read: each parameter first updates its own size, and the sizes are
        /// then summed.
        /// </summary>
        public TBitByteSize size
        {
            get
            {
                TBitByteSize bbsReturn = 0;

                foreach (CParameter<TReadCommand, TWriteCommand> paramCheck in m_Parameters)
                {
                    paramCheck.updateParameterSize();

                    bbsReturn += (int)paramCheck.size;
                }

                return bbsReturn;
            }
        }

        public int readDuration
        {
            get { return m_nReadDuration; }
        }

        public int writeDuration
        {
            get { return m_nWriteDuration; }
        }

        public CCommunicationCommand<TReadCommand, TWriteCommand> command
        {
            get { return m_command; }
            set { m_command = value; }
        }

        public IList<CParameter<TReadCommand, TWriteCommand>> parameters
        {
            // Callers get a read-only view, so parameters can be added only through addParameter,
            // which also keeps the name index up to date.
            get { return m_Parameters.AsReadOnly(); }
        }

        public CStruct()
        {
            m_Parameters = new List<CParameter<TReadCommand, TWriteCommand>>();
            m_NameParamsHash = new Dictionary<string, CParameter<TReadCommand, TWriteCommand>>();
        }

        /// <summary>
        /// The table name becomes the struct name. A known parameter is shared from the dictionary,
        /// and only the last row may have a variable size. A Void parameter is refused in any
        /// position.
        /// </summary>
        public CStruct( CTurboDataTable a_structTable, Dictionary<string,CParameter<TReadCommand, TWriteCommand>> a_parameterDict)
        {
            m_strName = a_structTable.name;

            // nur srings ohne leerzeichen erlauben
            if (m_strName.IndexOfAny(INVALID_CHARS) >= 0)
            {
                throw new ArgumentException("Ein Kommandoname darf keine Leerzeichen, Komma, Tabs oder Semikolon o.ä. beinhalten");
            }

            List<CParameter<TReadCommand, TWriteCommand>> listParams = new List<CParameter<TReadCommand, TWriteCommand>>(a_structTable.rowCount);

            if (!a_structTable.containsColumn("Parameter"))
            {
                throw new ArgumentException("Tabelle muss eine Spalte Parameter haben!");
            }

            for (int nPos = 0; nPos < a_structTable.rowCount; ++nPos)
            {
                string strParameter = a_structTable.getItem("Parameter", nPos);

                try
                {
                    if (a_parameterDict.ContainsKey(strParameter))
                    {
                        CParameter<TReadCommand, TWriteCommand> paramRef = a_parameterDict[strParameter];

                        listParams.Add(paramRef);
                        if (!paramRef.isFixedSize && (nPos < a_structTable.rowCount - 1))
                        {
                            throw new ArgumentException("Ein Parameter in einer Struktur muss eine konstante Größe haben (ausnahme der letzte Parameter)");
                        }
                        if (paramRef.type == TParameterType.Void)
                        {
                            throw new ArgumentException("Ein Parameter in einer Struktur muss eine größe haben (d.h. kein VOID)");
                        }
                    }
                    else
                    {
                        // An unknown entry becomes a dummy parameter with a generated "GD_" ID.
                        // The form "name=value" also fixes its value as a constant, so
                        // "Reserved=0" creates a constant dummy named Reserved with the value 0.
                        string instanceName = strParameter;
                        string paramValue = null;

                        if (strParameter.Contains("="))
                        {
                            instanceName = strParameter.Substring(0, strParameter.IndexOf('='));
                            paramValue = strParameter.Substring(strParameter.IndexOf('=') + 1);
                        }

                        CParameter<TReadCommand, TWriteCommand> param = new CParameter<TReadCommand, TWriteCommand>("GD_" + Guid.NewGuid().ToString("N"), instanceName) { isDummyValue = true };

                        if (paramValue != null)
                        {
                            param.parameterValue = paramValue;
                            param.isConstParameter = true;
                        }

                        listParams.Add(param);
                        a_parameterDict.Add(param.id, param);
                    }
                }
                catch (Exception e)
                {
                    // The message is wrapped with the offending parameter name, and the result is
                    // always thrown as a plain Exception.
                    throw new Exception(e.Message + " (Parameter: " + strParameter + ")");
                }
            }

            m_Parameters = listParams;

            updateNamesHash();
        }



        /// <summary>
        /// Builds the ID index from scratch. If the same parameter ID appears twice in one struct,
        /// this throws.
        /// </summary>
        private void updateNamesHash()
        {

            m_NameParamsHash = new Dictionary<string, CParameter<TReadCommand, TWriteCommand>>(m_Parameters.Count);

            foreach (CParameter<TReadCommand, TWriteCommand> paramCheck in m_Parameters)
            {
                if (m_NameParamsHash.ContainsKey(paramCheck.id))
                {
                    throw new Exception("Die ID " + paramCheck.id + " wird mehrfach verwendet in Struktur " + name);
                }

                m_NameParamsHash.Add(paramCheck.id, paramCheck);
            }

        }

        /// <summary>
        /// Adds to both the list and the index. An ID that is already present makes Dictionary.Add
        /// throw.
        /// </summary>
        public void addParameter(CParameter<TReadCommand, TWriteCommand> a_parameter)
        {
            m_Parameters.Add(a_parameter);
            m_NameParamsHash.Add(a_parameter.id,a_parameter);
        }

        /// <summary>
        /// Needs a linked command, or it throws. The result is delay + extra wait + 1000 * (extra
        /// bytes + command size + struct bytes) / rate, using integer division. For example, 10 + 5
        /// + 1000 * (2 + 4 + 10) / 1000 = 31. A rate of 0 throws.
        /// </summary>
        public void setDurationParams(int m_nBytesrate, int a_nAddCommandBytes, int a_nAddReadWaitTime, int a_nAddWriteWaitTime)
        {
            if(m_command == null)
            {
                throw new Exception("Die Struktur:" + name + " wird von keinem Kommando benutzt.");
            }

            if(m_command.isReadable)
            {
                m_nReadDuration = (m_command.readDelay + a_nAddReadWaitTime + 1000 * (a_nAddCommandBytes + m_command.readCommand.size + size.totalBytes) / m_nBytesrate);
            }

            if(m_command.isWriteable)
            {
                m_nWriteDuration = (m_command.writeDelay + a_nAddWriteWaitTime + 1000 * (a_nAddCommandBytes + m_command.writeCommand.size + size.totalBytes) / m_nBytesrate);
            }

        }

        public bool containsParam(CParameter<TReadCommand, TWriteCommand> a_Param)
        {
            return m_NameParamsHash.ContainsKey(a_Param.id);
        }

        /// <summary>
        /// With a fixed read size, the length must equal the struct size, or, when longer is
        /// allowed, be at least that size. Byte positions become bit positions: a start of 2 and a
        /// length of 4 give bits 16 up to 48. Each parameter moves the shared bit position forward,
        /// and only the last one gets the end check. Any exception returns false, and by then some
        /// parameters may already hold new values.
        /// </summary>
        public bool setParameterValuesFromByteArray(byte[] a_nData, int a_nStartPos,int a_nLength, bool a_bAllowLonger = false)
        {
            try
            {
                if(a_bAllowLonger)
                {
                    if (isReadFixedSize)
                    {
                        TBitByteSize bbsSize = size;
                        if (bbsSize.totalBytes > a_nLength)
                        {
                            return false;
                        }
                    }
                }
                else if (isReadFixedSize)
                {
                    TBitByteSize bbsSize = size;
                    if (bbsSize.totalBytes != a_nLength)
                    {
                        return false;
                    }
                }

                int nBitStartPos = a_nStartPos * 8;
                int nBitEndPos = (a_nLength * 8) + nBitStartPos;

                foreach (CParameter<TReadCommand, TWriteCommand> paramCheck in m_Parameters)
                {
                    bool bEndCheck = false;
                    if (paramCheck == m_Parameters[m_Parameters.Count - 1])
                    {
                        bEndCheck = true;
                    }

                    paramCheck.setValueFromByteArray(a_nData, ref nBitStartPos, nBitEndPos, bEndCheck);
                }

                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// The buffer is sized once from the total bytes, and each parameter writes at the shared
        /// offset and moves it forward, in list order.
        /// </summary>
        public byte[] getByteArrayFromParameterValues()
        {
            byte[] aReturn = new byte[size.totalBytes];
            int nBytesUsed = 0;

            foreach (CParameter<TReadCommand, TWriteCommand> paramCheck in m_Parameters)
            {
                paramCheck.getByteArrayFromValue(aReturn, ref nBytesUsed);
            }

            return aReturn;
        }

        /// <summary>
        /// The hash uses only the name.
        /// </summary>
        public override int GetHashCode()
        {
            return m_strName.GetHashCode();
        }

        /// <summary>
        /// Sorts in descending order of parameter count. A struct with 5 parameters compared with
        /// one that has 3 gives 3.CompareTo(5) = -1, so the larger struct comes first.
        /// </summary>
        public int CompareTo(CStruct<TReadCommand, TWriteCommand> a_other)
        {
            return a_other.parameters.Count.CompareTo(this.parameters.Count);
        }
    }
}
