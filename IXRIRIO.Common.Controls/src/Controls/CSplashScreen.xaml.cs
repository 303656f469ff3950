using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace IXRIRIO.Common.Controls
{
	/// <summary>
	/// Interaction logic for CSplashScreen.xaml
	/// </summary>
	public partial class CSplashScreen : UserControl
	{
		#region Dependency property definitions

		/// <summary>
		/// Dependency property for the image source
		/// </summary>
		public static readonly DependencyProperty imageSourceProperty = DependencyProperty.Register("imageSource",
		                                                                                           typeof (ImageSource),
		                                                                                           typeof (CSplashScreen));

		/// <summary>
		/// Dependency property for the dimensions of the progress bar
		/// </summary>
		public static readonly DependencyProperty progressBarHeightProperty = DependencyProperty.Register("progressBarHeight",
		                                                                                                  typeof (double),
		                                                                                                  typeof (CSplashScreen));

		/// <summary>
		/// Dependency property for text
		/// </summary>
		public static readonly DependencyProperty textProperty = DependencyProperty.Register("text",
		                                                                                     typeof (string),
		                                                                                     typeof (CSplashScreen));

		/// <summary>
		/// Dependency property for the text style
		/// </summary>
		public static readonly DependencyProperty textStyleProperty = DependencyProperty.Register("textStyle",
		                                                                                          typeof (Style),
		                                                                                          typeof (CSplashScreen));

		#endregion Dependency property definitions

		#region Public members
		/// <summary>
		/// Public accessor for image source
		/// </summary>
		public ImageSource imageSource
		{
			// A null image shows nothing, since the image binds to this property.
			get { return (ImageSource)GetValue(imageSourceProperty); }
			set { SetValue(imageSourceProperty, value); }
		}

		/// <summary>
		/// Public accessor for the height of the progress bar
		/// </summary>
		public double progressBarHeight
		{
			// Nothing in this control reads this value; it defaults to 0.0.
			get { return (double)GetValue(progressBarHeightProperty); }
			set { SetValue(progressBarHeightProperty, value); }
		}

		/// <summary>
		/// Public accessor for text string
		/// </summary>
		public string text 
		{
			get { return (string)GetValue(textProperty); }
			set { SetValue(textProperty, value); }
		}

		/// <summary>
		/// public accessor for text style
		/// </summary>
		public Style textStyle
		{
			get { return (Style)GetValue(textStyleProperty); }
			set { SetValue(textStyleProperty, value); }
		}

		#endregion Public members

		#region Constructor
		/// <summary>
		/// The logo resources are merged after InitializeComponent and before the lookup, otherwise
		/// FindResource would throw.
		/// </summary>
		public CSplashScreen()
		{
			InitializeComponent();
			
			// The pack URI requires the IXRIRIO.Common.Controls assembly to contain the logo
			// dictionary at this path.
			Resources.MergedDictionaries.Add(new ResourceDictionary
				{
					Source = new System.Uri("pack://application:,,,/IXRIRIO.Common.Controls;Component/Images/IxririoLogo.xaml")
				});
			// Overrides any imageSource set earlier; a value set after construction replaces the
			// logo.
			imageSource = (ImageSource) FindResource("IxririoLogoImage");
		}
		#endregion
	}

}
