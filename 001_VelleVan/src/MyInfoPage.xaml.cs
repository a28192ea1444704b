/*
 * Builds the Info page entirely in code as a scroll view around a grid. The grid's StateLayout
 * current state is bound to the view model's currentState. The Loading state shows a looping
 * Lottie animation, and the Empty state key holds the stack of three cards plus the privacy note.
 * Every card label binds to an info.* path on MyInfoViewModel, and all colors come from app
 * resources with light and dark variants.
 */
using Lottie.Forms;
using Newtonsoft.Json;
using Todoist.Net.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.CommunityToolkit.UI.Views;

#pragma warning disable CS8618 // Non-nullable field is uninitialized. Consider declaring as nullable.

namespace VelleVan
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [DesignTimeVisible(false)]
    public partial class MyInfoPage : ContentPage
    {

        public MyInfoPage()
        {
            InitializeComponent();
            // The context is assigned after the tree is built; the children inherit it, so the
            // string-path bindings set during construction resolve at this point.
            BindingContext = new MyInfoViewModel();
        }

        private void InitializeComponent()
        {
            this.SetAppThemeColor(BackgroundColorProperty, ResourceColor("LightBaseColor"), ResourceColor("DarkBaseColor"));
            Title = "Info";

            var stateGrid = new Grid();
            stateGrid.SetBinding(StateLayout.CurrentStateProperty, "currentState");

            var loadingView = new StateView
            {
                StateKey = LayoutState.Loading,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = new AnimationView
                {
                    WidthRequest = 256,
                    HeightRequest = 256,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, -128, 0, 0),
                    Animation = "simpleloading.json",
                    AnimationSource = AnimationSource.AssetOrBundle,
                    RepeatMode = RepeatMode.Reverse,
                    AutoPlay = true
                }
            };
            StateLayout.GetStateViews(stateGrid).Add(loadingView);

            var infoStack = new StackLayout();

            infoStack.Children.Add(CreateCard(
                CreateThemedLabel("info.Name", 32, LayoutOptions.CenterAndExpand, new Thickness(0)),
                CreateHouseColorLabel("info.Number", 20),
                CreateThemedLabel("info.House", 36, LayoutOptions.Center, new Thickness(0, 4, 0, 0)),
                CreateThemedLabel("info.Class", 20, LayoutOptions.Center, new Thickness(0))));

            infoStack.Children.Add(CreateCard(
                CreateThemedLabel("info.Mobile", 24, LayoutOptions.CenterAndExpand, new Thickness(0)),
                CreateHouseColorLabel("info.Email", 14),
                CreateThemedLabel("info.PlaceOfIssues", 12, LayoutOptions.Center, new Thickness(0, 8, 0, 0), false),
                CreateThemedLabel("info.HomeAddress", 14, LayoutOptions.Center, new Thickness(0, 8, 0, 0))));

            infoStack.Children.Add(CreateCard(
                CreateThemedLabel("info.Birthday", 24, LayoutOptions.CenterAndExpand, new Thickness(0)),
                CreateHouseColorLabel("info.ID", 14),
                CreateThemedLabel("info.HealthInfo", 20, LayoutOptions.Center, new Thickness(0, 4, 0, 0))));

            var privacyLabel = new Label
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(16, 0, 16, 0),
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "TALRIMEX Today establishes a direct encrypted connection with CMS, your data does not pass through any of our services or third party networks. It is as secure as using the CMS itself."
            };
            privacyLabel.SetAppThemeColor(Label.TextColorProperty, ResourceColor("LightTitleColor"), ResourceColor("DarkTitleColor"));
            infoStack.Children.Add(privacyLabel);

            infoStack.Children.Add(new BoxView
            {
                Margin = new Thickness(0, 16, 0, 0),
                Opacity = 0,
                HeightRequest = 100
            });

            var infoView = new StateView
            {
                StateKey = LayoutState.Empty,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = infoStack
            };
            StateLayout.GetStateViews(stateGrid).Add(infoView);

            Content = new ScrollView { Content = stateGrid };
        }

        private static Frame CreateCard(params View[] rows)
        {
            var stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0
            };
            // Rows stack top to bottom in argument order with zero spacing, so only each label's
            // own margin separates them.
            foreach (var row in rows)
                stack.Children.Add(row);

            var card = new Frame
            {
                Margin = new Thickness(16, 6, 16, 6),
                Padding = new Thickness(16, 16, 8, 16),
                CornerRadius = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false,
                Content = stack
            };
            card.SetAppThemeColor(BackgroundColorProperty, ResourceColor("LightPrimaryColor"), ResourceColor("DarkBackgroundColor"));
            return card;
        }

        private static Label CreateThemedLabel(string path, double fontSize, LayoutOptions verticalOptions, Thickness margin, bool bold = true)
        {
            var label = new Label
            {
                Margin = margin,
                FontSize = fontSize,
                VerticalOptions = verticalOptions
            };
            // Bold is the default; among the labels built here, only PlaceOfIssues passes false.
            if (bold)
                label.FontAttributes = FontAttributes.Bold;
            label.SetBinding(Label.TextProperty, path);
            label.SetAppThemeColor(Label.TextColorProperty, ResourceColor("LightTitleColor"), ResourceColor("DarkTitleColor"));
            return label;
        }

        private static Label CreateHouseColorLabel(string path, double fontSize)
        {
            var label = new Label
            {
                FontSize = fontSize,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center
            };
            label.SetBinding(Label.TextProperty, path);
            // The color is taken from the nearest ancestor whose BindingContext is a
            // MyInfoViewModel, rather than from the label's own context.
            label.SetBinding(Label.TextColorProperty, new Binding("primaryHouseColor",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyInfoViewModel))));
            return label;
        }

        /// <summary>
        /// The cast is unchecked, so an absent key or a non-Color resource throws while the page is
        /// being built.
        /// </summary>
        private static Color ResourceColor(string key) => (Color)Application.Current.Resources[key];
    }
}
#pragma warning restore CS8618 // Non-nullable field is uninitialized. Consider declaring as nullable.
