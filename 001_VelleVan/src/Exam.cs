using System.Web;
using Todoist.Net;
using Xamarin.Forms;

namespace VelleVan
{
    /// <summary>
    /// Declares no members, so an instance of this type holds no state.
    /// </summary>
    public class Exam
    {
    }
}
