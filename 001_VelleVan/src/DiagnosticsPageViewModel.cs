/*
 * Reads a short code typed into the bound did text and acts on its first three letters: it stores
 * setting keys through Filewrite, changes the theme, opens a modal page, or loads sample data.
 * Validate is the entry point. Any text after the three-letter prefix becomes the value for that
 * action. ExampleData changes the shared assessment, profile and homework data on MainProgram, and
 * calls the matching refresh notification after each change so views can reload.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;

namespace VelleVan
{
    public class DiagnosticsPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Kept only so the "lve" case can push a modal page from this view model.
        /// </summary>
        DiagnosticsPage page;
        /// <summary>
        /// Assigned through SetProperty, so changes made inside Validate reach the bound view as
        /// well.
        /// </summary>
        public string did { get => _did; set => SetProperty(ref _did, value); }
        /// <summary>
        /// Starts empty rather than null so the Length checks in Validate do not throw before
        /// anything is typed.
        /// </summary>
        private string _did = "";
        public DiagnosticsPageViewModel(DiagnosticsPage _page)
        {
            page = _page;
        }
        /// <summary>
        /// Splits did into a three-letter command and its data, then runs the matching case; for
        /// "wcgB2" the command is "wcg" and the data is "B2".
        /// </summary>
        public void Validate()
		{
            // Fewer than three characters cannot form a command, so the method does nothing.
            if (did.Length < 3) { return;}
            // A bare three-letter command gets "X" appended, so the data is "X" rather than empty;
            // "syn" becomes "synX", and the bound text changes too.
            if (did.Length < 4) { did += "X"; }
            // Lowercasing makes the command match regardless of case; the data keeps its case
            // until a case converts it.
            string tid = did.Substring(0, 3).ToLower();
            string tdata = did.Substring(3);
            // A prefix that matches no case falls through without any effect or message.
            switch (tid)
			{
                case "syn":
                    Filewrite.saveDataByKey("SyncOverwrite", "true");
                    break;
                case "wcg":
                    // Grade data is stored uppercase, while sid and day data are stored lowercase.
                    Filewrite.saveDataByKey("WebCmsModifyGrade", tdata.ToUpper());
                    MainProgram.mainPage.Notification("M_Grade Injected");
                    break;
                case "wcs":
                    Filewrite.saveDataByKey("WebCmsModifySid", tdata.ToLower());
                    MainProgram.mainPage.Notification("M_Sid Injected");
                    break;
                case "wcd":
                    Filewrite.saveDataByKey("WebCmsModifyDay", tdata.ToLower());
                    MainProgram.mainPage.Notification("M_Day Injected");
                    break;
                case "wcr":
                    // Resetting writes the literal string "null" to each key, not a null
                    // reference.
                    Filewrite.saveDataByKey("WebCmsModifyGrade", "null");
                    Filewrite.saveDataByKey("WebCmsModifyDay", "null");
                    Filewrite.saveDataByKey("WebCmsModifySid", "null");
                    break;
                case "exa":
                    ExampleData();
                    break;
                case "thh":
                    // The theme is updated from a new profile that has only House set, taken from
                    // the data part.
                    ThemeManager.updateTheme(new Models.Profile { House = tdata });
                    break;
                case "lve":
                    // The push is not awaited, so Validate returns before the page appears.
                    page.Navigation.PushModalAsync(new LeaveEmailPage());
                    break;
            }
            
		}
        /// <summary>
        /// Each call adds the sample subject and homework again, so repeated calls produce
        /// duplicates.
        /// </summary>
        void ExampleData()
		{
            // All scores, averages and dates in the sample tests are strings, not numbers.
            MainProgram.Assessments.Add(new Models.Subject
            {
                subjectName = "Astronomy",
                className = "AS.E.AST4",
                tests = new List<Models.Test>
                {
                    new Models.Test
                    {
                        name = "The Solar System",
                        date = "2021-1-20",
                        score = "95",
                        max = "100",
                        avg = "86.42",
						color = "#76EE00"
                    },
                    new Models.Test
                    {
                        name = "Spectroscopy Review",
                        date = "2021-1-2",
                        score = "100",
                        max = "100",
                        avg = "94.24",
						color = "#76EE00"
                    },
                    new Models.Test
                    {
                        name = "Telescopes",
                        date = "2020-12-4",
                        score = "88",
                        max = "100",
                        avg = "72.4",
						color = "#76EE00"
                    },
                    new Models.Test
                    {
                        name = "Stellar Evolution",
                        date = "2020-11-29",
                        score = "84",
                        max = "100",
                        avg = "64.98",
						color = "#76EE00"
                    },
                    new Models.Test
                    {
                        name = "Stars",
                        date = "2021-9-14",
                        score = "100",
                        max = "100",
                        avg = "94.82",
						color = "#76EE00"
                    }
                }
            });
            MainProgram.NotifyAssessmentRefresh();
            // The profile name is changed in place, so the profile refresh below is what makes
            // views show it.
            MainProgram.Profile.Name = "Jamie";
            MainProgram.NotifyProfileRefresh();
            // existingHomeworks is the current list; it is kept so existing homework stays after the
            // samples.
            List<Models.Homework> existingHomeworks = MainProgram.Homeworks.homeworks;
            // Due dates are set relative to the current time and formatted yyyy-MM-dd, so the
            // samples always fall two or four days ahead.
            List<Models.Homework> sampleHomeworks = new List<Models.Homework>();
            sampleHomeworks.Add(
                new Models.Homework { course = "Ast-AS.E.AST4", teacher = "Frank Herbert", 
                    due = DateTime.Now.AddDays(4).ToString("yyyy-MM-dd"), 
                    desc = "Complete review of Chapter 19 and 20 on Star Formation and Stellar Evolution. Complete exercise 19.6 A" });
            sampleHomeworks.Add(
                new Models.Homework
                {
                    course = "Eng-A1.K.ENG",
                    teacher = "Oswald Mosley",
                    due = DateTime.Now.AddDays(2).ToString("yyyy-MM-dd"),
                    desc = "Complete the 4th chapter of My Life, write a short analysis piece using full PEE paragraphcs."
                });
            sampleHomeworks.Add(
                new Models.Homework
                {
                    course = "His-A1.D.HIS",
                    teacher = "Thomas Carlye",
                    due = DateTime.Now.AddDays(2).ToString("yyyy-MM-dd"),
                    desc = "Following the class course on the French Revolution, summarize three causes for the widespread dissent among the French Population."
                });
            // A new list is built and then assigned, so the samples come first and homeworks ends
            // up referring to a different list object than existingHomeworks.
            List<Models.Homework> combinedHomeworks = new List<Models.Homework>();
            combinedHomeworks.AddRange(sampleHomeworks);
            combinedHomeworks.AddRange(existingHomeworks);
            MainProgram.Homeworks.homeworks = combinedHomeworks;
            // Sent only after the reassignment, so listeners see the combined list.
            MainProgram.NotifyHomeworkRefresh();
        }
    }
}
