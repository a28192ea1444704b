/*
 * Declares a view model that adds no members to BasePageViewModel.
 */
namespace VelleVan
{
    public class SyncRemindersViewModel : BasePageViewModel
    {
        public SyncRemindersViewModel()
        {
        }
    }
}
