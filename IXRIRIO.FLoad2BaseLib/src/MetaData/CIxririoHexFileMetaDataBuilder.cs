/*
 * Turns header key/value strings into typed metadata items and validates the collected set before
 * handing it out. addItem picks the item class by the exact key and keeps one instance per key.
 * Single-valued keys reject repeats, while APP_DESC and C11Y_MSG lines accumulate into one shared
 * item, and the item then parses the value. toDictionary gives back the collection, or null when
 * it is empty, after checking the mandatory and dependent keys. Call addItem for every header line
 * first, then call toDictionary once.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  public class CIxririoHexFileMetaDataBuilder
  {
    #region private fields

    /// <summary>
    /// The dictionary is keyed by each item's key string and ordered by it; toDictionary returns
    /// this same instance.
    /// </summary>
    private SortedDictionary<string, IBaseMetaDataItem> m_metaDataDic = new SortedDictionary<string, IBaseMetaDataItem> ();

    #endregion private fields

    #region public methods

    /// <summary>
    /// The item is registered before setValue runs. A value that fails to parse still leaves its
    /// key behind, so a second line with the same single-valued key hits the duplicate error.
    /// </summary>
    public void addItem (string a_strItemKey, string a_strItemValue)
    {
      IBaseMetaDataItem metaDataItem;

      // Keys match exactly and by case, so "fw_ver" falls to the default branch and throws
      // ArgumentException.
      switch (a_strItemKey)
      {
        // Every single-valued key follows this pattern: the first line creates and stores the
        // item, and any later line with that key throws InvalidOperationException.
        case CAliasFileNameMetaDataItem.ITEM_KEY:
          if (m_metaDataDic.ContainsKey (CAliasFileNameMetaDataItem.ITEM_KEY))
          {
            throw new InvalidOperationException ("The alias file name may not be defined multiple times!");
          }

          metaDataItem = new CAliasFileNameMetaDataItem ();
          m_metaDataDic.Add (metaDataItem.key, metaDataItem);
          break;
        case CBaudRateMetaDataItem.ITEM_KEY:
          if (m_metaDataDic.ContainsKey (CBaudRateMetaDataItem.ITEM_KEY))
          {
            throw new InvalidOperationException ("The baud rate may not be defined multiple times!");
          }

          metaDataItem = new CBaudRateMetaDataItem ();
          m_metaDataDic.Add (metaDataItem.key, metaDataItem);
          break;
        // Repeated APP_DESC lines reuse the stored item, so each line adds one
        // description/password pair instead of throwing.
        case CBootloaderStringsMetaDataItem.ITEM_KEY:
          if (m_metaDataDic.ContainsKey (CBootloaderStringsMetaDataItem.ITEM_KEY))
          {
            metaDataItem = m_metaDataDic[CBootloaderStringsMetaDataItem.ITEM_KEY];
          }
          else
          {
            metaDataItem = new CBootloaderStringsMetaDataItem ();
            m_metaDataDic.Add (metaDataItem.key, metaDataItem);
          }
          break;
        case CBusyWaitMetaDataItem.ITEM_KEY:
          if (m_metaDataDic.ContainsKey (CBusyWaitMetaDataItem.ITEM_KEY))
          {
            throw new InvalidOperationException ("The busywait may not be defined multiple times!");
          }

          metaDataItem = new CBusyWaitMetaDataItem ();
          m_metaDataDic.Add (metaDataItem.key, metaDataItem);
          break;
        case CCommunicationParityMetaDataItem.ITEM_KEY:
          if (m_metaDataDic.ContainsKey (CCommunicationParityMetaDataItem.ITEM_KEY))
          {
            throw new InvalidOperationException ("The communication parity may not be defined multiple times!");
          }

          metaDataItem = new CCommunicationParityMetaDataItem ();
          m_metaDataDic.Add (metaDataItem.key, metaDataItem);
          break;
        case CCompatibilityCodeMetaDataItem.ITEM_KEY:
          if (m_metaDataDic.ContainsKey (CCompatibilityCodeMetaDataItem.ITEM_KEY))
          {
            throw new InvalidOperationException ("The compatibility code may not be defined multiple times!");
          }

          metaDataItem = new CCompatibilityCodeMetaDataItem ();
          m_metaDataDic.Add (metaDataItem.key, metaDataItem);
          break;
        // Repeated C11Y_MSG lines likewise reuse the stored item, and each line appends one
        // message to its list.
        case CCompatibilityMessagesMetaDataItem.ITEM_KEY:
          if (m_metaDataDic.ContainsKey (CCompatibilityMessagesMetaDataItem.ITEM_KEY))
          {
            metaDataItem = m_metaDataDic[CCompatibilityMessagesMetaDataItem.ITEM_KEY];
          }
          else
          {
            metaDataItem = new CCompatibilityMessagesMetaDataItem ();
            m_metaDataDic.Add (metaDataItem.key, metaDataItem);
          }
          break;
        case CFirmwareDescriptionIndexMetaDataItem.ITEM_KEY:
          if (m_metaDataDic.ContainsKey (CFirmwareDescriptionIndexMetaDataItem.ITEM_KEY))
          {
            throw new InvalidOperationException ("The firmware desription index may not be defined multiple times!");
          }

          metaDataItem = new CFirmwareDescriptionIndexMetaDataItem ();
          m_metaDataDic.Add (metaDataItem.key, metaDataItem);
          break;
        case CFlagsMetaDataItem.ITEM_KEY:
          if (m_metaDataDic.ContainsKey (CFlagsMetaDataItem.ITEM_KEY))
          {
            throw new InvalidOperationException ("The flags option may not be defined multiple times!");
          }

          metaDataItem = new CFlagsMetaDataItem ();
          m_metaDataDic.Add (metaDataItem.key, metaDataItem);
          break;
        // This key decides in CIxririoHexFile whether blocks are read from the file itself, so
        // allowing it twice would leave the count ambiguous.
        case CHexBlocksCountMetaDataItem.ITEM_KEY:
          if (m_metaDataDic.ContainsKey (CHexBlocksCountMetaDataItem.ITEM_KEY))
          {
            throw new InvalidOperationException ("The hex blocks count may not be defined multiple times!");
          }

          metaDataItem = new CHexBlocksCountMetaDataItem ();
          m_metaDataDic.Add (metaDataItem.key, metaDataItem);
          break;
        case CMaxBaudRateMetaDataItem.ITEM_KEY:
          if (m_metaDataDic.ContainsKey (CMaxBaudRateMetaDataItem.ITEM_KEY))
          {
            throw new InvalidOperationException ("The maximum baud rate may not be defined multiple times!");
          }

          metaDataItem = new CMaxBaudRateMetaDataItem ();
          m_metaDataDic.Add (metaDataItem.key, metaDataItem);
          break;
        case CMaxBusyRetriesMetaDataItem.ITEM_KEY:
          if (m_metaDataDic.ContainsKey (CMaxBusyRetriesMetaDataItem.ITEM_KEY))
          {
            throw new InvalidOperationException ("The maximum busy retries may not be defined multiple times!");
          }

          metaDataItem = new CMaxBusyRetriesMetaDataItem ();
          m_metaDataDic.Add (metaDataItem.key, metaDataItem);
          break;
        case CMaxErrorRetriesMetaDataItem.ITEM_KEY:
          if (m_metaDataDic.ContainsKey (CMaxErrorRetriesMetaDataItem.ITEM_KEY))
          {
            throw new InvalidOperationException ("The maximum error retries may not be defined multiple times!");
          }

          metaDataItem = new CMaxErrorRetriesMetaDataItem ();
          m_metaDataDic.Add (metaDataItem.key, metaDataItem);
          break;
        case CSubVersionMetaDataItem.ITEM_KEY:
          if (m_metaDataDic.ContainsKey (CSubVersionMetaDataItem.ITEM_KEY))
          {
            throw new InvalidOperationException ("The sub version may not be defined multiple times!");
          }

          metaDataItem = new CSubVersionMetaDataItem ();
          m_metaDataDic.Add (metaDataItem.key, metaDataItem);
          break;
        case CVersionMetaDataItem.ITEM_KEY:
          if (m_metaDataDic.ContainsKey (CVersionMetaDataItem.ITEM_KEY))
          {
            throw new InvalidOperationException ("The version may not be defined multiple times!");
          }

          metaDataItem = new CVersionMetaDataItem ();
          m_metaDataDic.Add (metaDataItem.key, metaDataItem);
          break;
        case CVersionTextMetaDataItem.ITEM_KEY:
          if (m_metaDataDic.ContainsKey (CVersionTextMetaDataItem.ITEM_KEY))
          {
            throw new InvalidOperationException ("The version text may not be defined multiple times!");
          }

          metaDataItem = new CVersionTextMetaDataItem ();
          m_metaDataDic.Add (metaDataItem.key, metaDataItem);
          break;
        case CProtocolTypeMetaDataItem.ITEM_KEY:
          if (m_metaDataDic.ContainsKey (CProtocolTypeMetaDataItem.ITEM_KEY))
          {
            throw new InvalidOperationException ("The protocol name may not be defined multiple times!");
          }

          metaDataItem = new CProtocolTypeMetaDataItem ();
          m_metaDataDic.Add (metaDataItem.key, metaDataItem);
          break;
        // Any key outside the known set aborts building, so a header cannot carry extra custom
        // entries.
        default:
          throw new ArgumentException ("Unknown meta data key!");
      }

      // The exception type for a bad value depends on the item: InvalidOperationException,
      // ArgumentException, or a raw int.Parse error.
      metaDataItem.setValue (a_strItemValue);
    }

    public SortedDictionary<string, IBaseMetaDataItem> toDictionary ()
    {
      // With no items, null is returned and none of the checks below run.
      SortedDictionary<string, IBaseMetaDataItem> hexMetaData = m_metaDataDic.Count > 0 ? m_metaDataDic : null;

      if (hexMetaData != null)
      {
        // A header that has any items must include BAUD_RATE, APP_DESC and FW_VER.
        string[] mandatoryItems = new string[] {
          CBaudRateMetaDataItem.ITEM_KEY,
          CBootloaderStringsMetaDataItem.ITEM_KEY,
          CVersionMetaDataItem.ITEM_KEY
        };

        foreach (string mandatoryItem in mandatoryItems)
        {
          if (!hexMetaData.ContainsKey (mandatoryItem))
          {
            throw new InvalidDataException ("Mandatory item \"" + mandatoryItem + "\" missing!");
          }
        }

        // C11Y_CODE may not stand alone; e.g. a header with C11Y_CODE=3 and no C11Y_MSG line
        // throws.
        if (hexMetaData.ContainsKey (CCompatibilityCodeMetaDataItem.ITEM_KEY) && !hexMetaData.ContainsKey (CCompatibilityMessagesMetaDataItem.ITEM_KEY))
        {
          throw new InvalidDataException ("When using the compatibility code option, there must be one compatibility message at least!");
        }
      }


      // The live dictionary is returned, not a copy, so later addItem calls would change what the
      // caller holds.
      return hexMetaData;
    }

    #endregion public methods
  }
}
