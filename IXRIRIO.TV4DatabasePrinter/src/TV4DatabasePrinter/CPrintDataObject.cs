using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.PrUtils;
using IXRIRIO.TroDatabasePrinter;
using IXRIRIO.TroFileManager;
using IXRIRIO.TrovisView4Logic;

namespace IXRIRIO.TV4DatabasePrinter
{
	/// <summary>
	/// What is printed of a directory and how: its parameters (with comments), the customer data
	/// of the project and a table of contents, laid out on pages of the chosen paper and printed
	/// on the chosen printer. Rebuild collects the entries, BuildPages lays them out.
	/// </summary>
	public class CPrintDataObject
	{
		public enum PrintTypes
		{
			MultiplePages,
		}

		/// <summary>
		/// WPF units (1/96 inch) per hundredth of an inch, the unit of the printer settings.
		/// </summary>
		private const double UNITS_PER_HUNDREDTH_INCH = 0.96;

		private static readonly CBaseLanguageResourceManager s_rm = new CBaseLanguageResourceManager("TV4DatabasePrinterLanguages.xml");

		private readonly IBaseDirectoryTreeNode m_directory;
		private readonly CTroProjectData m_projectData;
		private readonly string m_strTitle;
		private readonly List<KeyValuePair<PrItemTypes, IBaseTreeNode>> m_items = new List<KeyValuePair<PrItemTypes, IBaseTreeNode>>();

		public CPrintDataObject(IBaseDirectoryTreeNode a_directory, CTroProjectData a_projectData, string a_strTitle, string a_strLanguage, TPrintOptions a_options)
		{
			m_directory = a_directory;
			m_projectData = a_projectData;
			m_strTitle = a_strTitle;
			s_rm.setLanguage(a_strLanguage);
			PrintDirectly = (a_options & TPrintOptions.PRINT_DIRECTLY) != 0;
			PrintType = PrintTypes.MultiplePages;
			ChkKundendaten = true;
			ChkInhaltsverzeichnis = true;
			ChkKommentare = true;
			ChkGrafiken = true;
			printDocument = new PrintDocument();
			PrinterName = printDocument.PrinterSettings.PrinterName;
			PageSettings = printDocument.DefaultPageSettings;
			PrinterSettings = printDocument.PrinterSettings;
		}

		public CPrintSetup SetupDialog { get; set; }
		public PrintTypes PrintType { get; private set; }
		public bool PrintDirectly { get; set; }

		public bool ChkKundendaten { get; set; }
		public bool ChkInhaltsverzeichnis { get; set; }
		public bool ChkKommentare { get; set; }
		public bool ChkGrafiken { get; set; }

		public PrintDocument printDocument { get; private set; }
		public PageSettings PageSettings { get; set; }

		public PrinterSettings PrinterSettings
		{
			get { return printDocument.PrinterSettings; }
			set
			{
				printDocument.PrinterSettings = value;
				PrinterName = value.PrinterName;
			}
		}

		public string PrinterName { get; set; }

		public bool Landscape { get { return PageSettings.Landscape; } }
		public double PaperWidth { get { return (Landscape ? PageSettings.PaperSize.Height : PageSettings.PaperSize.Width) * UNITS_PER_HUNDREDTH_INCH; } }
		public double PaperHeight { get { return (Landscape ? PageSettings.PaperSize.Width : PageSettings.PaperSize.Height) * UNITS_PER_HUNDREDTH_INCH; } }
		public double MarginLeft { get { return PageSettings.Margins.Left * UNITS_PER_HUNDREDTH_INCH; } }
		public double MarginRight { get { return PageSettings.Margins.Right * UNITS_PER_HUNDREDTH_INCH; } }
		public double MarginTop { get { return PageSettings.Margins.Top * UNITS_PER_HUNDREDTH_INCH; } }
		public double MarginBottom { get { return PageSettings.Margins.Bottom * UNITS_PER_HUNDREDTH_INCH; } }

		public FixedDocument FixedDocument { get; private set; }
		public List<CPrFixedPage> fullPageList { get; private set; }
		public int maxSeiten { get { return fullPageList == null ? 0 : fullPageList.Count; } }

