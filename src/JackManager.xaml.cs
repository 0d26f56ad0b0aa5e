/*
 * Lets the user choose what kind of device is plugged into one audio jack and stores that choice
 * as a pair of bit values. On load, the window reads the jack's description from the audio device
 * manager and uses its channel mapping to pick the two settings that hold the jack's value. It
 * closes at once if the jack colour is near pink or blue. Otherwise it lists five device types,
 * preselects the one whose mask equals the sum of the two stored values, and writes a new pair
 * whenever the selection changes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using AudioDeviceManagerLib;

using NahimicSettingsWPFControls;
using System.Drawing;
using NahimicSettingsIPCLib;
using Microsoft.Win32;

using Color = System.Drawing.Color;


namespace NhMainConfig
{
    /// <summary>
    /// A list-box entry pairing a display name with a speaker channel mask; ToString gives the name
    /// the list box displays.
    /// </summary>
    public class AudioJackDevice
    {
        private string _name;
        private uint _channelMask;
        public AudioJackDevice(string name, uint channelMask, bool isHeadphone)
        {
            _name = name;
            _channelMask = channelMask;

        }

        public string Name
        {
            get { return _name; }
        }

        public uint ChannelMask
        {
            get { return _channelMask; }
        }

        public override string ToString()
        {
            return _name;
        }
    }


    /// <summary>
    /// Interaction logic for JackManager.xaml
    /// </summary>
    public partial class JackManager : Window
    {
        /// <summary>
        /// Index of the jack being configured, passed in by the caller and handed to
        /// GetWinJackInfo.
        /// </summary>
        private int _jackId;
        private MainWindow _mainWindow;
        private List<AudioJackDevice> _audioJackDevices;

        /// <summary>
        /// The two settings keys for this jack, chosen in Window_Loaded from its channel mapping;
        /// selection changes write to whichever pair was chosen there.
        /// </summary>
        private ENahimicSetting _settingLow;
        private ENahimicSetting _settingHigh;
        private int _settingLowValue;
        private int _settingHighValue;


        public JackManager(MainWindow mainWindow, int jackId)
        {
            _mainWindow = mainWindow;
            _jackId = jackId;
            InitializeComponent();

        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AudioDeviceManagerCOM audioDeviceManagerCOM = new AudioDeviceManagerCOM();
            // The jack info is refreshed before it is read, and it is uninitialized once the
            // mapping has been taken from it.
            audioDeviceManagerCOM.UpdateWinJackInfo();

            KSJACK_DESCRIPTION jackDescription;

            audioDeviceManagerCOM.GetWinJackInfo(_jackId, out jackDescription);
            // Each recognised mapping picks a low and a high setting. For any other mapping
            // neither field is assigned, so both keep the enum's default value.
            switch (jackDescription.ChannelMapping)
            {
                case 0x00000003:   // SPEAKER_FRONT_LEFT | SPEAKER_FRONT_RIGHT
                    _settingLow = ENahimicSetting.AudiojackSwapFSplusFR;
                    _settingHigh = ENahimicSetting.AudiojackSwapFSplus0;
                    break;
                case 0x0000000C:   // SPEAKER_FRONT_CENTER | SPEAKER_LOW_FREQUENCY
                    _settingLow = ENahimicSetting.AudiojackSwapSUB_FCplusFR;
                    _settingHigh = ENahimicSetting.AudiojackSwapSUB_FCplus0;
                    break;
                case 0x00000030:   // SPEAKER_BACK_LEFT | SPEAKER_BACK_RIGHT
                    _settingLow = ENahimicSetting.AudiojackSwapSUB_FCplusBR;
                    _settingHigh = ENahimicSetting.AudiojackSwapBRplus0;
                    break;
                case 0x00000600:   // SPEAKER_SIDE_LEFT | SPEAKER_SIDE_RIGHT
                    _settingLow = ENahimicSetting.AudiojackSwapSUB_FCplusSR;
                    _settingHigh = ENahimicSetting.AudiojackSwapSRplus0;
                    break;
            }

            audioDeviceManagerCOM.UninitializeWinJackInfo();


            Color jackColor;

            // The jack colour arrives as a packed integer and is turned into a Color so that its
            // hue can be compared.
            jackColor = Color.FromArgb((int)jackDescription.Color);

            // Jacks judged pink or blue close the window before the list is built, so there is
            // nothing to select.
            if (IsTheSameColor(jackColor, System.Drawing.KnownColor.Pink) || IsTheSameColor(jackColor, System.Drawing.KnownColor.Blue))
            {
                this.Close();
                return;
            }

            _audioJackDevices = new List<AudioJackDevice>();
            // Headphones and Front speakers share mask 0x3, so a stored pair that sums to 3
            // matches both.
            _audioJackDevices.Add(new AudioJackDevice("Headphones", 0x00000003, true));	//SPEAKER_FRONT_LEFT | SPEAKER_FRONT_RIGHT
            _audioJackDevices.Add(new AudioJackDevice("Front speakers", 0x00000003, false)); //SPEAKER_FRONT_LEFT | SPEAKER_FRONT_RIGHT
            _audioJackDevices.Add(new AudioJackDevice("Center / Subwoofer", 0x0000000C, false));  //SPEAKER_FRONT_CENTER | SPEAKER_LOW_FREQUENCY
            _audioJackDevices.Add(new AudioJackDevice("Rear speakers", 0x00000030, false)); //SPEAKER_BACK_LEFT | SPEAKER_BACK_RIGHT
            _audioJackDevices.Add(new AudioJackDevice("Side speakers", 0x00000600, false));  //SPEAKER_SIDE_LEFT | SPEAKER_SIDE_RIGHT


            SwapChannelListBox.ItemsSource = _audioJackDevices;

            NahimicSettingsBaseControl.UseNahimicSettings();
            NahimicSettingsBaseControl.s_NahimicSettings.GetLongSetting(_settingLow, out _settingLowValue);
            NahimicSettingsBaseControl.s_NahimicSettings.GetLongSetting(_settingHigh, out _settingHighValue);
            NahimicSettingsBaseControl.ReleaseNahimicSettings();

            // The stored pair holds the two single-bit halves of one mask, so their sum rebuilds
            // it: 512 and 1024 give 0x600, which is Side speakers.
            int settingValue = _settingLowValue + _settingHighValue;

            // The loop has no break, so when several entries match, the last one wins: a sum of 3
            // selects Front speakers rather than Headphones.
            foreach (AudioJackDevice item in _audioJackDevices)
            {
                if (item.ChannelMask == settingValue)
                {
                    SwapChannelListBox.SelectedItem = item;
                }
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {


            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            this.DragMove();

        }

        /// <summary>
        /// Returns true on an exact known-colour match. Otherwise it compares hues in degrees (0 to
        /// 360 from GetHue) and returns true when the named hue and the jack hue differ by less than 25.
        /// </summary>
        public bool IsTheSameColor(Color color, KnownColor knownColor)
        {
            Color namedColor = Color.FromKnownColor(knownColor);

            // Colours built by Color.FromArgb are not known colours, so the jack colour passed
            // from Window_Loaded always goes on to the hue test, where saturation and brightness
            // play no part.
            if (color.IsKnownColor && (color.ToKnownColor() == knownColor))
                return true;

            float hueDifference = System.Math.Abs(namedColor.GetHue() - color.GetHue());

            if (hueDifference < 25)
                return true;

            return false;

        }

        private void SwapChannelListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AudioJackDevice item = (AudioJackDevice)SwapChannelListBox.SelectedItem;
            if (item == null)
                return;

            NahimicSettingsBaseControl.UseNahimicSettings();

            int low = 0;
            int high = 0;

            // Each mask is split into its two set bits, the lower going to _settingLow and the
            // higher to _settingHigh: 0xC becomes 4 and 8. Any other mask writes 0 to both.
            switch (item.ChannelMask)
            {
                case 0x00000003:   // SPEAKER_FRONT_LEFT | SPEAKER_FRONT_RIGHT
                    low = 1;
                    high = 2;
                    break;
                case 0x0000000C:   // SPEAKER_FRONT_CENTER | SPEAKER_LOW_FREQUENCY
                    low = 4;
                    high = 8;
                    break;
                case 0x00000030:   // SPEAKER_BACK_LEFT | SPEAKER_BACK_RIGHT
                    low = 16;
                    high = 32;
                    break;
                case 0x00000600:   // SPEAKER_SIDE_LEFT | SPEAKER_SIDE_RIGHT
                    low = 512;
                    high = 1024;
                    break;
            }

            NahimicSettingsBaseControl.s_NahimicSettings.SetLongSetting(_settingLow, low);
            NahimicSettingsBaseControl.s_NahimicSettings.SetLongSetting(_settingHigh, high);

            NahimicSettingsBaseControl.ReleaseNahimicSettings();
        }
    }
}
