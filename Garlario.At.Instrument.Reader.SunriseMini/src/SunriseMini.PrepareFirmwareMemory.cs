/*
 * Drives the instrument over a command-and-reply text protocol, with binary blocks announced as
 * "<count>,BIN:". It covers prepare runs, firmware and memory block transfers, an EEPROM backup
 * and restore, and configuration reads and writes. Every exchange checks each reply with
 * IsInstrumentFailed and turns failures into InstrumentException. SyncRoot serializes the
 * exchanges so replies cannot interleave with other commands. BackupEEPROM fills m_arrBackupMemory
 * and m_sBackupModulName, which RestoreEEPROM, EEPROM_Data and BackupModulName then share; a
 * failed backup or restore clears both. m_bPerformPrepareCheck is consumed by the first REF
 * prepare that finds it set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using log4net;
using Garlario.At.Communication;
using Garlario.At.Instrument.Common.Stacker;
using Garlario.At.Common.Data;
using Garlario.At.DocumentManagement;
using Garlario.At.Common;
using Garlario.At.Communication.Common;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Reader.Properties;
using Garlario.At.FileManagement;


namespace Garlario.At.Instrument.Reader
{
    /// <summary>
    /// The Sunrise Mini is a single module reader.
    /// </summary>
    public partial class SunriseMini : ReaderCommon, IRanges, IMeasurement, ISensor, IBarcode, ICalibration, IGain, IRefGain, IInjector, IPolarization, ISlowMode, IStatus, IInformation, IChecking, IService, IPark, ITiming, IMovementReader, IMovement, IExcitation, IShaking, IReading, IReader, ILogging
    {
        #region Implement Specific Functions
        #region Prepare
        /// <summary>
        /// Sends "PREPARE &lt;option&gt;" and waits until the instrument reports standby. Only
        /// "REF" gets a CHECK or NOCHECK suffix. "NOREF" uses a text-only busy/standby handshake.
        /// Every other option expects a binary header and data packets, handled by
        /// ProcessBinaryPrepareData, which forwards them to dataHandler. Example: option "REF" with
        /// the flag set sends "PREPARE REF CHECK"; the next REF call sends "PREPARE REF NOCHECK".
        /// </summary>
        public void PrepareSunriseMini(string prepareOption, IHandleMeasurementData dataHandler)
        {
            string sCmd = string.Format("PREPARE {0}", prepareOption);

            if (prepareOption == "REF")
            {
                if (m_bPerformPrepareCheck)
                {
                    sCmd += " CHECK";
                    // The check is requested once per setting of the flag; later REF prepares send
                    // NOCHECK until the flag is set true again.
                    m_bPerformPrepareCheck = false;
                }
                else
                {
                    sCmd += " NOCHECK";
                }
            }

            string sReturn;
            Error error;
            string[] sParams;
            BinaryDataHeader binaryHeader;
            int iTimeout;

            // The lock spans the command, every packet and the final status, so no other command
            // can read part of this reply stream.
            lock (SyncRoot)
            {
                sReturn = SendCommand(sCmd, m_iDefaultTimeout);
                if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCmd, error);

                // NOREF carries no binary data; it ends on the first reply or after one busy wait.
                if (prepareOption == "NOREF")
                {
                    // A standby or OK reply means the prepare is already finished; anything else
                    // must be a busy reply that carries a timeout.
                    if (IsInstrumentStandby(sReturn)) return;
                    if (IsInstrumentOk(sReturn)) return;

                    iTimeout = 0;
                    if (!ParseInstrumentBusyTimeout(sReturn, ref iTimeout))
                        throw InstrumentException.ReturnedStringFormatError(sCmd, sReturn);

                    // A parsed timeout of zero or less falls back to 10000 for the wait on the
                    // completion reply.
                    if (iTimeout <= 0)
                        iTimeout = 10000;

                    sReturn = ReceiveString(iTimeout);
                    if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCmd, error);

                    // After the busy wait only a standby reply is accepted; any other state raises
                    // ReturnedStateError.
                    if (!IsInstrumentStandby(sReturn))
                        throw InstrumentException.ReturnedStateError(sCmd, sReturn);

                    return;
                }

                // The first reply must announce the binary header. This call consumes the header
                // and all data packets, and returns the header whose dwTimeout bounds the
                // remaining waits.
                ProcessBinaryPrepareData(sCmd, sReturn, out sParams, out binaryHeader, dataHandler);

                // The closing status arrives only after the last packet and must be standby.
                sReturn = ReceiveString((int)binaryHeader.dwTimeout);

                if (IsInstrumentFailed(sReturn, out error))
                    ThrowDeviceException(sCmd, error);

                if (!IsInstrumentStandby(sReturn))
                    throw InstrumentException.ReturnedStateError(sCmd, sReturn);

            }
        }
        #endregion


        /// <summary>
        /// Runs the binary prepare path for "PREPARE FIL" with no data handler. Packets are read
        /// and discarded, and the only result is success or an exception.
        /// </summary>
        public void PrepareFilter()
        {
            string sCmd = "PREPARE FIL";


            string sReturn;
            Error error;
            string[] sParams;

            BinaryDataHeader binaryHeader;

            lock (SyncRoot)
            {
                sReturn = SendCommand(sCmd, m_iDefaultTimeout);
                if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCmd, error);
                // A null handler makes ProcessBinaryPrepareData drain each packet without building
                // measurement data.
                ProcessBinaryPrepareData(sCmd, sReturn, out sParams, out binaryHeader, null);

                sReturn = ReceiveString((int)binaryHeader.dwTimeout);

                if (IsInstrumentFailed(sReturn, out error))
                    ThrowDeviceException(sCmd, error);

                if (!IsInstrumentStandby(sReturn))
                    throw InstrumentException.ReturnedStateError(sCmd, sReturn);

            }
        }


        /// <summary>
        /// Maps a reply that starts with "ERR31" to the localized Resources.ERR_PREPARE_REF text
        /// before the failure check runs. Replies shorter than five characters, or with any other
        /// prefix, stay unchanged.
        /// </summary>
        private void ProcessReturnValue(ref string sReturn)
        {
            // replace the error code if the Instrument return the code
            if (sReturn.Length >= 5)
            {
                if (sReturn.Substring(0, 5) == "ERR31")
                {
                    sReturn = Resources.ERR_PREPARE_REF;
                }
            }

        }

        /// <summary>
        /// Reads the binary stream of a prepare. The announcement reply is upper-cased and split on
        /// commas, and must have exactly two fields with the second equal to "BIN:". Example:
        /// "24,bin:" yields a 24-byte header; packet announcements are then read until their counts
        /// add up to the header's dwDataSize.
        /// </summary>
        private void ProcessBinaryPrepareData(
            string sCmd, string sReturn, out string[] sParams, out BinaryDataHeader binaryHeader,
            IHandleMeasurementData dataHandler)
        {
            string sRet = sReturn.ToUpper();
            Error error;

            sParams = sRet.Split(new char[] { ',' });
            // Exactly two fields are required: "24" or "24,BIN:,X" are rejected as format errors.
            if (sParams.Length < 2 || sParams.Length > 2)
            {
                throw InstrumentException.ReturnedStringFormatError(sCmd, sReturn);
            }

            if (sParams[1] != "BIN:")
            {
                throw InstrumentException.ReturnedStringFormatError(sCmd, sReturn);
            }

            binaryHeader = new BinaryDataHeader();
            // A non-numeric count makes Convert.ToInt32 throw FormatException, which is not
            // wrapped here.
            int iCount = Convert.ToInt32(sParams[0]);


            //Measurementfunktion fr Regular ist über dataHandler fr FilterCheckPrint null
            if (dataHandler != null)
            {
                // A fresh runtime-data object is created only on the measurement path; with a null
                // handler the existing m_RuntimeData is left as it was.
                m_RuntimeData = new MeasurementRuntimeData();
                
            }

            byte[] sDataBuffer = new byte[iCount];
            // The header's own timeout is not known until it is parsed, so a fixed 10000 is used
            // for reading it.
            ReceiveBinary(ref sDataBuffer, 0, sDataBuffer.Length, 10000);


            // The parsed header supplies dwDataSize, which bounds the packet loop, and dwTimeout,
            // which is used for every later wait.
            binaryHeader.FromBinary(sDataBuffer);

            int iDataCount = 0;
            // The loop stops once the summed announced counts reach or exceed dwDataSize. Example:
            // with dwDataSize 300 and 100-byte packets it runs three times; with dwDataSize 0 no
            // packet is read.
            while (iDataCount < binaryHeader.dwDataSize)
            {
                sReturn = ReceiveString((int)binaryHeader.dwTimeout);
                // The ERR31 mapping must run before IsInstrumentFailed, so the failure check sees
                // the replaced text.
                ProcessReturnValue(ref sReturn);

                if (IsInstrumentFailed(sReturn, out error))
                    ThrowDeviceException(sCmd, error);

                sRet = sReturn.ToUpper();


                sParams = sRet.Split(new char[] { ',' });
                if (sParams.Length < 2 || sParams.Length > 2)
                {
                    throw InstrumentException.ReturnedStringFormatError(sCmd, sReturn);
                }

                if (sParams[1].ToUpper() != "BIN:")
                {
                    throw InstrumentException.ReturnedStringFormatError(sCmd, sReturn);
                }

                iCount = Convert.ToInt32(sParams[0]);

                if (dataHandler != null)
                {
                    // On the measurement path the announced byte count and timeout go to
                    // HandleAbsorbancePreparePacket. Its dictionary is handed to the handler, and
                    // the handler's queue is cleaned after each packet.
                    Dictionary<string, object> pulseData = HandleAbsorbancePreparePacket(iCount, (int)binaryHeader.dwTimeout);

                    dataHandler.HandlePrepareData(pulseData);

                    dataHandler.CleanUpQueueAfterPrepareDataHandling();
                }
                else
                {
                    // Without a handler the packet bytes are still read, so the next string read
                    // starts at the next announcement.
                    byte[] sDataPackBuffer = new byte[iCount];
                    ReceiveBinary(ref sDataPackBuffer, 0, sDataPackBuffer.Length, (int)binaryHeader.dwTimeout);
                }
                // Progress is counted by the announced size, not by what the handler consumed.
                iDataCount += iCount;
            }


        }
        #endregion


        /// <summary>
        /// The class implements IService itself, so the service view is this same instance.
        /// </summary>
        public override IService Service
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Exposes this instance as the raw communication interface.
        /// </summary>
        public IInstrumentCom PassThrough
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Downloads memory module.
        /// </summary>
        /// <param name="module">The memory module.</param>
        /// <param name="arrMemory">The byte memory.</param>
        /// <param name="iOffset">The offset in the byte memory.</param>
        /// <param name="sLocation">The memory location in the instrument.</param>
        public void FirmwareDownload(string module, byte[] arrMemory, int iOffset, string sLocation, ProgressDelegate delegateProgress)
        {
            // Arguments are checked in order (negative offset, null array, empty module, empty
            // location) before any command is sent. The transfer then queries SIZE and TIMEOUT,
            // opens it with "DOWNLOAD module,location,offset,length", and sends each block as a
            // "<n>,BIN:" command, the raw bytes and a status reply.
            if (iOffset < 0)
                throw new InstrumentException("ERR_MEMORY_OUT_OF_RANGE");
            if (arrMemory == null)
                throw new InstrumentException("ERR_NO_DATA_TO_DOWNLOAD");

            if (string.IsNullOrEmpty(module))
                throw new InstrumentException("ERR_NO_MODULE_NAME");

            if (string.IsNullOrEmpty(sLocation))
                throw new InstrumentException("ERR_NO_MEMORY_LOCATION_NAME");

            // The progress delegate is optional, and its return value is ignored here, unlike in
            // BackupEEPROM and RestoreEEPROM.
            if (null != delegateProgress)
            {
                delegateProgress(0, "Info", "Requesting transfer parameters...");
            }


            Error error;

            // Retrieve memory characteristc.
            string sCommand = string.Format("#DOWNLOAD {0},{1},SIZE", module, sLocation);
            string sReturn;
            string[] returnParams;
            int iBlockSize;
            int iTimeout;

            // The lock covers every step so that the SIZE, TIMEOUT and block exchanges reach the
            // instrument as one uninterrupted sequence.
            lock (SyncRoot)
            {
                try
                {
                    sReturn = SendCommand(sCommand, m_iDefaultTimeout);
                    if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCommand, error);

                    // Splitting on commas and spaces with empty entries removed turns "4096, 200"
                    // into ["4096","200"], so the block size is 200. A reply with fewer fields
                    // raises IndexOutOfRangeException, which the catch below wraps.
                    returnParams = sReturn.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    Convert.ToInt32(returnParams[0]);
                    iBlockSize = Convert.ToInt32(returnParams[1]);
                    int iBinaryOverhead = GetEncoder().SizeOfBinaryOverhead;

                    sCommand = "#DOWNLOAD " + module + "," + sLocation + ",TIMEOUT";
                    // The TIMEOUT query waits a fixed 1000 rather than m_iDefaultTimeout.
                    sReturn = SendCommand(sCommand, Convert.ToInt32(1000));
                    if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCommand, error);

                    returnParams = sReturn.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // This timeout is used for the DOWNLOAD command and for every block exchange
                    // that follows.
                    iTimeout = Convert.ToInt32(returnParams[0]);
                    // the following is done for old 20 byte packets (due to minimal firmware size of 10)
                    // for new firmware with 200 byte packets we could try to use the given packet size
                    if (iBlockSize == 20)
                        iBlockSize = 10;

                    // The total length and start offset are announced before any block, so the
                    // instrument knows how many bytes will follow.
                    sCommand = string.Format("DOWNLOAD {0},{1},{2},{3}", module, sLocation, iOffset, Convert.ToInt32(arrMemory.Length));
                    sReturn = SendCommand(sCommand, iTimeout);

                    if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCommand, error);

                    // Only the last block shrinks. Example: length 25 and block size 10 give
                    // blocks at 0 and 10 of 10 bytes, then 5 bytes at 20. An empty array skips the
                    // loop and reports completion at once.
                    for (int i = 0; i < arrMemory.Length; i += iBlockSize)
                    {
                        if (i + iBlockSize > arrMemory.Length)
                        {
                            iBlockSize = arrMemory.Length - i;
                            iBinaryOverhead = GetEncoder().SizeOfBinaryOverhead;
                        }

                        if (null != delegateProgress)
                        {
                            // Integer percentage: at i=10 of 25 bytes the delegate receives 40.
                            delegateProgress(100 * i / arrMemory.Length, "Progress(%)", "Transferring to Instrument...");
                        }

                        // Each block is announced in the same "<n>,BIN:" format the instrument
                        // uses in its own binary replies.
                        sCommand = string.Format("{0}," +
                            "BIN:", Convert.ToInt32(iBlockSize));
                        sReturn = SendCommand(sCommand, iTimeout);
                        if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCommand, error);

                        SendBinary(arrMemory, i, iBlockSize);
                        sReturn = ReceiveString(iTimeout);
                        // A failure after the payload is reported with the block announcement as
                        // the command text.
                        if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCommand, error);
                    }

                    if (null != delegateProgress)
                    {
                        delegateProgress(100, "Progress(%)", "Transfer finished successful.");
                    }
                }
                catch (InstrumentException)
                {
                    // Instrument errors pass through as they are; any other exception, such as a
                    // parse or index error, is wrapped below with ERR_MEMORY_COMMAND_PROCESSING.
                    throw;
                }
                catch (Exception ex)
                {
                    throw new InstrumentException("ERR_MEMORY_COMMAND_PROCESSING", ex);
                }
            }
        }


        /// <summary>
        /// Uploads memory module.
        /// </summary>
        /// <param name="module">The memory module.</param>
        /// <param name="iOffset">The offset in the memory location.</param>
        /// <param name="iCount">The count of bytes to read.</param>
        /// <param name="sLocation">The memory location in the instrument.</param>
        /// <returns>A byte array with the uploaded bytes.</returns>
        public byte[] FirmwareUpload(string module, int iOffset, int iCount, string sLocation, ProgressDelegate delegateProgress)
        {
            // Reads iCount bytes from a location's memory. SIZE gives the memory size and block
            // size, and TIMEOUT gives the wait. One "?DOWNLOAD" request follows, and the
            // instrument then streams a status string and a binary block per chunk, ending with a
            // status.
            if (iOffset < 0)
                throw new InstrumentException("ERR_MEMORY_OFFSET_OUT_OF_RANGE");
            if (iCount < 0)
                throw new InstrumentException("ERR_MEMORY_COUNT_OUT_OF_RANGE");

            if (string.IsNullOrEmpty(module))
                throw new InstrumentException("ERR_NO_MODULE_NAME");

            if (string.IsNullOrEmpty(sLocation))
                throw new InstrumentException("ERR_NO_MEMORY_LOCATION_NAME");

            // Allocated before any communication; a count of 0 returns an empty array after the
            // handshakes.
            byte[] pDump = new byte[iCount];

            if (null != delegateProgress)
            {
                delegateProgress(0, "Info", "Requesting memory transfer parameters...");
            }


            Error error;

            // Retrieve memory characteristc.
            string sCommand = string.Format("#DOWNLOAD {0},{1},SIZE", module, sLocation);
            string sReturn;
            string[] returnParams;
            int iBlockSize;
            int iBlockPacketSize;
            int iTimeout;

            lock (SyncRoot)
            {
                try
                {
                    sReturn = SendCommand(sCommand, m_iDefaultTimeout);
                    if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCommand, error);

                    returnParams = sReturn.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // The first field is the total memory size, used below for the range check;
                    // the second is the block size.
                    int iMemorySize = Convert.ToInt32(returnParams[0]);
                    iBlockSize = Convert.ToInt32(returnParams[1]);
                    // Receive buffers are sized with the encoder's overhead added to the block
                    // size.
                    iBlockPacketSize = iBlockSize + GetEncoder().SizeOfBinaryOverhead;


                    sCommand = string.Format("#DOWNLOAD {0},{1},TIMEOUT", module, sLocation);
                    sReturn = SendCommand(sCommand, m_iDefaultTimeout);

                    if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCommand, error);

                    returnParams = sReturn.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    iTimeout = Convert.ToInt32(returnParams[0]);
                    // Example: memory size 1024, offset 1000 and count 30 give 1030 > 1024 and are
                    // rejected. The check runs after the SIZE and TIMEOUT queries but before the
                    // upload request.
                    if (iOffset + iCount > iMemorySize)
                    {
                        throw new InstrumentException("ERR_MEMORY_BLOCKSIZE_OUT_OF_RANGE");
                    }

                    // Send memory upload command.
                    sCommand = string.Format("?DOWNLOAD {0},{1},{2},{3}", module, sLocation, iOffset, iCount);
                    // SendString reads no reply, because the first reply is the per-block status
                    // read at the top of the loop.
                    SendString(sCommand);

                    // Block bookkeeping matches FirmwareDownload: only the last block shrinks, to
                    // iCount - i bytes.
                    for (int i = 0; i < iCount; i += iBlockSize)
                    {
                        if (i + iBlockSize > iCount)
                        {
                            iBlockSize = iCount - i;
                            iBlockPacketSize = iBlockSize + GetEncoder().SizeOfBinaryOverhead;
                        }

                        if (null != delegateProgress)
                        {
                            delegateProgress(100 * i / iCount, "Progress(%)", "Memory transfer from Instrument...");
                        }

                        // check the failure parameter
                        sReturn = ReceiveString(iTimeout);
                        if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCommand, error);

                        byte[] pBuf = new byte[iBlockPacketSize];
                        // Only iBlockSize bytes are requested into the larger buffer, and just
                        // those bytes are copied into the result.
                        ReceiveBinary(ref pBuf, 0, iBlockSize, iTimeout);

                        // copy the relevant part from the pBuf
                        // the pBuf contains GetEncoder().SizeOfBinaryOverhead additional bytes
                        Array.Copy(pBuf, 0, pDump, i, iBlockSize);
                    }

                    // A closing reply other than standby is only reported through progress,
                    // followed by the success message anyway. Without a delegate it is accepted
                    // silently.
                    sReturn = ReceiveString(iTimeout);
                    if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCommand, error);
                    if (!IsInstrumentStandby(sReturn) && null != delegateProgress)
                    {
                        delegateProgress(100, "Progress(%)", "Memory transfer finished successful, but no ST received.");
                    }
                    if (null != delegateProgress)
                    {
                        delegateProgress(100, "Progress(%)", "Memory transfer finished successful.");
                    }

                }
                catch (InstrumentException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new InstrumentException("ERR_MEMORY_COMMAND_PROCESSING", ex);
                }
            }
            // Returned only when every block was received, because any failure leaves through an
            // exception.
            return pDump;
        }


        /// <summary>
        /// This command must be done after a downloaded memory command to startup the various modules
        /// </summary>
        /// <param name="module"></param>
        public override void FirmwareDownloadFinished(string module)
        {
            string sCmd;
            string sReturn;
            Error error;

            lock (SyncRoot)
            {
                // Sends "DOWNLOAD <module> FINISH". An immediate standby returns; otherwise the
                // reply must be busy with a timeout. Unlike SetConfig, an OK reply is not treated
                // as done here and must parse as busy.
                int timeout = 0;
                sCmd = string.Format("DOWNLOAD {0} FINISH", module);

                sReturn = SendCommand(sCmd, m_iDefaultTimeout);
                if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCmd, error);

                if (IsInstrumentStandby(sReturn))
                    return;

                timeout = 0;
                if (!ParseInstrumentBusyTimeout(sReturn, ref timeout))
                    throw InstrumentException.ReturnedStringFormatError(sCmd, sReturn);

                if (timeout <= 0)
                    timeout = 8000;

                // for Sunrise2 the reset takes 5.4 seconds, so increased from 5000 to 8000 here
                sReturn = ReceiveString(timeout);
                if (IsInstrumentStandby(sReturn))
                    return;
                // Checked after standby: a failure throws a device exception, and any other reply
                // is a format error.
                if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCmd, error);

                throw InstrumentException.ReturnedStringFormatError(sCmd, sReturn);
            }
        }


        /// <summary>
        /// Writes a block of memory to the instrument.
        /// </summary>
        /// <param name="module">The memory module.</param>
        /// <param name="arrMemory">The memory block.</param>
        /// <param name="iOffset">The memory location.</param>
        /// <param name="delegateProgress">Mivement progess delegate.</param>
        public void MemoryWrite(string module, byte[] arrMemory, int iOffset, ProgressDelegate delegateProgress)
        {
            // Writes through the "#MEMORY"/"MEMORY" command family, one block per exchange, with
            // an absolute address in each command.
            if (iOffset < 0)
                throw new InstrumentException("ERR_MEMORY_OFFSET_OUT_OF_RANGE");
            if (arrMemory.Length < 1)
                throw new InstrumentException("ERR_MEMORY_COUNT_OUT_OF_RANGE");

            if (string.IsNullOrEmpty(module))
                throw new InstrumentException("ERR_NO_MODULE_NAME");

            if (null != delegateProgress)
            {
                delegateProgress(0, "Info", "Requesting memory transfer parameters...");
            }

            Error error;

            // Retrieve memory characteristc.
            string sCommand = string.Format("#MEMORY {0}", module);
            // This query and the parsing below run before the try block, so a malformed reply
            // reaches the caller as a plain FormatException or IndexOutOfRangeException.
            string sReturn = SendCommand(sCommand, m_iDefaultTimeout);
            if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCommand, error);

            string[] returnParams = sReturn.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int iMemorySize = Convert.ToInt32(returnParams[0]);
            int iBlockSize = Convert.ToInt32(returnParams[1]);
            int iBinaryOverhead = GetEncoder().SizeOfBinaryOverhead;

            // The write must fit: offset 100 with 30 bytes needs a memory size of at least 130.
            if (iOffset + arrMemory.Length > iMemorySize)
            {
                throw new InstrumentException("ERR_MEMORY_BLOCKSIZE_OUT_OF_RANGE");
            }

            try
            {
                for (int i = 0; i < arrMemory.Length; i += iBlockSize)
                {
                    if (i + iBlockSize > arrMemory.Length)
                    {
                        iBlockSize = arrMemory.Length - i;
                        iBinaryOverhead = GetEncoder().SizeOfBinaryOverhead;
                    }
                    if (null != delegateProgress)
                    {
                        delegateProgress(100 * i / arrMemory.Length, "Progress(%)", "Memory transfer to Instrument...");
                    }

                    // Each block is addressed as i + iOffset. Example: offset 100 and block size
                    // 16 make the second command "MEMORY module,116,16,BIN:".
                    sCommand = string.Format("MEMORY {0},{1},{2},"
                        + "BIN:",
                        module, Convert.ToInt32(i + iOffset), Convert.ToInt32(iBlockSize));
                    // The lock is taken per block, keeping each command, payload and status reply
                    // together; other commands may run between blocks.
                    lock (SyncRoot)
                    {
                        sReturn = SendCommand(sCommand, m_iDefaultTimeout);
                        if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCommand, error);

                        SendBinary(arrMemory, i, iBlockSize);
                        // A fixed 10000 is used for the status after each payload.
                        sReturn = ReceiveString(10000);
                        if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCommand, error);
                    }
                }
                if (null != delegateProgress)
                {
                    delegateProgress(100, "Progress(%)", "Memory transfer finished successful.");
                }
            }
            catch (InstrumentException ex)
            {
                // Instrument errors pass through; other exceptions are wrapped below.
                throw ex;
            }
            catch (Exception ex)
            {
                throw new InstrumentException("ERR_MEMORY_COMMAND_PROCESSING", ex);
            }
        }

        /// <summary>
        /// Reads a block of memory from the instrument.
        /// </summary>
        /// <param name="module">The memory module.</param>
        /// <param name="iOffset">The memory location</param>
        /// <param name="iCount">The count of bytes to transfer.</param>
        /// <param name="delegateProgress">Mivement progess delegate.</param>
        /// <returns>A byte block read from memory console.</returns>
        public byte[] MemoryRead(string module, int iOffset, int iCount, ProgressDelegate delegateProgress)
        {
            // Reads through "?MEMORY" requests, one per block. Each request gets a status reply,
            // then the binary block, then a standby reply.
            if (iOffset < 0)
                throw new InstrumentException("ERR_MEMORY_OFFSET_OUT_OF_RANGE");
            if (iCount < 0)
                throw new InstrumentException("ERR_MEMORY_COUNT_OUT_OF_RANGE");

            if (string.IsNullOrEmpty(module))
                throw new InstrumentException("ERR_NO_MODULE_NAME");

            // A count of 0 still sends the "#MEMORY" query and returns an empty array.
            byte[] pDump = new byte[iCount];

            if (null != delegateProgress)
            {
                delegateProgress(0, "Info", "Requesting memory transfer parameters...");
            }

            Error error;

            // Retrieve memory characteristc.
            string sCommand = string.Format("#MEMORY {0}", module);
            string sReturn = SendCommand(sCommand, m_iDefaultTimeout);
            if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCommand, error);

            string[] returnParams = sReturn.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int iMemorySize = Convert.ToInt32(returnParams[0]);
            int iBlockSize = Convert.ToInt32(returnParams[1]);
            // The layout matches MemoryWrite: total size in the first field and block size in the
            // second.
            int iBlockPacketSize = iBlockSize + GetEncoder().SizeOfBinaryOverhead;

            // Same range rule as MemoryWrite: offset plus count must not exceed the reported
            // memory size.
            if (iOffset + iCount > iMemorySize)
            {
                throw new InstrumentException("ERR_MEMORY_BLOCKSIZE_OUT_OF_RANGE");
            }
            try
            {
                for (int i = 0; i < iCount; i += iBlockSize)
                {
                    if (i + iBlockSize > iCount)
                    {
                        iBlockSize = iCount - i;
                        iBlockPacketSize = iBlockSize + GetEncoder().SizeOfBinaryOverhead;
                    }

                    if (null != delegateProgress)
                    {
                        delegateProgress(100 * i / iCount, "Progress(%)", "Memory transfer from Instrument...");
                    }

                    sCommand = string.Format("?MEMORY {0},{1},{2}",
                        module, Convert.ToInt32(i + iOffset), Convert.ToInt32(iBlockSize));
                    byte[] pBuf = new byte[iBlockPacketSize];

                    lock (SyncRoot)
                    {
                        sReturn = SendCommand(sCommand, m_iDefaultTimeout);
                        if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCommand, error);

                        ReceiveBinary(ref pBuf, 0, iBlockSize, m_iDefaultTimeout);
                        // The copy length works out to iBlockSize, because the overhead is added
                        // and then subtracted.
                        Array.Copy(pBuf, 0, pDump, i, iBlockPacketSize - GetEncoder().SizeOfBinaryOverhead);

                        sReturn = ReceiveString(m_iDefaultTimeout);
                        if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(sCommand, error);

                        // When a delegate is present, a missing standby is reported and the loop
                        // stops, leaving the remaining bytes of the result zero. Without a
                        // delegate it is ignored and reading continues.
                        if (!IsInstrumentStandby(sReturn) && null != delegateProgress)
                        {
                            delegateProgress(100, "Progress(%)", "Missing ST after memory transfered successful.");
                            break;
                        }
                    }
                }
                if (null != delegateProgress)
                {
                    delegateProgress(100, "Progress(%)", "Memory transfer finished successful.");
                }
            }
            catch (InstrumentException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new InstrumentException("ERR_MEMORY_COMMAND_PROCESSING", ex);
            }

            return pDump;
        }

        /// <summary>
        /// Backup the instrument EEPROM.
        /// </summary>
        /// <param name="module">The module name.</param>
        /// <param name="delegateProgress">Movement progess delegate.</param>
        public void BackupEEPROM(string module, ProgressDelegate delegateProgress)
        {
            // A delegate that returns false cancels the backup silently; no exception is raised.
            bool abort = false;

            // The module name is stored before any communication, so it stays set even if the
            // delegate cancels.
            if (string.IsNullOrEmpty(module))
                throw new InstrumentException("ERR_NO_MODULE_NAME");
            else
                m_sBackupModulName = module;


            if (null != delegateProgress)
            {
                abort = !delegateProgress(0, "Info", "Create a backup of the instrument settings...");
            }

            if (!abort)
            {
                lock (SyncRoot)
                {
                    try
                    {
                        // Retrieve memory characteristc.
                        string sCommand = string.Format("#MEMORY {0}", module);
                        string sReturn;
                        int iMemorySize;

                        // The full size comes from "#MEMORY", and then the whole "EEPROM" location
                        // is uploaded from offset 0. FirmwareUpload checks this size again against
                        // its own SIZE query and takes SyncRoot again, which is allowed because C#
                        // locks are re-entrant on the same thread.
                        sReturn = SendCommand(sCommand, m_iDefaultTimeout);
                        if (IsInstrumentFailed(sReturn, out Error error)) ThrowDeviceException(sCommand, error);
                        string[] returnParams = sReturn.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        iMemorySize = Convert.ToInt32(returnParams[0]);

                        m_arrBackupMemory = FirmwareUpload(module, 0, iMemorySize, "EEPROM", delegateProgress);
                    }
                    catch (InstrumentException ex)
                    {
                        // Clearing both fields after a failure makes a later RestoreEEPROM refuse
                        // with ERR_NO_EEPROM_DATA instead of writing a partial image.
                        m_arrBackupMemory = null;
                        m_sBackupModulName = String.Empty;

                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        m_arrBackupMemory = null;
                        m_sBackupModulName = String.Empty;

                        throw new InstrumentException("ERR_MEMORY_COMMAND_PROCESSING", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Restores the backup of the instrument EEPROM.
        /// </summary>
        /// <param name="delegateProgress">Movement progess delegate.</param>
        public void RestoreEEPROM(ProgressDelegate delegateProgress)
        {
            bool abort = false;

            // A backup must exist, either from BackupEEPROM or set through EEPROM_Data.
            if (null == m_arrBackupMemory)
            {
                throw new InstrumentException("ERR_NO_EEPROM_DATA");
            }

            if (null != delegateProgress)
            {
                // Returning false from the delegate cancels the restore without an error, and the
                // backup is kept.
                abort = !delegateProgress(0, "Info", "Restore the instrument settings...");
            }

            if (!abort)
            {
                lock (SyncRoot)
                {
                    try
                    {
                        // The stored image is written from offset 0 to the stored module's
                        // "EEPROM" location. FirmwareDownloadFinished is not called here.
                        FirmwareDownload(m_sBackupModulName, m_arrBackupMemory, 0, "EEPROM", delegateProgress);
                    }
                    catch (InstrumentException ex)
                    {
                        // A failed restore discards the backup, so a retry needs a new backup or
                        // data set through the properties.
                        m_arrBackupMemory = null;
                        m_sBackupModulName = String.Empty;

                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        m_arrBackupMemory = null;
                        m_sBackupModulName = String.Empty;

                        throw new InstrumentException("ERR_MEMORY_COMMAND_PROCESSING", ex);
                    }
                }

            }
        }

        #region Data access


        /// <summary>
        /// Stores the EEPROM data.
        /// </summary>
        public byte[] EEPROM_Data
        {
            get
            {
                // Also the source for RestoreEEPROM; assigning a non-null array together with
                // BackupModulName allows a restore without a prior BackupEEPROM.
                return m_arrBackupMemory;
            }
            set
            {
                m_arrBackupMemory = value;
            }
        }

        /// <summary>
        /// Module name used by RestoreEEPROM; it is cleared to empty whenever a backup or restore
        /// fails.
        /// </summary>
        public string BackupModulName
        {
            get
            {
                return m_sBackupModulName;
            }
            set
            {
                m_sBackupModulName = value;
            }
        }
        #endregion Data access

        #region Internal Functions

        /// <summary>
        /// Sets or changes configurations in the EEPROM and the lyte console.
        /// </summary>
        /// <param name="type">Configuration type: LYTE or USER.</param>
        /// <param name="module">Module name or empty.</param>
        /// <param name="name">Configuration name or empty.</param>
        /// <param name="config">New configuration.</param>
        public void SetConfig(string type, string module, string name, string config)
        {
            // Build parameter string.
            string param = "";

            // Type, module and config must be non-empty, but name may be empty. Example: type
            // "user", module "Reader", name "Gain", config "5" send "CONFIG USER,READER.GAIN=5".
            if (type.Length == 0)
                throw new InstrumentException("ERR_ILLEGAL_PARAMETER_FORMAT", "type");

            if (module.Length == 0)
                throw new InstrumentException("ERR_ILLEGAL_PARAMETER_FORMAT", "module[.name]");

            if (config.Length == 0)
                throw new InstrumentException("ERR_ILLEGAL_PARAMETER_FORMAT", "config");

            param = module;

            if (name.Length > 0)
            {
                param += (param.Length > 0 ? "." + name : name);
            }

            param += "=" + config;

            // Send configuration command.
            string command;


            lock (SyncRoot)
            {
                int timeout = 0;
                // The whole parameter, including the value, is upper-cased before sending.
                command = string.Format("CONFIG {0},{1}", type.ToUpper(), param.ToUpper());

                string sReturn = SendCommand(command, m_iDefaultTimeout);
                if (IsInstrumentFailed(sReturn, out Error error)) ThrowDeviceException(command, error);

                // Standby or OK ends the call; any other reply must be a busy reply that carries a
                // timeout.
                if (IsInstrumentStandby(sReturn))
                    return;

                if (IsInstrumentOk(sReturn))
                    return;

                if (!ParseInstrumentBusyTimeout(sReturn, ref timeout))
                    throw InstrumentException.ReturnedStringFormatError(command, sReturn);

                // A timeout of zero or less falls back to 8000.
                if (timeout <= 0)
                    timeout = 8000;

                sReturn = ReceiveString(timeout);
                // After the wait only failure is checked, so any other reply counts as done.
                if (IsInstrumentFailed(sReturn, out error)) ThrowDeviceException(command, error);

                return;
            }
        }

        /// <summary>
        /// Gets the LyPTE configuration.
        /// </summary>
        /// <param name="type">Configuration type: LYTE or USER.</param>
        /// <param name="module">Module name or empty.</param>
        /// <param name="name">Configuration name or empty.</param>
        /// <returns></returns>
        public string GetConfig(string type, string module, string name)
        {
            // Build parameter string.
            string param = "";

            // Module or name may be empty, but not both. Module "" with name "GAIN" queries
            // "GAIN", and module "Reader" with name "" queries "READER".
            if (type.Length == 0)
                throw new InstrumentException("ERR_ILLEGAL_PARAMETER_FORMAT", "type");

            if (module.Length == 0 && name.Length == 0)
                throw new InstrumentException("ERR_ILLEGAL_PARAMETER_FORMAT", "module.name");

            param = module;

            if (name.Length > 0)
            {
                param += (param.Length > 0 ? "." + name : name);
            }


            // Send configuration command.
            string sCommand, sReturn;

            lock (SyncRoot)
            {
                sCommand = string.Format("?CONFIG {0},{1}", type.ToUpper(), param.ToUpper());

                sReturn = SendCommand(sCommand, m_iDefaultTimeout);
                if (IsInstrumentFailed(sReturn, out Error error)) ThrowDeviceException(sCommand, error);

            }
            // The raw reply is returned unparsed once it has passed the failure check.
            return sReturn;
        }


        #endregion
    }
}
