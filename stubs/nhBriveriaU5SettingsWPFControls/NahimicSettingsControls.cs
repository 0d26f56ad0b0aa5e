// Stand-in for the maker's WPF settings controls (nhBriveriaU5SettingsWPFControls): the shared
// settings client and plain controls that the windows only name.
using NahimicSettingsIPCLib;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace NahimicSettingsWPFControls
{
    /// <summary>
    /// Holds the one settings client of the process. It has no WPF base, so that code calling it
    /// loads where WPF does not.
    /// </summary>
    public class NahimicSettingsBaseControl
    {
        public static INahimicSettingsCOMCtrl s_NahimicSettings;

        private static int _useCount;

        public static void UseNahimicSettings()
        {
            if (s_NahimicSettings == null)
            {
                s_NahimicSettings = new NahimicSettingsCOMCtrlClass();
            }
            _useCount++;
        }

        public static void ReleaseNahimicSettings()
        {
            _useCount--;
            if (_useCount == 0)
            {
                s_NahimicSettings = null;
            }
        }
    }

    public class NahimicSettingsSlider : Slider
    {
    }

    public class NahimicSettingsOnOffRadio : ToggleButton
    {
    }

    public class NahimicSettings3DSpeakers : ContentControl
    {
        private string _mmDeviceId;

        public string MMDeviceID
        {
            get
            {
                return _mmDeviceId;
            }
            set
            {
                _mmDeviceId = value;
                Content = value;
            }
        }
    }
}
