/*
 * Extends CDropDownWrapper with a private CDropDownButton pointer field.
 */
namespace ControllersWrapper
{
	public class CDropDownButtonWrapper : CDropDownWrapper
	{
		private unsafe CDropDownButton* cDropDownButton;
	}
}
