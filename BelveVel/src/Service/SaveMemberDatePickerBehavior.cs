/*
 * Marks a DatePicker red unless the chosen year is 1 to 100 years after the current year. It then
 * stores the date in the AppData.member field chosen by Name and saves the member under
 * "AppMember".
 */
using System;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using BelveVel.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Essentials;
using BelveVel.Service;

namespace BelveVel.Service
{
    public class SaveMemberDatePickerBehavior : Behavior<DatePicker>
    {
        public string Name { get; set; }

        protected override void OnAttachedTo(DatePicker datepicker)
        {
            datepicker.DateSelected += Datepicker_DateSelected;
            
            base.OnAttachedTo(datepicker);
        }

        private void Datepicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            DateTime date = e.NewDate;
            int expireYear = date.Year;
            var NowYear = DateTime.Now.Year;
            int yearDiff = expireYear - NowYear;
            bool isvalidDate = false;

            // With current year Y, years Y+1 through Y+100 pass, while year Y or earlier, or any
            // year after Y+100, turns red; only the year part is compared.
            if(yearDiff <= 100 && yearDiff > 0)
            {
                isvalidDate = true;
            }

            var datePickerWithChangedPropertyValue = sender as DatePicker;
            datePickerWithChangedPropertyValue.BackgroundColor = isvalidDate ? Color.Default : Color.Red;

            if (AppData.member == null)
                AppData.member = new Member();
            // The date is saved whether or not it passed the check, and an unknown Name still
            // saves the member unchanged.
            switch (Name)
            {
                case "ArcExpire": AppData.member.ArcExpire = date; break;
                case "BirthDay": AppData.member.BirthDay = date; break;
            }
            AppData.SaveObject("AppMember", AppData.member);
        }

        protected override void OnDetachingFrom(DatePicker datepicker)
        {
            datepicker.DateSelected -= Datepicker_DateSelected;
            base.OnDetachingFrom(datepicker);
        }
    }
}
