/*
 * Copies an Entry's text into the matching field of the shared AppData.member on each change and
 * saves the whole member under the key "AppMember". Name picks the field, and the member is
 * created on first use.
 */
using System.Net.Http;
using Newtonsoft.Json.Linq;
using BelveVel.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Essentials;
using BelveVel.Service;

namespace BelveVel.Service
{
    public class SaveMemberBehavior : Behavior<Entry>
    {
        /// <summary>
        /// Must match one of the eight cases below; any other value makes the handler return
        /// without saving.
        /// </summary>
        public string Name { get; set; }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(bindable);
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            // Clearing the Entry or leaving only whitespace does not update the member, so the
            // last non-blank value stays saved.
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                if (AppData.member == null)
                    AppData.member = new Member();
                switch (Name)
                {
                    case "FirstName":  AppData.member.FirstName = args.NewTextValue; break;
                    case "MidName": AppData.member.MidName = args.NewTextValue; break;
                    case "LastName": AppData.member.LastName = args.NewTextValue; break;
                    case "MemberName": AppData.member.MemberName = args.NewTextValue; break;
                    case "ArcNo": AppData.member.ArcNo = args.NewTextValue; break;
                    case "Phone": AppData.member.Phone = args.NewTextValue; break;
                    case "InviteCode": AppData.member.InviteCode = args.NewTextValue; break;
                    case "Passport": AppData.member.Passport = args.NewTextValue; break;
                    default: return;
                }
                // Saving runs on every keystroke, so typing "Ann" stores the member three times.
                AppData.SaveObject("AppMember", AppData.member);
            }
        }

    }
}
