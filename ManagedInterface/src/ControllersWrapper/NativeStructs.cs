using System;
using System.Runtime.InteropServices;

/// <summary>
/// The native callback objects the wrappers point to. As in Module1's handles, the first slot of
/// each holds a GCHandle, here of the controller's object that takes the callback.
/// </summary>
public struct ICButton
{
	public IntPtr handle;

	public void click()
	{
		((ToolbarControllerWrapper.Node)((GCHandle)handle).Target).run();
	}
}

public struct ICMenuItem
{
	public IntPtr handle;

	public unsafe void onClick(IMenuItem* item)
	{
		((ToolbarControllerWrapper.Node)((GCHandle)handle).Target).click();
	}
}

public struct CDropDown
{
	public IntPtr handle;

	public void onDropDown()
	{
		((ToolbarControllerWrapper.Node)((GCHandle)handle).Target).dropDown();
	}

	public void onClick()
	{
		((ToolbarControllerWrapper.Node)((GCHandle)handle).Target).run();
	}
}

public struct CEditBox
{
	public IntPtr handle;

	public void onSubmit()
	{
		((ToolbarControllerWrapper.Node)((GCHandle)handle).Target).submit();
	}
}

public struct ICHttp
{
	public IntPtr handle;

	public void onDone(string status, byte[] data)
	{
		((ToolbarControllerWrapper.CToolbarWrapper)((GCHandle)handle).Target).onDone(status, data);
	}
}

public struct CookieListener
{
	public IntPtr handle;

	public void onCookieChange()
	{
		((ToolbarControllerWrapper.CToolbarWrapper)((GCHandle)handle).Target).globalRefresh();
	}
}

public struct ICTimer
{
	public IntPtr handle;
}

public struct IMenuItem
{
	public IntPtr handle;
}

public struct CDropDownButton
{
	public IntPtr handle;
}
