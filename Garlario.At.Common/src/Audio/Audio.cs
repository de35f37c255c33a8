using System;
using System.Runtime.InteropServices;

namespace Garlario.At.Common.Audio
{
  public class Audio
  {
		/// <summary>
		/// szSound is read according to the flags, for example as a file name or an alias. The
		/// return value is nonzero on success.
		/// </summary>
		[DllImport("winmm.dll", EntryPoint = "PlaySound")]
		public static extern Int32 PlaySound(string szSound, IntPtr hModule, Int32 flags);

    /// <summary>
    ///  Sound playback flags.
    /// </summary>
    public enum PlaySoundFlags
    {
      /// <summary>
      /// These values mirror the Win32 PlaySound flags and are passed as the Int32 flags argument.
      /// Values can be combined with bitwise OR.
      /// </summary>
      SND_SYNC = 0x0000,      /* play synchronously (default)*/
      SND_ASYNC = 0x0001,     /* play asynchronously*/
      SND_NODEFAULT = 0x0002, /* silence (!default) if sound not found*/
      SND_MEMORY = 0x0004,    /* pszSoundMem is a memory file*/
      SND_LOOP = 0x0008,      /* loop the sound until next sndPlaySound*/
      SND_NOSTOP = 0x0010,    /* don't stop any currently playing sound*/
      SND_NOWAIT = 0x00002000, /* don't wait if the driver is busy*/
      SND_ALIAS = 0x00010000, /* name is a WIN.INI [sounds] entry*/
      SND_ALIAS_ID = 0x00110000, /* name is a WIN.INI [sounds] entry identifier*/
      SND_FILENAME = 0x00020000, /* name is a file name*/
      SND_RESOURCE = 0x00040004, /* name is a resource name or atom*/
    }
  }
}
