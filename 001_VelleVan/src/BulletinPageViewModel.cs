/*
 * Backs the bulletin list page: the constructor reads the house's primary colour as a hex string,
 * starts fetching the daily bulletins, and sets up a tap command. Fetched bulletins replace the
 * bound collection, then loading is marked complete. A tap pushes an animated detail page for the
 * tapped item.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Newtonsoft.Json;
using VelleVan.Models;
using System.Net.Http;

namespace VelleVan
{
public class BulletinPageViewModel: LoadingPageViewModel
{
BulletinPage bulletinPage;
public ICommand TapCommand { private set; get; }
private ObservableCollection<Bulletin> _bulletin = new ObservableCollection<Bulletin>();
private string _primaryHouseColor = "#000000";
    public BulletinPageViewModel(BulletinPage _bulletinPage)
        {
        primaryHouseColor = MainProgram.housePrimaryColor().ToHex();
        bulletinPage = _bulletinPage;
        // Stored once, because the selectBulletin getter builds a new Command on every read.
        TapCommand = selectBulletin;
        GetData();
        }

    /// <summary>
    /// async void, so the constructor returns before items arrive; a failed fetch gives an empty
    /// list, since GetDailyBulletin catches its own errors, and loading still completes.
    /// </summary>
    private async void GetData()
    {
        List<Bulletin> d = await CMS.GetDailyBulletin();
        // Assigned through the property setter, so the bound view is told of the new collection.
        bulletin = new ObservableCollection<Bulletin>(d);
        completeLoading();
    }

    public ObservableCollection<Bulletin> bulletin
    {
        get { return _bulletin; }
        set { SetProperty(ref _bulletin, value); }
    }

    public string primaryHouseColor
    {
        get { return _primaryHouseColor; }
        set { SetProperty(ref _primaryHouseColor, value); }
    }


    public Command selectBulletin
    {
        get
        {
            return new Command((val) =>
            {
                // The command parameter becomes a string for the detail page, which also gets
                // "Bulletin".
                bulletinPage.Navigation.PushAsync(new BulletinDetailPage(val.ToString(), "Bulletin"), true);
            });
        }
    }


    }
}
