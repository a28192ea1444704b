using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;

namespace VelleVan
{
    public partial class HomePage : ContentPage
    {
        private object LoadDataTemplate()
        {
            var titleLabel = new Forms9Patch.Label
            {
                FontSize = 14,
            }.Bind(Label.TextProperty, "Title");
            // Theme colours are resolved once here, so later changes to these resources are not
            // picked up, unlike the DynamicResource accent on the name label.
            titleLabel.SetOnAppTheme<object>(Label.TextColorProperty, FindResource("LightTitleColor"), FindResource("DarkTitleColor"));

            var contextLabel = new Forms9Patch.Label
            {
                FontSize = 12,
            }.Bind(Label.TextProperty, "Context");
            contextLabel.SetOnAppTheme<object>(Label.TextColorProperty, FindResource("LightTitleColor"), FindResource("DarkTitleColor"));

            var separator = new BoxView
            {
                HeightRequest = 1,
                Margin = new Thickness(0, 4, 0, 2),
                Opacity = 0.1
            };
            // Light theme paints the divider with the dark background colour and dark theme with
            // the light primary colour, so it contrasts with either page; at 0.1 opacity it stays
            // faint.
            separator.SetOnAppTheme<object>(VisualElement.BackgroundColorProperty, FindResource("DarkBackgroundColor"), FindResource("LightPrimaryColor"));

            // Each card binds Title, Context, Subcontext, WidgetName, Footer, Visible and a "tap"
            // command on its item; a false Visible hides the whole card including its divider.
            return new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 2,
                GestureRecognizers =
                {
                    new TapGestureRecognizer().Bind(TapGestureRecognizer.CommandProperty, "tap")
                },
                Children =
                {
                    new StackLayout
                    {
                        // The footer's EndAndExpand pushes it to the right end of this row.
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label
                            {
                                FontSize = 14,
                                FontAttributes = FontAttributes.Bold
                            }.Bind(Label.TextProperty, "WidgetName")
                            .DynamicResource(Label.TextColorProperty, "PrimaryAccent"),

                            new Forms9Patch.Label
                            {
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = 12,
                                Opacity = 0.5
                            }.Bind(Label.TextProperty, "Footer")
                        }
                    },

                    titleLabel,

                    contextLabel,

                    new Forms9Patch.Label
                    {
                        FontSize = 12,
                        Opacity = 0.5
                    }.Bind(Label.TextProperty, "Subcontext"),

                    separator
                }
            }.Bind(VisualElement.IsVisibleProperty, "Visible");
        }

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Page-level resources win; otherwise the application dictionary is used, whose
            // indexer throws if the key is missing there too, so every theme key must exist in one
            // of them.
            return Application.Current.Resources[key];
        }
    }
}
