/*
 * Hosts the channel mixer window, whose own code handles only the window frame and a reset. The
 * minimize, close, OK and header-drag handlers act on the window itself. Only ResetButton_Click
 * touches settings, writing 0.0f to eight output mixer channel settings inside one
 * UseNahimicSettings and ReleaseNahimicSettings pair. OK and the close button both just close the
 * window, and neither writes any setting.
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
    /// Interaction logic for ChannelMixerWindow.xaml
    /// </summary>
    public partial class ChannelMixerWindow : Window
    {
        public ChannelMixerWindow()
        {
            this.InitializeComponent();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void _minimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void _close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // All eight writes share one Use and Release pair, so the reset runs as one bracketed
            // batch instead of eight separate acquisitions.
            NahimicSettingsBaseControl.UseNahimicSettings();

            // The same 0.0f goes to each of the eight channel settings listed here; any mixer
            // setting not listed is left unchanged by the reset.
            NahimicSettingsBaseControl.s_NahimicSettings.SetFloatSetting(ENahimicSetting.OutputMixcerLChannel, 0.0f);
            NahimicSettingsBaseControl.s_NahimicSettings.SetFloatSetting(ENahimicSetting.OutputMixcerLSChannel, 0.0f);
            NahimicSettingsBaseControl.s_NahimicSettings.SetFloatSetting(ENahimicSetting.OutputMixcerRChannel, 0.0f);
            NahimicSettingsBaseControl.s_NahimicSettings.SetFloatSetting(ENahimicSetting.OutputMixcerRLChannel, 0.0f);
            NahimicSettingsBaseControl.s_NahimicSettings.SetFloatSetting(ENahimicSetting.OutputMixcerRRChannel, 0.0f);
            NahimicSettingsBaseControl.s_NahimicSettings.SetFloatSetting(ENahimicSetting.OutputMixcerRSChannel, 0.0f);
            NahimicSettingsBaseControl.s_NahimicSettings.SetFloatSetting(ENahimicSetting.OutputMixcerSSChannel, 0.0f);
            NahimicSettingsBaseControl.s_NahimicSettings.SetFloatSetting(ENahimicSetting.OutputMixcerSWChannel, 0.0f);

            NahimicSettingsBaseControl.ReleaseNahimicSettings();


        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
         

        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }

}
