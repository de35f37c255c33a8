/*
 * Defines the callback for custom script actions: a listener receives an IExternalRuntimeState
 * exposing the action, its ID, the active well, the reader, the stacker, cycle info and a settable
 * ReturnObject, and returns a Boolean.
 */
using System;
#pragma warning disable 1591

namespace Garlario.At.Measurement.Server {
    public delegate Boolean ExternalActionListener(IExternalRuntimeState state);

    public interface IExternalRuntimeState {
        //Members
        Garlario.At.DocumentManagement.CustomAction Action { get; }
        Int32 ActionID { get; }
        String ActiveWellName { get; }
        Object ReturnObject { set; get; }

        //Members for CyclesIterator
        Garlario.At.Instrument.Common.Reader.IReader Reader { get; }
        Garlario.At.Instrument.Common.Stacker.IStacker Stacker { get; }
        String CyclesInfo { get; }
    }
}
