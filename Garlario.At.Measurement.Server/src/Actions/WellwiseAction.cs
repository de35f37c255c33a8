/*
 * Base action for run-state dependent work that owns a list of child actions: Parse hands the Well
 * script base and its Actions list to the base parser, and Run runs each child in list order with
 * the same run state.
 */
using System;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Measurement.Common;

namespace Garlario.At.Measurement.Server.Actions
{
	#region WellwiseAction

	/// <remarks>
	/// The well wise action is the base class of all run state dependant actions.
	/// </remarks>
	public class WellwiseAction : Action, ISubActionable
    {
		#region Constructors

		public WellwiseAction() : base() {}

		#endregion

		#region Methods

		private Well ScriptBase
		{
			// Gives null when the base script base is not a Well.
			get {return base.ScriptBase as Well;}
		}

		public virtual ValidationMessages Parse( IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, Well oScriptBase )
		{
			ValidationMessages oMessages;

			oMessages = base.Parse( oParseState, oParsingParent, oParent, oScriptBase, oScriptBase.Actions, classFactory );

			return oMessages;
		}

		public override int Run(IRunState oState)
		{
			// Child return values are ignored; Run always returns 0.
			foreach( Action oAction in m_Actions )
				oAction.Run(oState);

			return 0;
		}

		#endregion
		#region Properties
		public IActionList Actions
		{
			get{ return m_Actions;}
		}

		#endregion

		#region Attributes (including Events)

		protected ActionList m_Actions=
			new ActionList();

		#endregion

	}
	#endregion
}
