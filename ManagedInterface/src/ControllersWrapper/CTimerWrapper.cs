/*
 * Stores an ICTimer pointer from the constructor; getICTimer returns it and setICTimer replaces
 * it.
 */
namespace ControllersWrapper
{
	public class CTimerWrapper
	{
		private unsafe ICTimer* iCTimer;

		public unsafe CTimerWrapper(ICTimer* _ICTimer)
		{
			iCTimer = _ICTimer;
		}

		public unsafe ICTimer* getICTimer()
		{
			return iCTimer;
		}

		public unsafe void setICTimer(ICTimer* _ICTimer)
		{
			iCTimer = _ICTimer;
		}
	}
}
