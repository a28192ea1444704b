/*
 * Fetches Christmas gifts through HttpManager on construction and exposes them as a bindable
 * collection; completeLoading runs on both success and failure, so the loading state always ends.
 */
using System;
using System.Collections.ObjectModel;
using VelleVan.Models;
using Xamarin.Forms;

namespace VelleVan
{
    public class ChristmasGiftsReceivePageViewModel : LoadingPageViewModel
    {
        public ObservableCollection<ChristmasGift> Gifts { get => _gifts; set => SetProperty(ref _gifts, value); }
        private ObservableCollection<ChristmasGift> _gifts = new ObservableCollection<ChristmasGift>();
        public ChristmasGiftsReceivePageViewModel()
        {
            Initialize();
        }

        /// <summary>
        /// Runs unawaited from the constructor, so exceptions are caught here instead of reaching a
        /// caller.
        /// </summary>
        public async void Initialize()
        {
            try
            {
                var list = await HttpManager.GetChristmasGifts();
                Gifts = new ObservableCollection<ChristmasGift>(list);
                completeLoading();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Diagnostics.ReportError(e);
                completeLoading();
            }
        }


    }
}
