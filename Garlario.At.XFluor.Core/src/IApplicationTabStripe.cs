/*
 * Contract for tabs that restore their state from an ApplicationConfig.
 */
using Garlario.At.DocumentManagement.Reader;



namespace Garlario.At.XFluor.Core {
	#region Interfaces
	public interface IApplicationTabStripe{
		void Restore(ApplicationConfig applConf);
	}
	#endregion

}
