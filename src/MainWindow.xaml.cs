/*
 * Main window whose data context is set to the given view model before its XAML loads.
 */
using DevExpress.Xpf.Core;
using System.Windows;

namespace Updater
{
    public partial class MainWindow : DXWindow
    {
        public MainWindow(object dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
