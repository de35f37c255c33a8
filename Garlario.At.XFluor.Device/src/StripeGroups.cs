namespace Garlario.At.XFluor.Device
{
  /// <summary>
  /// All Stripe names used for device control.
  /// </summary>
  public class StripeGroups
  {
        /// <summary>
        /// Every group name starts with grp; being const, each value is copied into callers at
        /// build time.
        /// </summary>
        public const string LabWare = "grpLabWare";
        public const string Measure = "grpMeasure";
        public const string Actions = "grpActions";
        public const string Kinetic = "grpKinetic";
        public const string General = "grpGeneral";
        public const string NanoQnt = "grpNanoQnt";
    }
}
