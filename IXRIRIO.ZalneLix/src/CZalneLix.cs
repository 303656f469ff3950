using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

using IXRIRIO.GenericSCM2;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.ZalneLix
{
    public class CZalneLix
    {
        internal IXRIRIO.BaseResourceManager.CBaseLanguageResourceManager rm
        {
            get { return m_rm; }
            set { m_rm = value; }
        }

        private IXRIRIO.BaseResourceManager.CBaseLanguageResourceManager m_rm;

        

        //string used for connecting to the device
        private string m_strConnection = "USB0";
        public string connection
        {
            set
            {
                m_strConnection = value;
            }
            get
            {
                return m_strConnection;
            }
        }

        private int m_nBaud = 115200;

        public bool isOpen
        {
            get
            {
                return m_bOpen;
            }
        }

        CUSBZalneLix m_USBZalneLix;

        private bool m_bOpen = false;

        /// <summary>
        /// Changing the rate while open reopens the link so the new value is used. Setting the same
        /// value does nothing.
        /// </summary>
        public int baud
        {
            set
            {
                if (this.m_nBaud == value) return;
                if (m_bOpen)
                {
                    this.closeConnection();
                    this.m_nBaud = value;
                    this.openConnection();
                }
                else this.m_nBaud = value;
            }
            get
            {
                return this.m_nBaud;
            }
        }

        public CZalneLix()
        {
            this.m_rm = new IXRIRIO.BaseResourceManager.CBaseLanguageResourceManager();

            m_rm.loadFromXMLFile("SSPLanguages.xml");
        }

        /// <summary>
        /// Throws if already open. m_bOpen is set only after openConnectionInternal returns, so if
        /// opening throws the state stays closed.
        /// </summary>
        public void openConnection()
        {
            addLogLine("CZalneLix::openConnection() ", 1);

            if (this.m_bOpen == true)
            {
                throw new Exception(m_rm.getString("strAlreadyConnectedToDeviceException"));
            }
            else
            {
                this.m_USBZalneLix = new CUSBZalneLix(this);
                this.m_USBZalneLix.openConnectionInternal();
                
                this.m_bOpen = true;
            }
        }

        /// <summary>
        /// Throws if not open.
        /// </summary>
        public void closeConnection()
        {
            addLogLine("CZalneLix::closeConnection()", 1);

            if (this.m_bOpen == false)
            {
                throw new Exception(m_rm.getString("strNotConnectedToDeviceException"));
            }
            else
            {
                this.m_USBZalneLix.closeConnectionInternal();
                
                this.m_bOpen = false;
            }

        }


        /// <summary>
        /// Splits id at '|' or ':' into command, data position and byte position. For example
        /// "XCONFIG|2:1" gives command "XCONFIG", data position 2 and byte position 1. A missing or
        /// non-numeric part leaves -1 or 0, because TryParse writes 0 on failure. a_bWrite is not
        /// used.
        /// </summary>
        private byte[] extractCommand(CReadWriteParameter a_rwParameter, bool a_bWrite, out string a_strCommand, out int a_nDataPosition, out int a_nBytePosition)
        {
              
            // extract command, data position and byte position
            string[] strCmds = a_rwParameter.id.Split(new char[] { '|', ':' });
            a_strCommand = strCmds[0];
                        
            a_nDataPosition = -1;
            if (strCmds.Length > 1)
                Int32.TryParse(strCmds[1], out a_nDataPosition);

            a_nBytePosition = -1;
            if (strCmds.Length > 2)
                Int32.TryParse(strCmds[2], out a_nBytePosition);

            return Encoding.ASCII.GetBytes(a_strCommand);
        }

        /// <summary>
        /// An exception, for example when the link is not open, marks the parameter being read and
        /// all after it with OTHER_ERROR and the exception's message, and gives them a time stamp.
        /// </summary>
        public void readParametersFromDevice(IList<CReadWriteParameter> a_ParameterList, bool a_bLoop, ProgressDelegate a_progessDelegate)
        {
            addLogLine("CZalneLix::readParametersFromDevice() Count:" + a_ParameterList.Count.ToString() + " Loop:" + a_bLoop.ToString(), 1);

            int nDone = 0;
            try
            {
                // generate dictionary with all commands
                Dictionary<string, byte[]> rcommands = new Dictionary<string, byte[]>();
                // reading parameters one by one
                foreach (CReadWriteParameter readWriteParameter in a_ParameterList)
                {
                    
                    string strCommand;
                    int nDataPosition, nBytePosition;
                    byte[] rrcmd = this.extractCommand(readWriteParameter, false, out strCommand, out nDataPosition, out nBytePosition);

                    // only read previous not already read commands
                    if (!rcommands.ContainsKey(strCommand))
                    {
                        // debug string
                        Trace.WriteLine("----------------------------------------");
                        Trace.WriteLine("readParametersFromDevice(), command: " + strCommand);

                        // build command with appended cr lf
                        byte[] rcmd = new byte[strCommand.Length + 2];
                        Array.Copy(rrcmd, rcmd, rrcmd.Length);
                        rcmd[rcmd.Length - 2] = (byte)'\r';
                        rcmd[rcmd.Length - 1] = (byte)'\n';

                        // execute command
                        if (this.executeCommand(ref rcmd, false, 1000, strCommand))
                        {
                            string strRes = new string(Encoding.ASCII.GetChars(rcmd));
                            Trace.WriteLine(" Data read: " + strRes);

                            // add to dictionary
                            rcommands.Add(strCommand, rcmd);
                        }
                    }

                    if (rcommands.ContainsKey(strCommand))
                    {                        
                        byte[] res;
                        rcommands.TryGetValue(strCommand, out res);
                        readWriteParameter.error = TParameterErrorInfo.NO_ERROR;
                        // debug string
                        string strRes = new string(Encoding.ASCII.GetChars(res));

                        // The reply is split at '=' and ','. Element 0 is the text before '=', so
                        // data position n maps to resSplit[n + 1]. For example "CMD=A,B" gives
                        // {"CMD","A","B"}, and position 1 is "B".
                        string[] resSplit = strRes.Split(new char[] { '=', ',' });

                        // if specific data
                        if (nDataPosition >= 0)
                        {
                            // If the reply has too few fields, data is left unchanged and the
                            // parameter gets OTHER_ERROR.
                            if (resSplit.Length > nDataPosition + 1)
                            {
                                // if specific byte
                                if (nBytePosition >= 0 && resSplit[nDataPosition + 1].Length > nBytePosition)
                                {
                                    readWriteParameter.data = resSplit[nDataPosition + 1][nBytePosition].ToString();
                                }
                                else
                                {
                                    readWriteParameter.data = resSplit[nDataPosition + 1];
                                }
                            }
                            else
                            {
                                readWriteParameter.error = new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = "OTHER_ERROR" };
                            }
                        }
                        else
                        {
                            // Without a data position, the reply minus its leading command-length
                            // prefix is returned. This assumes the reply starts with the command
                            // echo.
                            readWriteParameter.data = strRes.Substring(strCommand.Length);
                        }
                    }
                    else
                    {
                        readWriteParameter.error = new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = "OTHER_ERROR" };
                    }

                    // Every parameter gets a time stamp, including ones that failed. Duplicate
                    // commands reuse the cached reply, so they share one device exchange.
                    readWriteParameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
                    nDone++;
                }
                
            }
            catch (Exception ex)
            {
                setExceptionError(a_ParameterList, nDone, ex);
            }
           
        }

        /// <summary>
        /// Runs in two passes. The first pass reads each distinct command once and merges every
        /// parameter's new value into that single reply. The second pass sends each merged command
        /// once. Parameters that share a command are therefore written in one exchange. A parameter
        /// whose command could not be read, or whose reply has too few fields for its data position,
        /// is not merged and gets OTHER_ERROR.
        /// </summary>
        public void writeParametersToDeviceWithOptimization(IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progessDelegate)
        {
            addLogLine("CZalneLix::writeParametersToDeviceWithOptimization() Count:" + a_ParameterList.Count.ToString(), 1);

            // When the link is closed, nothing is written and no parameter gets an error or a time
            // stamp.
            if (this.m_bOpen == false) return;
            int nDone = 0;
            try
            {
                // generate dictionary with all commands
                Dictionary<string, byte[]> rcommands = new Dictionary<string, byte[]>();
                // parameters whose value was not merged into their command
                HashSet<CReadWriteParameter> notMerged = new HashSet<CReadWriteParameter>();
                
                foreach (CReadWriteParameter readWriteParameter in a_ParameterList)
                {
                    
                    string strCommand;
                    int nDataPosition, nBytePosition;
                    byte[] rrcmd = this.extractCommand(readWriteParameter, true, out strCommand, out nDataPosition, out nBytePosition);

                    // only read not already read commands
                    if (!rcommands.ContainsKey(strCommand))
                    {
                        // debug string
                        Trace.WriteLine("----------------------------------------");
                        Trace.WriteLine("writeParametersToDeviceWithOptimization(), command: " + strCommand);

                        // build command with appended cr lf
                        byte[] rcmd = new byte[strCommand.Length + 2];
                        Array.Copy(rrcmd, rcmd, rrcmd.Length);
                        rcmd[rcmd.Length - 2] = (byte)'\r';
                        rcmd[rcmd.Length - 1] = (byte)'\n';

                        // execute command
                        if (this.executeCommand(ref rcmd, false, 1000, strCommand))
                        {
                            string strRes = new string(Encoding.ASCII.GetChars(rcmd));
                            Trace.WriteLine(" Data read: " + strRes);

                            // add to dictionary
                            rcommands.Add(strCommand, rcmd);
                        }
                    }

                    if (rcommands.ContainsKey(strCommand))
                    {
                        // update data in list
                        byte[] res = rcommands[strCommand];
                        string strRes = new string(Encoding.ASCII.GetChars(res));

                        string[] resSplit = strRes.Split(new char[] { '=', ',' });

                        // update specific data
                        string strNew = "";
                        if (nDataPosition >= 0)
                        {
                            if (resSplit.Length <= nDataPosition + 1)
                            {
                                notMerged.Add(readWriteParameter);
                                continue;
                            }
                            // if specific byte
                            if (nBytePosition >= 0 && resSplit[nDataPosition + 1].Length > nBytePosition)
                            {
                                string str = resSplit[nDataPosition + 1].Remove(nBytePosition, 1);
                                // Replaces exactly one character at nBytePosition with data, which
                                // may be longer than one character.
                                resSplit[nDataPosition + 1] = str.Insert(nBytePosition, readWriteParameter.data);
                            }
                            else
                            {
                                resSplit[nDataPosition + 1] = readWriteParameter.data;
                            }
                            // all the data after name+data
                            int i = 1;
                            // Rebuilds the parameter string from the split fields. If field 1 is
                            // part of the command name (for example the reply "SSPMSG=RESULT,..."
                            // for the command "SSPMSG=RESULT"), it is skipped and a leading comma
                            // is kept instead. At data position 0 field 1 holds the new data, so it
                            // is never skipped. The '=' removed by Split is not restored, so the
                            // command text must itself end in '=' if the device needs one.
                            if (nDataPosition > 0 && strCommand.Contains(resSplit[1]))
                            {
                                strNew = ",";
                                i++;
                            }
                            strNew += resSplit[i];
                            for (int j = i + 1; j < resSplit.Length; j++)
                            {
                                strNew += "," + resSplit[j];
                            }
                        }
                        else
                        {
                            strNew = readWriteParameter.data;
                        }

                        // build new command
                        byte[] ci = new byte[strCommand.Length + strNew.Length];
                        ci = Encoding.ASCII.GetBytes(strCommand + strNew);
                        byte[] cii = new byte[strCommand.Length + strNew.Length + 2];
                        Array.Copy(ci, 0, cii, 0, ci.Length);
                        cii[cii.Length - 2] = (byte)'\r';
                        cii[cii.Length - 1] = (byte)'\n';

                        // replace dictionary
                        rcommands.Remove(strCommand);
                        // Replacing the entry means later parameters with the same command see the
                        // already merged values on their pass, so their edits accumulate.
                        rcommands.Add(strCommand, cii);
                    }
                    else
                    {
                        notMerged.Add(readWriteParameter);
                    }
                }


                // write new data to device
                foreach (CReadWriteParameter readWriteParameter in a_ParameterList)
                {
                    string strCommand;
                    int nDataPosition, nBytePosition;
                    this.extractCommand(readWriteParameter, true, out strCommand, out nDataPosition, out nBytePosition);

                    // A parameter that was not merged sends nothing; a merged parameter of the same
                    // command sends the entry.
                    if (rcommands.ContainsKey(strCommand) && !notMerged.Contains(readWriteParameter))
                    {
                        byte[] rc = rcommands[strCommand];
                        // execute command
                        if (this.executeCommand(ref rc, false, 1000, strCommand))
                        {
                            string strRes = new string(Encoding.ASCII.GetChars(rc));
                            Trace.WriteLine(" Data wrote: " + strRes);

                            // Removing the entry after a successful send stops later parameters
                            // with the same command from resending it. Absence from the dictionary
                            // is what marks them as done.
                            rcommands.Remove(strCommand);
                        }
                    }

                    // A parameter that was not merged was not written. Otherwise an entry that is
                    // still present marks a failed send. The parameter's data is then set to the
                    // text left in the buffer, which may be the reply or the unsent command.
                    if (notMerged.Contains(readWriteParameter))
                    {
                        readWriteParameter.error = new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = "OTHER_ERROR" };
                    }
                    else if (rcommands.ContainsKey(strCommand))
                    {
                        byte[] rc = rcommands[strCommand];
                        readWriteParameter.data = new string(Encoding.ASCII.GetChars(rc));
                        readWriteParameter.error = new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = "OTHER_ERROR" };
                    }
                    else
                    {
                        readWriteParameter.error = TParameterErrorInfo.NO_ERROR;
                    }

                    readWriteParameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
                    nDone++;
                }
                
            }
            catch (Exception ex)
            {
                setExceptionError(a_ParameterList, nDone, ex);
            }
        }

        /// <summary>
        /// Sends command plus data for each parameter without reading first. Data and byte
        /// positions are ignored here.
        /// </summary>
        public void writeParametersToDevice(IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progessDelegate)
        {
            if (this.m_bOpen == false) return;
            int nDone = 0;
            try
            {
                // writing parameters one by one
                foreach (CReadWriteParameter readWriteParameter in a_ParameterList)
                {
                    // command
                    string strCommand;
                    int nDataPosition, nBytePosition;
                    this.extractCommand(readWriteParameter, true, out strCommand, out nDataPosition, out nBytePosition);

                    // debug string
                    Trace.WriteLine("----------------------------------------");
                    Trace.WriteLine("writeParametersToDevice(), command: " + strCommand);
                                      
                    // build command
                    string strData = readWriteParameter.data;
                    byte[] rcmd0 = Encoding.ASCII.GetBytes(strCommand + strData);
                    byte[] rcmd = new byte[strCommand.Length + strData.Length + 2];
                    Array.Copy(rcmd0, 0, rcmd, 0, rcmd0.Length);
                    rcmd[rcmd.Length - 2] = (byte)'\r';
                    rcmd[rcmd.Length - 1] = (byte)'\n';

                    // execute command
                    if (this.executeCommand(ref rcmd, false, 1000, strCommand))
                    {
                        string strRes = new string(Encoding.ASCII.GetChars(rcmd));
                        Trace.WriteLine(" Data wrote: " + strRes);
                        readWriteParameter.error = TParameterErrorInfo.NO_ERROR;
                    }
                    else
                    {
                        readWriteParameter.data = new string(Encoding.ASCII.GetChars(rcmd));
                        readWriteParameter.error = new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = "OTHER_ERROR" };
                    }

                    readWriteParameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
                    nDone++;
                }
            }
            catch (Exception ex)
            {
                setExceptionError(a_ParameterList, nDone, ex);
            }
        }

        /// <summary>
        /// Every parameter from a_nFirst on, those not yet done, gets the exception as its error and a
        /// time stamp.
        /// </summary>
        private static void setExceptionError(IList<CReadWriteParameter> a_ParameterList, int a_nFirst, Exception a_exception)
        {
            for (int i = a_nFirst; i < a_ParameterList.Count; i++)
            {
                a_ParameterList[i].error = new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = a_exception.Message };
                a_ParameterList[i].timeStamp = CPerformanceCounter.getAbsoluteMS();
            }
        }

        /// <summary>
        /// Returns true only if every parameter's command contains "SSPMSG=". An empty list returns
        /// true.
        /// </summary>
        public bool isCommandToUpdate(IList<CReadWriteParameter> a_ParameterList)
        {
            foreach (CReadWriteParameter readWriteParameter in a_ParameterList)
            {
                string strCommand;
                int nDataPosition, nBytePosition;
                this.extractCommand(readWriteParameter, true, out strCommand, out nDataPosition, out nBytePosition);
               
                if (!(strCommand.IndexOf("SSPMSG=") >= 0))
                {
                        return false;
                }
            }
            return true;

        }
     

        protected virtual bool onProgress(ProgressDelegate a_progessDelegate)
        {
            if (a_progessDelegate != null)
            {
                CProgressEventArgs args = new CProgressEventArgs();

                a_progessDelegate(this, args);

                if (args.cancel)
                {
                    this.addLogLine("CZalneLix::onProgress() canceld by onProgress-Event.", 0);
                }

                // Returns false when the handler set cancel. With no handler, it always continues.
                return !args.cancel;
            }
            return true;
        }

        internal void addLogLine(string a_strMessage, int a_nPriority)
        {
        }


        /// <summary>
        /// Sends one CR/LF-terminated command and, unless a_bNoResponse is set, collects the reply
        /// up to its CR/LF. On success a_Command is replaced by the reply without the CR/LF, so
        /// callers read the answer from the same array they passed in. If no CR/LF arrives within
        /// 150 bytes, a_Command still holds the sent bytes when the echo check below runs.
        /// </summary>
        private bool executeCommand(ref byte[] a_Command, bool a_bNoResponse, int a_nTimeout, string a_strCommand)
        {
            // set a predefined time out
            m_USBZalneLix.setTimeout(a_nTimeout);

            if (!m_USBZalneLix.clearCommunication())
            {
                Trace.WriteLine("executeCommand(), clearCommunication() failed!");
                return false;
            }
            
            // write command to device
            if (!m_USBZalneLix.sendData(a_Command))
            {
                Trace.WriteLine("executeCommand(), sendData() failed!");
                // device not responding
                return false;
            }
            
            if (a_bNoResponse)
            {
                Trace.WriteLine("executeCommand(), no wait for response");
                // no sign of life from device expected in answer to previous command
                return true;
            }
            
            // read answer signs of life
            byte[] rans = new byte[150];
            byte[] bres = new byte[1];
            int i = 0;
            int j = 0;
            
            // Reads one byte at a time. Three failed reads in total (not in a row) abort the
            // exchange, so the time spent can reach about three times a_nTimeout.
            while (i < rans.Length)
            {
                if (!m_USBZalneLix.receiveData(bres, 1))
                {
                    Trace.WriteLine("executeCommand(), receiveData() failed!");
                    j++;
                    if (j >= 3)
                    {
                        return false;
                    }
                }
                else
                {
                    rans[i] = bres[0];
                    // end of line
                    if (i >= 2 && rans[i - 1] == '\r' && rans[i] == '\n')
                    {
                        // copy answer data
                        a_Command = new byte[i - 1];
                        for (int u = 0; u < i - 1; u++)
                        {
                            a_Command[u] = rans[u];
                        }
                        break;
                    }
                    i++;
                }
            }

            // debug string
            string test = new string(Encoding.ASCII.GetChars(a_Command));

            string strReturn = " executeCommand(), i = " + i.ToString() + ", answer: [" + string.Concat(a_Command.Take(4)) + "...] " + test;
            Trace.WriteLine(strReturn);  

            // read successful if command is in answer, for command XCONFIG and SSPMSG=RESULT
            if (test.IndexOf(a_strCommand) >= 0)
                return true;
            if (a_strCommand == "XCONFIG=032" && test.IndexOf("XCONFIG=") >= 0)
                return true;
            if (a_strCommand.IndexOf("SSPMSG=RESULT") >= 0 && test.IndexOf("SSPMSG=LOAD_SYMTAB,DONE") >= 0)
                return true;

            return false;
        }
    }
}
