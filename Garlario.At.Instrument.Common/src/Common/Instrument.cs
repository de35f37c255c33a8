/*
 * Declares string keys for configuration offsets, check limits and instrument variables as
 * constants in nested structs. It also declares IInstrument and IInstrumentCom, the contract a
 * driver exposes, plus the park-step, message-type and init-type enums and the delegates the
 * contract uses. There is no implementation or shared state here; callers reach a driver through
 * IInstrumentCom and get identity, ports, ping handling, init and raw send and receive. Several
 * enums give a second set of names to the same values.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

using log4net;

// memo: namespace is different from assembly name
using Garlario.At.Communication.Port;
using Garlario.At.Common;
using data = Garlario.At.Common.Data;
using Garlario.At.FileManagement;
using Garlario.At.Win32;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;

namespace Garlario.At.Instrument.Common
{
    /// <summary>
    /// The structs only group constants. The nesting does not match the key text:
    /// CONFIGNAME.OFFSET.MTP.ABS_X holds "MTP.ABS.X", with no "OFFSET" part.
    /// </summary>
    public struct CONFIGNAME
    {
        public struct OFFSET
        {
            // not a configurable value but one which has to be readable (at least for the instrument)
            public const string Module = "MODULE";

            public const string CUVETTE_Y = "CUVETTE.Y";

            public struct MTP
            {
                public const String LUM_X = "MTP.LUM.X";
                public const String LUM_Y = "MTP.LUM.Y";
                public const String LUM_Z_NULL = "MTP.LUM.Z.NULL";
                public const String LUM_Z_MIN = "MTP.LUM.Z.MIN";
                public const String LUM_Z_MAX = "MTP.LUM.Z.MAX";

                public const String ABS_X = "MTP.ABS.X";
                public const String ABS_Y = "MTP.ABS.Y";

                public const String FI_X = "MTP.FI.X";
                public const String FI_Y = "MTP.FI.Y";

                public const string ONTHEFLY_X = "MTP.ONTHEFLY.X";
                public const string ONTHEFLY_Y = "MTP.ONTHEFLY.Y";
            }
        }

        /// <summary>
        /// These keys start with "LUM." rather than "MTP.", so they never clash with the offset
        /// keys above.
        /// </summary>
        public struct CHECK
        {
            public struct LUM
            {
                public const String LID_Z = "LUM.LID.Z";
                public const String LID_MAX = "LUM.LID.MAX";
                public const String FIBER_Z = "LUM.FIBER.Z";
                public const String FIBER_MIN = "LUM.FIBER.MIN";
            }
        }
    }

    /// <summary>
    /// These keys differ from the CONFIGNAME keys. VARIABLE.LUM.ZMin is "LUM.Z.MIN", while
    /// CONFIGNAME.OFFSET.MTP.LUM_Z_MIN is "MTP.LUM.Z.MIN", so one key cannot be used for the other.
    /// </summary>
    public struct VARIABLE
    {

        public const string Version = "VERSION";
        public const string Subversion = "SUBVERSION";

        public struct LUM
        {
            public const String DeadTime = "LUM.DEADTIME";
            public const String DarkMax = "LUM.DARKMAX";
            /// <summary>
            /// "LUM.CHECK.LID.MAXCOUNTS" is a different key from CONFIGNAME.CHECK.LUM.LID_MAX
            /// ("LUM.LID.MAX").
            /// </summary>
            public const string CheckLidMaxCounts = "LUM.CHECK.LID.MAXCOUNTS";
            public const string CheckFiberMinCounts = "LUM.CHECK.FIBER.MINCOUNTS";
            public const string SecurityHeight = "LUM.Z.SECURITY";
            public const string ZMin = "LUM.Z.MIN";
            public const string ZMax = "LUM.Z.MAX";
        }
        
    }
}

namespace Garlario.At.Instrument
{
    #region Interfaces

    /// <summary>
    /// Common interface instruments.
    /// </summary>
    public interface IInstrument
    {
        IPortCom ComPort { get; }

        /// <summary>
        /// It takes the same kind of instrument-type string that AttachPort and DetachPort use.
        /// </summary>
        IPortCom GetComPort(string sInstrType);

        data.IEncoding GetEncoder();

        data.IDecoding GetDecoder();

        string GetDriverOptions(string sOption);

        bool SetDriverOption(string sOptions, string sValue);
    }

    /// <summary>
    /// Common interface for communication
    /// </summary>
    public interface IInstrumentCom : IInstrument
    {
        string InstrumentName { get; }

        string InstrumentAlias { get; }

        string InstrumentVersion { get; }

        string InstrumentSerialNumber { get; }

        string[] InstrumentTypes { get; }

        /// <summary>
        /// These callbacks are settable delegate properties, not events, so a caller installs a
        /// handler by assignment.
        /// </summary>
        MessageArrivedDelegate MessageArrived { get; set; }

        DoParkDelegate DoPark { get; set; }

        DoUnparkDelegate DoUnpark { get; set; }

        PlateMoveRequest RequestForPlateMovement { get; set; }


        void AttachPort(string sInstrType, IPortCom attachedPort);
        void DetachPort(string sInstrType);

        PingData PingSymbole { get; }

        /// <summary>
        /// The name and alias come back through ref parameters. The caller must pass assigned
        /// variables, because C# requires ref arguments to be definitely assigned.
        /// </summary>
        bool IsPingAnswerValid(byte[] answer, ref string name, ref string alias);

        void InitInstrument(DeviceOnPort device, InitInstrumentType initType);

        void AttachInstrument(DeviceOnPort device, InitInstrumentType initType);

        /// <summary>
        /// This function is intended to close connection to instrument.
        /// Should be implemented for other instruments. But at first it is used for all stackers.
        /// </summary>
        void DetachInstrument();

        void SendPing(IPortCom port);

        void SendString(string str);

        void SendBinary(byte[] buffer, int offset, int count);

        bool IsReceivedStringAvailable();

        void ReceiveAnswer(ref string sAnswer, ref byte[] binaryData, int iTimeout);

        string ReceiveString(int iTimeout);

        /// <summary>
        /// It has the same signature as ReceiveRawBinary, and both fill the caller's buffer from
        /// offset for count bytes.
        /// </summary>
        void ReceiveBinary(ref byte[] buffer, int offset, int count, int iTimeout);

        void ReceiveRawBinary(ref byte[] buffer, int offset, int count, int iTimeout);

        bool IsSimulated();
    }
#endregion

    #region Exported types

    public delegate bool DoParkDelegate(object sender);
    public delegate bool DoUnparkDelegate(object sender);

    /// <summary>
    /// The steps run 0 to 5 in declaration order. Each Part name is an alias with the same value,
    /// e.g. Part2_PowerDown == BeforeDisconnect == 1. A switch that lists both names of a value
    /// will not compile.
    /// </summary>
    public enum ParkProcedure
    {
        Prepare = 0,
        BeforeDisconnect,
        AfterDisconnect,
        BeforeConnect,
        AfterConnect,
        Finish,
        // Step names used by the instrument server; same order and values as above.
        Part1_Prepare = Prepare,
        Part2_PowerDown = BeforeDisconnect,
        Part3_Wait = AfterDisconnect,
        Part4_PowerUp = BeforeConnect,
        Part5_ReInit = AfterConnect,
        Part6_Finish = Finish,
    }

    /// <summary>
    /// Each alias shares a value with a Status_ member, so a receiver cannot tell PlateOutPending
    /// from PlateOut (both 5) or StartInitializeInstrument from InitializationBegin (both 3).
    /// Enum.ToString may print any name that shares a value.
    /// </summary>
    public enum InstrumentMessageType
    {
        None = 0,
        Message,
        ServiceNotification,
        Status_StartInit,
        Status_EndInit,
        Status_PlateOut,
        Status_PlateIn,
        // Names used by the drivers (producers) and by the server and measurement parts
        // (consumers) for the same four notifications.
        InitializationBegin = Status_StartInit,
        StartInitializeInstrument = Status_StartInit,
        InitializationEnd = Status_EndInit,
        EndInitializeInstrument = Status_EndInit,
        PlateOut = Status_PlateOut,
        PlateOutPending = Status_PlateOut,
        PlateIn = Status_PlateIn,
        PlateInPending = Status_PlateIn
    }

    /// <summary>
    /// Describes the method how to handle specific byte data for initializing instruments.
    /// </summary>
    public enum InitInstrumentType
    {
        Minimal = 0,
        Default = 1,
        Maximal = 2,
        /// <summary>
        /// Normal is an alias of Default, so both equal 1.
        /// </summary>
        Normal = Default
    }

    /// <summary>
    /// Both delegates share one signature but are distinct types, so a method can be assigned to
    /// either, while an instance of one cannot be assigned to the other.
    /// </summary>
    public delegate void MessageArrivedDelegate(object sender, MessageEventArgs args);
    public delegate void PlateMoveRequest(object sender, MessageEventArgs args);

    #endregion
}
