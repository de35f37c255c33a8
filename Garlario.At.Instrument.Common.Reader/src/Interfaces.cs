/*
 * Declares the contracts through which callers drive a reader's calibration, gains, injectors,
 * optics and hardware connection, with no implementation shown. Settings are addressed by string
 * keys such as sType or channel names. Setters mostly come as overloads for one value, one value
 * at a start index, an array from a start index, or one value over an iFrom to iTo span. Range
 * getters return StringRange, NumRange or NumRangeCollection values from Garlario.At.Common.
 * Members taking IWin32Window or Form tie implementers to Windows Forms.
 */
using System.Windows.Forms;

namespace Garlario.At.Instrument.Common.Reader
{
    /// <summary>
    /// A calibration type can be set for the whole measurement, at an index, as an array from an
    /// index, or over a span. The Get*Calibration members return a double for given wavelength and
    /// bandwidth settings. The Calibrate* members take an uncalibrated value with the same
    /// settings. Excitation, emission and combined variants differ only in which wavelength and
    /// bandwidth pairs they accept.
    /// </summary>
    public interface ICalibration
	{
        void ClearCalibrationTypes();

        Garlario.At.Common.StringRange CalibrationTypeRange { get; }

        void SetMeasurementCalibrationType(string sType);

        void SetMeasurementCalibrationType(int iFrom, string sType);

        void SetMeasurementCalibrationTypes(int iFrom, string[] sTypes);

        void SetMeasurementCalibrationTypes(int iFrom, int iTo, string sType);

        string GetMeasurementCalibrationType();

        string GetMeasurementCalibrationType(int iFrom);

        string[] GetMeasurementCalibrationTypes(int iFrom, int iTo);

        double GetExcitationCalibration(int iExWavelength, int iExBandwidth);

        double GetEmissionCalibration(int iEmWavelength, int iEmBandwidth);

        double GetExcitationEmissionCalibration(
            int iExWavelength, int iExBandwidth,
            int iEmWavelength, int iEmBandwidth);

        double CalibrateExcitation(double uncalibratedValue, int iExWavelength, int iExBandwidth);

        double CalibrateEmission(double uncalibratedValue, int iEmWavelength, int iEmBandwidth);

        double CalibrateExcitationEmission(
            double uncalibratedValue,
            int iExWavelength, int iExBandwidth,
            int iEmWavelength, int iEmBandwidth);
	}



	/// <summary>
	/// Gains are kept per type key, separately for measurement and prepare. The prepare side lacks
	/// a single-index setter but has a single-index getter.
	/// </summary>
	public interface IGain
	{
        void ClearGains();
        Garlario.At.Common.NumRange GetMeasurementGainRange(string sType);

        void SetMeasurementGain(string sType, int iGain);

        void SetMeasurementGain(int iFrom, string sType, int iGain);

        void SetMeasurementGains(int iFrom, string sType, int[] iGains);

        void SetMeasurementGains(int iFrom, int iTo, string sType, int iGain);

        int GetMeasurementGain(string sType);

        int GetMeasurementGain(int iFrom, string sType);

        int[] GetMeasurementGains(int iFrom, int iTo, string sType);

        Garlario.At.Common.NumRange GetPrepareGainRange(string sType);

		void SetPrepareGain(string sType, int iGain);

		void SetPrepareGains(int iFrom, string sType, int[] iGains);

		void SetPrepareGains(int iFrom, int iTo, string sType, int iGain);

		int GetPrepareGain(string sType);

        int GetPrepareGain(int iFrom, string sType);

        int[] GetPrepareGains(int iFrom, int iTo, string sType);

    }

    /// <summary>
    /// Channels, volumes, speeds and refill settings all travel as strings, so one argument can
    /// carry values for several channels. DispenseWell and Refill report back through the
    /// IHandleInjectionData handler passed to them.
    /// </summary>
    public interface IInjector
    {
        /// <summary>
        /// Returns a bool, unlike DispenseWell, which takes the same settings plus a data handler.
        /// </summary>
        bool InitDispenseWell(
            string sChannels,
            string sVolume,
            string sSpeed,
            string sRefillSpeeds,
            string sRefillVolumes,
			string sMode,
            Garlario.At.DocumentManagement.InjectionType type);

		void DispenseWell(
            string sChannels,
            string sVolume,
            string sSpeed,
            string sRefillSpeeds,
            string sRefillVolumes,
			string sMode,
            Garlario.At.DocumentManagement.InjectionType type,
            IHandleInjectionData dataHandler);

		void Refill(string sChannels,
			string sVolume,
			string sSpeed,
			IHandleInjectionData dataHandler);

        void washInjector( string sChannels, string sSpeeds,
            string sVolumes, string sRefillSpeeds );

        void primeInjector( string sChannels, string sSpeed,
            string sVolumes, string sRefillSpeeds,
            string sRefillVolumes );

