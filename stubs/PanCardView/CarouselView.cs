// Stand-in for PanCardView: a carousel that builds one view per item from its template, all of
// them stacked (there is no swiping without a renderer).
using System.Collections;
using Xamarin.Forms;

namespace PanCardView
{
    /// <summary>
    /// Every item's view is shown at once in a stack, unlike PanCardView's carousel, which shows
    /// one card at a time and swipes between them.
    /// </summary>
    public class CarouselView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselView), propertyChanged: (b, o, n) => ((CarouselView)b).Build());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselView), propertyChanged: (b, o, n) => ((CarouselView)b).Build());

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        void Build()
        {
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }
            if (ItemsSource is System.Collections.Specialized.INotifyCollectionChanged changing)
            {
                changing.CollectionChanged -= OnItemsChanged;
                changing.CollectionChanged += OnItemsChanged;
            }
            foreach (object item in ItemsSource)
            {
                var view = (View)ItemTemplate.CreateContent();
                view.BindingContext = item;
                Children.Add(view);
            }
        }

        void OnItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => Build();
    }
}
