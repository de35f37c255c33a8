namespace Garlario.At.Common.Results
{
    public static partial class RESULTDATA
    {
        /// <summary>Define the component keys.</summary>
        public static partial class MULTICHANNEL 
        {
            /// <summary>This postfix indicates that the well was not selected for this measurement.</summary>
            public const string WellIdentifierPostfix = @"_NOT_SELECTED";
        }
    }
}
