//--- Imports --------------------------------------------------------------------
using System;
using System.Text;
using IXRIRIO.allSbcModules;

namespace IXRIRIO.SbcXML
{
    /// <summary>
    /// Class representing a NodeData for XML
    /// </summary>
    public class CXmlDataNode : CDataNode
    {
        /// <summary>
        /// Array with Textual representation of the commands
        /// </summary>
        private static string[] m_strCommands;

        /// <summary>
        /// array for convert a value to a Hexadecimal representation
        /// </summary>
        private static char[] m_HexTable;

        /// <summary>
        /// fills the cmd array
        /// </summary>
        static CXmlDataNode()
        {
            //-- table for hex
            m_strCommands = new string[0x100];
            m_HexTable = new char[16]
                { '0','1','2','3','4','5','6','7','8','9','A','B','C','D','E','F'};

            //-- set command strings
            for(int i = 0; i < 256; i ++)
            {
                // Every code first gets its own number as text, so an unnamed code such as 24
                // encodes as "24(24)" rather than "24()".
                m_strCommands[i] = i.ToString();
            }

            // The table covers all 256 byte values, so the lookup in encode cannot go out of
            // range.
            m_strCommands[0  ] = "connectToDevice";
            m_strCommands[1  ] = "disconnectFromDevice";
            m_strCommands[2  ] = "readItem";
            m_strCommands[3  ] = "readItemWithTime";
            m_strCommands[4  ] = "readAsyncPrepare";
            m_strCommands[5  ] = "readCyclicRegister";
            m_strCommands[6  ] = "readCyclicUnregister";
            m_strCommands[7  ] = "readCyclicUnregisterAll";
            m_strCommands[8  ] = "readGroup";
            m_strCommands[9  ] = "readGroupWithTime";
            m_strCommands[10 ] = "readGroupCyclicChanged";
            m_strCommands[11 ] = "readGroupCyclicChangedWithTime";
            m_strCommands[12 ] = "readGroupItem";
            m_strCommands[13 ] = "readGroupItemWithTime";
            m_strCommands[14 ] = "readGroupAsyncPrepare";
            m_strCommands[15 ] = "readGroupCyclicRegister";
            m_strCommands[16 ] = "readGroupCyclicUnregister";
            m_strCommands[17 ] = "isDeviceConnected";

            m_strCommands[18 ] = "writeSync";
            m_strCommands[19 ] = "writeAsync";
            m_strCommands[20 ] = "writeAsyncResult";
            m_strCommands[21 ] = "writeGroupSync";
            m_strCommands[22 ] = "writeGroupAsync";
            m_strCommands[23 ] = "writeGroupAsyncResults";

            m_strCommands[27 ] = "getAsyncGroupState";
            m_strCommands[28 ] = "addItemListToGroup";
            m_strCommands[29 ] = "removeItemListFromGroup";
            m_strCommands[30 ] = "clearGroup";
            m_strCommands[31 ] = "clearAllGroups";
            m_strCommands[32 ] = "getGroupCount";
            m_strCommands[33 ] = "getGroupMembers";
            m_strCommands[34 ] = "isItemMemberOfGroup";

            m_strCommands[35 ] = "setLanguage";
            m_strCommands[36 ] = "getLastError";
            m_strCommands[37 ] = "getModuleName";

            m_strCommands[38 ] = "getCommunicationParams";
            m_strCommands[39 ] = "getDeviceParams";
            m_strCommands[40 ] = "getConnection";
            m_strCommands[41 ] = "setCommunicationParams";
            m_strCommands[42 ] = "setDeviceParams";
            m_strCommands[43 ] = "setConnection";

            //--- Server Specific
            m_strCommands[49 ] = "receiveServerProperties"; 
            m_strCommands[50 ] = "ping";
            m_strCommands[51 ] = "getUserCount";
            m_strCommands[52 ] = "getUsers";

            m_strCommands[60 ] = "requestAdditionalService";
            m_strCommands[61 ] = "releaseAdditionalService";

            m_strCommands[70 ] = "registerMonitorFunction";
            m_strCommands[71 ] = "unregisterMonitorFunction";
            m_strCommands[72 ] = "setNotificationMethod";
            m_strCommands[73 ] = "testNotification";

            m_strCommands[74 ] = "getMonitorFunction=";
            m_strCommands[75 ] = "getMonitorFunctionCount";
            m_strCommands[76 ] = "getMonitorFunctions";
            m_strCommands[77 ] = "getNotificationMethod";

            //--- Error handling
            m_strCommands[78 ] = "getLastItemError";

            m_strCommands[100] = "GET_EXPERT_LIST";
            m_strCommands[101] = "CONNECT_TO_EXPERT";
            m_strCommands[102] = "REGISTER_DAEMON";

            m_strCommands[255] = "disconnectFromServer";
        }

