namespace Garlario.At.Common.Messaging
{
	/// <summary>
	/// state of the communication proces, has data been sent
	/// </summary>
	public enum MessageRunState { Started = 1, Stoped, Paused }
}
