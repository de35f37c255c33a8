using System;
using Garlario.At.Communication.Port;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;

/// <summary>
/// Abstract class for <see cref="InstrumentCommon" />.
/// </summary>
namespace Garlario.At.Instrument.Reader {
    /// <summary>
    /// Base for reader drivers. It answers IReaderCapabilities itself from the instrument
    /// definition. Every function property returns null here, so each one stays empty until a
    /// derived driver overrides it.
    /// </summary>
    public abstract class ReaderCommon : InstrumentCommon, IReader, IReaderCapabilities {
        /// <summary>
        ///     Constructor.
        /// </summary>
        public ReaderCommon() {
            // Nothing done here.
        }

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="sArgs">Is the command line.</param>
        public ReaderCommon(string sArgs)
            : base(sArgs) {
            // Nothing done here.
        }

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="sArgs">Is the command line.</param>
        /// <param name="attachedPort">
        ///     A <see cref="IPortCom" /> to access this RSP
        /// </param>
        public ReaderCommon(string sArgs, IPortCom attachedPort)
            : base(sArgs, attachedPort) {
            // Nothing done here.
        }

        /// <summary>
        /// Get the instrument definition file
        /// </summary>
        protected GarlarioReaderDefinition GetReaderDefinition() {
            // Skip if not available
            if (Information == null) {
                // The base Information getter returns null, so without an override this always
                // returns null and every Has check below returns false.
                return null;
            }
            try {
                // The as cast yields null when the document content is not an
                // GarlarioReaderDefinition, so callers treat a wrong document type the same as a
                // missing one. Every capability check calls this method again and nothing is
                // cached, so each check reads the definitions anew.
                var readerDefinition = Information.GetInstrumentDefinitions().DocumentContent as GarlarioReaderDefinition;
                return readerDefinition;
            } catch (InstrumentException e) {
                Logger.Logging.Error("Unable to get instrument definitions: InstrumentException thrown", e);
            } catch (Exception e) {
                Logger.Logging.Error("Unable to get instrument definitions: Exception thrown", e);
            }
            return null;
        }

        /// <summary>
        /// Checks if the instrument has fixed luminescence
        /// </summary>
        public virtual bool HasLuminescenceFixed() {
            // A missing definition or a missing luminescence collection gives false rather than an
            // exception. The && order matters here: each null test must come before the member
            // access that follows it.
            var reader = GetReaderDefinition();
            return reader != null
                && reader.MeasurementLuminescenceDefCol != null
                && reader.MeasurementLuminescenceDefCol.DefCollection.ContainsKey("LUM.FIXED");
        }

        /// <summary>
        /// Checks if the instrument has multi-color luminescence
        /// </summary>
        public virtual bool HasLuminescenceMultiColor() {
            var reader = GetReaderDefinition();
            return reader != null
                && reader.MeasurementLuminescenceDefCol != null
                && reader.MeasurementLuminescenceDefCol.DefCollection.ContainsKey("LUM.MULTICOLOR");
        }

        /// <summary>
        /// Checks if the instrument has fixed absorbance
        /// </summary>
        public virtual bool HasAbsorbanceFixed() {
            var reader = GetReaderDefinition();
            return reader != null
                && reader.MeasurementAbsorbanceDefCol != null
                && reader.MeasurementAbsorbanceDefCol.DefCollection.ContainsKey("ABS.FIXED");
        }
        /// <summary>
        /// Checks for scan absorbance, using the same absorbance collection as HasAbsorbanceFixed
        /// but the key "ABS.SCAN".
        /// </summary>
        public virtual bool HasAbsorbanceScan() {
            var reader = GetReaderDefinition();
            return reader != null
                && reader.MeasurementAbsorbanceDefCol != null
                && reader.MeasurementAbsorbanceDefCol.DefCollection.ContainsKey("ABS.SCAN");
        }

        /// <summary>
        /// Checks if the instrument has the cuvette adjustment
        /// </summary>
        public virtual bool HasCuvette() {
            var reader = GetReaderDefinition();
            if (reader != null && reader.MeasurementAbsorbanceDefCol != null) {
                // Either "CUVETTE.FIXED" or "ABS.CUV" in the absorbance collection counts. A key
                // listed only under another measurement collection is not seen.
                bool hasCuvette = reader.MeasurementAbsorbanceDefCol.DefCollection.ContainsKey("CUVETTE.FIXED")
                    || reader.MeasurementAbsorbanceDefCol.DefCollection.ContainsKey("ABS.CUV");
                return hasCuvette;
            }
            return false;
        }

