namespace Garlario.At.Common.Configuration {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings m_Default;

        public static Settings Default {
            get {
                if ((m_Default == null))
                {
                    // .NET 4.0: https://connect.microsoft.com/VisualStudio/feedback/details/532216/beta2-double-checked-locking-bug-in-new-code-of-hex-editor
                    System.Threading.Monitor.Enter(gate);
                    try
                    {
                        if ((m_Default == null))
                        {
                            Settings temp = new Settings();
                            System.Threading.Thread.MemoryBarrier();  // barrier for .Net <= 3.0
                            m_Default = temp;
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(gate);
                    }
                }
                return m_Default;
            }
        }
        
        // used for .NET 4.0 fix
        private static object gate = new object();
    }
}
