/*
 * Simulates a device driver for the ISCM interface by keeping every device parameter in memory in
 * a CDeviceData object, with no device I/O at all. connectToDevice loads that object from an XML
 * file in isolated storage, and disconnectFromDevice saves it back, so values written in one
 * session are read in the next. Parameter lists are handled on thread-pool work items. There,
 * writeItem and readItem map a string id to one field and convert through strings, while ids 0 to
 * 5 return sine and tangent values computed from the clock. A background thread started by the
 * constructor keeps rereading the list given to readParametersCyclic until Dispose sets the
 * terminate flag.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.GenericSCM2;
using IXRIRIO.BaseInterfacesAndTypes;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using System.IO;
using IXRIRIO.PureBaseTools;
using System.Globalization;
namespace IXRIRIO.DemoSCM2
{
  /// <summary>
  /// This class implements a very simple device driver that can be used as starting point for own development of other device drivers.
  /// The serial port will never detect a device
  /// </summary>
  public class CDemoSCM2 : ISCM, IDisposable
  {
    /// <summary>
    /// This class holds all the data for this device
    /// </summary>
    [Serializable]
    public class CDeviceData
    {
      /// <summary>
      /// XmlSerializer writes and reads every public field under its own name, so renaming a field
      /// means values in an existing file no longer reach it. Unknown elements are skipped, and a
      /// field missing from the file keeps the initializer shown here. Each field is reached by the
      /// id in its name, for example TextParam100 under id "100".
      /// </summary>
      public string TextParam100 = "---";
      public int IntParam250 = 0;
      public int IntParam251 = 0;
      public int IntParam252 = 0;
      public int IntParam253 = 0;
      public int IntParam254 = 0;
      public int IntParam255 = 0;
      public int IntParam256 = 0;
      public int IntParam257 = 0;
      public int IntParam258 = 0;
      public int IntParam259 = 0;
      public int IntParam101 = 1;
      public int IntParam102 = 1;
      public float FloatParam103 = 10.0f;
      public float FloatParam303 = 0;
      public float FloatParam104 = 20.0f;
      public int IntParam109 = 2;
      public float FloatParam110 = 70;
      /// <summary>
      /// Callers exchange hex blocks as hex text, two characters per byte, while XmlSerializer
      /// stores byte arrays as base64 in the file. The seven blocks 200 to 206 start with the same
      /// six bytes.
      /// </summary>
      public byte[] HexBlockParam200 = new byte[] { 0x00, 0x03, 0xff, 0xff, 0xff, 0xf0 };
      public byte[] HexBlockParam201 = new byte[] { 0x00, 0x03, 0xff, 0xff, 0xff, 0xf0 };
      public byte[] HexBlockParam202 = new byte[] { 0x00, 0x03, 0xff, 0xff, 0xff, 0xf0 };
      public byte[] HexBlockParam203 = new byte[] { 0x00, 0x03, 0xff, 0xff, 0xff, 0xf0 };
      public byte[] HexBlockParam204 = new byte[] { 0x00, 0x03, 0xff, 0xff, 0xff, 0xf0 };
      public byte[] HexBlockParam205 = new byte[] { 0x00, 0x03, 0xff, 0xff, 0xff, 0xf0 };
      public byte[] HexBlockParam206 = new byte[] { 0x00, 0x03, 0xff, 0xff, 0xff, 0xf0 };
      public float FloatParam301 = 0.2f;
      public float FloatParam302 = 1.0f;
      public int IntParam305 = 1;
      public int IntParam306 = 15;
      public string TextParam307 = "-Txt-";
      public int IntParam310 = 10;
      public float FloatParam311 = 0;
      public float FloatParam312 = 0.50f;
      public float FloatParam313 = 0.10f;
      public float FloatParam314 = 0.45f;
      public float FloatParam315 = 0.20f;
      public float FloatParam316 = 0.42f;
      public float FloatParam317 = 0.30f;
      public float FloatParam318 = 0.47f;
      public float FloatParam319 = 0.40f;
      public float FloatParam320 = 0.55f;
      public float FloatParam321 = 0.50f;
      public float FloatParam322 = 0.70f;
      public float FloatParam323 = 0.60f;
      public float FloatParam324 = 0.87f;
      public float FloatParam325 = 0.70f;
      public float FloatParam326 = 0.92f;
      public float FloatParam327 = 0.80f;
      public float FloatParam328 = 0.98f;
      public float FloatParam329 = 0.90f;
      public float FloatParam330 = 0.96f;
      public int IntParam501 = 0;
      public int IntParam502 = 0;
      public int IntParam503 = 0;
      public int IntParam504 = 0;
      public int IntParam505 = 0;
      public int IntParam506 = 0;
      /// <summary>
      /// Enter number of program to start
      /// </summary>
      public int IntParam507 = 1;
      public int IntParam508 = 0;
      public int IntParam509 = 0;
    }
    /// <summary>
    /// Shared store for every parameter value. connectToDevice swaps in a freshly deserialized
    /// instance, writeItem changes fields, readItem formats them and disconnectFromDevice
    /// serializes the whole object. It starts with the CDeviceData defaults, which stay in place
    /// when no saved file can be loaded.
    /// </summary>
    private CDeviceData m_data = new CDeviceData();

    /// <summary>
    /// Constructor of CDemoSCM2
    /// </summary>
    public CDemoSCM2()
    {
      // The cyclic reader starts at construction, before any list is given, and while m_cyclicList
      // is null it only sleeps in 20 ms steps. A Thread created this way is a foreground thread,
      // so it keeps the process alive until Dispose sets m_bTerminate.
      m_cyclicThread = new Thread(new ThreadStart(cyclicThread));
      m_cyclicThread.Start();
    }

    /// <summary>
    /// Returns the name of the enabled SCM module
    /// </summary>
    public string moduleName
    {
      // Fixed module name; the connection property and getPossibleConnections use "DEMO" instead.
      get { return "Demo"; }
    }

    /// <summary>
    /// Loads the program data (similar to transferring the data into the Trovis 5477)
    /// </summary>
    public void connectToDevice()
    {
      // Any failure, such as a missing file or XML that does not match CDeviceData, is swallowed.
      // The caller gets no signal, and isDeviceConnected still reports true.
      try
      {
        // The store is chosen per user and per assembly, so each user of this assembly has a
        // separate saved device file.
        IsolatedStorageFile store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
        // FileMode.Open fails when nothing has been saved yet, and the empty catch then leaves
        // m_data as it was, so the first connect runs on the defaults.
        IsolatedStorageFileStream loadStream = new IsolatedStorageFileStream("TROVIS_DEMO_DEVICE_FILE.dat", FileMode.Open, FileAccess.Read, store);
        XmlSerializer deserializer = new XmlSerializer(typeof(CDeviceData));
        XmlReaderSettings settings = new XmlReaderSettings();
        // With DTD processing prohibited and a null XmlResolver, a document containing a DOCTYPE
        // is rejected with an exception instead of being parsed, and no external resource is
        // fetched while reading.
        settings.DtdProcessing = DtdProcessing.Prohibit;
        settings.XmlResolver = null;
        using (XmlReader reader = XmlReader.Create(loadStream, settings))
        {
          // m_data is replaced only after Deserialize returns, so a file that fails to parse
          // leaves the previous object in place rather than a half-filled one.
          m_data = (CDeviceData)(deserializer.Deserialize(reader));
        }
        loadStream.Close();
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Stores the program data (similar to transferring the data from the Trovis 5477)
    /// </summary>
    public void disconnectFromDevice()
    {
      // Errors while opening or writing are swallowed, so the caller cannot tell whether the state
      // was saved.
      try
      {
        IsolatedStorageFile store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
        // FileMode.Create overwrites any earlier file, so each disconnect replaces the saved state
        // with the current m_data in full. connectToDevice reads this same file name back.
        IsolatedStorageFileStream deleteStream = new IsolatedStorageFileStream("TROVIS_DEMO_DEVICE_FILE.dat", FileMode.Create, FileAccess.Write, store);
        XmlSerializer serializer = new XmlSerializer(typeof(CDeviceData));
        serializer.Serialize(deleteStream, m_data);
        deleteStream.Close();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Not used
    /// </summary>
    public string connection
    {
      get { return "DEMO"; }
      // The setter discards the value, so reading connection gives "DEMO" whatever was assigned.
      set { }
    }
    /// <summary>
    /// Not used
    /// </summary>
    public string language
    {
      get { return "eng"; }
      set { }
    }

    /// <summary>
    /// Interface to be used for logging
    /// </summary>
    public ILogging log
    {
      get { return m_log; }
      set { m_log = value; }
    }

    /// <summary>
    /// Reads a parameter list from the device
    /// </summary>
    /// <param name="a_strActionName">The name that will be passed as action C_ACTION_READ_DEVICE_PARAMETERS or C_ACTION_WRITE_DEVICE_PARAMETERS</param>
    /// <param name="a_ParameterList">List of parameter to process</param>
    /// <param name="a_progressDelegate">The delegate to be informed on the progress</param>
    public void readParametersFromDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
    {
      // Returns at once without waiting. Results arrive only through the data, error and timeStamp
      // fields that readAsync sets on the list items themselves.
      ThreadPool.QueueUserWorkItem(readAsync, new Object[] { a_strActionName, a_ParameterList, a_progressDelegate });
    }
    /// <summary>
    /// Writes a parameter list to the device
    /// </summary>
    /// <param name="a_strActionName">The name that will be passed as action C_ACTION_READ_DEVICE_PARAMETERS or C_ACTION_WRITE_DEVICE_PARAMETERS</param>
    /// <param name="a_ParameterList">List of parameter to process</param>
    /// <param name="a_progressDelegate">The delegate to be informed on the progress</param>
    public void writeParametersToDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
    {
      // Uses the same packing as reads. writeAsync takes each item's data string and stores it
      // through writeItem.
      ThreadPool.QueueUserWorkItem(writeAsync, new Object[] { a_strActionName, a_ParameterList, a_progressDelegate });
    }

    /// <summary>
    /// Reads the value of the cyclic data that has been assigned with he latest call of this method
    /// </summary>
    /// <param name="a_ParameterList">List of parameter to process</param>
    public void readParametersCyclic(IList<CReadWriteParameter> a_ParameterList)
    {
      // Waits in 20 ms steps until cyclicThread has picked up the previous list and cleared the
      // flag, so a second quick call cannot replace a list the thread has not yet seen. The
      // caller's thread is blocked meanwhile.
      while (m_bCyclicListChanged)
      {
        System.Threading.Thread.Sleep(20);
      }
      // This lock pairs with the one in cyclicThread so the list and the flag change together.
      // Passing null stops cyclic reading, because the thread skips a null list.
      lock (this)
      {
        m_cyclicList = a_ParameterList;
        m_bCyclicListChanged = true;
      }
    }

    /// <summary>
    /// The demo driver will always indicate a connection
    /// </summary>
    /// <returns>True, that the IEC module has a connection to the device (not the RS232)</returns>
    public bool isDeviceConnected()
    {
      // Reports a connection whether or not connectToDevice has run or succeeded.
      return true;
    }

    /// <summary>
    /// Returns the possible connections for the current module
    /// </summary>
    /// <returns></returns>
    public IList<CConnectionInfo> getPossibleConnections()
    {
      // One connection only, named "DEMO" with a null second argument, the same name the
      // connection property returns.
      return new CConnectionInfo[] { new CConnectionInfo("DEMO", null) };
    }

    /// <summary>
    /// The driver supports a number of serial driver parameters that can be changed here
    /// </summary>
    /// <param name="a_strParameterName">The name of the communication parameter</param>
    /// <param name="a_strParameterValue">The value of the communication parameter</param>
    public void setCommunicationParameter(string a_strParameterName, string a_strParameterValue)
    {
    }
    /// <summary>
    /// Returns the value of a parameter
    /// </summary>
    /// <param name="a_strParameterName">The name of the communication parameter</param>
    /// <returns>The value of the communication parameter</returns>
    public string getCommunicationParameter(string a_strParameterName)
    {
      // Every name gives an empty string, since setCommunicationParameter keeps nothing.
      return "";
    }
    /// <summary>
    /// Returns the possible communication parameter names
    /// </summary>
    /// <returns></returns>
    public IList<string> getCommunicationParameterNames()
    {
      // An empty array, so a caller that lists parameters gets none.
      return new string[0];
    }

    /// <summary>
    /// Checks whether a communication parameter set is feasible
    /// </summary>
    /// <param name="a_ParameterSet">The set of parameters to be checked</param>
    /// <returns>True, if the parameter combination is sensible</returns>
    public bool isCommunicationParameterSetCompatible(SortedList<string, string> a_ParameterSet)
    {
      // False for every set, including an empty one.
      return false;
    }

    /// <summary>
    /// Parses a string value and stores it in the CDeviceData field whose id matches a_strItem. Ids
    /// 0 to 5, which readItem computes, have no case here and throw like any unknown id. Parse
    /// errors are not caught here: a FormatException or OverflowException travels to writeAsync.
    /// The field keeps its old value because each assignment comes after its parse.
    /// </summary>
    private void writeItem(string a_strItem, string a_strData)
    {
      switch (a_strItem)
      {
        case "100":
          m_data.TextParam100 = a_strData;
          break;

        case "101":
          // int.Parse uses the current culture. Text such as "12.5", or a value beyond int range,
          // throws instead of being rounded or clipped.
          m_data.IntParam101 = int.Parse(a_strData);
          break;

        case "102":
          m_data.IntParam102 = int.Parse(a_strData);
          break;

        case "103":
          // Commas become points before parsing with invariant rules, so both "12,5" and "12.5"
          // give 12.5f. A string with both group and decimal separators, such as "1.234,5", turns
          // into "1.234.5" and throws.
          m_data.FloatParam103 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "104":
          m_data.FloatParam104 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "109":
          m_data.IntParam109 = int.Parse(a_strData);
          break;

        case "110":
          m_data.FloatParam110 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "200":
          // Two hex digits make one byte, so "0AFF" gives {0x0A, 0xFF}. Length / 2 rounds down, so
          // an odd-length string drops its last character ("ABC" gives {0xAB}), and an empty
          // string gives an empty array.
          byte[] bytes200 = new byte[a_strData.Length / 2];
          for (int i = 0; i < a_strData.Length / 2; ++i)
          {
            // Convert.ToByte with base 16 accepts upper- and lower-case digits and throws on a
            // pair that is not a hex number. The field is assigned only after the loop, so a bad
            // pair leaves the old block untouched.
            bytes200[i] = Convert.ToByte(a_strData.Substring(i * 2, 2),16);
          }
          m_data.HexBlockParam200 = bytes200;
          break;

        case "201":
          // Same decoding as id 200, stored in HexBlockParam201. The cases for 202 to 206 below
          // repeat it for their own fields.
          byte[] bytes201 = new byte[a_strData.Length / 2];
          for (int i = 0; i < a_strData.Length / 2; ++i)
          {
            bytes201[i] = Convert.ToByte(a_strData.Substring(i * 2, 2), 16);
          }
          m_data.HexBlockParam201 = bytes201;
          break;

        case "202":
          byte[] bytes202 = new byte[a_strData.Length / 2];
          for (int i = 0; i < a_strData.Length / 2; ++i)
          {
            bytes202[i] = Convert.ToByte(a_strData.Substring(i * 2, 2), 16);
          }
          m_data.HexBlockParam202 = bytes202;
          break;

        case "203":
          byte[] bytes203 = new byte[a_strData.Length / 2];
          for (int i = 0; i < a_strData.Length / 2; ++i)
          {
            bytes203[i] = Convert.ToByte(a_strData.Substring(i * 2, 2), 16);
          }
          m_data.HexBlockParam203 = bytes203;
          break;

        case "204":
          byte[] bytes204 = new byte[a_strData.Length / 2];
          for (int i = 0; i < a_strData.Length / 2; ++i)
          {
            bytes204[i] = Convert.ToByte(a_strData.Substring(i * 2, 2), 16);
          }
          m_data.HexBlockParam204 = bytes204;
          break;

        case "205":
          byte[] bytes205 = new byte[a_strData.Length / 2];
          for (int i = 0; i < a_strData.Length / 2; ++i)
          {
            bytes205[i] = Convert.ToByte(a_strData.Substring(i * 2, 2), 16);
          }
          m_data.HexBlockParam205 = bytes205;
          break;

        case "206":
          byte[] bytes206 = new byte[a_strData.Length / 2];
          for (int i = 0; i < a_strData.Length / 2; ++i)
          {
            bytes206[i] = Convert.ToByte(a_strData.Substring(i * 2, 2), 16);
          }
          m_data.HexBlockParam206 = bytes206;
          break;

        case "250":
          // Ids 250 to 259 each store a whole number in the matching IntParam field, with the same
          // parsing rules as id 101.
          m_data.IntParam250 = int.Parse(a_strData);
          break;

        case "251":
          m_data.IntParam251 = int.Parse(a_strData);
          break;

        case "252":
          m_data.IntParam252 = int.Parse(a_strData);
          break;

        case "253":
          m_data.IntParam253 = int.Parse(a_strData);
          break;

        case "254":
          m_data.IntParam254 = int.Parse(a_strData);
          break;

        case "255":
          m_data.IntParam255 = int.Parse(a_strData);
          break;

        case "256":
          m_data.IntParam256 = int.Parse(a_strData);
          break;

        case "257":
          m_data.IntParam257 = int.Parse(a_strData);
          break;

        case "258":
          m_data.IntParam258 = int.Parse(a_strData);
          break;

        case "259":
          m_data.IntParam259 = int.Parse(a_strData);
          break;

        case "301":
          // The float ids from 301 to 330 use the same comma-to-point conversion as id 103.
          m_data.FloatParam301 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "302":
          m_data.FloatParam302 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "303":
          m_data.FloatParam303 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "305":
          m_data.IntParam305 = int.Parse(a_strData);
          break;

        case "306":
          m_data.IntParam306 = int.Parse(a_strData);
          break;

        case "307":
          // Text ids 100 and 307 are stored exactly as given, with no length or content check.
          m_data.TextParam307 = a_strData;
          break;

        case "310":
          m_data.IntParam310 = int.Parse(a_strData);
          break;

        case "311":
          m_data.FloatParam311 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "312":
          m_data.FloatParam312 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "313":
          m_data.FloatParam313 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "314":
          m_data.FloatParam314 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "315":
          m_data.FloatParam315 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "316":
          m_data.FloatParam316 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "317":
          m_data.FloatParam317 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "318":
          m_data.FloatParam318 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "319":
          m_data.FloatParam319 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "320":
          m_data.FloatParam320 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "321":
          m_data.FloatParam321 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "322":
          m_data.FloatParam322 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "323":
          m_data.FloatParam323 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "324":
          m_data.FloatParam324 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "325":
          m_data.FloatParam325 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "326":
          m_data.FloatParam326 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "327":
          m_data.FloatParam327 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "328":
          m_data.FloatParam328 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "329":
          m_data.FloatParam329 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "330":
          m_data.FloatParam330 = float.Parse(a_strData.Replace(",", "."), NumberFormatInfo.InvariantInfo);
          break;

        case "501":
          // Ids 501 to 509 are plain integers; 507 keeps its default of 1 until something else is
          // written.
          m_data.IntParam501 = int.Parse(a_strData);
          break;

        case "502":
          m_data.IntParam502 = int.Parse(a_strData);
          break;

        case "503":
          m_data.IntParam503 = int.Parse(a_strData);
          break;

        case "504":
          m_data.IntParam504 = int.Parse(a_strData);
          break;

        case "505":
          m_data.IntParam505 = int.Parse(a_strData);
          break;

        case "506":
          m_data.IntParam506 = int.Parse(a_strData);
          break;

        case "507":
          m_data.IntParam507 = int.Parse(a_strData);
          break;

        case "508":
          m_data.IntParam508 = int.Parse(a_strData);
          break;

        case "509":
          m_data.IntParam509 = int.Parse(a_strData);
          break;

        default:
          // Unknown ids throw. writeAsync catches the exception and marks the item with its
          // message, so the items after it in the list are still processed.
          throw new Exception("Unknown item");
      }
    }

    /// <summary>
    /// Formats the current value of the field for a_strItem as a string, the reverse of writeItem.
    /// It also serves ids 0 to 5, which are computed from the clock on every call and cannot be
    /// written. a_pData is set to an empty string first so it is assigned on every path. Callers
    /// copy it to the item only when no exception occurs.
    /// </summary>
    private void readItem(string a_strItem, out string a_pData)
    {
      a_pData = "";
      switch (a_strItem)
      {
        case "0":
          // Milliseconds divided by 200 are used as degrees and turned into radians with
          // 3.1415/180, so the sine runs one cycle roughly every 360 × 200 = 72000 ms. Ids 1 to 4
          // divide by 100, 50, 25 and 12.5, for cycles of about 36000, 18000, 9000 and 4500 ms.
          double time0 = CPerformanceCounter.getAbsoluteMS() / 200;
          double value0 = Math.Sin(time0 * 3.1415 / 180);
          // The result lies between -1 and 1 and is formatted with the current culture's decimal
          // separator.
          a_pData = value0.ToString();
          break;

        case "1":
          double time1 = CPerformanceCounter.getAbsoluteMS() / 100;
          double value1 = Math.Sin(time1 * 3.1415 / 180);
          a_pData = value1.ToString();
          break;

        case "2":
          double time2 = CPerformanceCounter.getAbsoluteMS() / 50;
          double value2 = Math.Sin(time2 * 3.1415 / 180);
          a_pData = value2.ToString();
          break;

        case "3":
          double time3 = CPerformanceCounter.getAbsoluteMS() / 25;
          double value3 = Math.Sin(time3 * 3.1415 / 180);
          a_pData = value3.ToString();
          break;

        case "4":
          double time4 = CPerformanceCounter.getAbsoluteMS() / 12.5;
          double value4 = Math.Sin(time4 * 3.1415 / 180);
          a_pData = value4.ToString();
          break;

        case "5":
          double time5 = CPerformanceCounter.getAbsoluteMS() / 100;
          // The tangent of the same angle as id 1 repeats every 180 degrees, about 18000 ms. It
          // grows very large near 90 and 270 degrees, so unlike the sines this value has no fixed
          // bound.
          double value5 = Math.Tan(time5 * 3.1415 / 180);
          a_pData = value5.ToString();
          break;

        case "100":
          a_pData = m_data.TextParam100;
          break;

        case "101":
          a_pData = m_data.IntParam101.ToString();
          break;

        case "102":
          a_pData = m_data.IntParam102.ToString();
          break;

        case "103":
          // Float ids are formatted with the current culture, which may give a comma. writeItem
          // turns commas back into points, so text read here can be written back through
          // writeItem.
          a_pData = m_data.FloatParam103.ToString();
          break;

        case "104":
          a_pData = m_data.FloatParam104.ToString();
          break;

        case "109":
          a_pData = m_data.IntParam109.ToString();
          break;

        case "110":
          a_pData = m_data.FloatParam110.ToString();
          break;

        case "200":
          // Each byte becomes two upper-case hex digits, so {0x0A, 0xFF} reads as "0AFF", the same
          // form the hex cases in writeItem parse. Ids 201 to 206 below do the same for their
          // blocks.
          a_pData = "";
          foreach (byte data in m_data.HexBlockParam200)
          {
            a_pData += string.Format("{0:X2}", data);
          }
          break;
        case "201":
          a_pData = "";
          foreach (byte data in m_data.HexBlockParam201)
          {
            a_pData += string.Format("{0:X2}", data);
          }
          break;
        case "202":
          a_pData = "";
          foreach (byte data in m_data.HexBlockParam202)
          {
            a_pData += string.Format("{0:X2}", data);
          }
          break;
        case "203":
          a_pData = "";
          foreach (byte data in m_data.HexBlockParam203)
          {
            a_pData += string.Format("{0:X2}", data);
          }
          break;
        case "204":
          a_pData = "";
          foreach (byte data in m_data.HexBlockParam204)
          {
            a_pData += string.Format("{0:X2}", data);
          }
          break;
        case "205":
          a_pData = "";
          foreach (byte data in m_data.HexBlockParam205)
          {
            a_pData += string.Format("{0:X2}", data);
          }
          break;
        case "206":
          a_pData = "";
          foreach (byte data in m_data.HexBlockParam206)
          {
            a_pData += string.Format("{0:X2}", data);
          }
          break;
        case "250":
          a_pData = m_data.IntParam250.ToString();
          break;

        case "251":
          a_pData = m_data.IntParam251.ToString();
          break;

        case "252":
          a_pData = m_data.IntParam252.ToString();
          break;

        case "253":
          a_pData = m_data.IntParam253.ToString();
          break;

        case "254":
          a_pData = m_data.IntParam254.ToString();
          break;

        case "255":
          a_pData = m_data.IntParam255.ToString();
          break;

        case "256":
          a_pData = m_data.IntParam256.ToString();
          break;

        case "257":
          a_pData = m_data.IntParam257.ToString();
          break;

        case "258":
          a_pData = m_data.IntParam258.ToString();
          break;

        case "259":
          a_pData = m_data.IntParam259.ToString();
          break;

        case "301":
          a_pData = m_data.FloatParam301.ToString();
          break;

        case "302":
          a_pData = m_data.FloatParam302.ToString();
          break;

        case "303":
          a_pData = m_data.FloatParam303.ToString();
          break;

        case "305":
          a_pData = m_data.IntParam305.ToString();
          break;

        case "306":
          a_pData = m_data.IntParam306.ToString();
          break;

        case "307":
          a_pData = m_data.TextParam307;
          break;

        case "310":
          a_pData = m_data.IntParam310.ToString();
          break;

        case "311":
          a_pData = m_data.FloatParam311.ToString();
          break;

        case "312":
          a_pData = m_data.FloatParam312.ToString();
          break;

        case "313":
          a_pData = m_data.FloatParam313.ToString();
          break;

        case "314":
          a_pData = m_data.FloatParam314.ToString();
          break;

        case "315":
          a_pData = m_data.FloatParam315.ToString();
          break;

        case "316":
          a_pData = m_data.FloatParam316.ToString();
          break;

        case "317":
          a_pData = m_data.FloatParam317.ToString();
          break;

        case "318":
          a_pData = m_data.FloatParam318.ToString();
          break;

        case "319":
          a_pData = m_data.FloatParam319.ToString();
          break;

        case "320":
          a_pData = m_data.FloatParam320.ToString();
          break;

        case "321":
          a_pData = m_data.FloatParam321.ToString();
          break;

        case "322":
          a_pData = m_data.FloatParam322.ToString();
          break;

        case "323":
          a_pData = m_data.FloatParam323.ToString();
          break;

        case "324":
          a_pData = m_data.FloatParam324.ToString();
          break;

        case "325":
          a_pData = m_data.FloatParam325.ToString();
          break;

        case "326":
          a_pData = m_data.FloatParam326.ToString();
          break;

        case "327":
          a_pData = m_data.FloatParam327.ToString();
          break;

        case "328":
          a_pData = m_data.FloatParam328.ToString();
          break;

        case "329":
          a_pData = m_data.FloatParam329.ToString();
          break;

        case "330":
          a_pData = m_data.FloatParam330.ToString();
          break;

        case "501":
          a_pData = m_data.IntParam501.ToString();
          break;

        case "502":
          a_pData = m_data.IntParam502.ToString();
          break;

        case "503":
          a_pData = m_data.IntParam503.ToString();
          break;

        case "504":
          a_pData = m_data.IntParam504.ToString();
          break;

        case "505":
          a_pData = m_data.IntParam505.ToString();
          break;

        case "506":
          a_pData = m_data.IntParam506.ToString();
          break;

        case "507":
          a_pData = m_data.IntParam507.ToString();
          break;

        case "508":
          a_pData = m_data.IntParam508.ToString();
          break;

        case "509":
          a_pData = m_data.IntParam509.ToString();
          break;

        default:
          // Unknown ids throw. readAsync and cyclicThread catch the exception and mark the item with
          // its message, so the items after it are still read.
          throw new Exception("Unknown item.");
      }
    }

    /// <summary>
    /// Runs on a thread-pool thread. The progress delegate is called once before the first item and
    /// once after each item, so a list of N items gives N + 1 calls. Setting cancel in any of these
    /// calls stops at once, and later items keep whatever data and error they already had.
    /// </summary>
    private void readAsync(Object a_state)
    {
      // readParametersFromDeviceAsync builds this array with the action name, list and delegate at
      // indexes 0, 1 and 2, and the casts here rely on that order.
      Object[] args = a_state as Object[];
      String strAction = args[0] as String;
      IList<CReadWriteParameter> ParameterList = args[1] as IList<CReadWriteParameter>;
      ProgressDelegate progressDelegate = args[2] as ProgressDelegate;
      if (progressDelegate != null)
      {
        CProgressEventArgs pv = new CProgressEventArgs();
        pv.actionName = strAction;
        progressDelegate(this, pv);
        if (pv.cancel)
        {
          return;
        }
      }
      foreach (CReadWriteParameter id in ParameterList)
      {
        // Each item first waits 20 ms, so a list of 10 items takes at least 200 ms before its last
        // value is set.
        Thread.Sleep(20);
        try
        {
          string strData;
          readItem(id.id, out strData);
          id.data = strData;
          // Every item that is read is marked NO_ERROR; only an item that throws gets an error.
          id.error = TParameterErrorInfo.NO_ERROR;
          // The timestamp is set only on success, so a failed item keeps the timestamp of its last
          // good read.
          id.timeStamp = CPerformanceCounter.getAbsoluteMS();
        }
        catch (Exception e)
        {
          // The exception text, such as "Unknown item." from readItem, goes into errorText, and
          // the item's old data is kept.
          id.error = new TParameterErrorInfo { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = e.Message };
        }

        if (progressDelegate != null)
        {
          CProgressEventArgs pv = new CProgressEventArgs();
          pv.actionName = strAction;
          progressDelegate(this, pv);
          if (pv.cancel)
          {
            return;
          }
        }
      }
    }
    /// <summary>
    /// Mirrors readAsync for writes, with the same delegate calls and cancel points. Items are
    /// written in list order, so when an id appears twice the later value wins.
    /// </summary>
    private void writeAsync(Object a_state)
    {
      Object[] args = a_state as Object[];
      String strAction = args[0] as String;
      IList<CReadWriteParameter> ParameterList = args[1] as IList<CReadWriteParameter>;
      ProgressDelegate progressDelegate = args[2] as ProgressDelegate;

      if (progressDelegate != null)
      {
        CProgressEventArgs pv = new CProgressEventArgs();
        pv.actionName = strAction;
        progressDelegate(this, pv);
        if (pv.cancel)
        {
          return;
        }
      }
      foreach (CReadWriteParameter id in ParameterList)
      {
        Thread.Sleep(20);
        try
        {
          writeItem(id.id, id.data);
          // A successful write gets a fresh timestamp. The data string on the item is left as sent
          // and is not reread from the stored field.
          id.error = TParameterErrorInfo.NO_ERROR;
          id.timeStamp = CPerformanceCounter.getAbsoluteMS();
        }
        catch (Exception e)
        {
          id.error = new TParameterErrorInfo { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = e.Message };
        }

        if (progressDelegate != null)
        {
          CProgressEventArgs pv = new CProgressEventArgs();
          pv.actionName = strAction;
          progressDelegate(this, pv);
          if (pv.cancel)
          {
            return;
          }
        }
      }
    }

    /// <summary>
    /// Loop behind readParametersCyclic. Every 20 ms it takes the current list under the lock and
    /// clears m_bCyclicListChanged to show the list was picked up. It then reads each item with a
    /// 20 ms pause, so a list of 5 items is refreshed about every 120 ms. No progress delegate is
    /// called here; results appear only on the items.
    /// </summary>
    private void cyclicThread()
    {
      // m_bTerminate is checked only at this point, so after Dispose the thread finishes the pass
      // it is in before it stops.
      while (!m_bTerminate)
      {
        System.Threading.Thread.Sleep(20);
        IList<CReadWriteParameter> l;
        lock (this)
        {
          // Only the reference is copied. The items are the caller's own objects, so their data,
          // error and timeStamp change while the caller holds them.
          l = m_cyclicList;
          m_bCyclicListChanged = false;
        }
        if (l != null)
        {
          foreach (CReadWriteParameter id in l)
          {
            Thread.Sleep(20);
            try
            {
              string strData;
              readItem(id.id, out strData);
              id.data = strData;
              id.error = TParameterErrorInfo.NO_ERROR;
              id.timeStamp = CPerformanceCounter.getAbsoluteMS();
            }
            catch (Exception e)
            {
              id.error = new TParameterErrorInfo { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = e.Message };
            }
            // A new list handed in mid-pass ends this pass after the current item, so the thread
            // moves to the new list instead of finishing the old one first.
            if (m_bCyclicListChanged)
            {
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// IDisposable interface 
    /// </summary>
    public void Dispose()
    {
      // Sets the flag the cyclic loop checks and drops the thread reference, so a second Dispose
      // does nothing. It does not wait for the thread to end. The device state is not saved here;
      // only disconnectFromDevice writes it.
      if (m_cyclicThread != null)
      {
        m_bTerminate = true;
        m_cyclicThread = null;
      }
    }

    private Thread m_cyclicThread;
    private ILogging m_log;
    /// <summary>
    /// Latest list from readParametersCyclic. It is null until the first call, and the cyclic
    /// thread reads nothing while it is null.
    /// </summary>
    private IList<CReadWriteParameter> m_cyclicList;
    /// <summary>
    /// Handshake between readParametersCyclic and cyclicThread: set when a new list is handed in
    /// and cleared when the thread picks it up. While it is set, readParametersCyclic waits and the
    /// thread breaks out of its current pass.
    /// </summary>
    private bool m_bCyclicListChanged;
    /// <summary>
    /// Set by Dispose and never cleared, so the cyclic thread of this instance does not run again.
    /// </summary>
    private bool m_bTerminate;
  }
}
