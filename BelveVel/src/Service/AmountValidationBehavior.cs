/*
 * Keeps an Entry to numeric characters. On each change, if any character of the new text is not
 * numeric, the last character is removed and the result is written back to the Entry.
 */
using System.Linq;

using Xamarin.Forms;

namespace BelveVel.Service
{
    public class AmountValidationBehavior : Behavior<Entry>
    {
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

        private static void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {

                // Text that starts with "0" returns before any check, so it is left exactly as
                // typed.
                if (args.NewTextValue.StartsWith("0"))
                {
                    return;
                }

                // char.IsNumber accepts any Unicode numeric character, not only 0-9. Example:
                // "12a" fails and becomes "12".
                bool isValid = args.NewTextValue.ToCharArray().All(x => char.IsNumber(x));
                ((Entry)sender).Text = isValid ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);


            }
        }
    }
}
