namespace Garlario.At.Common.Messaging
{
	/// <summary>
	/// Configurable send speed of messages
	/// </summary>
	public enum MessageRunSpeed { Fast = 1, Faster, Fastest, Slow, Slower, Slowest }

	/// <summary>
	/// Delegate used to report the actual run state of the message processing
	/// </summary>
	/// <param name="state"></param>
	public delegate void RunStateChangeHandler(MessageRunState state);

	/// <summary>
	/// Delegate used to check Speed changes in message processing
	/// </summary>
	/// <param name="milliseconds"></param>
	public delegate void SpeedChangeHandler(int milliseconds);

	/// <summary>
	/// Delegate that defines a message pushed into a logger
	/// </summary>
	/// <param name="args"></param>
	public delegate void MessageHandler(object args);
}
