using System;
using System.IO;
using Garlario.At.FileManagement;
using System.Windows.Forms;

namespace Garlario.At.Communication.Port {
  /// <summary>
  ///   Generates an automatic serial number for simulator devices
  /// </summary>
  public class SimulatorSerialNumber {
    /// <summary>
    ///   Generates a unique serial number
    /// </summary>
    /// <param name="sDeviceName">Device Name of the module</param>
    /// <param name="iSerialInit">Current Index of the serial number</param>
    /// <param name="fs"></param>
    /// <returns>Unique serial number</returns>
    public static string GenerateSerialNumber(string sDeviceName, int iSerialInit, ref FileStream fs) {
      FileHandling fileHandling = new FileHandling(Application.ProductName, Application.ProductVersion);
      // Each pass tries one index; an I/O failure, such as a lock already held by another process,
      // moves on to the next index until a lock succeeds.
      while (true) {
        try {
          string sLockPath = Path.Combine(fileHandling.LogFileFolder, sDeviceName + "_SIM_" + iSerialInit);
          if (!Directory.Exists(sLockPath)) {
            Directory.CreateDirectory(sLockPath);
          }
          string sLockFile = Path.Combine(sLockPath, "sim.lck");
          // Deleting first clears a lock file left behind by a process that has ended; if another
          // process still holds it, the write or delete throws and the index is skipped.
          if (File.Exists(sLockFile)) {
            File.WriteAllText(sLockFile, "");
            File.Delete(sLockFile);
          }
          FileInfo fi = new FileInfo(sLockFile);
          fs = fi.OpenWrite();
          // The locked 256-byte range must match the Unlock call in ReleaseSerialNumber.
          fs.Lock(0, 256);
          break;
        } catch (IOException) {
          iSerialInit++;
        }
      }
      return sDeviceName + "_SIM_" + iSerialInit;
    }

    /// <summary>
    ///   Releases a serial number
    /// </summary>
    /// <param name="sSerialNumber">Serial number to be releases</param>
    /// <param name="fs"></param>
    public static void ReleaseSerialNumber(string sSerialNumber, ref FileStream fs) {
      FileHandling fileHandling = new FileHandling(Application.ProductName, Application.ProductVersion);
      // The stream is passed by ref so the caller's reference is set to null once the lock is
      // released.
      if (fs != null && fs.CanWrite) {
        try {
          fs.Unlock(0, 256);
          fs.Close();
          fs.Dispose();
          fs = null;
        } catch {
          // Lock or close failed - ignore it
        }
      }
      try {
        string sLockPath = Path.Combine(fileHandling.LogFileFolder, sSerialNumber);
        if (!Directory.Exists(sLockPath)) {
          return;
        }
        string sLockFile = Path.Combine(sLockPath, "sim.lck");
        File.Delete(sLockFile);
        // The folder is removed only when it is empty, so other files in it keep it alive.
        if (Directory.GetFiles(sLockPath).Length == 0) {
          Directory.Delete(sLockPath);
        }
      } catch {
      }
    }
  }
}
