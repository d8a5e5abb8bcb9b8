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
	}
}
