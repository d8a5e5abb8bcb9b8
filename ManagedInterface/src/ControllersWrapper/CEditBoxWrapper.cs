namespace ControllersWrapper
{
	public class CEditBoxWrapper
	{
		private unsafe CEditBox* cEditBox;

		public unsafe CEditBoxWrapper(CEditBox* _CEditBox)
		{
			cEditBox = _CEditBox;
		}

		public unsafe void onSubmit()
		{
			cEditBox->onSubmit();
		}
	}
}
