/*
 * Loads course records and the house colour for a course-information page, then marks loading
 * finished. The constructor starts Refresh without awaiting it, so the object returns empty (an
 * empty course list and a black colour string) and the bound properties fill in later through
 * SetProperty notifications.
 */
using System;
using System.Collections.ObjectModel;
using Microcharts;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using VelleVan.Models;
using VelleVan.Util;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace VelleVan
{
    public class CourseInfoPageViewModel : LoadingPageViewModel
    {
        private String _primaryHouseColor = "#000000";

        public String primaryHouseColor
        {
            set { SetProperty(ref _primaryHouseColor, value); }
            get { return _primaryHouseColor; }
        }

        private ObservableCollection<Course> _course = new ObservableCollection<Course>();
        public ObservableCollection<Course> course
        {
            set { SetProperty(ref _course, value); }
            get { return _course; }
        }

        public CourseInfoPageViewModel()
        {
            Refresh();
        }

        /// <summary>
        /// Because this is async void, the constructor cannot wait for it. completeLoading runs
        /// only after both properties are set.
        /// </summary>
        public async void Refresh()
        {
            var courses = await VelleVan.CMS.GetCourseInfo(3);
            // A new collection is assigned rather than filling the old one, so the change is
            // announced once through SetProperty.
            this.course = new ObservableCollection<Course>(courses);
            this.primaryHouseColor = MainProgram.housePrimaryColor().ToHex();
            this.completeLoading();
        }
    }
}
