/*
 * A date picker that shows only month and year through the MM/yyyy format, while Date still
 * carries a full day; Name is a plain bindable string.
 */
using Xamarin.Forms;

namespace BelveVel.Models
{
    public class MonthYearPickerView : DatePicker
    {
        public static readonly BindableProperty NameProperty = BindableProperty.Create(nameof(Name), typeof(string), typeof(MonthYearPickerView));

        public string Name { get => (string)GetValue(NameProperty); set => SetValue(NameProperty, value); }

        public MonthYearPickerView()
        {
            Format = "MM/yyyy";
        }
    }
}
