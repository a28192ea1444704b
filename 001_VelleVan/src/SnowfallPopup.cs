using Rg.Plugins.Popup.Pages;

namespace VelleVan
{
    /// <summary>
    /// The seasonal snowfall popup that MainProgram keeps a reference to.
    /// </summary>
    public class SnowfallPopup : PopupPage
    {
    }
}
