/*
 * Restricts an Entry's text by checking only its last character on each change and dropping that
 * character when it fails. The first character must be A–Z, a–z or 0–9, and later characters may
 * also be a space. Assigning Text raises TextChanged again, so the shortened text goes through the
 * same check.
 */
using Xamarin.Forms;

namespace BelveVel.Service
{
    public class NameValidationBehavior : Behavior<Entry>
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
            // Empty or whitespace-only text is left as it is, which also keeps Substring below
            // from running on an empty string.
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                string inputText = args.NewTextValue.Substring(args.NewTextValue.Length - 1);

                if(args.NewTextValue.Length == 1)
                {
                    bool isValidInput = System.Text.RegularExpressions.Regex.IsMatch(inputText, "^[A-Za-z0-9]");
                    (sender as Entry).Text = isValidInput ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
                }
                else
                {
                    // For "Al!" the last character '!' is neither a space nor a letter or digit,
                    // so the text becomes "Al".
                    bool isValidInput = System.Text.RegularExpressions.Regex.IsMatch(inputText, " ");
                    if (!isValidInput)
                    {
                        isValidInput = System.Text.RegularExpressions.Regex.IsMatch(inputText, "^[A-Za-z0-9]");
                    }
                    (sender as Entry).Text = isValidInput ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
                }   
            }
        }
    }
}
