//--- Imports --------------------------------------------------------------------
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections;
using IXRIRIO.allSbcModules;

namespace IXRIRIO.SbcXML
{
	/// <summary>
	/// Class for formatting of XML to a frame
	/// </summary>
	public class CXmlFormatter : CFormatter
	{
        /// <summary>
        /// converts the given frame to a CDataFrame
        /// </summary>
        /// <param name="a_Frame">the frame with XML</param>
        public override void read(byte[] a_Frame)
        {
            MemoryStream ms = new MemoryStream(a_Frame);
            XmlTextReader xr = new XmlTextReader(ms);
            // A DTD in the frame raises XmlException instead of being processed.
            xr.DtdProcessing = DtdProcessing.Prohibit;
            // Skipping whitespace lets the fixed Read sequences below land on elements and text
            // even though write indents its output.
            xr.WhitespaceHandling = WhitespaceHandling.None;
            readXML(xr);
            xr.Close();
        }

        /// <summary>
        /// converts the Frame in to an Byte-Array
        /// </summary>
        /// <returns>the Frame as byte[]</returns>
		public override byte[] write()
		{
			MemoryStream ms = new MemoryStream();
			XmlTextWriter xw = new XmlTextWriter(ms, new UTF8Encoding(false));
			xw.Formatting = Formatting.Indented;
			xw.Indentation = 4;
			xw.IndentChar = ' ';
			writeXml(xw);
			xw.Flush();
			// After the flush, Length covers every written byte. Shrinking the capacity to it
			// makes GetBuffer return exactly the document instead of a larger buffer with trailing
			// zeros.
			ms.Capacity = (int)ms.Length;
			xw.Close();
			return (ms.GetBuffer());
		}

	    /// <summary>
	    /// constructs a CXmlDataNode
	    /// </summary>
        /// <returns>an empty CXmlDataNode</returns>
	    public override CDataNode createNode()
	    {
	        return new CXmlDataNode();
	    }


        //-- --- -----------------------------------------------------
		//-- internal methodes

