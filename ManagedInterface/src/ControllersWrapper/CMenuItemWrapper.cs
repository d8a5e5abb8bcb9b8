/*
 * Keeps two native pointers and forwards clicks to the ICMenuItem; the parameterless onClick
 * passes the stored IMenuItem, so both setters must run before it.
 */
namespace ControllersWrapper
{
	public class CMenuItemWrapper
	{
		private unsafe ICMenuItem* iCMenuItem;
		private unsafe IMenuItem* iMenuItem;

		public unsafe void setIMenuItem(IMenuItem* _IMenuItem)
		{
			iMenuItem = _IMenuItem;
		}

		public unsafe void onClick()
		{
			onClick(iMenuItem);
		}

		public unsafe void setICMenuItem(ICMenuItem* _ICMenuItem)
		{
			iCMenuItem = _ICMenuItem;
		}

		public unsafe void onClick(IMenuItem* _IMenuItem)
		{
			iCMenuItem->onClick(_IMenuItem);
		}
	}
}
