namespace Garlario.At.Communication.Port
{

    /// <summary>
    /// The port behaviour related to a possible error
    /// </summary>
    public enum PortErrors
    {

        /// <summary>
        /// Electrical noise or a break in a data transmission can generate false characters resulting in a framing error.
        /// </summary>
        Frame,

        /// <summary>
        /// Some ports are not able to process the incoming character traffic. This causes an overrun error.
        /// </summary>
        Overrun,

        /// <summary>
        /// Marks that the receive buffer overflowed and incoming data was lost.
        /// </summary>
        RxOver,

        /// <summary>
        /// Noise in the communications medium can generate a bit pattern on a communication line that cannot be recognized as either a 1 or a 0. Based on program configuration, 
        /// type of noise, design of the transmitter, length of cable, speed of transmission, and distance between the transmitting and destination device, an occasional garbled character may appear.
        /// </summary>
        RxParity,

        /// <summary>
        /// Saturation of the character buffer can occur if the Data Terminal Ready (DTR) or Request To Send (RTS) signals are not present or the character buffer of the port is too small.
        /// </summary>
        TxFull
    }


    /// <summary>
    /// The port behaviour related to options
    /// </summary>
    public enum PortOptions
    {
        /// <summary>
        /// The vendor ID for a plug and play device
        /// </summary>
        VendorID = 0x0001,
        /// <summary>
        /// The product ID for a plug and play device
        /// </summary>
        ProductID = 0x0002
    }

}