		/// <summary>
		/// The pages printed, counted from 1; 0 for the first or the last page.
		/// </summary>
		public int iPrintFromPage { get; set; }
		public int iPrintToPage { get; set; }

		public string Translate(string a_strID)
		{
			return s_rm.getString(a_strID);
		}

		public IEnumerable<string> GetPrinterList()
		{
			return PrinterSettings.InstalledPrinters.Cast<string>();
		}

		/// <summary>
		/// Collects the visible entries of the directory, in tree order, into a new document.
		/// </summary>
		public void Rebuild()
		{
			FixedDocument = new FixedDocument();
			fullPageList = new List<CPrFixedPage>();
			m_items.Clear();
			collect(m_directory);
		}

		private void collect(IBaseTreeNode a_node)
		{
			if (!a_node.isItemVisible)
			{
				return;
			}
			switch (a_node.treeItemType)
			{
				case TTreeItemTypes.Directory:
					m_items.Add(new KeyValuePair<PrItemTypes, IBaseTreeNode>(PrItemTypes.DIRECTORY, a_node));
					break;
				case TTreeItemTypes.Parameter:
					m_items.Add(new KeyValuePair<PrItemTypes, IBaseTreeNode>(PrItemTypes.PARAMETER, a_node));
					break;
				case TTreeItemTypes.Separator:
					m_items.Add(new KeyValuePair<PrItemTypes, IBaseTreeNode>(PrItemTypes.SEPARATOR_ENDE, a_node));
					break;
			}
			foreach (IBaseTreeNode child in a_node.childNodes)
			{
				collect(child);
			}
		}

		/// <summary>
		/// Lays the entries out on pages: the customer data and the contents first (when chosen),
		/// then each directory with its parameters; every page gets the header and its number.
		/// </summary>
		public void BuildPages()
		{
			CPrFixedPage page = newPage();
			if (ChkKundendaten && m_projectData != null)
			{
				page.Title3(Translate("TV4Print.CustomerData"));
				foreach (string strLine in new[] { m_projectData.project, m_projectData.where, m_projectData.who, m_projectData.more })
				{
					page.WriteTextBlock(strLine ?? "");
				}
				page.Trennzeile();
			}
			if (ChkInhaltsverzeichnis)
			{
				page.Title3(Translate("TV4Print.Content"));
				page.SetContentTabs();
				foreach (IBaseTreeNode directory in m_items.Where(i => i.Key == PrItemTypes.DIRECTORY).Select(i => i.Value))
				{
					page = pageWithRoom(page);
					page.Tab_Goto(depth(directory));
					page.WriteTextBlock(directory.treeItemDirectory.name);
				}
				page = newPage();
			}
			for (int i = 0; i < m_items.Count; i++)
			{
				page = pageWithRoom(page);
				IBaseTreeNode node = m_items[i].Value;
				switch (m_items[i].Key)
				{
					case PrItemTypes.DIRECTORY:
						page.newLine(8);
						page.TitleLeftUnderlined(node.treeItemDirectory.name);
						page.newLine();
						CTV4Directory directory = node.treeItemDirectory as CTV4Directory;
						if (ChkGrafiken && directory != null && directory.hasSIF)
						{
							page = printGraphic(page, (CWPF_SIFWrapper)directory.sifGUI);
						}
						break;
					case PrItemTypes.SEPARATOR_ENDE:
						page.Trennzeile();
						break;
					case PrItemTypes.PARAMETER:
						IBaseParameter parameter = node.treeItemParameter;
						page.CR();
						page.Tab_Goto(1);
						page.WriteTextRawTrim(parameter.name, 0, 0, 310);
						page.Tab_Goto(3);
						page.WriteTextRawTrim(parameter.getProcessed(), 0, 0, 160);
						page.Tab_Goto(5);
						page.WriteTextRawTrim(parameter.unit, 0, 0, 60);
						page.maxLineHeight = page.TextSize("X").Height;
						page.newLine();
						if (ChkKommentare && !string.IsNullOrEmpty(parameter.comment))
						{
							page.Tab_Goto(1);
							page.FontStyle = FontStyles.Italic;
							page.WriteTextBlock(parameter.comment);
							page.TextDefault();
						}
						break;
				}
				if (SetupDialog != null)
				{
					SetupDialog.progressValue = 100.0 * (i + 1) / m_items.Count;
				}
			}
			for (int i = 0; i < fullPageList.Count; i++)
			{
				fullPageList[i].FootPagination(Translate("TV4Print.Page") + " ", i + 1, fullPageList.Count, m_strTitle ?? "");
				PageContent content = new PageContent();
				((System.Windows.Markup.IAddChild)content).AddChild(fullPageList[i].fixedPage);
				FixedDocument.Pages.Add(content);
			}
		}

