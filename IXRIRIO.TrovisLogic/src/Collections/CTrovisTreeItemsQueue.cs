/*
 * Hands out the items of a caller-supplied list one at a time through a forward-only cursor, so
 * values are written into or read from items in list order. Apply methods write a value into the
 * next item, dequeue methods read one back, and skipParams advances past items unread. Every item
 * taken passes through checkInvalidFlag, so invalidDeqeuedItemsCount tallies the flagged items
 * consumed so far.
 */
using System;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisLogic.Collections
{
  public class CTrovisTreeItemsQueue
  {
    /// <summary>
    /// Index of the next item to hand out; nothing in this class moves it backwards.
    /// </summary>
    private Int32 m_offset;
    private System.Collections.Generic.IList<ITreeItem> m_parameters;

    /// <summary>
    /// Items left ahead of the cursor; skipping past the end makes it negative, e.g. 3 items then
    /// skipParams(5) gives -2.
    /// </summary>
    public Int32 count { get { return m_parameters.Count - m_offset; } }
    public Int32 invalidDeqeuedItemsCount { get; private set; }

    public CTrovisTreeItemsQueue(System.Collections.Generic.IList<ITreeItem> a_params)
    {
      m_parameters = a_params ?? throw new ArgumentNullException("The ITreeItem list may not be null!");
    }

    public ITreeItem applyDoubleValue(Double a_value)
    {
      ITreeItem treeItem = dequeueTreeItem();
      treeItem.doubleValue = a_value;
      checkInvalidFlag(treeItem);
      return treeItem;
    }

    /// <summary>
    /// A null value leaves the item's stored double as it was, but the item is still consumed and
    /// its flag counted; 2.5 with factor 10 stores 25.
    /// </summary>
    public ITreeItem applyDoubleValue(Double? a_value, Double a_scalingFactor = 1.0d)
    {
      ITreeItem treeItem = dequeueTreeItem();
      if (a_value != null)
      {
        treeItem.doubleValue = (Double)a_value * a_scalingFactor;
      }
      checkInvalidFlag(treeItem);
      return treeItem;
    }

    public ITreeItem applyIntValue(Int32 a_value)
    {
      ITreeItem treeItem = dequeueTreeItem();
      treeItem.intValue = a_value;
      checkInvalidFlag(treeItem);
      return treeItem;
    }

    public ITreeItem applyIntValue(Int32? a_value, Int32 a_scalingFactor = 1)
    {
      ITreeItem treeItem = dequeueTreeItem();
      if (a_value != null)
      {
        treeItem.intValue = ((Int32)a_value) * a_scalingFactor;
      }
      checkInvalidFlag(treeItem);
      return treeItem;
    }

    public ITreeItem applyStringValue(String a_value)
    {
      ITreeItem treeItem = dequeueTreeItem();
      treeItem.Value = a_value;
      checkInvalidFlag(treeItem);
      return treeItem;
    }

    private void checkInvalidFlag(ITreeItem a_treeItem)
    {
      // Constant string items are never counted, whatever flags they carry.
      if (!(a_treeItem is TConstStringITreeItem))
      {
        if (a_treeItem.parameterFlags.HasFlag(TParameterFlags.Invalid))
        {
          invalidDeqeuedItemsCount++;
        }
      }
    }

    public Double dequeueDoubleValue()
    {
      ITreeItem treeItem = dequeueTreeItem();
      checkInvalidFlag(treeItem);
      return treeItem.doubleValue;
    }

    public Int32 dequeueIntValue()
    {
      ITreeItem treeItem = dequeueTreeItem();
      checkInvalidFlag(treeItem);
      return treeItem.intValue;
    }

    public String dequeueStringValue()
    {
      ITreeItem treeItem = dequeueTreeItem();
      checkInvalidFlag(treeItem);
      return treeItem.Value;
    }

    private ITreeItem dequeueTreeItem()
    {
      // The cursor moves only after the indexer returns, so a read past the end does not advance
      // it.
      ITreeItem treeItem = m_parameters[m_offset];
      m_offset++;
      return treeItem;
    }

    public void skipParams(Int32 a_paramsCountToSkip = 1)
    {
      if (a_paramsCountToSkip < 0)
      {
        throw new ArgumentOutOfRangeException("The paramsCountToSkip argument may not be smaller than zero!");
      }
      m_offset += a_paramsCountToSkip;
    }
  }
}
