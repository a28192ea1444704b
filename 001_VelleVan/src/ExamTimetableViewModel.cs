using VelleVan.Models;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using Xamarin.Forms.Xaml;

namespace VelleVan
{
    /// <summary>
    /// Loads the exam list once on construction and reloads it whenever MainProgram raises
    /// GeneralRefresh, until its page is closed.
    /// </summary>
    public class ExamTimetableViewModel : LoadingPageViewModel{
        ObservableCollection<Exam> _exams = new ObservableCollection<Exam>();
        public ExamTimetableViewModel(){
            MainProgram.GeneralRefresh += RefreshData;
            GetData();
        }
        async void GetData(){
            List<Exam> examList = await CMS.GetExamTimetable();
            // A fresh collection is assigned so SetProperty raises a change notice and the bound
            // view rebinds.
            exams = new ObservableCollection<Exam>(examList);
            completeLoading();
        }

        /// <summary>
        /// Unlike GetData this does not call completeLoading, so a refresh never changes the
        /// loading state.
        /// </summary>
        public async void RefreshData(){
            List<Exam> examList = await CMS.GetExamTimetable();
            exams = new ObservableCollection<Exam>(examList);
        }

        public ObservableCollection<Exam> exams { get => _exams; set { SetProperty(ref _exams, value); } }
    }
}
