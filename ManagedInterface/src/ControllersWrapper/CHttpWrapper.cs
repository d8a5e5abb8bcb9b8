namespace ControllersWrapper
{
	public class CHttpWrapper
	{
		private unsafe ICHttp* iCHttp;

		public unsafe CHttpWrapper(ICHttp* _ICHttp)
		{
			iCHttp = _ICHttp;
		}

		public unsafe ICHttp* getICHttp()
		{
			return iCHttp;
		}

		/// <summary>
		/// Overwrites the stored pointer without releasing the previous one.
		/// </summary>
		public unsafe void setICHttp(ICHttp* _ICHttp)
		{
			iCHttp = _ICHttp;
		}

		/// <summary>
		/// The data is pinned only for this call, so it is copied before it goes on.
		/// </summary>
		public unsafe void onDone(string status, byte* data, int length)
		{
			byte[] copy = new byte[length];
			// An empty body comes as a null pointer, which Marshal.Copy refuses.
			for (int i = 0; i < length; i++)
				copy[i] = data[i];
			iCHttp->onDone(status, copy);
		}
	}
}
