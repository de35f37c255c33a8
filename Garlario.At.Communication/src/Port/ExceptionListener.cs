/*
 * Signature for passing an exception together with the object that raised it.
 */
using System;

namespace Garlario.At.Communication.Port {
    public delegate void ExceptionListener(object sender, Exception e);
}
