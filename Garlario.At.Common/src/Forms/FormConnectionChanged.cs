using System;

namespace Garlario.At.Common.Forms
{
	/// <summary>
	/// Notice about a changed instrument connection held by a port; the port disposes it when it is
	/// disposed itself.
	/// </summary>
	public class FormConnectionChanged : IDisposable
	{
		public void Dispose()
		{
		}
	}
}