        void backflushLiquidsFromInjector( string sChannels,
            string sSpeeds, string sVolumes, string sRefillSpeeds );

        bool InitInjectors();

        Garlario.At.Common.StringRange GetInjectorNames();

        /// <summary>
        /// Per-channel range getters, a speed and a volume one for each operation: dispense, prime,
        /// rinse, refill and backflush.
        /// </summary>
        Garlario.At.Common.NumRange GetDispenseSpeedRange(string sChannelName);

        Garlario.At.Common.NumRange GetDispenseVolumeRange(string sChannelName);

        Garlario.At.Common.NumRange GetPrimeSpeedRange(string sChannelName);

        Garlario.At.Common.NumRange GetPrimeVolumeRange(string sChannelName);

        Garlario.At.Common.NumRange GetRinseSpeedRange(string sChannelName);

        Garlario.At.Common.NumRange GetRinseVolumeRange(string sChannelName);

        Garlario.At.Common.NumRange GetRefillSpeedRange(string sChannelName);

        Garlario.At.Common.NumRange GetRefillVolumeRange(string sChannelName);

        Garlario.At.Common.NumRange GetBackflushSpeedRange(string sChannelName);

        Garlario.At.Common.NumRange GetBackflushVolumeRange(string sChannelName);

        Garlario.At.Common.StringRange GetAvailableChannels(string sInjectorName);

        string GetIsChannelPrimed( string sChannelNumber );

        bool IsScanTAllowed
        {
            get;
        }

        string GetCurrentWasteTubeValues();

        void EmptyWasteTube();

        int PistonVolume( string sInjectorName );

        /// <summary>
        /// The IWin32Window argument is the owner of the dialog shown.
        /// </summary>
        void ShowInjectorControlDialog(IWin32Window parent);
        
        /// <summary>
        /// Well size is passed as an int here and in the two channel-selection members below.
        /// </summary>
        bool AreInjectorsSupportedForThisWellDiameter( int iWellDiameter );
        
        string ExclusiveChannelsForSelectedWellSize( int iWellSize );

        string CombinableChannelsForSelectedWellSize( int iWellDiameter );

        string AllWellChannelCombinations
        {
            get;
        }

        int InjectedVolume(string sInjectorName);

        int MaxVolumeBeforeRefill( string sInjectorName );

        string JoinedInjector(string sChannel);
        

    }

    /// <summary>
    /// Holds one int beam value per type key. GetBeamRange gives the range for that key.
    /// </summary>
    public interface IBeam
    {
        void ClearBeams();
        Garlario.At.Common.NumRange GetBeamRange(string sType);

        void SetBeam(string sType, int iBeam);

        int GetBeam(string sType);
    }

    /// <summary>
    /// Matches IExcitation member for member. Measurement setters always take a start index, while
    /// prepare setters also have overloads without one. Wavelength may be given as a single int or
    /// as a NumRange.
    /// </summary>
    public interface IEmission
	{
        void ClearEmissions();        

        int GetMaxEmissions();

        string GetEmissionFilterSlideDescription();

        string GetEmissionFilterSlideType();

        Garlario.At.Common.StringRange GetEmissionUsageRange();

        Garlario.At.Common.StringRange GetEmissionNameRange();

        Garlario.At.Common.NumRangeCollection GetEmissionWavelengthRange();

        Garlario.At.Common.NumRangeCollection GetEmissionBandwidthRange();

        Garlario.At.Common.NumRangeCollection GetEmissionAttenuationRange();

        void SetMeasurementEmission(int iFrom, 
            Garlario.At.Common.NumRange rngWavelength, 
            int iBandwidth, int iAttenuation, string sUsage);

        void SetMeasurementEmission(int iFrom, 
            int iWavelength, int iBandwidth, int iAttenuation, string sUsage);

        void SetMeasurementEmissions(int iFrom, int iTo,
            int iWavelength, int iBandwidth, int iAttenuation, string sUsage);

        void SetPrepareEmission(
            Garlario.At.Common.NumRange rngWavelength, int iBandwidth, int iAttenuation , string sUsage);
        void SetPrepareEmission(
            int iWavelength, int iBandwidth, int iAttenuation, string sUsage);

        void SetPrepareEmission(int iFrom, 
            Garlario.At.Common.NumRange rngWavelength, 
            int iBandwidth, int iAttenuation, string sUsage);

        void SetPrepareEmission(int iFrom, 
            int iWavelength, int iBandwidth, int iAttenuation, string sUsage);

        void SetPrepareEmissions(int iFrom, int iTo,
            int iWavelength, int iBandwidth, int iAttenuation, string sUsage);

    }

    /// <summary>
    /// Same shape as IEmission, with Excitation in place of Emission in every member.
    /// </summary>
    public interface IExcitation
	{
        void ClearExcitations();        

