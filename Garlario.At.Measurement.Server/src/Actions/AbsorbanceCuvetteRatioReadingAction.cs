/*
 * Overrides the single ratio scan step for cuvette readings. It takes the measurement interface
 * from the run state's reader, optionally logs the path between the two grid positions, and then
 * triggers one scan that delivers its data to the given handler.
 */
using System;
using System.Diagnostics;

using Garlario.At.Measurement.Server;
using Garlario.At.Common;
using Garlario.At.Common.MathLib;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Common.Results;
using Garlario.At.Measurement.Grid;


namespace Garlario.At.Measurement.Server.Actions
{
    /// <summary>
    /// A AbsorbanceCuvetteRatioReadingAction represents one or more absorbance cuvette readings with ratio results
    /// </summary>
    public class AbsorbanceCuvetteRatioReadingAction : AbsorbanceRatioReadingAction
    {
        /// <summary>
        /// Scan one Ratio Absorbance reading
        /// </summary>
        /// <param name="oState">Current Runstate</param>
        /// <param name="pathItem">Current well</param>
        public override void ScanXSingleRatioReading(IRunState oState, GridPathItem pathItem, IHandleMeasurementData dataHandler, MeasurementLogging Logging)
        {
            IMeasurement measurement = oState.Reader.Measurement;


            // The string is built only when debug logging is on, so normal runs pay nothing for
            // it.
            if (Logging.Log.IsDebugEnabled)
            {
                string strDebugInfo;
                // Environment.TickCount is included so that successive scan starts can be timed
                // against each other in the log.
                strDebugInfo = string.Format("START SCAN from {0} (x={1}/y={2}) to {3} (x={4}/y={5}) via {6} hops   [SystemTicker={7}] {8}",
                    pathItem.From.GridPosName, pathItem.From.CoordinateX, pathItem.From.CoordinateY,
                    pathItem.To.GridPosName, pathItem.To.CoordinateX, pathItem.To.CoordinateY,
                    pathItem.Points, Environment.TickCount, Environment.NewLine);
                Logging.Debug(strDebugInfo);
            }

            // Measure the point
            measurement.Scan(dataHandler);
        }
    }
}
