/*
 * Stores a CookieListener pointer from the constructor and forwards onCookieChange to it;
 * setCookieListener swaps the target, so later notifications go to the new listener.
 */
namespace ControllersWrapper
{
	public class CookieListenerWrapper
	{
		private unsafe CookieListener* cookieListener;

		public unsafe CookieListenerWrapper(CookieListener* _CookieListener)
		{
			cookieListener = _CookieListener;
		}

		public unsafe CookieListener* getCookieListener()
		{
			return cookieListener;
		}

		public unsafe void setCookieListener(CookieListener* _cookieListener)
		{
			cookieListener = _cookieListener;
		}

		public unsafe void onCookieChange()
		{
			cookieListener->onCookieChange();
		}
	}
}
