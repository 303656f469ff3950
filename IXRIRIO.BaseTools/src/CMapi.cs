using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace IXRIRIO.Win32Mapi
{
    /// <summary>
    /// Mails a message through Windows' Simple MAPI (MAPISendMail of MAPI32): the user's default
    /// mail client opens with the recipients, subject, text and attachments filled in.
    /// </summary>
    public class CMapi
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string pathName;
            public string fileName;
            public IntPtr fileType;
        }

        public const int MAPI_LOGON_UI = 0x00000001;
        public const int MAPI_DIALOG = 0x00000008;
        public const int MAPI_TO = 1;
        public const int MAPI_CC = 2;

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        public static extern int MAPISendMail(IntPtr lhSession, IntPtr ulUIParam, MapiMessage lpMessage, int flFlags, int ulReserved);

        private static readonly String[] m_astrErrors = new String[] {
            "OK", "User abort", "General MAPI failure", "MAPI login failure", "Disk full",
            "Insufficient memory", "Access denied", "-unknown-", "Too many sessions", "Too many files",
            "Too many recipients", "Attachment not found", "Attachment open failure",
            "Attachment write failure", "Unknown recipient", "Bad recipient type", "No messages",
            "Invalid message", "Text too large", "Invalid session", "Type not supported",
            "Ambiguous recipient", "Message in use", "Network failure", "Invalid edit fields",
            "Invalid recipients", "Not supported" };

        private List<MapiRecipDesc> m_recipients = new List<MapiRecipDesc>();
        private List<String> m_attachments = new List<String>();
        private int m_iLastError;
        private String m_strLastException;

        public void AddRecip(String a_strEMail)
        {
            AddRecip(a_strEMail, null, false);
        }

        /// <summary>
        /// Without a display name the address is shown.
        /// </summary>
        public void AddRecip(String a_strEMail, String a_strName, bool a_bCC)
        {
            MapiRecipDesc recip = new MapiRecipDesc();
            recip.recipClass = a_bCC ? MAPI_CC : MAPI_TO;
            recip.name = String.IsNullOrEmpty(a_strName) ? a_strEMail : a_strName;
            recip.address = "SMTP:" + a_strEMail;
            m_recipients.Add(recip);
        }

        public void Attach(String a_strFilename)
        {
            m_attachments.Add(a_strFilename);
        }

        public bool Send(String a_strSubject)
        {
            return Send(a_strSubject, null);
        }

        /// <summary>
        /// Opens the mail client's send dialog. True means the message was handed to the client.
        /// </summary>
        public bool Send(String a_strSubject, String a_strText)
        {
            MapiMessage msg = new MapiMessage();
            msg.subject = a_strSubject;
            msg.noteText = a_strText;
            msg.recipCount = m_recipients.Count;
            msg.recips = toBuffer(m_recipients);
            List<MapiFileDesc> files = new List<MapiFileDesc>();
            foreach (String strFile in m_attachments)
            {
                MapiFileDesc file = new MapiFileDesc();
                // -1: the client places the attachment itself
                file.position = -1;
                file.pathName = strFile;
                file.fileName = System.IO.Path.GetFileName(strFile);
                files.Add(file);
            }
            msg.fileCount = files.Count;
            msg.files = toBuffer(files);
            m_strLastException = null;
            try
            {
                m_iLastError = MAPISendMail(IntPtr.Zero, IntPtr.Zero, msg, MAPI_LOGON_UI | MAPI_DIALOG, 0);
            }
            catch (Exception exception)
            {
                // no MAPI32 on this system
                m_iLastError = 2;
                m_strLastException = exception.Message;
            }
            finally
            {
                freeBuffer<MapiRecipDesc>(msg.recips, msg.recipCount);
                freeBuffer<MapiFileDesc>(msg.files, msg.fileCount);
            }
            return m_iLastError == 0;
        }

        /// <summary>
        /// Text of the last Send's MAPI error code.
        /// </summary>
        public String Error()
        {
            String strError = (m_iLastError >= 0 && m_iLastError < m_astrErrors.Length) ? m_astrErrors[m_iLastError] : "-unknown-";
            if (m_strLastException != null)
            {
                strError += ": " + m_strLastException;
            }
            return "MAPI error [" + m_iLastError + "] " + strError;
        }

        /// <summary>
        /// Escapes the HTML characters and turns the line breaks into &lt;br&gt;.
        /// </summary>
        public static String convertToHTMLString(String a_strText)
        {
            StringBuilder html = new StringBuilder();
            foreach (char c in a_strText.Replace("\r\n", "\n"))
            {
                switch (c)
                {
                    case '&': html.Append("&amp;"); break;
                    case '<': html.Append("&lt;"); break;
                    case '>': html.Append("&gt;"); break;
                    case '"': html.Append("&quot;"); break;
                    case '\n': html.Append("<br>\r\n"); break;
                    default: html.Append(c); break;
                }
            }
            return html.ToString();
        }

        private static IntPtr toBuffer<T>(List<T> a_items)
        {
            if (a_items.Count == 0)
            {
                return IntPtr.Zero;
            }
            int iSize = Marshal.SizeOf(typeof(T));
            IntPtr buffer = Marshal.AllocHGlobal(iSize * a_items.Count);
            for (int i = 0; i < a_items.Count; i++)
            {
                Marshal.StructureToPtr(a_items[i], new IntPtr(buffer.ToInt64() + i * iSize), false);
            }
            return buffer;
        }

        private static void freeBuffer<T>(IntPtr a_buffer, int a_iCount)
        {
            if (a_buffer == IntPtr.Zero)
            {
                return;
            }
            int iSize = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < a_iCount; i++)
            {
                Marshal.DestroyStructure(new IntPtr(a_buffer.ToInt64() + i * iSize), typeof(T));
            }
            Marshal.FreeHGlobal(a_buffer);
        }
    }
}
