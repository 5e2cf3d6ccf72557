// Stand-in for the push notifications plug-in. There is no device badge here, so there is nothing to clear.
public static class GoogleCloudMessaging
{
	public static void clearBadge() { }
}
