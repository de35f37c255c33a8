/*
 * Adds endpoint-pipe handling to a UsbIo device handle: binding and unbinding one endpoint through
 * DeviceIoControl, plus serialized reads and writes. The handle must first be opened with
 * OpenDevice, and BindPipe must succeed before Read is used. Each read and write updates a counter
 * of consecutive failures. CloseDevice undoes the setup in reverse order before closing the handle
 * in the base class.
 */
namespace Garlario.At.Communication.Port
{
    using System;
    using Garlario.At.Win32;

    internal class UsbIoPipe : Garlario.At.Communication.Port.UsbIo, System.IDisposable
    {
        private const uint IOCTL_USBIO_BIND_PIPE = 0x80942078;
        private const uint IOCTL_USBIO_UNBIND_PIPE = 0x8094207C;

        /// <summary>
        /// Number of consecutive failed reads or writes; any call that returns 0 resets it.
        /// </summary>
        internal int m_iErrorCount;

        internal UsbIoPipe()
        {
            this.m_iErrorCount = 0;
        }

        public override void Dispose()
        {
            base.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Does nothing when no handle is open, so it can be called repeatedly during shutdown.
        /// </summary>
        internal void CancelDevice()
        {
            if (this.hFile != System.IntPtr.Zero)
            {
                this.m_oLogging.Debug("CancelDevice: Done");
                Files.CancelUSBIo(this.hFile);
            }
        }

        /// <summary>
        /// Cancel comes first so no read is pending while the pipe is unbound and the device is
        /// unconfigured.
        /// </summary>
        internal override void CloseDevice()
        {
            this.CancelDevice();
            this.UnbindPipe();
            this.Unconfigure();

            if (this.hFile != System.IntPtr.Zero)
                Files.CloseUSBBuffer(this.hFile);

            base.CloseDevice();

            this.m_oLogging.Debug("CloseDevice Pipe: Done");
        }

        /// <summary>
        /// Fails with USBIO_ERR_DEVICE_NOT_OPEN when no handle is open; otherwise lastError
        /// reflects the DeviceIoControl result.
        /// </summary>
        internal bool BindPipe(byte endpoint)
        {
            bool _isReturn = false;

            if (this.hFile == System.IntPtr.Zero)
            {
                this.lastError = USBIO_ERR_DEVICE_NOT_OPEN;
                this.m_oLogging.Error("BindPipe: " + USB.GetErrorMessage(this.lastError));
                return _isReturn;
            }

            // Sets up a 4096-byte USB buffer on the handle before the pipe is bound.
            Files.InitUSBBuffer(this.hFile, 4096, this.isoverlap);

            // Bind a pipe to the given endpoint
            uint cbBytesReturned = 0x00000000;
            // The endpoint address is the only input, as a single byte.
            byte[] bInBuffer = new byte[1] {endpoint};
            bool success = Files.DeviceIoControl(
                this.hFile,
                IOCTL_USBIO_BIND_PIPE,
                bInBuffer, 1,
                System.IntPtr.Zero, 0,
                ref cbBytesReturned, this.overlapped);

            if (success)
            {
                this.lastError = 0;
                String pipe = "";

                // The pipe name is used only for debug output, and other endpoints log an empty
                // name.
                switch(endpoint)
                {
                    case 0x81:
                        pipe="Read";
                        break;
                    case 0x02:
                        pipe="Write";
                        break;
                    case 0x83:
                        pipe="Interrupt";
                        break;
                }
                System.Diagnostics.Debug.WriteLine("BindPipe: Done --> Pipe:" + pipe + ", hFile=" + this.hFile);
                _isReturn = true;
            }
            else
            {
                this.lastError = Files.GetLastError();
                this.m_oLogging.Error("BindPipe: " + USB.GetErrorMessage(this.lastError));
            }

            return _isReturn;
        }

        /// <summary>
        /// Sends no input buffer and reports failure the same way as BindPipe.
        /// </summary>
        internal bool UnbindPipe()
        {
            bool _isReturn = false;

            if (this.hFile == System.IntPtr.Zero)
            {
                this.lastError = USBIO_ERR_DEVICE_NOT_OPEN;
                this.m_oLogging.Error("UnbindPipe: Device not open");
                return _isReturn;
            }

            uint cbBytesReturned = 0x00000000;
            bool success = Files.DeviceIoControl(
                this.hFile,
                IOCTL_USBIO_UNBIND_PIPE,
                null, 0,
                System.IntPtr.Zero, 0,
                ref cbBytesReturned, this.overlapped);

            if (success)
            {
                this.lastError = 0;
                this.m_oLogging.Debug("UnbindPipe: Done");
                _isReturn = true;
            }
            else
            {
                this.lastError = Files.GetLastError();
                this.m_oLogging.Error("UnbindPipe: " + USB.GetErrorMessage(this.lastError));
            }

            return _isReturn;
        }

        internal int Write(byte[] writeBuf, uint bytesToWrite)
        {
            int _isReturn;

            // Locking on the pipe instance serializes reads and writes on the same handle.
            lock (this)
            {
                _isReturn = Files.WriteUSB(this.hFile, writeBuf, bytesToWrite, this.writeTimeout);

                // A return value of 0 means success.
                if (_isReturn == 0)
                    // clear error counter
                    this.m_iErrorCount = 0;
                else
                    // count error
                    this.m_iErrorCount += 1;

                return _isReturn;
            }
        }

        // BindPipe to read pipeline must have been called previously
        internal int Read(byte[] readBuf, out uint bytesReceived)
        {
            int _isReturn;

            lock (this)
            {
                _isReturn = Files.ReadUSB(this.hFile, readBuf, out bytesReceived);
                if (_isReturn == 0)
                    // clear error counter
                    this.m_iErrorCount = 0;
                else
                    // count error
                    this.m_iErrorCount += 1;

                return _isReturn;
            }
        }
    }
}
