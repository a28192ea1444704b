/*
 * Shows homework in a collection view whose grid column count follows the device and orientation:
 * one column on phones, three on non-phone screens wider than tall, and two when taller. The
 * constructor sets the starting layout, binds a new view model and sends the collection's
 * remaining-items threshold event to that view model's handler. Each time the page appears, it
 * calls CMS.GetHomework if more than 30 seconds have passed since the last call. Ticking a
 * checkbox passes that item's homework id to the view model.
 */
using System;
using VelleVan.Models;
using Xamarin.Forms;

namespace VelleVan
{
    public partial class HomeworkPage : ContentPage
    {
        private HomeworkPageViewModel viewModel;

        public HomeworkPage()
        {
            InitializeComponent();

            if (Device.Idiom == TargetIdiom.Phone)
            {
                homeworkCollection.ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
                {
                    Span = 1,
                };
            }
            else
            {
                homeworkCollection.ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
                {
                    Span = 3,
                    HorizontalItemSpacing = 12,
                    VerticalItemSpacing = 12
                };
            }
            
            viewModel = new HomeworkPageViewModel();
            BindingContext = viewModel;
            homeworkCollection.RemainingItemsThresholdReached += viewModel.OnThresholdReach;
        }

        /// <summary>
        /// -1 means no size pass has picked a layout yet, 1 is landscape and 2 is portrait. The
        /// first non-square pass on a non-phone therefore always replaces the constructor's layout,
        /// and later passes in the same orientation keep the current one.
        /// </summary>
        private int orientationMode = -1;
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (Device.Idiom != TargetIdiom.Phone)
            {
                // Phones and square sizes skip this block, so they keep whatever layout is already
                // set.
                if (width != height)
                {
                    if (width > height)
                    {
                        if (orientationMode != 1)
                        {
                            homeworkCollection.ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
                            {
                                Span = 3,
                                HorizontalItemSpacing = 12,
                                VerticalItemSpacing = 12
                            };
                            orientationMode = 1;
                        }
                    }
                    else
                    {
                        if (orientationMode != 2)
                        {
                            homeworkCollection.ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
                            {
                                Span = 2,
                                HorizontalItemSpacing = 12,
                                VerticalItemSpacing = 12
                            };
                            orientationMode = 2;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set when the page is built, so the first appearance right after construction does not
        /// fetch. If the page reappears 45 seconds later, 45 &gt; 30, so it fetches and the timer
        /// starts again.
        /// </summary>
        private DateTime lastRefreshed = DateTime.Now;
        protected override void OnAppearing()
        {
            base.OnAppearing();
        
            var difference = DateTime.Now - lastRefreshed;
            if (difference.TotalSeconds > 30)
            {
                lastRefreshed = DateTime.Now;
                CMS.GetHomework();
            }
        }

        private void Done(object sender, EventArgs e)
        {
            var cb = (CheckBox)sender;
            
            // Only a tick triggers the view model; clearing the box does nothing. The cast on the
            // next line needs the bound item to be a Homework.
            if (cb.BindingContext != null && cb.IsChecked == true)
            {
                var item = (Homework)cb.BindingContext;
                viewModel.ClickHomework(item.homeworkID);
            }
        }
    }
}
