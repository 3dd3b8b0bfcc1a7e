// Stand-in for Android's android.content.ActivityNotFoundException, which the Mono.Android stand-in lacks so far
// (the device answers every intent, so nothing throws it). Remove this file once Mono.Android has the type.
namespace Android.Content
{
	public class ActivityNotFoundException : Java.Lang.RuntimeException
	{
		public ActivityNotFoundException() { }
		public ActivityNotFoundException(string message) : base(message) { }
	}
}
