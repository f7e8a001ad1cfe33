using Xamarin.Forms;

namespace HumanRadar
{
    public class App : Application
    {
        /// <summary>
        /// True from start and resume until sleep; MainPage's timer reads the database only then.
        /// </summary>
        public static bool IsAppVisible { get; private set; }

        public App()
        {
            // SecondPage is pushed on and popped off this navigation stack.
            MainPage = new NavigationPage(new MainPage());
        }

        protected override void OnStart()
        {
            IsAppVisible = true;
        }

        protected override void OnSleep()
        {
            IsAppVisible = false;
        }

        protected override void OnResume()
        {
            IsAppVisible = true;
        }
    }
}
