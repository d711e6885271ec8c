/*
 * Empty view model that is shown when no updates were found.
 */
namespace Updater.ViewModels
{
    public class UpToDateViewModel
    {
        public UpToDateViewModel()
        {
        }
    }
}
