/*
 * Loads the page's markup-defined components, then binds the page to a new view model constructed
 * with a reference to the page itself.
 */
namespace VelleVan
{
    public partial class NoticePage
    {
        public NoticePage()
        {
            InitializeComponent();
            BindingContext = new NoticePageViewModel(this);
        }
    }
}
