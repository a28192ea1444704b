// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: LoadApplication and the
// mapping of the activity's lifecycle onto Application.SendStart/SendSleep/SendResume, as
// Xamarin.Forms 5 does it (start on the first OnStart; sleep on OnStop; resume on OnRestart, that
// is on coming back, never on the first OnResume).
using System;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        enum State { None, OnCreate, OnStart, OnRestart, OnResume, OnPause, OnStop }

        State previousState = State.None, currentState = State.None;
        Application application;

        /// <summary>The headless platform that shows the loaded application.</summary>
        public HeadlessPlatform Platform { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetState(State.OnCreate);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SetState(State.OnStart);
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            SetState(State.OnRestart);
        }

        protected override void OnResume()
        {
            base.OnResume();
            SetState(State.OnResume);
            // From here on the pages are on the screen: the platform sends their Appearing.
            if (Platform != null)
            {
                Platform.IsShown = true;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            SetState(State.OnPause);
        }

        protected override void OnStop()
        {
            base.OnStop();
            SetState(State.OnStop);
        }

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Platform = new HeadlessPlatform(application, UiThread.Current);
        }

        void SetState(State state)
        {
            previousState = currentState;
            currentState = state;
            if (application == null)
            {
                return;
            }
            if (previousState == State.OnCreate && currentState == State.OnStart)
            {
                application.SendStart();
            }
            else if (previousState == State.OnStop && currentState == State.OnRestart)
            {
                application.SendResume();
            }
            else if (previousState == State.OnPause && currentState == State.OnStop)
            {
                application.SendSleep();
            }
        }
    }
}
