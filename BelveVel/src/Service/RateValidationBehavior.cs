/*
 * Keeps an Entry to digits and '.': on each change, if any character fails CheckRate the last
 * character is removed, and empty or whitespace-only text is left alone.
 */
using System.Linq;
using Xamarin.Forms;

namespace BelveVel.Service
{
    public class RateValidationBehavior : Behavior<Entry>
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
                bool isValid = args.NewTextValue.ToCharArray().All(x => CheckRate(x));
                (sender as Entry).Text = isValid ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
            }
        }

        /// <summary>
        /// Accepts '.' or any char.IsNumber character, so "3.5x" fails on 'x' and becomes "3.5".
        /// </summary>
        static bool CheckRate(char c)
        {
            if(c == '.')
            {
                return true;
            }
            else if (char.IsNumber(c))
            {
                return true;
            }
            return false;
        }
    }
}
