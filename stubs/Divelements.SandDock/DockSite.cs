// Stand-in for Divelements.SandDock (docking library, not served here): a dock site that hosts the windows it is given at their sides; product activation refuses every key.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Divelements.SandDock
{
	/// <summary>
	/// Hosts docked windows around its document content: each window is shown at the side it is
	/// docked to, windows docked to the same side share that side as tabs.
	/// </summary>
	public class DockSite : DockPanel
	{
		private static bool s_bActivated;
		private readonly Dictionary<Dock, TabControl> m_sides = new Dictionary<Dock, TabControl>();
		private readonly ContentControl m_document = new ContentControl();

		public DockSite()
		{
			LastChildFill = true;
			Children.Add(m_document);
		}

		/// <summary>
		/// The product key check of the library. No key is known to this stand-in, so every key is
		/// refused and the library stays unactivated.
		/// </summary>
		public static bool ActivateProduct(string a_strKey)
		{
			s_bActivated = false;
			return s_bActivated;
		}

		public static bool isActivated
		{
			get { return s_bActivated; }
		}

		/// <summary>
		/// The content in the middle that the docked windows surround.
		/// </summary>
		public object DocumentContent
		{
			get { return m_document.Content; }
			set { m_document.Content = value; }
		}

		public IEnumerable<DockableWindow> Windows
		{
			get { return m_sides.Values.SelectMany(side => side.Items.OfType<TabItem>()).Select(tab => (DockableWindow)tab.Content); }
		}

		/// <summary>
		/// Docks the window at the given side and shows it there.
		/// </summary>
		public void Dock(DockableWindow a_window, Dock a_side)
		{
			if (a_window.DockSite != null)
			{
				a_window.DockSite.Undock(a_window);
			}
			TabControl side;
			if (!m_sides.TryGetValue(a_side, out side))
			{
				side = new TabControl() { TabStripPlacement = System.Windows.Controls.Dock.Bottom };
				side.Width = (a_side == System.Windows.Controls.Dock.Left || a_side == System.Windows.Controls.Dock.Right) ? 250 : double.NaN;
				side.Height = (a_side == System.Windows.Controls.Dock.Top || a_side == System.Windows.Controls.Dock.Bottom) ? 200 : double.NaN;
				SetDock(side, a_side);
				m_sides.Add(a_side, side);
				// The document content stays the last child, so it fills what the sides leave.
				Children.Insert(Children.Count - 1, side);
			}
			TabItem tab = new TabItem() { Header = a_window.Title, Content = a_window };
			side.Items.Add(tab);
			side.SelectedItem = tab;
			a_window.DockSite = this;
			a_window.DockSide = a_side;
		}

		public void Undock(DockableWindow a_window)
		{
			foreach (KeyValuePair<Dock, TabControl> side in m_sides.ToList())
			{
				TabItem tab = side.Value.Items.OfType<TabItem>().FirstOrDefault(t => t.Content == a_window);
				if (tab != null)
				{
					tab.Content = null;
					side.Value.Items.Remove(tab);
					if (side.Value.Items.Count == 0)
					{
						Children.Remove(side.Value);
						m_sides.Remove(side.Key);
					}
				}
			}
			a_window.DockSite = null;
		}

		/// <summary>
		/// Brings a docked window to the front of its side.
		/// </summary>
		public void Activate(DockableWindow a_window)
		{
			TabControl side;
			if (a_window.DockSite == this && m_sides.TryGetValue(a_window.DockSide, out side))
			{
				side.SelectedItem = side.Items.OfType<TabItem>().First(t => t.Content == a_window);
			}
		}
	}

	/// <summary>
	/// A window with a title that a dock site hosts.
	/// </summary>
	public class DockableWindow : ContentControl
	{
		public string Title { get; set; }
		public Guid Guid { get; set; }
		public DockSite DockSite { get; internal set; }
		public Dock DockSide { get; internal set; }
	}
}
