/*
 * Builds the app's home page in code and binds it to a HomePageViewModel. The constructor creates
 * the widget and tool views and hands them to the named boards, then sets the view model as the
 * binding context that feeds them. On each size change the page switches between one column and
 * two side-by-side columns. It also pushes a computed tile height and icon size into the view
 * model, which the tool templates read back through an ancestor binding. Public methods let other
 * code recolour the banner or pop navigation to the root.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lottie.Forms;
using Plugin.Calendars.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using DateTime = System.DateTime;
using Task = System.Threading.Tasks.Task;

namespace VelleVan {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentPage {
		HomePageViewModel viewModel;

		public HomePage() {
			InitializeComponent();

			// The top two widgets by relevancy fill the first board, the rest the second.
			FirstWidget.Content = (View)LoadWidgetTemplate();
			SecondWidget.Content = (View)LoadWidgetTemplate();
			BindableLayout.SetItemTemplate(SecondWidgetBoard, new DataTemplate(LoadWidgetTemplate));
			BindableLayout.SetItemTemplate(ModuleBoard, new DataTemplate(LoadToolTemplate));
			BindableLayout.SetItemTemplate(CapabilityBoard, new DataTemplate(LoadToolTemplate));

			// The view model is created after the templates exist and is passed this page; every
			// binding in the templates resolves against it or its items.
			viewModel = new HomePageViewModel(this);
			BindingContext = viewModel;
		}

		DateTime lastAppeared = DateTime.MinValue;
		bool first = true;
		protected override void OnAppearing() {
			// Reappearing within one minute of the last accepted appearance returns before
			// base.OnAppearing, skipping the greeting and theme refresh. The MinValue start makes
			// the first appearance always pass.
			if ((DateTime.Now - lastAppeared).TotalMinutes <= 1) {
				return;
			} else {
				lastAppeared = DateTime.Now;
			}

			base.OnAppearing();
			viewModel.UpdateGreetingMessage();
			if (first && Preferences.Get("EnableSurprises", true)) first = false;
			MainProgram.RefreshTheme();
		}

		public async void SetBanner(Color primary, Color secondary) {
			// Marshals the colour changes onto the UI thread so callers on any thread can use it.
			// Being async void, it cannot be awaited by the caller.
			await MainThread.InvokeOnMainThreadAsync(() => {
				primaryBanner.Color = primary;
				secondaryBanner.Color = secondary;
				bannerShadow.Color = primary;
			});
		}

		double prevWidth, prevHeight;

		protected override void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);

			// Size allocation can repeat with unchanged dimensions; this guard avoids redoing the
			// layout and resetting view-model sizes.
			if (prevWidth == width && prevHeight == height) return;

			prevHeight = height;
			prevWidth = width;

			double newHeight;
			// Above 700 units the page shows two columns, each half the width, and the square area
			// used for sizing follows one column's width.
			if (width > 700) {
				RootStack.Orientation = StackOrientation.Horizontal;
				MainStack.WidthRequest = width / 2;
				SecStack.WidthRequest = width / 2;
				newHeight = width / 2;
			} else {
				RootStack.Orientation = StackOrientation.Vertical;
				MainStack.WidthRequest = width;
				SecStack.WidthRequest = width;
				newHeight = width;
			}

			// With a 390-wide phone, newHeight is 390, so the cover gets (390 - 36) * 0.5 = 177.
			Cover.HeightRequest = (newHeight - 36) * 0.5;
			// width / 95 / (width / 390) reduces to 390 / 95 ≈ 4.1, so this truncates to 4
			// whatever the width.
			int numTools = (int) (width / 95 / (width / 390));
			double spacing = 0;
			// Because spacing is 0, the second term vanishes and each tile gets a quarter of the
			// area less 36. For width 390 that is 354 / 4 = 88.5.
			double toolHeight = (newHeight - 36) / numTools - (spacing * (numTools * 2)) / (numTools * 2 - 2) / 2;

			viewModel.ToolHeight = toolHeight;
			// This equals toolHeight * 28 / 92. For a 88.5 tile the icon is 88.5 - 61.57 ≈ 26.9.
			viewModel.IconSize = toolHeight - 64 * (toolHeight / 92);
        }

		async void Banner(object sender, EventArgs e) {
			await Navigation.PushAsync(new AccountPage());
		}

		public async void Pop() {
			await Navigation.PopToRootAsync();
		}

        private object LoadWidgetTemplate()
        {
            // Title and context text take theme-dependent colours from FindResource, so they
            // follow light/dark switches.
            var titleLabel = new Forms9Patch.Label
            {
                FontSize = 14,
            }.Bind(Label.TextProperty, "Title");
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
            separator.SetOnAppTheme<object>(VisualElement.BackgroundColorProperty, FindResource("DarkBackgroundColor"), FindResource("LightPrimaryColor"));

            // The tap recognizer binds to the item's "tap" command, and the whole card hides when
            // the item's Visible is false.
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
                        // The header row puts the bold accent-coloured widget name on the left and
                        // the faded footer pushed to the far end.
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
            // Page-level resources win; otherwise the application dictionary is used. TryGetValue
            // also finds keys of a dictionary merged by Source (App.xaml's themes), which the
            // indexer misses; a key missing from both gives null.
            Application.Current.Resources.TryGetValue(key, out var appValue);
            return appValue;
        }

		object LoadToolTemplate ()
		{
			// Both width and height bind to the view model's ToolHeight, so each tool is a square
			// tile sized by OnSizeAllocated.
			var EntryLabelsView = new Grid {
				Margin = 0
			};
			EntryLabelsView.SetBinding (VisualElement.HeightRequestProperty, AncestorBinding ("ToolHeight"));
			EntryLabelsView.SetBinding (VisualElement.WidthRequestProperty, AncestorBinding ("ToolHeight"));
			var EntryFrame = new Frame {
				BackgroundColor = Color.Transparent,
				Padding = 0,
				CornerRadius = 0,
				HasShadow = false
			};

            // The touch effect shrinks the frame to 90% while pressed, over 250 ms with cubic
            // easing.
            TouchEffect.SetAnimationDuration(EntryFrame, 250);
            TouchEffect.SetAnimationEasing(EntryFrame, Easing.CubicInOut);
            TouchEffect.SetPressedScale(EntryFrame, 0.9);

			var EntryTap = new TapGestureRecognizer ();
			EntryTap.SetBinding (TapGestureRecognizer.CommandProperty, "tap");
            EntryFrame.GestureRecognizers.Add(EntryTap);
			var InnerEntryLabelsViewGrid = new Grid {
				RowSpacing = 4,
				RowDefinitions = {
					new RowDefinition (),
					new RowDefinition ()
				}
			};
			// Both images are added to one Grid cell, so they overlap. The base Icon is tinted
			// with the theme title colour and Icon2 is tinted with the item's Accent.
			var EntryIcon = new Grid {
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			EntryIcon.SetBinding (VisualElement.WidthRequestProperty, AncestorBinding ("IconSize"));
			EntryIcon.SetBinding (VisualElement.HeightRequestProperty, AncestorBinding ("IconSize"));

			var IconImage = new Image ();
			IconImage.SetBinding (Image.SourceProperty, "Icon");
			IconImage.SetOnAppTheme (IconTintColorEffect.TintColorProperty,
				FindResource ("LightTitleColor"), FindResource ("DarkTitleColor"));
			EntryIcon.Children.Add (IconImage);

			var AccentImage = new Image ();
			AccentImage.SetBinding (Image.SourceProperty, "Icon2");
			AccentImage.SetBinding (IconTintColorEffect.TintColorProperty, "Accent");
			EntryIcon.Children.Add (AccentImage);

			InnerEntryLabelsViewGrid.Children.Add (EntryIcon);

			// The title is kept to one line and auto-fit by width, so long names shrink their font
			// rather than wrap. Row 1 puts it under the icon.
			var EntryTitle = new Forms9Patch.Label {
                FontSize = 12,
                Lines = 1,
                AutoFit = Forms9Patch.AutoFit.Width,
                LineBreakMode = LineBreakMode.WordWrap,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			Grid.SetRow (EntryTitle, 1);
			EntryTitle.SetBinding (Xamarin.Forms.Label.TextProperty, "Title");
			EntryTitle.SetOnAppTheme (Xamarin.Forms.Label.TextColorProperty,
				FindResource ("LightTitleColor"), FindResource ("DarkTitleColor"));
			InnerEntryLabelsViewGrid.Children.Add (EntryTitle);

			EntryFrame.Content = InnerEntryLabelsViewGrid;
			EntryLabelsView.Children.Add (EntryFrame);
			return EntryLabelsView;
		}

		static Binding AncestorBinding (string path)
		{
			// Setting AncestorType to a non-element type makes the source look for the nearest
			// ancestor whose binding context is a HomePageViewModel. This lets tiles bound to an
			// item still read the page-level ToolHeight and IconSize.
			var source = ((IMarkupExtension<RelativeBindingSource>)new RelativeSourceExtension {
				AncestorType = typeof (HomePageViewModel)
			}).ProvideValue (null);
			return new Binding (path, source: source);
		}
    }
}
