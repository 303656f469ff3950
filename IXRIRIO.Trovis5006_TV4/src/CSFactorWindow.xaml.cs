/*
 * Dialog window that exposes a scale factor sf1 (default 1.0) and a nullable isStandardView flag
 * (default true) as dependency properties. The constructor builds the XAML, takes the main
 * window's icon, translates the controls and makes the window its own DataContext, so XAML
 * bindings resolve against these two properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.Trovis5006_TV4
{
	/// <summary>
	/// Interaction logic for CSFactorWindow.xaml
	/// </summary>
    public partial class CSFactorWindow : Window
    {
        public static DependencyProperty sf1Property =
            DependencyProperty.Register("sf1", typeof(double), typeof(CSFactorWindow), new
                FrameworkPropertyMetadata(1.0));

        public double sf1
        {
            get { return (double)GetValue(sf1Property); }
            set { SetValue(sf1Property, value); }
        }

        public static DependencyProperty isStandardViewProperty =
            DependencyProperty.Register("isStandardView", typeof(bool?), typeof(CSFactorWindow), new
                FrameworkPropertyMetadata((Boolean?)true));

        public Boolean? isStandardView
        {
            get { return (Boolean?)GetValue(isStandardViewProperty); }
            set { SetValue(isStandardViewProperty, value); }
        }

        public CSFactorWindow()
        {
            // This runs first because translateControl needs the built controls.
            // Application.Current.MainWindow must already exist when the icon is copied.
            this.InitializeComponent();
            // obtain the window icon from the main window
            this.Icon = Application.Current.MainWindow.Icon;

            CStaticLanguage.rm.translateControl(this);
            
            DataContext = this;
        }
    }
}
