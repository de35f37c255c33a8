/*
 * Communication error signalling a removed device; each constructor passes its arguments unchanged
 * to the matching CommunicationException constructor, so message handling and logging are
 * identical.
 */
using System;

namespace Garlario.At.Communication.Common
{
    public class DeviceRemovedException : CommunicationException
    {
        public DeviceRemovedException(string message, Exception exception)
            : base(message, exception) { }

        public DeviceRemovedException(string message, params object[] args)
            : base(message, args) { }

        public DeviceRemovedException(string message)
            : base(message) { }
    }
}
