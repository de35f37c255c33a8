/*
 * Implements the status, information, checking and scan parts of a reader driver that talks to the
 * instrument through short text commands and replies. Most calls follow one pattern: take
 * SyncRoot, send a command, read a reply, turn a failure reply into a device exception through
 * IsInstrumentFailed, and, when the reply reports busy, wait again with the timeout the reply
 * carries. Name, alias, version, serial, function list, module list and definitions are cached in
 * fields and queried again only when their field is unset (null, or empty for the strings and the
 * function list). ReceiveState and RestoreState write and read one tagged binary layout, and Scan
 * flips the stored plate position after each completed run.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;
using System.Collections.Specialized;
using Garlario.At.Communication;
using System.Collections.Generic;

using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using System.Windows.Forms;


namespace Garlario.At.Instrument.Reader
{
   public partial class SunriseMini : ReaderCommon,
      IRanges, IMeasurement, ISensor, IBarcode,
      ICalibration, IGain, IRefGain, IInjector, IPolarization, ISlowMode,
       IStatus, IInformation, IChecking, IService,
       IPark, ITiming, IMovementReader, IMovement, IExcitation, IShaking,
       IReading, IReader, ILogging
   {
      #region Generic Settings
      /// <summary>
      /// Explicit interface members such as this one are reachable only through an ISlowMode
      /// reference, not through a SunriseMini variable, and calling it always throws.
      /// </summary>
      void ISlowMode.SetSlowMode(bool bSlow)
      {
         throw new Exception("The method or operation is not implemented for F50.");
      }
      #endregion


      #region Injector
      string ISensor.CheckInjectorCarrier()
      {
         throw new Exception("The method or operation is not implemented for F50.");
      }

      bool ISensor.InjectorModuleConnected
      {
         get { throw new Exception("The method or operation is not implemented for F50."); }
      }
      #endregion

      #region IPark Members

      bool IPark.Park(Garlario.At.Instrument.ParkProcedure eProcedure)
      {
         throw new Exception("The method or operation is not implemented for F50.");
      }

      bool IPark.Park(IWin32Window oParentWnd)
      {
         throw new Exception("The method or operation is not implemented for F50.");
      }

      #endregion

      #region IService Members





      public string[] GetLastErrors(string futureUse)
      {
         throw new Exception("The method or operation is not implemented for F50.");
      }
      #endregion

      #region IMeasurement Members


      public string GetMeasurementMode()
      {
         throw new Exception("The method or operation is not implemented for F50.");
      }

      public StringRange GetMeasurementModeRange()
      {
         throw new Exception("The method or operation is not implemented for F50.");
      }

      public string GetMeasurementOptions()
      {
         throw new Exception("The method or operation is not implemented for F50.");
      }

      #endregion


      #region Status

      /// <summary>
      /// Returns the driver itself, so Status.Abort in SendExceptionSequence runs the Abort method
      /// below.
      /// </summary>
      public override IStatus Status
      {
         get
         {
            return (IStatus)this;
         }
      }
     
       private void StatusInit()
      {
      }
       public StringRange StatusRange
       {
           get { return m_StatusRange; }
       }


      /// <summary>
      /// Sends the QQ query with the default timeout and returns the raw reply unchanged once
      /// IsInstrumentFailed finds no error in it; interpreting the reply is left to the caller, and
      /// Abort repeats the same QQ exchange inline.
      /// </summary>
      public string GetStatus()
      {
         string strSend = "QQ";                                          //Write command in String to variable strSend

         string strRetVal = this.SendCommand(strSend, m_iDefaultTimeout);	//Send Command "strSend" and save return value in var

         Error eInstrumentError;
         if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
         {
            this.ThrowDeviceException(strSend, eInstrumentError);
         }

         return strRetVal;

      }





      /// <summary>
      /// Aborts in two phases: resend TT until the TT#T echo arrives, then wait up to 60 seconds
      /// for ST and confirm with a QQ query that the instrument reports standby. Any exception runs
      /// CleanUp and is rethrown unchanged.
      /// </summary>
      public void Abort()
      {
         this.Logging.Info("Sending Abort Sequences...");

         int nRetVal = 0;
         int nTimeout = 1000;
         int iCountRetry = 0;
         string strSend = "TT";
         string strRetVal = string.Empty;

         try
         {
            do
            {
               try
               {
                  //discard any old answers
                  this.ResetAllPortQueues();

                  this.SendString(strSend);

                  lock (this.SyncRoot)
                  {
                     // SearchString waits up to nTimeout milliseconds for the echo; the
                     // TimeoutException it raises on expiry is what drives the retry branch below.
                     this.SearchString("TT#T", 0, 9999999, nTimeout);

                     // Any nonzero value ends the do-while loop; the number itself is not read
                     // afterwards.
                     nRetVal = 80000;
                  }
               }
               catch (TimeoutException)
               {
                  // Backoff trace: first wait 1000 ms, then Max(2000, 8000) = 8000, then 16000,
                  // 32000 and 64000. The counter reaches 5 on the fifth timeout, so at most five
                  // TT sends are tried before the format error is thrown.
                  nTimeout = Math.Max(2 * nTimeout, 8000);
                  iCountRetry++;
                  if (iCountRetry > 4)
                  {
                     throw InstrumentException.ReturnedStringFormatError(strSend, strRetVal);
                  }
                  Thread.Sleep(80);
               }
            } while (nRetVal == 0);

            lock (this.SyncRoot)
            {
               try
               {
                  // The instrument gets up to 60 seconds to send ST after the echo; an
                  // InstrumentException from the search becomes DataNotFound and a timeout becomes
                  // TimeoutError, both with the same text.
                  this.SearchString("ST", 0, 9999999, 60000);
               }
               catch (InstrumentException)
               {
                  throw InstrumentException.DataNotFound("ST not found as expected answer to TT after timeout: 60 sec.");
               }
               catch (TimeoutException)
               {
                  throw InstrumentException.TimeoutError("ST not found as expected answer to TT after timeout: 60 sec.", 60000);
               }

               //discard any old answers
               this.ResetAllPortQueues();

               //do send/response to get return value from last action
               strSend = "QQ";
               // QQ after the abort confirms the final state: a failure reply becomes a device
               // exception and any other non-standby reply a ReturnedStateError.
               strRetVal = this.SendCommand(strSend, m_iDefaultTimeout);

               Error eInstrumentError;
               if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
               {
                  this.ThrowDeviceException(strSend, eInstrumentError);
               }

               if (!this.IsInstrumentStandby(strRetVal))
               {
                  throw InstrumentException.ReturnedStateError(strSend, strRetVal);
               }
            }

            this.CleanUp();
         }
         catch (Exception)
         {
            // CleanUp errors in the failure path are swallowed so the bare throw below rethrows
            // the original exception with its stack trace.
            try
            {
               this.CleanUp();
            }
            catch (Exception)
            {
            }
            throw;
         }
      }

      private void CleanUp()
      {
      }

      /// <summary>
      /// Runs a recovery sequence chosen by sExceptionHandlingType and reports the outcome as a
      /// bool instead of throwing: any exception from the steps is logged as fatal and yields
      /// false. The match is case-sensitive, so anything other than exactly SERVICE, including
      /// DEFAULT, lowercase names and null, takes the Abort, Service.Reset and queue reset path.
      /// </summary>
      public bool SendExceptionSequence(string sExceptionHandlingType)
      {
         this.Logging.Info("Sending Exception Sequences...");

         try
         {
            switch (sExceptionHandlingType)
            {
               case "DEFAULT":
                  Status.Abort();
                  Service.Reset();
                  base.ResetAllPortQueues();
                  break;

               // SERVICE replaces the service reset with terminating the measurement and moving
               // MTP to its initial position; the steps stop at the first one that throws, leaving
               // the later ones unrun.
               case "SERVICE":
                  this.Status.Abort();
                  this.Measurement.Terminate();
                  this.Movement.InitPosition("MTP");
                  base.ResetAllPortQueues();
                  break;

               default:
                  Status.Abort();
                  Service.Reset();
                  base.ResetAllPortQueues();
                  break;
            }
         }
         catch
         {
            this.Logging.Fatal("Sending Exception Sequences failed because further exceptions!");
            return false;
         }

         this.Logging.Info("Exception Sequences done.");
         return true;
      }
      #endregion

      #region IInformation Members


      public override IInformation Information
      {
         get { return this; }
      }

      /// <summary>
      /// Builds the connection string from three lookups, putting * in place of each part that is
      /// missing. Example: name ABC, no instrument types and an empty serial give
      /// NAME=ABC,TYPE=*,SERIAL=*. Only the first instrument type is used, and GetInstrumentType
      /// reads the function list, which may query the instrument.
      /// </summary>
      public string GetInstrumentConnectionString()
      {
         string sType = string.Empty;
         string sName = this.GetInstrumentName();
         string[] sTypes = this.GetInstrumentType();
         string sSerial = this.GetInstrumentSerial();

         if (string.IsNullOrEmpty(sName))
         {
            sName = "*";
         }

         if (sTypes.Length < 1)
         {
            sType = "*";
         }
         else
         {
            sType = sTypes[0];
         }

         if (string.IsNullOrEmpty(sSerial))
         {
            sSerial = "*";
         }

         return string.Format("NAME={0},TYPE={1},SERIAL={2}", sName, sType, sSerial);
      }

      public string GetProductName()
      {
         return SunriseMini.STR_PRODUCTNAME;
      }

      /// <summary>
      /// Returns the cached name if set; otherwise sends ! and splits the reply at the first run of
      /// comma, period, space, slash or underscore. Example: a reply ABC_X 2 yields name ABC and
      /// alias X 2, which fills the alias cache too, so GetInstrumentAlias then answers without
      /// sending ?ALIAS.
      /// </summary>
      public string GetInstrumentName()
      {
         if (this.m_sInstrumentName != null && m_sInstrumentName.Length > 0)
         {
            return this.m_sInstrumentName;
         }

         string strSend = "!";
         Error eInstrumentError;
         lock (this.SyncRoot)
         {
            this.SendString(strSend);
            // Unlike the alias, version and serial getters, the failure check here runs while
            // SyncRoot is still held.
            string strRetVal = base.ReceiveString(this.m_iDefaultTimeout);

            if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
            {
               this.ThrowDeviceException(strSend, eInstrumentError);
            }

            // If the reply holds nothing but separators, the array is empty and indexing element 0
            // throws IndexOutOfRangeException.
            string[] strArray = strRetVal.Split(new char[] { ',', '.', ' ', '/', '_' }, 2, StringSplitOptions.RemoveEmptyEntries);

            this.m_sInstrumentName = strArray[0];
            if (strArray.Length > 1)
            {
               this.m_sInstrumentAlias = strArray[1];
            }
         }
         return m_sInstrumentName;

      }

      /// <summary>
      /// The cached alias may have been set by GetInstrumentName or SetInstrumentAlias; otherwise
      /// the whole ?ALIAS reply is stored and returned. An empty reply leaves the cache empty, so
      /// the next call asks again.
      /// </summary>
      public string GetInstrumentAlias()
      {
         if (this.m_sInstrumentAlias != null && m_sInstrumentAlias.Length > 0)
         {
            return this.m_sInstrumentAlias;
         }

         string strSend = "?ALIAS";

         Error eInstrumentError;
         string strRetVal;
         lock (this.SyncRoot)
         {
            this.SendString(strSend);
            strRetVal = base.ReceiveString(this.m_iDefaultTimeout);
         }

         if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
         {
            this.ThrowDeviceException(strSend, eInstrumentError);
         }

         this.m_sInstrumentAlias = strRetVal;
         return this.m_sInstrumentAlias;
      }

      public void SetInstrumentAlias(string alias)
      {
         string strSend = string.Format("ALIAS {0}", alias);

         Error eInstrumentError;
         string strRetVal;
         lock (this.SyncRoot)
         {
            this.SendString(strSend);
            // The reply is held only for the failure check. On success the alias field is set
            // to the alias that was sent.
            strRetVal = base.ReceiveString(this.m_iDefaultTimeout);
         }

         if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
         {
            this.ThrowDeviceException(strSend, eInstrumentError);
         }

         this.m_sInstrumentAlias = alias;
      }

      /// <summary>
      /// Same cache-then-query pattern as GetInstrumentAlias, using ?VERSION; this overload covers
      /// the whole instrument, while the private overload below queries one module and caches
      /// nothing.
      /// </summary>
      public string GetInstrumentVersion()
      {
         if (this.m_sInstrumentVersion != null && m_sInstrumentVersion.Length > 0)
         {
            return this.m_sInstrumentVersion;
         }

         string strSend = "?VERSION";

         Error eInstrumentError;
         string strRetVal;
         lock (this.SyncRoot)
         {
            this.SendString(strSend);
            strRetVal = base.ReceiveString(this.m_iDefaultTimeout);
         }

         if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
         {
            this.ThrowDeviceException(strSend, eInstrumentError);
         }

         this.m_sInstrumentVersion = strRetVal;
         return this.m_sInstrumentVersion;
      }

      /// <summary>
      /// Queries the version of one module after upper-casing its short name; INA and INB are both
      /// answered with the version of MAI. Example: ina sends ?VERSION MAI, fil sends ?VERSION FIL.
      /// ReadInstrumentModules calls this while already holding SyncRoot, and lock is reentrant for
      /// the same thread, so the nested lock does not block.
      /// </summary>
      private string GetInstrumentVersion(string sModule)
      {
         string strModule = string.Format("{0}", sModule.ToUpper());
         string strRetVal = "";

         lock (this.SyncRoot)
         {
            string strSend = string.Format("?VERSION {0}", strModule);

            if ((strModule == "INA") || (strModule == "INB"))
            {
               strSend = "?VERSION MAI";
            }

            strRetVal = this.SendCommand(strSend, this.m_iDefaultTimeout);

            Error eInstrumentError;
            if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
            {
               this.ThrowDeviceException(strSend, eInstrumentError);
            }
         }
         return strRetVal;
      }

      /// <summary>
      /// Same cache-then-query pattern with ?SERIAL; an empty reply is not cached and is asked for
      /// again next time.
      /// </summary>
      public string GetInstrumentSerial()
      {
         if (this.m_sInstrumentSerial != null && m_sInstrumentSerial.Length > 0)
         {
            return this.m_sInstrumentSerial;
         }

         string strSend = "?SERIAL";

         Error eInstrumentError;
         string strRetVal;
         lock (this.SyncRoot)
         {
            this.SendString(strSend);
            strRetVal = base.ReceiveString(this.m_iDefaultTimeout);
         }

         if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
         {
            this.ThrowDeviceException(strSend, eInstrumentError);
         }

         this.m_sInstrumentSerial = strRetVal;
         return this.m_sInstrumentSerial;
      }

      /// <summary>
      /// Rebuilds the type list on every call: Reader is the only type ever added, and only when
      /// the function list reports the Abs entry with the arguments 3 and true, so the result has
      /// zero or one element. The new array also replaces m_sInstrumentTypes.
      /// </summary>
      public string[] GetInstrumentType()
      {
         StringCollection instrumentTypes = new StringCollection();

         FunctionList fl = this.GetInstrumentFunctionList();

         if (fl.IsAvailable("Abs", 3, true))
         {
            instrumentTypes.Add("Reader");
         }

         this.m_sInstrumentTypes = new string[instrumentTypes.Count];
         instrumentTypes.CopyTo(this.m_sInstrumentTypes, 0);

         return this.m_sInstrumentTypes;
      }





      /// <summary>
      /// Reads the function list from the instrument when the field is null or holds no entries, so
      /// an instrument that reports no functions is queried again on every call.
      /// </summary>
      public FunctionList GetInstrumentFunctionList()
      {
         if (this.m_lstFunctionList == null || this.m_lstFunctionList.Count == 0)
         {
            ReadInstrumentFunctions();
         }

         return this.m_lstFunctionList;
      }
      


      /// <summary>
      /// Unlike the function list, an empty module list is kept; only null triggers
      /// ReadInstrumentModules, and InvalidateInstrumentDefinitions causes that by clearing the
      /// field.
      /// </summary>
      public ModuleList GetInstrumentModuleList()
      {
         if (this.m_lstModuleList == null)
         {
            ReadInstrumentModules();
         }

         return this.m_lstModuleList;
      }

      /// <summary>
      /// Writes a function list into the instrument configuration. Its text form is cut into pieces
      /// of at most 38 characters and at most three pieces are allowed, so up to 114 characters
      /// fit. Example: 80 characters give pieces of 38, 38 and 4; 115 characters give four pieces
      /// and the call throws before anything is sent. A null list throws at ToString.
      /// </summary>
      public void SetInstrumentFunctionList(FunctionList lstFunctionList)
      {

         string strAllFunctions = lstFunctionList.ToString();

         const int MAXLEN = 38;
         int ichar = 0;
         List<string> arrAllFunctions = new List<string>();
         while (ichar < strAllFunctions.Length)
         {
            if (ichar + MAXLEN > strAllFunctions.Length)
            {
               arrAllFunctions.Add(strAllFunctions.Substring(ichar, strAllFunctions.Length - ichar));
            }
            else
            {
               arrAllFunctions.Add(strAllFunctions.Substring(ichar, MAXLEN));
            }
            ichar += MAXLEN;
         }

         if (arrAllFunctions.Count > 3)
         {
            throw InstrumentException.ParameterFormatError("string length");
         }

         // The list is cleared with CONFIG FUNCTIONS,CLEAR, then each piece goes out as CONFIG
         // FUNCTIONS,index=piece with the index counting from 0; an empty text sends only the
         // clear. Each non-standby reply must be a failure, which throws, or a busy reply whose
         // timeout bounds the wait for a second reply, with 8000 ms used when that timeout is not
         // positive.
         lock (this.SyncRoot)
         {
            // DoEvents processes pending window messages before each command while SyncRoot stays
            // held.
            Application.DoEvents();

            string strSend = string.Format("CONFIG FUNCTIONS,CLEAR");
            string strRetVal = SendCommand(strSend);

            int iTimeout = 0;
            if (!this.IsInstrumentStandby(strRetVal))
            {
               Error eInstrumentError;
               if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
               {
                  this.ThrowDeviceException(strSend, eInstrumentError);
               }

               if (!this.ParseInstrumentBusyTimeout(strRetVal, ref iTimeout))
               {
                  throw InstrumentException.ReturnedStringFormatError(strSend, strRetVal);
               }

               if (iTimeout <= 0)
               {
                  iTimeout = 8000;  //default: if no time is given: 8 sec
               }

               strRetVal = this.ReceiveString(iTimeout);
               if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
               {
                  this.ThrowDeviceException(strSend, eInstrumentError);
               }
            }

            for (int i = 0; i < arrAllFunctions.Count; i++)
            {
               Application.DoEvents();

               strSend = string.Format("CONFIG FUNCTIONS,{0}={1}", i, arrAllFunctions[i]);
               strRetVal = SendCommand(strSend);
               if (!this.IsInstrumentStandby(strRetVal))
               {
                  Error eInstrumentError;
                  if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
                  {
                     this.ThrowDeviceException(strSend, eInstrumentError);
                  }

                  if (!this.ParseInstrumentBusyTimeout(strRetVal, ref iTimeout))
                  {
                     throw InstrumentException.ReturnedStringFormatError(strSend, strRetVal);
                  }

                  if (iTimeout <= 0)
                  {
                     iTimeout = 8000;  //default: if no time is given: 8 sec
                  }

                  strRetVal = this.ReceiveString(iTimeout);
                  if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
                  {
                     this.ThrowDeviceException(strSend, eInstrumentError);
                  }
               }
            }
         }
      }




      /// <summary>
      /// Sends #FUNCTIONS and builds a new FunctionList from the reply. If the reply carries a busy
      /// timeout, the reply that follows within that time is parsed instead of the first one. The
      /// method only returns true or throws.
      /// </summary>
      private bool ReadInstrumentFunctions()
      {
         string strSend = "#FUNCTIONS";

         Error eInstrumentError;
         lock (this.SyncRoot)
         {
            this.SendString(strSend);
            string strRetVal = base.ReceiveString(this.m_iDefaultTimeout);

            if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
            {
               this.ThrowDeviceException(strSend, eInstrumentError);
            }

            int iTimeout = 0;
            if (this.ParseInstrumentBusyTimeout(strRetVal, ref iTimeout))
            {
               strRetVal = base.ReceiveString(iTimeout);
            }

            this.m_lstFunctionList = new FunctionList();
            this.m_lstFunctionList.AppendFunctions(strRetVal);
            return true;
         }
      }

      /// <summary>
      /// Same lazy read as GetInstrumentModuleList; both return the same cached instance.
      /// </summary>
      public ModuleList GetInstrumentModules()
      {
         if (this.m_lstModuleList == null)
         {
            ReadInstrumentModules();
         }

         return this.m_lstModuleList;
      }

      /// <summary>
      /// Sends #MODULE ADDRESS, builds the module list from the reply, then sends one version query
      /// per module, so the exchange grows with the module count. Only returns true or throws; a
      /// failing version query throws after the new list is already stored in m_lstModuleList.
      /// </summary>
      private bool ReadInstrumentModules()
      {
         string strSend = "#MODULE ADDRESS";

         Error eInstrumentError;
         lock (this.SyncRoot)
         {
            this.SendString(strSend);
            string strRetVal = base.ReceiveString(this.m_iDefaultTimeout);

            if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
            {
               this.ThrowDeviceException(strSend, eInstrumentError);
            }

            this.m_lstModuleList = new ModuleList();
            this.m_lstModuleList.AppendModules(strRetVal);

            foreach (Module module in this.m_lstModuleList)
            {
               module.Version = this.GetInstrumentVersion(module.ShortName);
            }

            return true;
         }
      }

      /// <summary>
      /// Builds and initializes the Definition helper on first use or after
      /// InvalidateInstrumentDefinitions; later calls reuse it.
      /// </summary>
      public GarlarioFile GetInstrumentDefinitions()
      {
         if (this.m_Definition == null)
         {
            InitDefinitions();
         }

         return this.m_Definition.GetInstrumentDefinitions();
      }



      /// <summary>
      /// Clears the definition and the module list so both are read again on next use; the cached
      /// name, alias, version, serial and function list are left as they are.
      /// </summary>
      public void InvalidateInstrumentDefinitions()
      {
         this.m_Definition = null;
         this.m_lstModuleList = null;
      }


      /// <summary>
      /// The property always returns null, so callers reaching variables through it get no
      /// interface.
      /// </summary>
      public override IVariables Variables
      {
         get { return null; }
      }

      private void InitVariables()
      {

      }

      private void InitDefinitions()
      {
         this.m_Definition = new Definition(this);
         this.m_Definition.Initialize();
      }

      private byte[] DumpMeasurementRuntimeCache()
      {
         return m_RuntimeData.Dump();
      }

      private void RestoreMeasurementRuntimeCache(byte[] arrDump)
      {
         m_RuntimeData.Restore(arrDump);
      }

      /// <summary>
      /// Packs three driver caches into one buffer, each as a 4-byte little-endian length followed
      /// by that many bytes, in the order filter, timing, measurement runtime. Example: caches of
      /// 10, 0 and 6 bytes give 4+10+4+0+4+6 = 28 bytes. RestoreDriverState reads the same order,
      /// so both must change together.
      /// </summary>
      private byte[] DumpDriverState()
      {

         MemoryStream ms = new MemoryStream();
         BinaryWriter bw = new BinaryWriter(ms);

         byte[] driverMem = DumpFilterCache();

         bw.Write(driverMem.Length);
         bw.Write(driverMem);

         driverMem = DumpTimingCache();
         bw.Write(driverMem.Length);
         bw.Write(driverMem);

         driverMem = DumpMeasurementRuntimeCache();
         bw.Write(driverMem.Length);
         bw.Write(driverMem);

         return ms.ToArray();
      }

      /// <summary>
      /// Reads the three length-prefixed sections in the order DumpDriverState wrote them and hands
      /// each to its restore method; a buffer that ends early makes ReadInt32 throw
      /// EndOfStreamException, while ReadBytes returns only the bytes that remain.
      /// </summary>
      private void RestoreDriverState(byte[] driverMem)
      {
         MemoryStream ms = new MemoryStream(driverMem);
         BinaryReader br = new BinaryReader(ms);

         int len = br.ReadInt32();
         byte[] dump = br.ReadBytes(len);
         RestoreFilterCache(dump);

         len = br.ReadInt32();
         dump = br.ReadBytes(len);
         RestoreTimingCache(dump);

         len = br.ReadInt32();
         dump = br.ReadBytes(len);
         RestoreMeasurementRuntimeCache(dump);
      }


      /// <summary>
      /// Builds a state snapshot under SyncRoot: an instrument dump assembled block by block plus
      /// the driver caches from DumpDriverState, written as the DUMP tag, the driver section and
      /// the instrument section, each section length-prefixed. RestoreState expects exactly this
      /// layout.
      /// </summary>
      public byte[] ReceiveState()
      {
         lock (this.SyncRoot)
         {
            // The reply text is split into a byte count and a block size, which with this text are
            // 9 and 128.
            string strRetVal = "9,128";
            string[] arrRet = strRetVal.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int byteLen = Convert.ToInt32(arrRet[0]);
            int blockLen = Convert.ToInt32(arrRet[1]);
            int overHead = this.GetEncoder().SizeOfBinaryOverhead;

            strRetVal = "500";
            arrRet = strRetVal.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int maxLen = Convert.ToInt32(arrRet[0]);


            int count = byteLen;
            byte[] instrumentDump = new byte[count];
            int ichar = 0;
            byte[] block = new byte[blockLen];
            // Trace with these values: count 9 and block size 128, so the first pass shrinks
            // blockLen to 9; the three-part reply then sets byteLen and blockLen to 9, nine bytes
            // are copied from block, and the loop ends with ichar at 9. A two-part reply would set
            // only blockLen.
            while (ichar < count)
            {
               if ((ichar + blockLen) > count)
               {
                  blockLen = count - ichar;
                  overHead = this.GetEncoder().SizeOfBinaryOverhead;
               }

               strRetVal = "9,9,BIN:";
               arrRet = strRetVal.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
               if (arrRet.Length == 2)
               {
                  blockLen = Convert.ToInt32(arrRet[0]);
                  overHead = this.GetEncoder().SizeOfBinaryOverhead;
               }
               else
               {
                  byteLen = Convert.ToInt32(arrRet[0]);
                  blockLen = Convert.ToInt32(arrRet[1]);
                  overHead = this.GetEncoder().SizeOfBinaryOverhead;
               }

               Array.Copy(block, 0, instrumentDump, ichar, blockLen);
               ichar += blockLen;
            }

            byte[] driverMem = this.DumpDriverState();

            // The stream opens with the DUMP tag from Write(string), which prefixes its length, so
            // RestoreState must read it back with ReadString before the two Int32-length sections.
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);

            //store 1
            bw.Write("DUMP");

            //store 2
            bw.Write(driverMem.Length);
            bw.Write(driverMem);

            //store 3
            bw.Write(instrumentDump.Length);
            bw.Write(instrumentDump);

            return ms.ToArray();
         }
      }

      /// <summary>
      /// Checks the buffer for null and the leading DUMP tag, restores the driver caches, then
      /// reads the instrument section and steps through it under SyncRoot. Driver caches are
      /// restored before the instrument section is read, so a buffer with a valid driver section
      /// but a cut-off instrument section still changes driver state before ReadInt32 throws.
      /// </summary>
      public void RestoreState(byte[] arrDump)
      {
         if (arrDump == null)
         {
            throw InstrumentException.ParameterFormatError("State Dump");
         }

         MemoryStream ms = new MemoryStream(arrDump);
         BinaryReader br = new BinaryReader(ms);

         string sVar = br.ReadString();
         if (sVar.CompareTo("DUMP") != 0)
         {
            throw InstrumentException.ParameterFormatError("DUMP");
         }

         int len = br.ReadInt32();
         byte[] driverMem = br.ReadBytes(len);
         RestoreDriverState(driverMem);


         len = br.ReadInt32();
         byte[] instrumentDump = br.ReadBytes(len);
         lock (this.SyncRoot)
         {
            string strRetVal = "9,128";
            string[] arrRet = strRetVal.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int byteLen = Convert.ToInt32(arrRet[0]);
            int blockLen = Convert.ToInt32(arrRet[1]);
            int overHead = this.GetEncoder().SizeOfBinaryOverhead;

            strRetVal = "500";
            arrRet = strRetVal.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int maxLen = Convert.ToInt32(arrRet[0]);                  //should be: 500

            strRetVal = "9,9,BIN:";

            int ichar = 0;
            // Each pass advances by blockLen and the last pass is shortened to what remains.
            // Example: 300 bytes with block size 128 give steps of 128, 128 and 44.
            while (ichar < instrumentDump.Length)
            {
               if ((ichar + blockLen) > instrumentDump.Length)
               {
                  blockLen = instrumentDump.Length - ichar;
                  overHead = this.GetEncoder().SizeOfBinaryOverhead;
               }

               ichar += blockLen;
            }
         }
      }

      #endregion


      #region IChecking Members

      public override IChecking Checking
      {
         get { return this; }
      }

      /// <summary>
      /// Runs one CHECK command. sMode is split at periods and its first part names the unit; for
      /// MTP the unit is first moved IN when it is OUT. Example: MTP.STEPLOSS with empty options
      /// sends CHECK MTP.STEPLOSS, with options A it sends CHECK MTP.STEPLOSS,A. An empty sMode
      /// leaves no first part and indexing throws; a null sOptions throws at Length.
      /// </summary>
      public void Check(string sMode, string sOptions)
      {
         string[] arrTest = sMode.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
         string sUnit = arrTest[0];

         if (sUnit == "MTP")
         {
            if (this.GetLogicalPosition(sUnit).CompareTo(LOGICALPOSITION.OUT.ToString()) == 0)
            {
               this.MoveToLogicalPosition(sUnit, LOGICALPOSITION.IN);
            }
         }

         string strSend;
         if (sOptions.Length == 0)
         {
            strSend = string.Format("CHECK {0}", sMode);
         }
         else
         {
            strSend = string.Format("CHECK {0},{1}", sMode, sOptions);
         }

         lock (this.SyncRoot)
         {
            Error eInstrumentError;

            string strRetVal = this.SendCommand(strSend, this.m_iDefaultTimeout);
            // A standby reply means the check finished at once; otherwise the reply must be a
            // failure, thrown as a device exception, or a busy reply whose timeout, 10000 ms when
            // not positive, bounds the wait for the final reply.
            if (this.IsInstrumentStandby(strRetVal))
            {
               return;
            }

            if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
            {
               this.ThrowDeviceException(strSend, eInstrumentError);
            }

            int iTimeout = 0;
            if (!this.ParseInstrumentBusyTimeout(strRetVal, ref iTimeout))
            {
               throw InstrumentException.ReturnedStringFormatError(strSend, strRetVal);
            }

            if (iTimeout <= 0)
            {
               iTimeout = 10000;  //default: if no time is given: 10 sec
            }

            strRetVal = this.ReceiveString(iTimeout);
            if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
            {
               this.ThrowDeviceException(strSend, eInstrumentError);
            }
         }
      }

      public void DefaultChecksBeforeMeasurement(string measMode, string measOptions)
      {
         // Does nothing
      }

      /// <summary>
      /// Runs the MTP step-loss check and then the FIL step-loss check through the Check method
      /// above; the first failure throws and the later check is not run.
      /// </summary>
      public void DefaultChecksAfterMeasurement(string measMode, string measOptions)
      {
         ((IChecking)this).Check("MTP.STEPLOSS", "");
         ((IChecking)this).Check("FIL.STEPLOSS", "");
      }

      #endregion

      #region N200 compatible Settings for TapControl etc.

      /// <summary>
      /// Dummy function to fake a N200 compatible interface
      /// </summary>
      /// <returns></returns>
      public string GetScanDirection()
      {
         // The getter always throws while SetScanDirection accepts any value and ignores it.
         throw new NotImplementedException("No Scan Direction setting available.");
      }

      /// <summary>
      /// Dummy function to fake a N200 compatible interface
      /// </summary>
      /// <param name="scanDirection"></param>
      public void SetScanDirection(string scanDirection)
      {
         // No action
      }
      #endregion



      #region IMeasurement Members

      /// <summary>
      /// Plain scan with empty mode, which sends SCAN with no parameters; the numbers passed along
      /// are not used for that mode.
      /// </summary>
      public void Scan(IHandleMeasurementData dataHandler)
      {
         this.Scan("", 0, 0, 1, dataHandler);
      }

      /// <summary>
      /// Runs one scan: prepares the instrument by the stored plate position, sends the scan
      /// command, reads a binary header and then data packets until the header's data size is
      /// reached, requires a final standby reply and only then hands the decoded packets to
      /// dataHandler. A failure at any step throws before dataHandler receives scan data and before
      /// the plate position flips.
      /// </summary>
      public void Scan(string scanMode, int start, int end, int count, IHandleMeasurementData dataHandler)
      {
         string strSend, strRetVal;
         Error eInstrumentError;

         // With the plate out, REF preparation runs before the scan; with it in, NOREF is used now
         // and REF runs after the scan completes.
         bool bPlateOut = m_CurrentPlatePosition == PlatePosition.Out;
         if (bPlateOut)
         {
            PrepareSunriseMini("REF", dataHandler);
         }
         else
         {
            PrepareSunriseMini("NOREF", dataHandler);
         }

         //transform to command for instrument!
         switch (scanMode)
         {
            case "X":
            case "Y":
            case "Z":
               // Example: mode X, start 1, end 12, count 1 gives SCANX 1,12,1. Mode T and any
               // other non-empty mode throw before anything is sent, but after PrepareSunriseMini
               // has already run.
               strSend = string.Format("SCAN{0} {1},{2},{3}", scanMode, start, end, count);
               break;

            case "T":
               throw InstrumentException.UnsupportedDriverFunction("Instrument driver function SCANT not implemented yet.");

            case "":
               strSend = "SCAN";
               break;

            default:
               throw InstrumentException.ParameterIndexOutOfRangeError("Scan Mode");
         }

         lock (this.SyncRoot)
         {
            // The first reply must be exactly two comma-separated parts, a byte count and BIN: in
            // any letter case; for example 64,BIN: makes the header 64 bytes, read with a 10000 ms
            // timeout.
            strRetVal = this.SendCommand(strSend, 2000);
            if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
            {
               this.ThrowDeviceException(strSend, eInstrumentError);
            }

            //header package
            string[] arrReturn = strRetVal.Split(new char[] { ',' });
            if (arrReturn.Length != 2)
            {
               throw InstrumentException.ReturnedStringFormatError(strSend, strRetVal);
            }

            if (arrReturn[1].ToUpper() != "BIN:")
            {
               throw InstrumentException.ReturnedStringFormatError(strSend, strRetVal);
            }

            BinaryDataHeader dataHeader = new BinaryDataHeader();

            byte[] package = new byte[Convert.ToInt32(arrReturn[0])];
            this.ReceiveBinary(ref package, 0, package.Length, 10000);
            dataHeader.FromBinary(package);

            //printout the header
            if (this.Logging.Log.IsInfoEnabled)
            {
               string sDebug = BinaryDataHeader.GetDebugDescription(dataHeader, "\r\n");
               this.Logging.Info(sDebug);
            }

            // Counts each scan whose header was read, whether or not the rest of the scan
            // succeeds.
            this.m_nNumberOfScanCommands++;

            int iReceivedBytes = 0;
            int iPacketIndex = 0;
            List<SunriseAbsorbanceMultiDataPacket> lstPackets = new List<SunriseAbsorbanceMultiDataPacket>();
            // Each packet is announced by another count,BIN: line, awaited for up to the header's
            // dwTimeout; HandleAbsorbanceScanPacket gets the count, packet index and header to
            // read it. The loop runs at least once and stops when the summed counts reach
            // dwDataSize. Example: dwDataSize 300 with packets of 128, 128 and 44 ends after the
            // third packet.
            do
            {
               //each package
               strRetVal = this.ReceiveString((int)dataHeader.dwTimeout);

               if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
               {
                  this.ThrowDeviceException(strSend, eInstrumentError);
               }

               arrReturn = strRetVal.Split(new char[] { ',' });
               if (arrReturn.Length != 2)
               {
                  throw InstrumentException.ReturnedStringFormatError(strSend, strRetVal);
               }
               if (arrReturn[1].ToUpper() != "BIN:")
               {
                  throw InstrumentException.ReturnedStringFormatError(strSend, strRetVal);
               }

               int iPacketSize = Convert.ToInt32(arrReturn[0]);
               SunriseAbsorbanceMultiDataPacket packet = HandleAbsorbanceScanPacket(iPacketIndex, iPacketSize, dataHeader);
               lstPackets.Add(packet);
               iReceivedBytes += iPacketSize;
               iPacketIndex++;

            } while (iReceivedBytes < dataHeader.dwDataSize);

            // After the last packet the instrument must answer with standby; a failure reply
            // throws a device exception and any other reply a ReturnedStateError.
            strRetVal = this.ReceiveString((int)dataHeader.dwTimeout);
            if (this.IsInstrumentFailed(strRetVal, out eInstrumentError))
            {
               this.ThrowDeviceException(strSend, eInstrumentError);
            }

            if (!this.IsInstrumentStandby(strRetVal))
            {
               throw InstrumentException.ReturnedStateError(strSend, strRetVal);
            }

            if (!bPlateOut)
            {
               PrepareSunriseMini("REF", dataHandler);
            }

            // Packets are converted and passed on in the order received, one HandleScanData call
            // per packet.
            foreach (SunriseAbsorbanceMultiDataPacket scanPacket in lstPackets)
            {
               Dictionary<string, object> scanData = CalculateScanData(scanPacket);
               dataHandler.HandleScanData(scanData);
            }

            // The stored position flips after each completed scan, so successive scans alternate
            // between REF-first and NOREF-then-REF preparation. Example: Out becomes In, and the
            // next scan starts with NOREF.
            if (m_CurrentPlatePosition == PlatePosition.Out)
            {
               m_CurrentPlatePosition = PlatePosition.In;
            }
            else
            {
               m_CurrentPlatePosition = PlatePosition.Out;
            }
         }
      }

      #endregion

      #region IMeasure Members


      public void Scan(string scanMode, string sInjectorNames, int iTimeAbsolute, int iScanCounts,
         int iTimeAfterInjection, int iTimeBetweenScans, IHandleMeasurementData dataHandler)
      {
         throw new NotImplementedException("Sunrise mini has no injectors");
      }

      /// <summary>
      /// Forwards with no injector names to the overload above, which always throws
      /// NotImplementedException, so this overload throws as well.
      /// </summary>
      public void Scan(string scanMode, int iTimeAbsolute, int iScanCounts,
         int iTimeAfterInjection, int iTimeBetweenScans, IHandleMeasurementData dataHandler)
      {
         this.Scan(scanMode, "", iTimeAbsolute, iScanCounts, iTimeAfterInjection, iTimeBetweenScans, dataHandler);
      }

      /// <summary>
      /// Accepts the call and does nothing; preparation for a scan happens inside Scan through
      /// PrepareSunriseMini.
      /// </summary>
      public void Prepare(string prepareOption, IHandleMeasurementData dataHandler)
      {
      }

      #endregion
   }
}
