/*
 * Builds the app's look from saved settings: it rebuilds the theme resource dictionaries, recolors
 * the banner HTML to match the house colors, lists the built-in banners and stores the user's
 * banner choice. updateThemeAsync starts from DefaultTheme each time and then adds either the
 * online skin colors or a house theme, then calls MainProgram.NotifyThemeRefresh. The HTML path
 * reads an embedded page, swaps its placeholder hex colors in ProcessHtmlFile and wraps it with
 * GetBannerWebviewSource. SetBanner writes to Preferences, downloads remote banner content to
 * local storage, and then calls MainProgram.NotifyBannerChange.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Microcharts;
using VelleVan.Models;
using VelleVan.Themes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelleVan
{
    /// <summary>
    /// Theme Manager
    /// </summary>
    public static class ThemeManager
    {
        /// <summary>
        /// Fire-and-forget wrapper, so callers that cannot await still trigger the update. Errors
        /// are handled inside updateThemeAsync.
        /// </summary>
        public static async void updateTheme(Profile profile)
        {
            await updateThemeAsync(profile);
        }

        /// <summary>
        /// Update app theme based on profile
        /// </summary>
        public static async Task updateThemeAsync(Profile profile)
        {
            try
            {
                var resources = Application.Current.Resources;
                // Clearing first stops dictionaries from earlier calls from piling up. Each call
                // leaves DefaultTheme plus at most one more dictionary.
                resources.MergedDictionaries.Clear();
                resources.MergedDictionaries.Add(new DefaultTheme());

                // When the online skin is on, the house is not read at all and only the two accent
                // colors are added. An unset color falls back to #CCCCCC.
                if (await Filewrite.loadDataByKey("OnlineSkin", "false") == "true")
                {
                    ResourceDictionary dynamicResource = new ResourceDictionary();
                    dynamicResource.Add("PrimaryAccent", Color.FromHex(await Filewrite.loadDataByKey("PrimaryAccent", "#CCCCCC")));
                    dynamicResource.Add("SecondaryAccent", Color.FromHex(await Filewrite.loadDataByKey("SecondaryAccent", "#CCCCCC")));
                    resources.MergedDictionaries.Add(dynamicResource);
                }
                else
                {
                    // A non-null profile overrides the stored house. With a null profile and
                    // nothing stored, the value "Empty" picks EmptyTheme.
                    string house = await Filewrite.loadDataByKey("House", "Empty");
                    if (profile != null)
                    {
                        house = profile.House;
                    }

                    // Matching is exact and case-sensitive, so a value such as "fire" goes to the
                    // default branch and gets EmptyTheme.
                    switch (house)
                    {
                        case "Fire":
                            resources.MergedDictionaries.Add(new FireTheme());
                            break;
                        case "Water":
                            resources.MergedDictionaries.Add(new WaterTheme());
                            break;
                        case "Wood":
                            resources.MergedDictionaries.Add(new WoodTheme());
                            break;
                        case "Metal":
                            resources.MergedDictionaries.Add(new MetalTheme());
                            break;
                        case "Empty":
                            resources.MergedDictionaries.Add(new EmptyTheme());
                            break;
                        default:
                            resources.MergedDictionaries.Add(new EmptyTheme());
                            break;
                    }
                }
                // Sits inside the try, so listeners are told only after the dictionaries were
                // rebuilt without an exception.
                MainProgram.NotifyThemeRefresh();
            }
            catch (Exception e)
            {
                // Exceptions are reported and not rethrown, so callers cannot tell whether the
                // theme changed.
                Diagnostics.ReportError(e);
            }
        }

        /// <summary>
        /// Update the html file with the proper accent colors before injecting
        /// </summary>
        /// <returns>the proper accent-colored html</returns>
        public static string ProcessHtmlFile(string html)
        {
            // The four literal hex strings in the template are replaced by these colors, without
            // the leading '#'.
            Color color1 = MainProgram.housePrimaryColor(); // primary color main
            Color color2 = MainProgram.houseSecondaryColor(); // secondary color main
            // Alternate shades move the hue by 0.02 and scale the luminosity. For example, a
            // primary luminosity of 0.5 becomes 0.475 and a secondary of 0.5 becomes 0.525.
            Color colorAlt1 = color1.WithLuminosity(color1.Luminosity*0.95).WithHue(color1.Hue+0.02); // primary color alt
            Color colorAlt2 = color2.WithLuminosity(color2.Luminosity * 1.05).WithHue(color2.Hue + 0.02); // secondary color alt

            // replace the colors
            html = html.Replace("0099cc", color1.ToHex().Substring(3));
            html = html.Replace("a6f8fa", color2.ToHex().Substring(3));
            html = html.Replace("2ce2e7", colorAlt1.ToHex().Substring(3));
            html = html.Replace("83e3ff", colorAlt2.ToHex().Substring(3));

            return html;
        }

        public static WebViewSource DefaultMountainHtml()
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string resourceName = "VelleVan.Resources.DynamicBanner.html";

            string html = "";
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                using (var reader = new System.IO.StreamReader(stream))
                {
                    html = reader.ReadToEnd();
                }
            }
            // The page is recolored with the current house colors on each call, so it reflects the
            // theme in effect at that time.
            return GetBannerWebviewSource(ProcessHtmlFile(html));
        }

        /// <summary>
        /// Populate the local banners
        /// </summary>
        public static System.Collections.Generic.List<Banner> DefaultLocalBanners()
        {
            return new System.Collections.Generic.List<Banner>()
            {
                new Banner
                    {
                        // Each call builds a new list, which re-reads and recolors the mountain
                        // HTML. The house entry's image name follows MainProgram.Profile.House, so
                        // "Fire" loads "VelleVan.Images.Banner.FireClassic.png".
                        name = "Mountains",
                        id = "Mountains",
                        description = "A living mountain full of colors...",
                        type = "html",
                        webViewSource = DefaultMountainHtml(),
                        isLocal = true
                    },
                new Banner
                    {
                        name = "World",
                        id = "TALRIMEX",
                        description = "A map of the world, with Asia as the center. The banner and symbol of TALRIMEX.",
                        BannerImg = ImageSource.FromResource("VelleVan.Images.Banner.TALRIMEX.png", typeof(BannerCustomizationViewModel).GetTypeInfo().Assembly),
                        type = "img",
                        isLocal = true
                    },
                new Banner
                    {
                        name = "Orbit",
                        id = "Shape1",
                        description = "",
                        BannerImg = ImageSource.FromResource("VelleVan.Images.Banner.Shape1.png", typeof(BannerCustomizationViewModel).GetTypeInfo().Assembly),
                        type = "img",
                        isLocal = true
                    },
                new Banner
                    {
                        name = "Clouds",
                        id = "Shape2",
                        description = "",
                        BannerImg = ImageSource.FromResource("VelleVan.Images.Banner.Shape2.png", typeof(BannerCustomizationViewModel).GetTypeInfo().Assembly),
                        type = "img",
                        isLocal = true
                    },
                new Banner
                    {
                        name = "Waves",
                        id = "Shape3",
                        description = "",
                        BannerImg = ImageSource.FromResource("VelleVan.Images.Banner.Shape3.png", typeof(BannerCustomizationViewModel).GetTypeInfo().Assembly),
                        type = "img",
                        isLocal = true
                    },
                new Banner
                    {
                        name = "House",
                        id = "HouseClassic",
                        description = "Designed By Jane Doe",
                        BannerImg = ImageSource.FromResource(
                            $"VelleVan.Images.Banner.{MainProgram.Profile.House}Classic.png",
                            typeof(BannerCustomizationViewModel).GetTypeInfo().Assembly),
                        type = "house",
                        isLocal = true
                    }
            };
        }

        /// <summary>
        /// Set banner
        /// </summary>
        public static async Task SetBanner(Banner banner)
        {
            // Preferences are written before any download. If a download throws, the method ends
            // here with the choice already saved, and NotifyBannerChange is not called.
            Preferences.Set("Banner", banner.id);
            Preferences.Set("BannerIsLocal", banner.isLocal);
            Preferences.Set("BannerJson", Newtonsoft.Json.JsonConvert.SerializeObject(banner));
            Preferences.Set("BannerVersion", banner.version);
            // Local banners only record the choice, because their content ships with the app.
            // Remote banners have their HTML or image saved under the "BannerHtml" or "BannerImg"
            // key.
            if (!banner.isLocal)
            {
                if (banner.type == "html")
                {
                    using var client = new System.Net.Http.HttpClient();
                    var html = await (await client.GetAsync(banner.link)).Content.ReadAsStringAsync();
                    await Filewrite.saveDataByKeyTask("BannerHtml", html);
                }
                else if (banner.type == "img")
                {
                    var imgSource = await ImageService.DownloadImage(banner.link);

                    ImageService.SaveToDisk("BannerImg", imgSource);
                }
            }
            // Runs last, so listeners see the new preferences and any downloaded content.
            MainProgram.NotifyBannerChange();
        }

        public static WebViewSource GetBannerWebviewSource(string html)
        {
            // BaseUrl comes from the platform's IBaseUrl service so that relative paths in the
            // HTML can be resolved.
            HtmlWebViewSource source = new HtmlWebViewSource
            {
                BaseUrl = DependencyService.Get<IBaseUrl>().Get()
            };

            // Only the exact text "spawnGifts(1);" is replaced. With christmasGiftCount set to 3,
            // the page calls spawnGifts(3).
            html = html.Replace("spawnGifts(1);", $"spawnGifts({MainProgram.christmasGiftCount});");

            source.Html = html;

            return source;
        }
    }
}
