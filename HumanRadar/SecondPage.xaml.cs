using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using HumanRadar.Controller;
using HumanRadar.Model;
using HumanRadar.Utils;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace HumanRadar
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SecondPage : ContentPage
    {
        public ObservableCollection<ContactView> ListOfContact { get; } = new ObservableCollection<ContactView>();
        
        /**
         * The Constructor
         */
        public SecondPage()
        {
            this.InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
        }

        /**
         * Event occurred on Page opening
         */
        protected override void OnAppearing()
        {
            base.OnAppearing();

            DevicesView.ItemsSource = ListOfContact;
            // The unit setting is read on each appearance, so a change made elsewhere shows up the
            // next time the page opens.
            bool isMeter = DataBase.Default.IsMeter();
            
            // The list is filled afresh each time the page appears.
            ListOfContact.Clear();
            foreach (var contact in DataBase.Default.GetContactForTwoDay())
            { 
                // A contact without a name is shown as "N/A".
                string name = contact.Name ?? "N/A";
                string date = contact.Date.ToLocalTime().ToString();
                // Converts metres to feet with a factor of 3.28 and rounds to 2 decimals, e.g. 1.5
                // m becomes 4.92' ft. The metric branch prints the stored value unrounded.
                string meter = isMeter ? $"{contact.Meter} m" :  Math.Round((contact.Meter *  3.28), 2).ToString() + "' ft";
                
                ListOfContact.Add(new ContactView
                    {Name = name, Date = date, Meter = meter});
            }
        }
        
        /**
         * Event occurred on Swipe action by user
         */
        async void OnRightSwipe(object sender, SwipedEventArgs e)
        {
            // Popping returns to the page beneath on the navigation stack, so this page must have
            // been pushed on top of the radar screen.
            await Navigation.PopAsync();
        }

        /**
         * Event occurred on Radar button by user
         */
        async void OnRadarClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
        
        /**
         * Event occurred on By User selected item
         * We don't need this function and it is left for future features :)
         */
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ContactView contact = (ContactView) e.SelectedItem;

            LogUtil.Log("", contact.Name, contact.Date, contact.Meter);
        }
    }
}
