/*
 * Drives the login screen: the constructor sets the layout to Success, wires the login command and
 * starts Init, which reloads the saved username and password when the stored remember flag is
 * "true". Login switches the layout to Loading, sends the credentials to CMS.Login and treats the
 * reply's first three characters as a status code. On "100" it saves or clears remembered
 * credentials, refreshes global data, selects the first tab and pops the home page and this page.
 * On any other code it shows the reply in an alert and returns the layout to Success.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelleVan
{
    public class LoginPageViewModel : BasePageViewModel
    {
        public LoginPage page;
        public ICommand login { get; private set; }
        Xamarin.CommunityToolkit.UI.Views.LayoutState _currentState;
        public Xamarin.CommunityToolkit.UI.Views.LayoutState currentState { get { return _currentState; } set { SetProperty(ref _currentState, value); } }
        string _username = "";
        string _status = "";
        string _password = "";
        bool _remember;
        public LoginPageViewModel(LoginPage _page)
        {
            page = _page;
            _currentState = Xamarin.CommunityToolkit.UI.Views.LayoutState.Success;
            login = new Command(() => Login());
            // Init is async void and not awaited, so the constructor returns before saved values
            // arrive; the property setters raise change notifications once they load.
            Init();
        }
        public async void Init()
        {
            remember = await Filewrite.loadDataByKey("RememberLogin") == "true";

            if (remember)
            {
                Username = await Filewrite.loadDataByKey("Username");
                Password = await Filewrite.loadDataByKey("Password");
            }

        }

        public async void Login()
        {
            currentState = Xamarin.CommunityToolkit.UI.Views.LayoutState.Loading;
            Status = "Authenticating through CMS";

            var resp = await CMS.Login(this.Username, this.Password, true);
            // The reply's first three characters are a status code and the remainder is a message;
            // only a code of "100" counts as success.
            if (resp.Substring(0, 3) == "100")
            {
                if (remember)
                {
                    Status = "Saving login state";
                    await Filewrite.saveDataByKeyTask("RememberLogin", "true");
                    await Filewrite.saveDataByKeyTask("LoggedIn", "true");
                    await Filewrite.saveDataByKeyTask("Username", this.Username);
                    await Filewrite.saveDataByKeyTask("Password", this.Password);
                }
                else
                {
                    await Filewrite.saveDataByKeyTask("RememberLogin", "false");
                    // Only the remember flag and the password are reset here; the stored username
                    // and the LoggedIn key are left as they were.
                    await Filewrite.saveDataByKeyTask("Password", "");
                }
                Status = "Fetching information from CMS";
                await MainProgram.RefreshGlobalData();

                Status = "Login complete!";
                ((MultiPage<Page>)MainProgram.mainPage).CurrentPage = ((MultiPage<Page>)MainProgram.mainPage).Children[0];
                ((HomePage)((MultiPage<Page>)MainProgram.mainPage).CurrentPage.Navigation.NavigationStack[0]).Pop();
                page.Pop();

            }
            else
            {
                // A reply of "201Bad password" would show "Bad password (201)".
                await Application.Current.MainPage.DisplayAlert("Login Failed", resp.Substring(3) + " (" + resp.Substring(0, 3) + ")", "OK");
                currentState = Xamarin.CommunityToolkit.UI.Views.LayoutState.Success;
                Status = "";
            }
        }
        public string Username
        {
            get
            {
                // The getter lowercases on every read, so a typed "ABC" is sent to CMS.Login and
                // saved as "abc", while the backing field keeps the typed case.
                return _username.ToLower();
            }
            set
            {
                SetProperty(ref _username, value);
            }
        }
        public string Status
        {
            get
            {
                return _status;
            }
            set
            {
                SetProperty(ref _status, value);
            }
        }
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                SetProperty(ref _password, value);
            }
        }
        public bool remember
        {
            get
            {
                return _remember;
            }
            set
            {
                SetProperty(ref _remember, value);
            }
        }
    }
}
