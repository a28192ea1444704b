using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.UI.Views;
using Todoist.Net;

namespace VelleVan
{
    public partial class ExamDetailsPage
    {
    }
}
