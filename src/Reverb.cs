using NahimicSettingsIPCLib;
using NahimicSettingsWPFControls;

namespace NhMainConfig
{
    /// <summary>
    /// Reverb preset pairing a display name with its preset number. ToString returns the name,
    /// which is what the ListBox shows.
    /// </summary>
    public class Reverb
    {
        private string _name;
        private int _number;

        public Reverb(string name, int number)
        {
            _name = name;
            _number = number;
        }

        /// <summary>
        /// Applies the preset by writing its number to the settings store.
        /// </summary>
        public void Load()
        {
            NahimicSettingsBaseControl.UseNahimicSettings();
            NahimicSettingsBaseControl.s_NahimicSettings.SetLongSetting(ENahimicSetting.ReverbPreset, _number);
            NahimicSettingsBaseControl.ReleaseNahimicSettings();
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
