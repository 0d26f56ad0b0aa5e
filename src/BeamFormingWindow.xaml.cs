/*
 * Shows a window with two radio buttons that choose between the beam-forming mode and the ENC
 * mode, which are stored as two separate boolean settings. The constructor reads both flags and
 * checks the matching button. Each Checked handler writes both flags, so picking one mode clears
 * the other. Every settings access is bracketed by UseNahimicSettings and ReleaseNahimicSettings
 * on the shared static settings object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using NahimicSettingsWPFControls;
using NahimicSettingsIPCLib;




namespace NhMainConfig
{
    /// <summary>
    /// Interaction logic for BeamFormingWindow.xaml
    /// </summary>
    public partial class BeamFormingWindow : Window
    {
        public BeamFormingWindow()
        {
            this.InitializeComponent();

            bool beamFormingEnabled = false;
            bool encEnabled = false;

            NahimicSettingsBaseControl.UseNahimicSettings();
            NahimicSettingsBaseControl.s_NahimicSettings.GetBoolSetting(ENahimicSetting.BeamFormingModeEnable, out beamFormingEnabled);
            NahimicSettingsBaseControl.s_NahimicSettings.GetBoolSetting(ENahimicSetting.BeamFormingModeENC, out encEnabled);
            NahimicSettingsBaseControl.ReleaseNahimicSettings();

            // Only true flags touch the buttons; with both flags false, this code checks neither
            // button.
            if (beamFormingEnabled == true)
            {
                this.BeamFormRadioButton.IsChecked = true;
            }

            if (encEnabled == true)
            {
                this.ENCRadioButton.IsChecked = true;
            }
        }

        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // DragMove lets the header act as the title bar, moving the window while the left
            // button is held.
            this.DragMove();

        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;

        }

        private void ENCRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            NahimicSettingsBaseControl.UseNahimicSettings();
            // Writing both flags keeps them exclusive: ENC on means beam forming off, even if both
            // were stored as true before.
            NahimicSettingsBaseControl.s_NahimicSettings.SetBoolSetting(ENahimicSetting.BeamFormingModeEnable, false);
            NahimicSettingsBaseControl.s_NahimicSettings.SetBoolSetting(ENahimicSetting.BeamFormingModeENC, true);
            NahimicSettingsBaseControl.ReleaseNahimicSettings();
        }

        private void BeamFormRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            NahimicSettingsBaseControl.UseNahimicSettings();
            NahimicSettingsBaseControl.s_NahimicSettings.SetBoolSetting(ENahimicSetting.BeamFormingModeEnable, true);
            NahimicSettingsBaseControl.s_NahimicSettings.SetBoolSetting(ENahimicSetting.BeamFormingModeENC, false);
            NahimicSettingsBaseControl.ReleaseNahimicSettings();

        }

    }
}
