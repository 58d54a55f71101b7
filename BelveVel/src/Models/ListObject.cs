/*
 * Generic holder pairing a string key with two values of type T.
 */
namespace BelveVel.Models
{
    public class ListObject<T>
    {
        public string key { get; set; }
        public T key2 { get; set; }
        public T value { get; set; }
    }
}
