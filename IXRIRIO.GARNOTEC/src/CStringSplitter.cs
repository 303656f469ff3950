/*
 * Splits text on a separator string one piece at a time, keeping a read position and a count of
 * pieces returned so far.
 */
using System;

namespace IXRIRIO.GARNOTEC
{
   public class CStringSplitter
   {
      private string m_strText;
      private string m_strSplitter;
      private int m_nPos;
      private int m_nPartCount;

      public CStringSplitter(string a_strText, string a_strSplitter)
      {
         m_strText = a_strText;
         m_strSplitter = a_strSplitter;
         m_nPos = 0;
         m_nPartCount = 0;
      }

      public int partCount
      {
         get
         {
            return m_nPartCount;
         }
      }

      /// <summary>
      /// Returns the text up to the next separator and moves past it; when no separator remains, it
      /// returns the rest and sets a_bIsLastPart. For example, "a,,b" split on "," gives "a", "",
      /// "b". Callers must stop after the last part, since the position then lies beyond the text
      /// and IndexOf throws.
      /// </summary>
      public string getNextPart(ref bool a_bIsLastPart)
      {
         int nNextSplitterPos = m_strText.IndexOf(m_strSplitter, m_nPos);
         if(nNextSplitterPos < 0)
         {
            nNextSplitterPos = m_strText.Length;
            a_bIsLastPart = true;
         }
         else
         {
            a_bIsLastPart = false;
         }

         string strTextPart = m_strText.Substring(m_nPos, nNextSplitterPos - m_nPos);
         m_nPos = nNextSplitterPos + m_strSplitter.Length;
         m_nPartCount++;

         return strTextPart;
      }
   }
}
