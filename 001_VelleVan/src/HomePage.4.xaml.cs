using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace VelleVan
{
    public partial class HomePage : ContentPage
    {
        #region tools loading
        /// <summary>
        /// An expression-bodied property, so each read builds a new DataTemplate; every tile gets
        /// its own grid, frame, images and label from the factory.
        /// </summary>
        DataTemplate ToolTemplate => new DataTemplate(() =>
        {
            // The item's BindingContext is the tool itself, so page-level sizes are read from the
            // nearest ancestor whose BindingContext is a HomePageViewModel.
            var viewModelSource = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(HomePageViewModel));

            var toolGrid = new Grid { Margin = new Thickness(0) };
            // Height and width share ToolHeight, which keeps every tile square.
            toolGrid.SetBinding(VisualElement.HeightRequestProperty, new Binding("ToolHeight", source: viewModelSource));
            toolGrid.SetBinding(VisualElement.WidthRequestProperty, new Binding("ToolHeight", source: viewModelSource));

            var toolFrame = new Frame
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(0),
                CornerRadius = 0,
                HasShadow = false
            };
            TouchEffect.SetAnimationDuration(toolFrame, 250);
            TouchEffect.SetAnimationEasing(toolFrame, Easing.CubicInOut);
            TouchEffect.SetPressedScale(toolFrame, 0.9);

            var tap = new TapGestureRecognizer();
            // Binds to a "tap" property on the tool item, not on the view model, and the path is
            // case-sensitive.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "tap");
            toolFrame.GestureRecognizers.Add(tap);

            var toolStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 8
            };

            var iconGrid = new Grid { HorizontalOptions = LayoutOptions.CenterAndExpand };
            iconGrid.SetBinding(VisualElement.WidthRequestProperty, new Binding("IconSize", source: viewModelSource));
            iconGrid.SetBinding(VisualElement.HeightRequestProperty, new Binding("IconSize", source: viewModelSource));

            var icon = new Image();
            icon.SetBinding(Image.SourceProperty, "Icon");
            // The main icon is tinted per app theme, while the accent icon below takes its tint
            // from the item's Accent.
            icon.SetOnAppTheme(IconTintColorEffect.TintColorProperty, ThemeResource("LightTitleColor"), ThemeResource("DarkTitleColor"));
            iconGrid.Children.Add(icon);

            var accentIcon = new Image();
            accentIcon.SetBinding(Image.SourceProperty, "Icon2");
            accentIcon.SetBinding(IconTintColorEffect.TintColorProperty, "Accent");
            iconGrid.Children.Add(accentIcon);

            toolStack.Children.Add(iconGrid);

            var titleLabel = new Forms9Patch.Label();
            titleLabel.SetBinding(Label.TextProperty, "Title");
            titleLabel.SetOnAppTheme(Label.TextColorProperty, ThemeResource("LightTitleColor"), ThemeResource("DarkTitleColor"));
            titleLabel.FontSize = 12;
            titleLabel.Lines = 1;
            // With a single line and width auto-fit, a long title is shrunk to fit the tile
            // instead of wrapping.
            titleLabel.AutoFit = Forms9Patch.AutoFit.Width;
            titleLabel.LineBreakMode = LineBreakMode.WordWrap;
            titleLabel.VerticalOptions = LayoutOptions.Start;
            titleLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            toolStack.Children.Add(titleLabel);

            toolFrame.Content = toolStack;
            toolGrid.Children.Add(toolFrame);
            return toolGrid;
        });

        object ThemeResource(string key)
        {
            // A key defined on the page overrides the application-wide one; a key missing from
            // both makes the application lookup throw.
            if (Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        #endregion
    }
}