		/// <summary>
		/// The directory's SIF graphic at its smallest print size, narrowed to the room of the page,
		/// on a new page when it does not fit below the title; a SIF that asks for no width takes the
		/// width of the page.
		/// </summary>
		private CPrFixedPage printGraphic(CPrFixedPage a_page, CWPF_SIFWrapper a_sif)
		{
			Size size = a_sif.getMinPrintSize();
			if (size.Width == 0)
			{
				size.Width = a_page.RestX;
			}
			if (size.Width <= 0 || size.Height <= 0)
			{
				return a_page;
			}
			DrawingGroup drawing = new DrawingGroup();
			using (DrawingContext context = drawing.Open())
			{
				a_sif.print(context, new Rect(size));
			}
			CPrFixedPage page = a_page.RestY < size.Height * Math.Min(1.0, a_page.RestX / size.Width) ? newPage() : a_page;
			double fScale = Math.Min(1.0, Math.Min(page.RestX / size.Width, page.RestY / size.Height));
			page.AddImage(new Image() { Source = new DrawingImage(drawing), Width = size.Width * fScale, Height = size.Height * fScale });
			page.newLine();
			return page;
		}

		private CPrFixedPage pageWithRoom(CPrFixedPage a_page)
		{
			// A line needs about twice the height of the text.
			return a_page.RestY < 2 * a_page.TextSize("X").Height ? newPage() : a_page;
		}

		private CPrFixedPage newPage()
		{
			CPrFixedPage page = new CPrFixedPage(this);
			page.Init();
			page.TextDefault();
			page.ShowHeader();
			if (m_strTitle != null && fullPageList.Count == 0)
			{
				page.Title2(m_strTitle);
			}
			fullPageList.Add(page);
			return page;
		}

		private int depth(IBaseTreeNode a_node)
		{
			int nDepth = 0;
			for (IBaseTreeNode node = a_node; node != m_directory && node.parentTreeNode != null; node = node.parentTreeNode)
			{
				nDepth++;
			}
			return nDepth;
		}

		/// <summary>
		/// Prints the pages from iPrintFromPage to iPrintToPage on the chosen printer.
		/// </summary>
		public void PrintPages()
		{
			int nFrom = Math.Max(1, iPrintFromPage);
			int nTo = iPrintToPage <= 0 ? maxSeiten : Math.Min(maxSeiten, iPrintToPage);
			PrintDialog dlg = new PrintDialog() { PrintQueue = new LocalPrintServer().GetPrintQueue(PrinterName) };
			dlg.PrintDocument(new CPageRangePaginator(FixedDocument.DocumentPaginator, nFrom - 1, nTo - nFrom + 1), m_strTitle ?? "");
		}

		/// <summary>
		/// The pages of a document from a first page on.
		/// </summary>
		private class CPageRangePaginator : DocumentPaginator
		{
			private readonly DocumentPaginator m_paginator;
			private readonly int m_nFirst;
			private readonly int m_nCount;

			public CPageRangePaginator(DocumentPaginator a_paginator, int a_nFirst, int a_nCount)
			{
				m_paginator = a_paginator;
				m_nFirst = a_nFirst;
				m_nCount = a_nCount;
			}

			public override DocumentPage GetPage(int a_nPageNumber) { return m_paginator.GetPage(m_nFirst + a_nPageNumber); }
			public override bool IsPageCountValid { get { return true; } }
			public override int PageCount { get { return m_nCount; } }
			public override Size PageSize { get { return m_paginator.PageSize; } set { m_paginator.PageSize = value; } }
			public override IDocumentPaginatorSource Source { get { return m_paginator.Source; } }
		}
	}
}
