/*
 * Keeps an Entry to ASCII letters and digits as the user types. On each text change only the last
 * character of the new text is tested against the pattern; if it fails, the text is written back
 * without that character.
 */
using System.Text.RegularExpressions;

using Xamarin.Forms;

namespace BelveVel.Service
{
    public class ARCValidationBehavior : Behavior<Entry>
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
            string strRegex = @"^[A-Za-z0-9]";
            Regex re = new Regex(strRegex);

            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                // Example: typing "AB-" tests "-", which fails, so Text becomes "AB". Characters
                // before the last one, such as the start of pasted text, are not tested.
                bool isValid = re.IsMatch(args.NewTextValue.Substring(args.NewTextValue.Length - 1));
                ((Entry)sender).Text = isValid ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
            }
        }
    }
}
