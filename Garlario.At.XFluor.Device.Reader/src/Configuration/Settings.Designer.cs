using System.Configuration;
using System.Threading;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;

namespace Garlario.At.XFluor.Device.Configuration
{
    [CompilerGenerated]
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings m_Default = null;

        public static Settings Default
        {
            get
            {
                if (m_Default == null)
                {
                    lock (gate)
                    {
                        if (m_Default == null)
                        {
                            Settings tmp = new Settings();
                            Thread.MemoryBarrier();
                            m_Default = tmp;
                        }
                    }
                }
                return m_Default;
            }
        }

        #region Helpers
        private static object gate = new object();
        #endregion
    }
}