        /// <summary>
        /// Public Default Constructor
        /// </summary>
        public CXmlDataNode()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_strName">Name of the Node</param>
        /// <param name="a_object">the Object, should be one of a basic type or an
        /// array of a basic type</param>
        public CXmlDataNode(string a_strName, byte a_object)
        {
            m_strName = a_strName;
            m_object = a_object;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_strName">Name of the Node</param>
        /// <param name="a_object">the Object, should be one of a basic type or an
        /// array of a basic type</param>
        public CXmlDataNode(string a_strName, short a_object)
        {
            m_strName = a_strName;
            m_object = a_object;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_strName">Name of the Node</param>
        /// <param name="a_object">the Object, should be one of a basic type or an
        /// array of a basic type</param>
        public CXmlDataNode(string a_strName, int a_object)
        {
            m_strName = a_strName;
            m_object = a_object;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_strName">Name of the Node</param>
        /// <param name="a_object">the Object, should be one of a basic type or an
        /// array of a basic type</param>
        public CXmlDataNode(string a_strName, string a_object)
        {
            m_strName = a_strName;
            m_object = a_object;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_strName">Name of the Node</param>
        /// <param name="a_object">the Object, should be one of a basic type or an
        /// array of a basic type</param>
        public CXmlDataNode(string a_strName, byte[] a_object)
        {
            m_strName = a_strName;
            m_object = a_object;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_strName">Name of the Node</param>
        /// <param name="a_object">the Object, should be one of a basic type or an
        /// array of a basic type</param>
        public CXmlDataNode(string a_strName, short[] a_object)
        {
            m_strName = a_strName;
            m_object = a_object;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_strName">Name of the Node</param>
        /// <param name="a_object">the Object, should be one of a basic type or an
        /// array of a basic type</param>
        public CXmlDataNode(string a_strName, int[] a_object)
        {
            m_strName = a_strName;
            m_object = a_object;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_strName">Name of the Node</param>
        /// <param name="a_object">the Object, should be one of a basic type or an
        /// array of a basic type</param>
        public CXmlDataNode(string a_strName, string[] a_object)
        {
            m_strName = a_strName;
            m_object = a_object;
        }


        //--- methodes -----------------------------------------------------------

        /// <summary>
        /// Converts the object of CDataNode in to a string for XML-processing.
        /// The type of the result is object.
        /// </summary>
        /// <returns>
        /// the converted object
        /// </returns>
        public override object encode()
        {
            // Any array type passes this test. Only byte[] is hex-encoded; every other array goes
            // through the element loop.
            if (m_object.GetType().IsSubclassOf(typeof(System.Array)))
            {
                //-- is Array
                StringBuilder sb = new StringBuilder();
                if (m_object.GetType().Name == "Byte[]")
                {
                    byte[] data = (byte[])m_object;
                    //-- convert to a String without spaces
                    sb.Capacity = data.Length * 2;
                    foreach (byte b in data)
                    {
                        // High nibble first, uppercase digits, no separator: {0x1F, 0xA0} becomes
                        // "1FA0", two characters per byte, as the Byte[] case of decode expects.
                        sb.Append(m_HexTable[b >> 4]);
                        sb.Append(m_HexTable[b & 0xf]);
                    }
                }
                else
                {
                    // Each element is followed by "; " and its own semicolons are doubled, so
                    // {"a;b", "c"} becomes "a;;b; c; ". The Int16[], Int32[] and String[] cases of
                    // decode depend on that trailing separator.
                    foreach (object ob in (System.Array)m_object)
                    {
                        //-- replace ";" with ";;"
                        string s = ob.ToString();
                        s = s.Replace(";", ";;");
                        sb.Append(s);
                        //-- Add space after each value
                        sb.Append("; ");
                    }
                }
                // An empty array gives an empty string, which decode turns back into an empty
                // array.
                return sb.ToString();
            }
            else if (m_strName == "Command" &&
                m_object.GetType() == typeof(byte))
            {
                //-- is command
                return m_object.ToString() + "(" + m_strCommands[(byte)m_object] + ")";
            }
            else
            {
                //-- normal
                return m_object.ToString();
            }
        }

        /// <summary>
        /// converts the string representation of the object in to the object
        /// with the type
        /// </summary>
        /// <param name="a_Object">the object representation as string</param>
        /// <param name="a_Type">the Type</param>
        /// <exception cref="ArgumentException">Unknown escape code</exception>
        /// <exception cref="System.Xml.XmlException">Unknown type</exception>
        public override void decode(object a_Object, Type a_Type)
        {
            string s = (string)a_Object;
            switch (a_Type.Name)
            {
                case "Byte":
                    // Only a byte named "Command" carries the "(name)" suffix from encode. The
                    // text must contain "(", or Substring is given -1 and throws. For example,
                    // "2(readItem)" parses as 2.
                    if (m_strName == "Command")
                    {
                        //-- cut the cmd as number, if its a command
                        s = s.Substring(0, s.IndexOf("("));
                    }
                    //--- normal convert
                    m_object = Byte.Parse(s);
                    break;
                case "Int16":
                    m_object = Int16.Parse(s);
                    break;
                case "Int32":
                    m_object = Int32.Parse(s);
                    break;
                case "String":
                    m_object = s;
                    break;

                //--- arrays --------------------------------------
                case "Byte[]":
                    //-- count elements
                    if (s=="")
                    {
                        m_object = new byte[0];
                        break;
                    }
                    // Two characters per byte; with an odd length the last character is ignored.
                    int count = s.Length /2;
                    //--- fill
                    byte[] data = new byte[count];
                    int pos = 0;
                    for (int i = 0;i<count;i ++)
                    {
                        char c = s[pos++];
                        char c1 = s[pos++];
                        // '0' to '9' map to 0 to 9. For 'A' the difference is 17, and subtracting
                        // 7 gives 10, so 'A' to 'F' become 10 to 15. Only the uppercase digits
                        // written by encode decode to their value.
                        int n1 = c - '0';
                        if (n1 > 9)
                        {
                            n1 -=  7;
                        }
                        int n2 = c1 - '0';
                        if (n2 > 9)
                        {
                            n2 -=  7;
                        }
                        // For example, "1F" gives (1 << 4) + 15 = 31.
                        data[i] = (byte)((n1<<4) + n2);
                    }
                    m_object = data;
                    break;
                case "Int16[]":
                    //-- count elements
                    if (s=="")
                    {
                        m_object = new short[0];
                        break;
                    }
                    // The text ends with "; ", so the last piece is only the trailing space and is
                    // left out. For example, "1; -2; " splits into "1", " -2", " " and yields {1,
                    // -2}; Trim removes the space written after each separator.
                    string[] stellen = s.Split(';');
                    //--- fill
                    short[] sdata = new short[stellen.Length -1];
                    for (int i = 0; i < sdata.Length; i++)
                    {
                        sdata[i] = Int16.Parse(stellen[i].Trim());
                    }
                    m_object = sdata;
                    break;
                case "Int32[]":
                    //-- count elements
                    if (s=="")
                    {
                        m_object = new int[0];
                        break;
                    }
                    // Same layout as Int16[]: the piece after the last separator is dropped.
                    string[] stellen1 = s.Split(';');
                    //--- fill
                    int [] idata = new int[stellen1.Length -1];
                    for (int i = 0; i < idata.Length; i++)
                    {
                        idata[i] = Int32.Parse(stellen1[i].Trim());
                    }
                    m_object = idata;
                    break;

                case "String[]":
                    //-- count elements
                    if (s=="")
                    {
                        m_object = new string[0];
                        break;
                    }
                    //--- "escape()" the string
                    System.Collections.ArrayList al = new System.Collections.ArrayList();
                    StringBuilder sb = new StringBuilder();
                    // ';' escapes the next character: ";;" is a literal ';' and "; " ends the
                    // current element. For example, "a;;b; c; " gives {"a;b", "c"}.
                    bool maskNext = false;
                    // This is the variable declared in the Byte[] section, since switch sections
                    // share one scope, so it is reset here.
                    pos = 0;
                    while (pos < s.Length)
                    {
                        if (maskNext)
                        {
                            //--- write out the next char
                            if (s[pos] == ' ')
                            {
                                // An element is stored only when its "; " is read. Characters
                                // after the last separator are dropped, so text that does not end
                                // in "; " loses its last element.
                                al.Add(sb.ToString());
                                sb.Length = 0;
                            }
                            else if (s[pos] == ';')
                            {
                                sb.Append(';');
                            }
                            else
                            {
                                // Any other character after ';' stops decoding with
                                // ArgumentException, and m_object keeps its earlier value.
                                throw new ArgumentException("Unbekannter Escapecode !");
                            }
                            maskNext = false;
                        }
                        else
                        {
                            if (s[pos] == ';')
                            {
                                //--- mask next char
                                maskNext = true;
                            }
                            else
                            {
                                //write it out
                                sb.Append(s[pos]);
                            }
                        }
                        pos ++;
                    }
                    //----------- create the string-------------
                    m_object = al.ToArray(typeof(String)) ;
                    break;

                default:
                    // Any type name not handled above raises XmlException naming the type.
                    throw new System.Xml.XmlException("Unbekannter Type:"+a_Type.Name);
            }
        }
    }

}
