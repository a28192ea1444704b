namespace VelleVan
{
    public class SyncTodoistPageViewModel : BasePageViewModel
    {
        bool _isConnected;
        public bool isConnected { get => _isConnected; set => SetProperty(ref _isConnected, value); }

        string _Email = "";
        public string Email { get => _Email; set => SetProperty(ref _Email, value); }

        string _Password = "";
        public string Password { get => _Password; set => SetProperty(ref _Password, value); }

        bool _isRunning;
        public bool isRunning
        {
            get => _isRunning;
            set => SetProperty(ref _isRunning, value);
        }

        /// <summary>
        /// Starts true and is false only while a login attempt is in progress.
        /// </summary>
        bool _login = true;
        public bool login
        {
            get => _login;
            set => SetProperty(ref _login, value);
        }

        public SyncTodoistPageViewModel()
        {
            Init();
        }

        /// <summary>
        /// Declared async void so the constructor can start it without awaiting, so isConnected may
        /// be set after construction returns.
        /// </summary>
        public async void Init()
        {
            await Synchronizer.TodoistConnected();
            isConnected = await Synchronizer.TodoistConnected();
        }

        public async void AttemptLogin()
        {
            login = false;
            isRunning = true;
            // A failed login leaves isConnected as it was, and the flags are restored either way.
            if(await Synchronizer.TodoistLogin(Email, Password))
            {
                isConnected = true;
            }
            isRunning = false;
            login = true;
        }

       
    }
}
