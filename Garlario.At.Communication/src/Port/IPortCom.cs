using System.Windows.Forms;
using System;

namespace Garlario.At.Communication.Port {
    /// <summary>
    /// Adds open, close and data transfer to the port description in IPort.
    /// </summary>
    public interface IPortCom : IPort{

        #region Public Methods

        /// <summary>
        /// Opens a port with the specified name, specified port parameters
        /// </summary>
        /// <param name="portName">Index to identify the concrete port</param>
        /// <param name="portParams">Port parameters (9600, none, 8, 2)</param>
        void Open(string portName, string portParams); 

        /// <summary>
        /// Close an open port without loosing data, that has already been sent.
        /// This method should not throw an exception.
        /// </summary>
        void Close();

        /// <summary>
        /// Send data to remote destination. 
        /// </summary>
        /// <param name="buffer">Send buffer pointer</param>
        /// <param name="offset">Index in the send buffer to start from</param>
        /// <param name="count">Send buffer size</param>
        /// <returns>Number of written bytes to port</returns>
        int Write(byte[] buffer, int offset, int count);

        /// <summary>
        /// Receive data at least until either the buffer is full or a time out
        /// has occurred.
        /// </summary>
        /// <param name="buffer">Receive buffer pointer</param>
        /// <param name="offset">Index value in case of further processing</param>
        /// <param name="count">Receive buffer size</param>
        /// <returns>Number of read data from the device.</returns>
        int Read(ref byte[] buffer, int offset, int count);

        /// <summary>
        /// Reads from the internal queue instead of the device, and returns the number of bytes
        /// copied into the buffer.
        /// </summary>
        int ReadQueue(ref byte[] buffer, int offset, int count);
        /// <summary>
        /// Looks at one queued byte by its index without removing it, so a frame can be checked
        /// before it is read.
        /// </summary>
        byte PeekQueue(int iIndex);

        /// <summary>
        /// Adds outgoing bytes to the internal queue.
        /// </summary>
        int WriteQueue(byte[] buffer, int offset, int count);
        /// <summary>
        /// Places bytes in the receive queue as if the device had sent them.
        /// </summary>
        int LoopbackQueue(byte[] buffer, int offset, int count);

        /// <summary>
        /// Shows a Windows Forms dialog, so it must be called on the UI thread.
        /// </summary>
        DialogResult ShowSetupDialog();
        #endregion

    }
}
