/*
 * Event arguments that carry no data; the event itself is the signal.
 */
using System;

namespace Garlario.At.Communication.Port {

    public class ReceivedDataEventArgs : EventArgs {

        public ReceivedDataEventArgs() {
        }
    }
}
