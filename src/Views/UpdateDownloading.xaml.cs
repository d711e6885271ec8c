/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Updater.Views
{
    public partial class UpdateDownloading : UserControl
    {
        public UpdateDownloading()
        {
            InitializeComponent();
        }
    }
}
