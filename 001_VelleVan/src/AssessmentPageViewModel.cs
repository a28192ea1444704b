/*
 * Holds the subject list for the assessment screens and sends subject choices to whichever page
 * owns it. The constructor registers the instance in MainProgram and subscribes RefreshData to its
 * refresh event. A tablet page, when set, takes each choice in place of the phone page.
 */
using VelleVan.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelleVan
{
    public class AssessmentPageViewModel : BasePageViewModel
    {
        public AssessmentPage page;
        public Assessments tabletPage;
        

        public ObservableCollection<Subject> subjects
        {
            get => _subjects;
            set => SetProperty(ref _subjects, value);
        }
        private ObservableCollection<Subject> _subjects = new ObservableCollection<Subject>();
        public ICommand selectSubjectCommand { get; private set; }

        public AssessmentPageViewModel()
        {
            MainProgram.assessmentViewModel = this;
            // Each AssessmentRefresh event rebuilds the subjects list from
            // MainProgram.Assessments.
            MainProgram.AssessmentRefresh += RefreshData;
            selectSubjectCommand = new Command((val) =>
            {
                // The command parameter is turned into a string and used as the class name, with
                // animation left on.
                SelectedSubject(val.ToString());
            });
        }

        public void SelectedSubject(string _class, bool animation = true)
        {
            // The Assessments constructor sets tabletPage, so the tablet layout takes priority
            // over the phone page.
            if (tabletPage != null)
            {
                tabletPage.LoadPage(_class, animation);
                return;
            }
            page.LoadPage(_class, animation);
        }
        public void PopSubject()
        {
            if (page != null)
                page.PopSubject();
        }
        public void RefreshData()
        {
            // Assigning a new collection goes through SetProperty, so bindings get a change
            // notification for the whole list.
            subjects = new ObservableCollection<Subject>(MainProgram.Assessments);
        }
    }
}
