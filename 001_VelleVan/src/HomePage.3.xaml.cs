using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Lottie.Forms;

using Plugin.Calendars.Abstractions;
using Rg.Plugins.Popup.Extensions;

using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Device = Xamarin.Forms.Device;
using DateTime = System.DateTime;
using HomePageTaskList = System.Collections.Generic.List<object>;
using Task = System.Threading.Tasks.Task;

namespace VelleVan
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentPage
	{
		/// <summary>
		/// Builds one square tile: the outer grid, sized from the view model's ToolHeight, holds a
		/// pressable frame with an icon row over a one-line title row.
		/// </summary>
		object LoadDataTemplate ()
		{
			var EntryLabelsView = new Grid {
				Margin = 0
			};
			// Width and height both bind ToolHeight, so the tile always stays square whatever the
			// screen settings give.
			EntryLabelsView.SetBinding (VisualElement.HeightRequestProperty, AncestorBinding ("ToolHeight"));
			EntryLabelsView.SetBinding (VisualElement.WidthRequestProperty, AncestorBinding ("ToolHeight"));
			var EntryFrame = new Frame {
				BackgroundColor = Color.Transparent,
				Padding = 0,
				CornerRadius = 0,
				HasShadow = false
			};

            // Press feedback: the frame shrinks to 90% over 250 ms, so the tap reads as a press
            // before the command runs.
            TouchEffect.SetAnimationDuration(EntryFrame, 250);
            TouchEffect.SetAnimationEasing(EntryFrame, Easing.CubicInOut);
            TouchEffect.SetPressedScale(EntryFrame, 0.9);

			var EntryTap = new TapGestureRecognizer ();
			// Binds to the item's "tap" property, so a tile whose item has no command does nothing
			// when tapped.
			EntryTap.SetBinding (TapGestureRecognizer.CommandProperty, "tap");
            EntryFrame.GestureRecognizers.Add(EntryTap);
			var InnerEntryLabelsViewGrid = new Grid {
				RowSpacing = 4,
				RowDefinitions = {
					new RowDefinition (),
					new RowDefinition ()
				}
			};
			// Icon and accent image share one grid cell, so the accent is drawn over the tinted
			// icon at the same size.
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

		/// <summary>
		/// Resolves against the nearest HomePageViewModel ancestor rather than the item, so every
		/// tile reads the page-wide sizes.
		/// </summary>
		static Binding AncestorBinding (string path)
		{
			var source = ((IMarkupExtension<RelativeBindingSource>)new RelativeSourceExtension {
				AncestorType = typeof (HomePageViewModel)
			}).ProvideValue (null);
			return new Binding (path, source: source);
		}

		/// <summary>
		/// Page resources win over application resources for the same key.
		/// </summary>
		object FindResource (string key)
		{
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
