/*
 * Keeps an Entry to decimal digits: on each change, if any character fails char.IsDigit the last
 * character is removed, and empty or whitespace-only text is replaced with "0".
 */
using System.Linq;
using Xamarin.Forms;

namespace BelveVel.Service
{
    public class PointValidationBehavior : Behavior<Entry>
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

        static void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                // Typing "7.5" fails on '.', so the text is cut to "7."; the re-raised TextChanged
                // then fails again on '.' and cuts it to "7".
                bool isValid = args.NewTextValue.ToCharArray().All(x => char.IsDigit(x));
                (sender as Entry).Text = isValid ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
            }
            else
            {
                (sender as Entry).Text = "0";
            }
        }
    }
}
