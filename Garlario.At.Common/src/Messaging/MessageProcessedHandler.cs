namespace Garlario.At.Common.Messaging
{
	/// <summary>
	/// confirmation of a callback delegate
	/// </summary>
	/// <param name="sender">a MessageProcessed event will be transferred with this method</param>
	public delegate void MessageProcessed(object sender);
}
