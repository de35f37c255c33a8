/*
 * A cuvette range action that adds only a public parameterless constructor to
 * SampleCaseRangeAction.
 */
#region Using directives

using Garlario.At.DocumentManagement;

#endregion

namespace Garlario.At.Measurement.Server.Actions
{
    public class CuvetteRangeAction : SampleCaseRangeAction
    {
        #region Constructor

        public CuvetteRangeAction()
        {

        }

        #endregion Constructor
    }
}
