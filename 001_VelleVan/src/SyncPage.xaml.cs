using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Effects;

namespace VelleVan
{
    [XamlFilePath("SyncPage.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncPage : ContentPage
    {
        ScrollView scroll;

        public SyncPage()
        {
            InitializeComponent();
            BindingContext = new SyncTodoistPageViewModel();
        }

        /// <summary>
        /// Each tap builds a new page and pushes it. The method is async void because it is an
        /// event handler, so no caller awaits it.
        /// </summary>
        async void Todoist(object sender, EventArgs e)
        {

            await Navigation.PushAsync(new SyncTodoistPage());


        }
        async void Trello(object sender, EventArgs e)
        {

            await Navigation.PushAsync(new SyncTrelloPage());


        }
        async void Reminder(object sender, EventArgs e)
        {

            await Navigation.PushAsync(new SyncRemindersPage());


        }

        private void InitializeComponent()
        {
            this.SetAppThemeColor(VisualElement.BackgroundColorProperty, GetColor("LightBaseColor"), GetColor("DarkBaseColor"));
            Title = "Synchronize";

            var stack = new StackLayout();

            stack.Children.Add(new Label
            {
                Margin = new Thickness(16, 16, 16, 6),
                FontSize = 16,
                Text = "Connect your favourite third-party task management application to TALRIMEX Today. All of your homeworks will be synchronized everytime you use TALRIMEX Today."
            });

            var trelloFrame = CreateServiceFrame(
                ThemedLogo("VelleVan.Images.Logo.Trello_Light.png", "VelleVan.Images.Logo.Trello_Dark.png"),
                new Thickness(16, 18, 16, 6),
                true);
            var trelloTap = new TapGestureRecognizer();
            trelloTap.Tapped += Trello;
            trelloFrame.GestureRecognizers.Add(trelloTap);
            stack.Children.Add(trelloFrame);

            var asanaFrame = CreateServiceFrame(
                ThemedLogo("VelleVan.Images.Logo.Asana_Light.png", "VelleVan.Images.Logo.Asana_Dark.png"),
                new Thickness(16, 6, 16, 6),
                false);
            asanaFrame.Opacity = 0.5;
            stack.Children.Add(asanaFrame);

            var remindersFrame = CreateServiceFrame(
                ThemedLogo("VelleVan.Images.Logo.Reminders_Light.png", "VelleVan.Images.Logo.Reminders_Dark.png"),
                new Thickness(16, 6, 16, 6),
                true);
            remindersFrame.Opacity = 0.5;
            remindersFrame.IsVisible = Device.RuntimePlatform == Device.iOS;
            remindersFrame.GestureRecognizers.Add(new TapGestureRecognizer());
            stack.Children.Add(remindersFrame);

            var todoistFrame = CreateServiceFrame(
                ThemedLogo("VelleVan.Images.Logo.Todoist.png", "VelleVan.Images.Logo.Todoist.png"),
                new Thickness(16, 6, 16, 6),
                true);
            var todoistTap = new TapGestureRecognizer();
            todoistTap.Tapped += Todoist;
            todoistFrame.GestureRecognizers.Add(todoistTap);
            stack.Children.Add(todoistFrame);

            var msTodoFrame = CreateServiceFrame(
                ThemedLogo("VelleVan.Images.Logo.MS_Todo_Light.png", "VelleVan.Images.Logo.MS_Todo_Dark.png"),
                new Thickness(16, 6, 16, 6),
                false);
            msTodoFrame.Opacity = 0.5;
            stack.Children.Add(msTodoFrame);

            var outlookFrame = CreateServiceFrame(
                new Image { Source = GetImage("VelleVan.Images.Logo.Outlook.png") },
                new Thickness(16, 6, 16, 6),
                false);
            outlookFrame.Opacity = 0.5;
            stack.Children.Add(outlookFrame);

            stack.Children.Add(new BoxView
            {
                Margin = new Thickness(0, 16, 0, 0),
                Opacity = 0,
                HeightRequest = 100
            });

            scroll = new ScrollView { Content = stack };
            Content = scroll;
        }

        /// <summary>
        /// Builds a rounded card with the logo at the left and an arrow pushed to the right by
        /// EndAndExpand. When animated is true, it sets TouchEffect values so a press scales the
        /// card to 0.9 over 150 ms.
        /// </summary>
        private static Frame CreateServiceFrame(Image logo, Thickness margin, bool animated)
        {
            var frame = new Frame
            {
                Margin = margin,
                CornerRadius = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false
            };

            if (animated)
            {
                frame.SetValue(TouchEffect.AnimationDurationProperty, 150);
                frame.SetValue(TouchEffect.AnimationEasingProperty, Easing.CubicInOut);
                frame.SetValue(TouchEffect.PressedScaleProperty, 0.9);
            }

            frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, GetColor("LightPrimaryColor"), GetColor("DarkBackgroundColor"));

            logo.HeightRequest = 32;
            logo.HorizontalOptions = LayoutOptions.Start;
            logo.VerticalOptions = LayoutOptions.Start;

            var arrow = new Image
            {
                HeightRequest = 16,
                Margin = new Thickness(8, 8, 8, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            // The light theme uses arrow.png and the dark theme uses lightArrow.png, which keeps
            // the arrow in contrast with the card background.
            arrow.SetOnAppTheme(Image.SourceProperty, GetImage("VelleVan.Images.arrow.png"), GetImage("VelleVan.Images.lightArrow.png"));

            frame.Content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { logo, arrow }
            };

            return frame;
        }

        private static Image ThemedLogo(string light, string dark)
        {
            var image = new Image();
            image.SetOnAppTheme(Image.SourceProperty, GetImage(light), GetImage(dark));
            return image;
        }

        /// <summary>
        /// Calls the image markup extension directly with a null service provider to turn an
        /// embedded resource name into an ImageSource.
        /// </summary>
        private static ImageSource GetImage(string source)
        {
            var extension = new ImageResourceExtension { Source = source };
            return (ImageSource)((IMarkupExtension)extension).ProvideValue(null);
        }

        /// <summary>
        /// The key must exist in the application resources and hold a Color, otherwise the lookup
        /// or the cast throws.
        /// </summary>
        private static Color GetColor(string key)
        {
            return (Color)Application.Current.Resources[key];
        }
    }
}
