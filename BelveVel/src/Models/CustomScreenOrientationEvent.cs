/*
 * Prism pub-sub event that carries a CustomScreenOrientation value wrapped in a payload object.
 */
using Prism.Events;

namespace BelveVel.Models
{
    public class CustomScreenOrientationEvent : PubSubEvent<CustomScreenOrientationPayload>
	{
	}

	public class CustomScreenOrientationPayload
	{
		public CustomScreenOrientation CustomScreenOrientation { get; set; }
	}
}
