/*
 * Picker entry whose Group and Key share type T, with display text Value and an Alert string.
 */
namespace BelveVel.Models
{
    public class PickerItem<T>
    {
        public PickerItem()
        {
        }
        public T Group { get; set; }
        public T Key { get; set; }
        public string Value { get; set; }

        public string Alert { get; set; }
    }
}
