/*
 * Keeps the toolkit color picker's recent-colors list across restarts by storing it in a per-user
 * registry key. The constructor loads the stored entries into RecentColors and only then
 * subscribes to CollectionChanged, so loading writes nothing back. When the popup closes, the
 * selected color is appended unless it is already there, and every resulting change to the
 * collection rewrites the whole key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace IXRIRIO.CommonWPF4Controls
{
  public class CColorPickerEx : Xceed.Wpf.Toolkit.ColorPicker
  {
    public CColorPickerEx()
    {
      IXRIRIO.CommonWPFControls.CWPFCommonLanguages.rm.translateControl(this);
      IXRIRIO.CommonWPFControls.CWPFCommonLanguages.rm.languageChangedEvent += rm_languageChangedEvent;

      this.RecentColors.Clear();
      Microsoft.Win32.RegistryKey keyRoot = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\IXRIRIO AG\CommonWPF4Controls\CColorPickerEx");
      if (keyRoot != null)
      {
        string[] values = keyRoot.GetValueNames();

        // Reading stops at the first missing ColorN, so entries must be numbered from 0 without
        // gaps, and a NameN value is expected for each ColorN.
        for (int i = 0; values.Contains("Color" + i); i++)
        {
          string strName = keyRoot.GetValue("Name" + i).ToString();
          // The value is stored as a QWord and reads back as a long; its low 32 bits hold ARGB,
          // e.g. 0xFF102030 gives A=255, R=16, G=32, B=48.
          uint a_nValue = (uint)(long)keyRoot.GetValue("Color" + i);
          Xceed.Wpf.Toolkit.ColorItem item = new Xceed.Wpf.Toolkit.ColorItem(System.Windows.Media.Color.FromArgb((byte)(a_nValue >> 24), (byte)(a_nValue >> 16), (byte)(a_nValue >> 8), (byte)(a_nValue)), strName);
          RecentColors.Add(item);
        }

        keyRoot.Close();
      }

      RecentColors.CollectionChanged += RecentColors_CollectionChanged;

      System.ComponentModel.DependencyPropertyDescriptor.FromProperty(Xceed.Wpf.Toolkit.ColorPicker.IsOpenProperty, typeof(Xceed.Wpf.Toolkit.ColorPicker)).AddValueChanged(this, onIsOpenPropertyChanged);
    }

    void onIsOpenPropertyChanged(object sender, EventArgs e)
    {
      // Runs only when the popup has just closed; duplicates are found by color alone, not by
      // name.
      if (IsOpen == false)
      {
        // test, if value already exist
        foreach (Xceed.Wpf.Toolkit.ColorItem item in this.RecentColors)
        {
          if (item.Color == this.SelectedColor)
          {
            return;
          }
        }

        this.RecentColors.Add(new Xceed.Wpf.Toolkit.ColorItem(this.SelectedColor, this.SelectedColor.ToString()));

        // if only allowed count is reached, then remove first color
        if (this.RecentColors.Count >= 10)
        {
          this.RecentColors.RemoveAt(0);
        }
      }
    }

    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);
    }

    void RecentColors_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      Microsoft.Win32.RegistryKey keyRoot = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\IXRIRIO AG\CommonWPF4Controls\CColorPickerEx");
      // Starts from every existing value name and strikes out each one rewritten below, so the
      // names left over belong to entries beyond the current count and are deleted.
      List<string> toDelValues = new List<string>(keyRoot.GetValueNames());

      for (int i = 0; i < RecentColors.Count; i++)
      {
        // Packs A, R, G, B into one uint with the highest byte first, matching the unpacking in
        // the constructor.
        uint nValue = RecentColors[i].Color.A;
        nValue <<= 8;
        nValue |= RecentColors[i].Color.R;
        nValue <<= 8;
        nValue |= RecentColors[i].Color.G;
        nValue <<= 8;
        nValue |= RecentColors[i].Color.B;

        keyRoot.SetValue("Color" + i, nValue, Microsoft.Win32.RegistryValueKind.QWord);
        keyRoot.SetValue("Name" + i, RecentColors[i].Name.ToString());
        toDelValues.Remove("Color" + i);
        toDelValues.Remove("Name" + i);
      }

      foreach(string strDelVal in toDelValues)
      {
        keyRoot.DeleteValue(strDelVal);
      }

      keyRoot.Close();
    }

    void rm_languageChangedEvent(object sender, EventArgs e)
    {
      IXRIRIO.CommonWPFControls.CWPFCommonLanguages.rm.translateControl(this);
    }
  }
}
