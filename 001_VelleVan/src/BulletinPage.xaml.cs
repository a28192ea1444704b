/*
 * Sets up a page whose collection view shows items in a vertical grid, passing the page itself to
 * its view model. The column count comes from the device idiom and, on non-tablet devices, from
 * the page's orientation whenever it receives a new size.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BulletinPage : ContentPage
    {
        public BulletinPage ()
        {
            InitializeComponent ();
            BindingContext = new BulletinPageViewModel(this);

            // Tablets get a single column, and OnSizeAllocated returns early for them, so this
            // layout is never replaced.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                bulletinView.ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical) { Span = 1 };
            }
            else
            {
                // This three-column starting layout on other devices lasts only until the first
                // size allocation picks columns by orientation.
                bulletinView.ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical) 
                { 
                    Span = 3,
                    HorizontalItemSpacing = 12,
                    VerticalItemSpacing = 12
                };
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (Device.Idiom == TargetIdiom.Tablet) return;

            // A square size, where width equals height, keeps whatever layout is current.
            if (width != height)
            {
                // Wider than tall gives three columns (800 by 400, say), and taller gives two (400
                // by 800).
                if (width > height)
                {
                    bulletinView.ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
                    {
                        Span = 3,
                        HorizontalItemSpacing = 12,
                        VerticalItemSpacing = 12
                    };
                }
                else
                {
                    bulletinView.ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
                    {
                        Span = 2,
                        HorizontalItemSpacing = 12,
                        VerticalItemSpacing = 12
                    };
                }
            }
        }
    }
}
