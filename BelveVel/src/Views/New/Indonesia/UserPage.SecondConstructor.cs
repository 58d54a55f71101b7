/*
 * Copies the view model's User entries into the page's fields each time it appears; any other
 * binding context leaves them unchanged.
 */
using Microsoft.AppCenter.Analytics;
using BelveVel.ViewModels.Indonesia;
using System;
using Xamarin.Forms;

namespace BelveVel.Views.New.Indonesia
{
    public partial class UserPage : ContentPage
    {
        public UserPage()
        {
            Analytics.TrackEvent("IDRUserPage Start");
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            if (BindingContext is UserPageViewModel bc)
            {
                // Values are read by key on every appearance, so changes to User made while the
                // page was hidden show on return.
                memberName.Text = bc.User["memberName"].ToString();
                status.Text = bc.User["status"].ToString();
                passport.Text = bc.User["passport"].ToString();
                arcNo.Text = bc.User["arcNo"].ToString();
                arcExpire.Date = (DateTime)bc.User["arcExpire"];
            }
        }
    }
}
