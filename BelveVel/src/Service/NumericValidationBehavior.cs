/*
 * Keeps an Entry numeric: on each change every character is checked with char.IsNumber and, if any
 * fails, the last character is removed, so "12a" becomes "12".
 */
using System.Linq;
using Xamarin.Forms;

namespace BelveVel.Service
{
    public class NumericValidationBehavior : Behavior<Entry>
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
                // char.IsNumber also accepts Unicode numerals beyond 0–9, such as '½'.
                bool isValid = args.NewTextValue.ToCharArray().All(x => char.IsNumber(x)  );
                (sender as Entry).Text = isValid ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
            }
        }
    }
}
