// Stand-in for the parts of Mono.Android that the Android head uses: Context, Activity and its
// [Activity] attribute, Bundle, ConfigChanges and the ResourceIdManager that the Resource
// designer files call. The device plays the Android system: it calls the Perform* methods,
// which run the activity's lifecycle callbacks as Android would.
using System;

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
    }
}

namespace Android.OS
{
    /// <summary>The saved state handed to OnCreate; the device never saves any, so it passes null.</summary>
    public sealed class Bundle
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Android fixes up the resource ids here; there are no resources to fix.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Android.Content.Context
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }

        // Called by the system (here: the device), as Android's own performCreate and friends.
        public void PerformCreate(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformStart() => OnStart();
        public void PerformRestart() => OnRestart();
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        public void PerformStop() => OnStop();
    }
}
