using System;
using System.Windows.Forms;

namespace Garlario.At.Communication.Port.SIM.Common
{
	/// <summary>
	/// Simulates a barcode reader attached to a CommonSimulator: HandleCommand splits an incoming
	/// line into a command word and space- or comma-separated parameters, declines it while the
	/// simulator is busy or powering up or down, and routes BARCODE to the READ handler and
	/// ?BARCODE to an answer carrying a rotating plate number. Returning false tells the caller the
	/// line was not handled here.
	/// </summary>
	public class SimulatorBarcode : ISimulatorModule
	{
		private CommonSimulator m_oSimulator;
		private Int32 m_iPlateNr;

		public SimulatorBarcode(CommonSimulator oSimulator)
		{
			m_oSimulator = oSimulator;
			m_iPlateNr = 0;
		}

		private void ProcessCommandBarcode(Object param)
		{
			//
			// BCD READ
			// --------
			// - READ
			string[] oParams;
			m_oSimulator.GetParams(param, out oParams);
			if (oParams.Length != 1)
			{
				m_oSimulator.SetErrorAnswer(3, "Wrong number of parameters.");
				return;
			}
			switch (oParams[0])
			{
				#region BCD READ
				case "READ":
				    m_oSimulator.SetBusyTime(1000);           // Assume the barcode read takes 1s.
				    // Posts the status answer twice, once before and once after switching to
				    // StandyBy, so the client sees the state change.
				    m_oSimulator.SetAnswer(m_oSimulator.StatusAsString());
					m_oSimulator.SetStatus(InstrumentStatus.Status.StandyBy);
					m_oSimulator.SetAnswer(m_oSimulator.StatusAsString());
					break;
				#endregion // BCD READ
				default:
					m_oSimulator.SetErrorAnswer(2, "Unknown Command");
					break;
			}
		}

		private void ProcessCommandBarcodeRequest(Object param)
		{
			// Plate numbers cycle 0 to 5, so successive requests answer BCD:SIM100000 up to
			// BCD:SIM100005 and then wrap back to BCD:SIM100000.
			String sAnswer = String.Format("BCD:SIM{0}", (m_iPlateNr + 100000));
			m_oSimulator.SetAnswer(sAnswer);

			// Just sets some future plate numbers...
			if (m_iPlateNr < 5)
			{
				m_iPlateNr++;
			}
			else
			{
				m_iPlateNr = 0;
			}
		}

		public void Initialize()
		{
		}
		public bool HandleCommand(string sDecodedCmd)
		{
			if (m_oSimulator.IsBusy())
			{
				return false;
			}
			if (m_oSimulator.IsPowerDown() || m_oSimulator.IsPowerUp())
			{
				return false;
			}

			// Handle command
			string[] oCmdSplit = sDecodedCmd.Split(new Char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			string sCommand = oCmdSplit[0].ToUpper();
			string sParams = (oCmdSplit.Length == 2 ? oCmdSplit[1] : "");
			string[] oParams = sParams.Split(new Char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

			switch (sCommand)
			{
				case "BARCODE":
					ProcessCommandBarcode(oParams);
					break;
				case "?BARCODE":
					ProcessCommandBarcodeRequest(oParams);
					break;
				default:
					return false;
			}
			return true;
		}
	}
}
