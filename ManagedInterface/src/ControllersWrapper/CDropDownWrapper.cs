namespace ControllersWrapper
{
	/// <summary>
	/// Holds a raw native drop-down pointer, set before the widget raises any event.
	/// </summary>
	public class CDropDownWrapper
	{
		private unsafe CDropDown* cDropDown;

		public unsafe void setCDropDown(CDropDown* _CDropDown)
		{
			cDropDown = _CDropDown;
		}

		public unsafe void onDropDown()
		{
			cDropDown->onDropDown();
		}

		public unsafe void onClick()
		{
			cDropDown->onClick();
		}
	}
}
