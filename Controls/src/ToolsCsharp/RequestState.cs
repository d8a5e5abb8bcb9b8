using System.Net;

namespace ToolsCsharp
{
	/// <summary>
	/// Holds the request across an asynchronous call; Request stays null until a caller assigns it.
	/// </summary>
	public class RequestState
	{
		// This class stores the State of the request.

        public HttpWebRequest Request;

		public RequestState()
		{
			Request = null;
		}
	}
}
