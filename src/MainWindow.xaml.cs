/*
 * Sets up the configuration window. It fills the form-factor, impedance and input pickers, and
 * wraps every active render and capture endpoint in an AudioDevice for the device list. It selects
 * the default render endpoint and offers jack indices 0 to count−1, as read from the jack manager.
 * Choosing a device binds it to the device panel and hands its ID to the basic panel. The buttons
 * open the jack, channel mixer and beam-forming dialogs modally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AudioDeviceManagerLib;
using BriveriaUIProductInfos;
using CMediaDriverAPICOMDllLib;
using NAudio.CoreAudioApi;
using NhBriveriaU5CommonsDefines;

namespace NhMainConfig
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            FormFactorComboBox.ItemsSource = new EAudioDeviceType[] { EAudioDeviceType.Speakers, EAudioDeviceType.Headphones };
            ImpedanceComboBox.ItemsSource = new EImpedanceValues[] { EImpedanceValues.eLowImpedance, EImpedanceValues.eMediumImpedance, EImpedanceValues.eHighImpedance };
            InputComboBox.ItemsSource = Enum.GetValues(typeof(ECMediaAnalogDevices));

            List<AudioDevice> devices = new List<AudioDevice>();
            foreach (MMDevice mmDevice in new MMDeviceEnumerator().EnumerateAudioEndPoints(DataFlow.All, DeviceState.Active))
            {
                AudioDevice device = new AudioDevice(mmDevice);
                // Only render endpoints that isProductDevice accepts let the user pick a form
                // factor; capture endpoints never do.
                device.SelectableFormFactor = device.DataFlow == DataFlow.Render && device.isProductDevice();
                devices.Add(device);
            }
            DeviceListBox.ItemsSource = devices;

            // BasicPanel is initialized before the selection below is set, because a selection
            // change handled by DeviceListBox_SelectionChanged passes the device ID to BasicPanel.
            BasicPanel.Initialize();
            // Find gives null when no active render endpoint is the default, and the list is then
            // left with no selection.
            DeviceListBox.SelectedItem = devices.Find(d => d.DataFlow == DataFlow.Render && d.IsDefault);

            AudioDeviceManagerCOM audioDeviceManagerCOM = new AudioDeviceManagerCOM();
            int jackCount;
            // The jack count is read only between UpdateWinJackInfo and UninitializeWinJackInfo,
            // so these three calls keep their order.
            audioDeviceManagerCOM.UpdateWinJackInfo();
            audioDeviceManagerCOM.GetWinJackCount(out jackCount);
            audioDeviceManagerCOM.UninitializeWinJackInfo();
            JackComboBox.ItemsSource = Enumerable.Range(0, jackCount);
            JackComboBox.SelectedIndex = 0;
        }

        private void DeviceListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AudioDevice device = (AudioDevice)DeviceListBox.SelectedItem;
            DevicePanel.DataContext = device;
            // A null selection clears the panel's data context but leaves the basic panel on the
            // device it had.
            if (device != null)
            {
                BasicPanel.SetMMdeviceID(device.ID);
            }
        }

        private void JackButton_Click(object sender, RoutedEventArgs e)
        {
            new JackManager(this, (int)JackComboBox.SelectedItem).ShowDialog();
        }

        private void ChannelMixerButton_Click(object sender, RoutedEventArgs e)
        {
            new ChannelMixerWindow().ShowDialog();
        }

        private void BeamFormingButton_Click(object sender, RoutedEventArgs e)
        {
            new BeamFormingWindow().ShowDialog();
        }
    }
}
