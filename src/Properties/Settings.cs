/*
 * Adds a parameterless constructor and empty handlers for setting-changing and settings-saving
 * events to the generated Settings class.
 */
namespace DBSwitch_2.Properties {
    
    internal sealed partial class Settings {
        
        public Settings() {
        }
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
    }
}
