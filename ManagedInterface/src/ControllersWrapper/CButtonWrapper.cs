/*
 * Holds an ICButton pointer and forwards click to it, so setICButoon must run before click.
 */
namespace ControllersWrapper
{
	public class CButtonWrapper
	{
		private unsafe ICButton* iCButton;

		public unsafe void setICButoon(ICButton* _ICButton)
		{
			iCButton = _ICButton;
		}

		public unsafe ICButton* getICButton()
		{
			return iCButton;
		}

		public unsafe void click()
		{
			iCButton->click();
		}
	}
}
