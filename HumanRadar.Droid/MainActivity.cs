/*
 * Starts the Android app. It initialises Xamarin.Essentials and Xamarin.Forms with this activity,
 * registers the platform Hardware and BluetoothService behind their interfaces, and then loads
 * App.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using HumanRadar.Controller;
using HumanRadar.Utils;
using Xamarin.Forms;

namespace HumanRadar.Droid
{
    /// <summary>
    /// Screen size and orientation changes are declared as handled here, so rotating the phone does
    /// not recreate the activity or run OnCreate again.
    /// </summary>
    [Activity(Label = "Human Radar", Theme = "@style/Theme.AppCompat.Light.NoActionBar", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            // Both registrations must come before any DependencyService lookup of these interfaces
            // from App's pages, which LoadApplication starts.
            DependencyService.Register<IHardware, Hardware>();
            DependencyService.Register<IBluetoothService, BluetoothService>();
            LoadApplication(new App());
        }

        /// <summary>
        /// Xamarin.Essentials completes its permission requests from here.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
