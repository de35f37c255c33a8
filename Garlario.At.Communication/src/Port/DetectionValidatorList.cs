using System.Collections.Generic;
using Garlario.At.Common;

namespace Garlario.At.Communication.Port
{
    /// <summary>  Implements a list containing DetectionValidator items.
    /// </summary>
    public class DetectionValidatorList : System.Collections.Generic.List<IDetectionValidator>
    {
        /// <summary>  Adds a new DetectionValidator items to the list.
        /// </summary>
        public void AttachValidator(IDetectionValidator newValidator)
        {
            // == on interface references compares identity, so two distinct validator objects with
            // equal state are both kept.
            foreach (IDetectionValidator detectionValidator in this)
            {
                if (detectionValidator == newValidator)
                {
                    return; // validator already added to list
                }
            }
            // add item to list
            Add(newValidator);
        }
    }
}