        /// <summary>
        /// Checks if the instrument has fixed fluorescence intensity
        /// </summary>
        public virtual bool HasFluoresenceFixed() {
            var reader = GetReaderDefinition();
            return reader != null
                && reader.MeasurementFluoIntDefCol != null
                && (reader.MeasurementFluoIntDefCol.DefCollection.ContainsKey("FI.TOP.FIXED")
                || reader.MeasurementFluoIntDefCol.DefCollection.ContainsKey("FI.BOTTOM.FIXED"));
        }

        /// <summary>
        /// Checks if the instrument has scan fluorescence intensity
        /// </summary>
        public virtual bool HasFluoresenceScan() {
            // True as soon as any one of the listed top or bottom scan keys is present in the
            // fluorescence intensity collection.
            var reader = GetReaderDefinition();
            return reader != null
                && reader.MeasurementFluoIntDefCol != null
                && (reader.MeasurementFluoIntDefCol.DefCollection.ContainsKey("FI.TOP.EXSCAN")
                || reader.MeasurementFluoIntDefCol.DefCollection.ContainsKey("FI.TOP.EMSCAN")
                || reader.MeasurementFluoIntDefCol.DefCollection.ContainsKey("FI.TOP.SYNCSCAN")
                || reader.MeasurementFluoIntDefCol.DefCollection.ContainsKey("FI.TOP.3DSCAN")
                || reader.MeasurementFluoIntDefCol.DefCollection.ContainsKey("FI.BOTTOM.EXSCAN")
                || reader.MeasurementFluoIntDefCol.DefCollection.ContainsKey("FI.BOTTOM.EMSCAN")
                || reader.MeasurementFluoIntDefCol.DefCollection.ContainsKey("FI.BOTTOM.SYNCSCAN")
                || reader.MeasurementFluoIntDefCol.DefCollection.ContainsKey("FI.BOTTOM.3DSCAN"));
        }

        /// <summary>
        /// Checks if the instrument has fluorescence polarization
        /// </summary>
        public virtual bool HasFluorescencePolarization() {
            var reader = GetReaderDefinition();
            // Uses the same fixed-mode keys as HasFluoresenceFixed but looks them up in the
            // polarization collection. The two answers are therefore independent of each other.
            return reader != null
                && reader.MeasurementFluoPolDefCol != null
                && (reader.MeasurementFluoPolDefCol.DefCollection.ContainsKey("FI.TOP.FIXED")
                || reader.MeasurementFluoPolDefCol.DefCollection.ContainsKey("FI.BOTTOM.FIXED"));
        }

