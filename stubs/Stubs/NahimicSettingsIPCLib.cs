// Stand-in for the settings service that the program reaches over COM (NahimicSettingsIPCLib).
// The settings are kept process-wide, in memory; no service is reached.
using System.Collections.Generic;

namespace NahimicSettingsIPCLib
{
    /// <summary>
    /// Lists the settings and form-factor choices, and keeps each value type in its own static
    /// dictionary, so a bool and a long stored under the same setting stay apart. Float values can
    /// be written but not read back. Form-factor overrides are keyed by endpoint ID string.
    /// </summary>
    public enum ENahimicSetting
    {
        AudiojackSwapFSplusFR,
        AudiojackSwapFSplus0,
        AudiojackSwapSUB_FCplusFR,
        AudiojackSwapSUB_FCplus0,
        AudiojackSwapSUB_FCplusBR,
        AudiojackSwapBRplus0,
        AudiojackSwapSUB_FCplusSR,
        AudiojackSwapSRplus0,
        OutputMixcerLChannel,
        OutputMixcerLSChannel,
        OutputMixcerRChannel,
        OutputMixcerRLChannel,
        OutputMixcerRRChannel,
        OutputMixcerRSChannel,
        OutputMixcerSSChannel,
        OutputMixcerSWChannel,
        BeamFormingModeEnable,
        BeamFormingModeENC,
        ReverbPreset
    }

    public enum ENahimicFormFactorOverride
    {
        eNoOverride,
        eSpeaker,
        eHeadphone
    }

    public interface INahimicSettingsCOMCtrl
    {
        void GetBoolSetting(ENahimicSetting setting, out bool value);

        void SetBoolSetting(ENahimicSetting setting, bool value);

        void GetLongSetting(ENahimicSetting setting, out int value);

        void SetLongSetting(ENahimicSetting setting, int value);

        void SetFloatSetting(ENahimicSetting setting, float value);

        void GetNahimicFormFactorOverride(string deviceId, out ENahimicFormFactorOverride value);

        void SetNahimicFormFactorOverride(string deviceId, ENahimicFormFactorOverride value);
    }

    /// <summary>
    /// A setting never written reads false or 0; an endpoint never overridden reads eNoOverride.
    /// </summary>
    public class NahimicSettingsCOMCtrlClass : INahimicSettingsCOMCtrl
    {
        private static Dictionary<ENahimicSetting, bool> _boolSettings = new Dictionary<ENahimicSetting, bool>();
        private static Dictionary<ENahimicSetting, int> _longSettings = new Dictionary<ENahimicSetting, int>();
        private static Dictionary<ENahimicSetting, float> _floatSettings = new Dictionary<ENahimicSetting, float>();
        private static Dictionary<string, ENahimicFormFactorOverride> _formFactorOverrides = new Dictionary<string, ENahimicFormFactorOverride>();

        public void GetBoolSetting(ENahimicSetting setting, out bool value)
        {
            _boolSettings.TryGetValue(setting, out value);
        }

        public void SetBoolSetting(ENahimicSetting setting, bool value)
        {
            _boolSettings[setting] = value;
        }

        public void GetLongSetting(ENahimicSetting setting, out int value)
        {
            _longSettings.TryGetValue(setting, out value);
        }

        public void SetLongSetting(ENahimicSetting setting, int value)
        {
            _longSettings[setting] = value;
        }

        public void SetFloatSetting(ENahimicSetting setting, float value)
        {
            _floatSettings[setting] = value;
        }

        public void GetNahimicFormFactorOverride(string deviceId, out ENahimicFormFactorOverride value)
        {
            _formFactorOverrides.TryGetValue(deviceId, out value);
        }

        public void SetNahimicFormFactorOverride(string deviceId, ENahimicFormFactorOverride value)
        {
            _formFactorOverrides[deviceId] = value;
        }
    }
}