        /// <summary>
        /// read the frame and add the data to the data-list
        /// </summary>
        /// <param name="a_xmlReader">the xml-frame</param>
        /// <exception cref="System.Xml.XmlException">Error Exception</exception>
        private void readXML(XmlTextReader a_xmlReader)
        {
            //--------------------------------------
            //---- now the things are more complicated
            //<Frame>
            //  <StreamType>InData
            a_xmlReader.Read();//<Frame>
            a_xmlReader.Read();//<StreamType>
            a_xmlReader.Read();//value
            a_xmlReader.Read();
            // The reader stands on the StreamType text here only when the frame starts with an XML
            // declaration, as write produces, since the first Read consumes it.
            streamType = a_xmlReader.Value;
            a_xmlReader.Read();
            // Ack, if present, must precede Data. Any other node, including the Frame end tag,
            // ends reading.
            while (a_xmlReader.Read())
            {
                switch (XmlConvert.DecodeName(a_xmlReader.Name))
                {
                    case "Ack":
                        readAck(a_xmlReader);
                        break;
                    case "Data":
                        readData(a_xmlReader);
                        break;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// read the Ack-Informtion
        /// </summary>
        /// <param name="a_xmlReader">the reader</param>
        private void readAck(XmlTextReader a_xmlReader)
        {
            ArrayList al = new ArrayList();
            while (true)
            {
                a_xmlReader.Read();//back to Data
                //-- end tag?
                string s2 = XmlConvert.DecodeName(a_xmlReader.Name);
                if (!(s2 == "Stream" && a_xmlReader.NodeType == XmlNodeType.Element) )
                {
                    break;
                }
                a_xmlReader.Read();//<Nr>
                a_xmlReader.Read();//number
                int sn = Int32.Parse(a_xmlReader.Value);
                a_xmlReader.Read();
                a_xmlReader.Read();//<Count>
                a_xmlReader.Read();//number
                int count = Int32.Parse(a_xmlReader.Value);
                a_xmlReader.Read();
                a_xmlReader.Read();//back to Stream
                //-- add the ack
                al.Add(new CAck(sn, count));
            }
            this.ack = (CAck[])al.ToArray(typeof(CAck));
        }

        /// <summary>
        /// read the Data
        /// </summary>
        /// <param name="a_xmlReader">the reader</param>
        private void readData(XmlTextReader a_xmlReader)
        {
            this.data = new CDataNodeCollection();
            while (true)
            {
                a_xmlReader.Read();//back to the next DataElement
                //-- end tag?
                if (a_xmlReader.NodeType == XmlNodeType.EndElement &&
                    XmlConvert.DecodeName(a_xmlReader.Name) == "Data")
                {
                    break;
                }
                CXmlDataNode cn = new CXmlDataNode();
                cn.name = XmlConvert.DecodeName(a_xmlReader.Name);
                a_xmlReader.Read();//<type>
                a_xmlReader.Read();//type
                string s = a_xmlReader.Value;
                a_xmlReader.Read();//</type>
                a_xmlReader.Read();//<Wert>
                //-- read the text
                a_xmlReader.Read();////#Text oder </Value>
                // Without text the Value element is empty and the reader already stands on the
                // node's end tag, so no further Read follows.
                if (a_xmlReader.NodeType == XmlNodeType.Text)
                {
                    // For example, "Int32[]" resolves to System.Int32[], matching the
                    // objectType.Name written by writeXml.
                    cn.decode(a_xmlReader.Value, Type.GetType("System." + s));
                    a_xmlReader.Read();
                    a_xmlReader.Read();
                }
                else
                {
                    cn.decode("", Type.GetType("System." + s));
                }
                //-- NodeData
                data.Add(cn);
            }
            // This moves onto the Frame end tag, so Data has to be the last section; the caller's
            // next Read then ends its loop.
            a_xmlReader.Read();//back to Data
        }

        /// <summary>
        /// mehtod for converting the Frame in to XML
        /// </summary>
        /// <param name="a_xmlWriter">the textwriter where to write</param>
        private void writeXml(XmlTextWriter a_xmlWriter)
        {
            a_xmlWriter.WriteStartDocument();
            a_xmlWriter.WriteStartElement(XmlConvert.EncodeName("Frame"));
            //-- the type
            a_xmlWriter.WriteElementString(XmlConvert.EncodeName("StreamType"), streamType);
            //-- any Acks
            if (ack.Length != 0)
            {
                // Ack is written before Data, the order readXML expects. Empty sections are left
                // out.
                a_xmlWriter.WriteStartElement(XmlConvert.EncodeName("Ack"));
                foreach (CAck a in ack)
                {
                    a_xmlWriter.WriteStartElement(XmlConvert.EncodeName("Stream"));
                    //--- the Streamnumber
                    a_xmlWriter.WriteElementString(XmlConvert.EncodeName("Nr"), a.stream.ToString());
                    //--- the Sendcount
                    a_xmlWriter.WriteElementString(XmlConvert.EncodeName("Count"), a.unsendCount.ToString());
                    a_xmlWriter.WriteEndElement();
                }
                a_xmlWriter.WriteEndElement();
            }
            //---
            //--- and the Data
            //---
            if (data.Count > 0)
            {
                a_xmlWriter.WriteStartElement(XmlConvert.EncodeName("Data"));

                // Every node must be a CXmlDataNode, as createNode provides, or this cast throws.
                foreach (CXmlDataNode dn in data)
                {
                    a_xmlWriter.WriteStartElement(XmlConvert.EncodeName(dn.name));

                    a_xmlWriter.WriteElementString("Type", dn.objectType.Name);
                    a_xmlWriter.WriteElementString("Value", dn.encode().ToString());

                    a_xmlWriter.WriteEndElement();
                }

                a_xmlWriter.WriteEndElement();
            }
            a_xmlWriter.WriteEndElement();
        }
	}
}