        /// <summary>
        /// Checks if the instrument has a stacker
        /// </summary>
        public virtual bool HasStacker() {
            var reader = GetReaderDefinition();
            if (reader != null) {
                var commonDef = reader.CommonDef;
                // Functions is checked for null before GetFunctionList is called. Without a
                // Functions entry the accessory counts as absent.
                if (commonDef != null && commonDef.Functions != null) {
                    bool stackerInstalled = commonDef.GetFunctionList().IsAvailable("STK");
                    return stackerInstalled;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if the instrument has a heater
        /// </summary>
        public virtual bool HasHeating() {
            var reader = GetReaderDefinition();
            if (reader != null) {
                var commonDef = reader.CommonDef;
                if (commonDef != null && commonDef.Functions != null) {
                    bool heatingInstalled = commonDef.GetFunctionList().IsAvailable("HEA");
                    return heatingInstalled;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if the instrument has a shaker
        /// </summary>
        public virtual bool HasShaking() {
            var reader = GetReaderDefinition();
            if (reader != null) {
                var commonDef = reader.CommonDef;
                if (commonDef != null && commonDef.Functions != null) {
                    bool shakingInstalled = commonDef.GetFunctionList().IsAvailable("SHK");
                    return shakingInstalled;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if the instrument has the injection module
        /// </summary>
        public virtual bool HasInjection() {
            var reader = GetReaderDefinition();
            if (reader != null) {
                var commonDef = reader.CommonDef;
                if (commonDef != null && commonDef.Functions != null) {
                    bool injectionInstalled = commonDef.GetFunctionList().IsAvailable("INJ");
                    return injectionInstalled;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if the instrument has a monochromator
        /// </summary>
        public virtual bool IsMonochromator() {
            var reader = GetReaderDefinition();
            if (reader != null) {
                var commonDef = reader.CommonDef;
                if (commonDef != null
                    && commonDef.Modules != null) {

                    // True whenever Modules lacks "FIL:", so a monochromator is found by the
                    // absence of that entry, not by a positive one. With no definition or no
                    // Modules this returns false.
                    bool monochromator = !commonDef.Modules.Contains("FIL:");
                    return monochromator;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if the instrument has a barcode reader
        /// </summary>
        public virtual bool HasBarcode() {
            var reader = GetReaderDefinition();
            bool barcode = false;
            if (reader != null) {
                var commonDef = reader.CommonDef;
                if (commonDef != null && commonDef.Functions != null) {
                    barcode = commonDef.GetFunctionList().IsAvailable("BARCODE");
                }
            }
            return barcode;
        }

        /// <summary>
        /// Checks if the instrument has a filter slide
        /// </summary>
        public virtual bool HasFilterSlide() {
            // This is the plain complement of IsMonochromator. Because IsMonochromator returns
            // false when no definition or Modules is available, this returns true in that case. A
            // derived class that overrides IsMonochromator changes this answer too.
            if (!IsMonochromator()) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Move plate out
        /// </summary>
        /// <param name="flag"></param>
        public virtual void PlateOut(MovementFlags flag) {
            // Calling this on a driver that does not override it throws NotImplementedException.
            // The message names the interface and the member.
            throw new NotImplementedException("IMovement - PlateOut(flag)");
        }

        /// <summary>
        /// Set the language of the instrument
        /// </summary>
        /// <param name="s"></param>
        public virtual void SetInstrumentLanguage(string s) {
            // Same default as PlateOut: this throws unless a derived driver overrides it.
            throw new NotImplementedException("IInformation - SetInstrumentLanguage");
        }
        public virtual string GetInstrumentLanguage() {
            throw new NotImplementedException("IInformation - GetInstrumentLanguage");
        }
        public virtual void FirmwareDownloadFinished(string module) {
            throw new NotImplementedException("IService - FirmwareDownloadFinished");
        }

        /// <summary>
        /// Specifies the current information (interface) of a
        /// particular instrument.
        /// </summary>
        /// <value>
        /// The current <see cref="IInformation" /> of the instrument.
        /// </value>
        public virtual IInformation Information {
            // Returning null here makes GetReaderDefinition return null. All the Has checks
            // therefore depend on a derived driver overriding Information.
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the current status (interface) of a particular
        /// instrument.
        /// </summary>
        /// <value>
        /// The current <see cref="IStatus" /> of the instrument.
        /// </value>
        public virtual IStatus Status {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the IService of the reader.
        /// </summary>
        /// <value>
        /// The IService of the reader.
        /// </value>
        public virtual IService Service {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the current movements (interface) of a
        /// particular reader instrument.
        /// </summary>
        /// <value>
        /// The current <see cref="IMovementReader" /> of the instrument.
        /// </value>
        public virtual IMovementReader Movement {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the measurement of a particular
        /// reader
        /// </summary>
        /// <value>
        /// The current <see cref="IMeasurement" /> of the instrument.
        /// </value>
        public virtual IMeasurement Measurement {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the current shaking (interface) of a particular
        /// reader instrument.
        /// </summary>
        /// <value>
        /// The current <see cref="IShaking" /> of the reader.
        /// </value>
        public virtual IShaking Shaking {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the current temperature (interface) of a particular
        /// reader instrument.
        /// </summary>
        /// <value>
        /// The current <see cref="ITemperature" /> of the reader.
        /// </value>
        public virtual ITemperature Temperature {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the current timing (interface) of a particular
        /// reader instrument.
        /// </summary>
        /// <value>
        /// The current <see cref="ITiming" /> of the reader.
        /// </value>
        public virtual ITiming Timing {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the current checking (interface) of a particular
        /// reader instrument.
        /// </summary>
        /// <value>
        /// The current <see cref="IChecking" /> of the reader.
        /// </value>
        public virtual IChecking Checking {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the Injector of the reader.
        /// </summary>
        /// <value>
        /// The <see cref="IInjector" /> of the reader.
        /// </value>
        public virtual IInjector Injector {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the current gain (interface) of a particular
        /// reader instrument.
        /// </summary>
        /// <value>
        /// The current <see cref="IGain" /> of the reader.
        /// </value>
        public virtual IGain Gain {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the RefGain of the reader.
        /// </summary>
        /// <value>
        /// The <see cref="IRefGain" /> of the reader.
        /// </value>
        public virtual IRefGain RefGain {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the current excitation (interface) of a particular
        /// reader instrument.
        /// </summary>
        /// <value>
        /// The current <see cref="IExcitation" /> of the reader.
        /// </value>
        public virtual IExcitation Excitation {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the current emission (interface) of a particular
        /// reader instrument.
        /// </summary>
        /// <value>
        /// The current <see cref="IEmission" /> of the reader.
        /// </value>
        public virtual IEmission Emission {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the current readings (interface) of a particular
        /// reader instrument.
        /// </summary>
        /// <value>
        /// The current <see cref="IReading" /> of the reader.
        /// </value>
        public virtual IReading Reading {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the current variables (interface) of a particular
        /// reader instrument.
        /// </summary>
        /// <value>
        /// The current <see cref="IVariables" /> of the reader.
        /// </value>
        public virtual IVariables Variables {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the current sensor (interface) of a particular
        /// reader instrument.
        /// </summary>
        /// <value>
        /// The current <see cref="ISensor" /> of the reader.
        /// </value>
        public virtual ISensor Sensor {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the current calibration of a particular
        /// reader instrument.
        /// </summary>
        /// <value>
        /// The current <see cref="ICalibration" /> of the reader.
        /// </value>
        public virtual ICalibration Calibration {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the current beam (interface) of a particular
        /// reader instrument.
        /// </summary>
        /// <value>
        /// The current <see cref="IBeam" /> of the reader.
        /// </value>
        public virtual IBeam Beam {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the current polarization (interface) of a particular
        /// reader instrument.
        /// </summary>
        /// <value>
        /// The current <see cref="IPolarization" /> of the reader.
        /// </value>
        public virtual IPolarization Polarization {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the current position (interface) of a particular
        /// reader instrument.
        /// </summary>
        /// <value>
        /// The current <see cref="IPosition" /> of the reader.
        /// </value>
        public virtual IPosition Position {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the current mirror (interface) of a particular
        /// reader instrument.
        /// </summary>
        /// <value>
        /// The current <see cref="IMirror" /> of the reader.
        /// </value>
        public virtual IMirror Mirror {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the current ranges (interface) of a particular
        /// reader instrument.
        /// </summary>
        /// <value>
        /// The <see cref="Ranges" /> of the reader.
        /// </value>
        public virtual IRanges Ranges {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the barcode of a particular
        /// reader
        /// </summary>
        /// <value>
        /// The current <see cref="IBarcode" /> of the instrument.
        /// </value>
        public virtual IBarcode Barcode {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the slow mode of a particular
        /// reader
        /// </summary>
        /// <value>
        /// The current <see cref="ISlowMode" /> of the instrument.
        /// </value>
        public virtual ISlowMode SlowMode {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the flash of a particular
        /// reader
        /// </summary>
        /// <value>
        /// The current <see cref="IFlash" /> of the instrument.
        /// </value>
        public virtual IFlash Flash {
            get {
                return null;
            }
        }

        /// <summary>
        /// Specifies the IReaderCapabilities.
        /// </summary>
        /// <value>
        /// The current <see cref="IReaderCapabilities" /> of the instrument.
        /// </value>
        public virtual IReaderCapabilities ReaderCapabilities {
            get {
                // Returns this instance, so capability queries go to the virtual Has methods above
                // and to any overrides in the derived driver.
                return this;
            }
        }

        /// <summary>
        /// Specifies the logging of a particular
        /// reader
        /// </summary>
        /// <value>
        /// The current <see cref="ILogging" /> of the instrument.
        /// </value>
        public virtual ILogging Logger {
            get {
                return null;
            }
        }

        /// <summary>
        /// Resets the cycle counter before a script runs. This needs a derived Measurement that is
        /// not null, since the base property returns null.
        /// </summary>
        public virtual void PerformBeforeScript() {
            Measurement.CurrentCycle = 0;
        }

        /// <summary>
        /// Resets the counter again after the script, so it is 0 both when a script run starts and
        /// when it ends.
        /// </summary>
        public virtual void PerformAfterScript() {
            Measurement.CurrentCycle = 0;
        }
    }
}