        int GetMaxExcitations();

        string GetExcitationFilterSlideDescription();

        string GetExcitationFilterSlideType();
        
        Garlario.At.Common.StringRange GetExcitationNameRange();

        Garlario.At.Common.StringRange GetExcitationUsageRange();

        Garlario.At.Common.NumRangeCollection GetExcitationWavelengthRange();

        Garlario.At.Common.NumRangeCollection GetExcitationBandwidthRange();

        Garlario.At.Common.NumRangeCollection GetExcitationAttenuationRange();

        void SetMeasurementExcitation(int iFrom, 
            Garlario.At.Common.NumRange rngWavelength, 
            int iBandwidth, int iAttenuation, string sUsage);

        void SetMeasurementExcitation(int iFrom, 
            int iWavelength, int iBandwidth, int iAttenuation, string sUsage);

        void SetMeasurementExcitations(int iFrom, int iTo,
            int iWavelength, int iBandwidth, int iAttenuation, string sUsage);

        void SetPrepareExcitation(
            Garlario.At.Common.NumRange rngWavelength, 
            int iBandwidth, int iAttenuation, string sUsage);

        void SetPrepareExcitation(
            int iWavelength, int iBandwidth, int iAttenuation, string sUsage);

        void SetPrepareExcitation(int iFrom, 
            Garlario.At.Common.NumRange rngWavelength, 
            int iBandwidth, int iAttenuation, string sUsage);

        void SetPrepareExcitation(int iFrom, 
            int iWavelength, int iBandwidth, int iAttenuation, string sUsage);

        void SetPrepareExcitations(int iFrom, int iTo,
            int iWavelength, int iBandwidth, int iAttenuation, string sUsage);

	}

    /// <summary>
    /// Flash values are strings kept per type key. ReadingSpeed is an int with both accessors.
    /// </summary>
    public interface IFlash
    {
        int ReadingSpeed
        { get;set;}
        
        Garlario.At.Common.StringRange GetFlashRange(string sType);
        
        string GetFlash(string sType);

        void SetFlash(string sType, string sValue);
    }

    /// <summary>
    /// Mode and option arguments are plain strings. The Default* pair separates the checks run
    /// before a measurement from those run after it.
    /// </summary>
    public interface IChecking
    {
        void Check(string mode, string options);

        void DefaultChecksBeforeMeasurement(string measMode, string measOptions);

        void DefaultChecksAfterMeasurement(string measMode, string measOptions);
    }

    /// <summary>
    /// Adds hardware movement and status to IConnectServerCommon. The plate, filter slide, cuvette
    /// and mirror each have paired Out and In moves and an Is*Out query. Several members parallel
    /// IInjector ones, such as GetCurrentWasteTubeValues, GetPistonVolume and ChannelPrimed.
    /// </summary>
    public interface IConnectReader : IConnectServerCommon
    {
        decimal Temperature
        { get;}

        string ChannelPrimed(string sChannel);

        string GetCurrentWasteTubeValues();

        int GetPistonVolume(string sInjectorName);

        string CheckPlate();

        string CheckInjectorCarrier();

        void MovePlateOut();

        void MovePlateIn();

        bool IsPlateOut();

        /// <summary>
        /// The FilterSlide argument selects which slide the move or query applies to.
        /// </summary>
        void MoveFilterOut(FilterSlide eSlide);

        void MoveFilterIn(FilterSlide eSlide);

        bool IsFilterOut(FilterSlide eSlide);

        void MoveCuvetteOut();

        void MoveCuvetteIn();

        bool IsCuvetteOut();

        void MoveMirrorOut();

        void MoveMirrorIn();

        bool IsMirrorOut();

        /// <summary>
        /// Mirror and stacker support are reported through these bool members. The stacker dialogs
        /// and Restack take a Form as parent.
        /// </summary>
        bool SupportsMirror();
        void ParkDevice(Form parent);
        bool SupportsStacker();
        System.Windows.Forms.DialogResult ShowStackerMovementsDialog(Form parent);
        System.Windows.Forms.DialogResult ShowStackerOperationsDialog(Form parent);
        bool Restack(Form parent);
        bool ParkGripper();
        /// <summary>
        /// Plate height limits, exposed as read-only ints.
        /// </summary>
        int  MaxPlateHeight {get;}
        int  MinPlateHeight {get;}
        int  MinDiffOfSkirtAndHeight {get;}
        /// <summary>
        /// The script is passed as an object, so the implementer decides which script types it
        /// accepts. Results go to the IMeasurementDataOutput supplied.
        /// </summary>
        bool StartScriptWithStacker(
            object objScript, string strName,
            Garlario.At.Common.DeviceCapabilities objCapabilities, IWin32Window wndParent,
            Garlario.At.Common.Results.IMeasurementDataOutput objOutput);
    }

}
