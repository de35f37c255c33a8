/*
 * Delegate type for callbacks that receive a sender and an init flag.
 */
namespace Garlario.At.Common
{
	public delegate void NqBlankingHandler(object sender, bool init);
}
