namespace SAP_NET_App
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.4.0.0")]
    internal sealed class App : global::System.Configuration.ApplicationSettingsBase
    {
        private static App defaultInstance = ((App)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new App())));

        public static App Default
        {
            get
            {
                return defaultInstance;
            }
        }
    }
}
