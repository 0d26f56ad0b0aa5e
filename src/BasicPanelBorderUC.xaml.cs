/*
 * Fills a list box with six reverb presets and loads whichever preset the user picks. It also
 * passes a device ID through to an embedded speaker-settings control. Initialize must run before
 * the list is used, since ReverbList stays null until then.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using NahimicSettingsIPCLib;
using NahimicSettingsWPFControls;


namespace NhMainConfig
{
	/// <summary>
	/// Interaction logic for BasicPanelBorderUC.xaml
	/// </summary>
	public partial class BasicPanelBorderUC : UserControl
	{
		public List<Reverb> ReverbList;
		public BasicPanelBorderUC()
		{

			this.InitializeComponent();
			
		}

		public void Initialize() 
		{
			ReverbList = new List<Reverb>();

			ReverbList.Add(new Reverb("Studio", 0));
			ReverbList.Add(new Reverb("Theater", 1));
			ReverbList.Add(new Reverb("Live", 2));
			ReverbList.Add(new Reverb("Cave", 3));
			ReverbList.Add(new Reverb("Church", 4));
			ReverbList.Add(new Reverb("Stadium", 5));

			
			
			ReverbListBox.ItemsSource = ReverbList;
			// Starting at index -1 leaves no preset selected, so showing the list loads no preset
			// by itself.
			ReverbListBox.SelectedIndex = -1;
		}
		private void ReverbListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Reverb reverb = (Reverb)ReverbListBox.SelectedItem;
			if (reverb != null)
				reverb.Load();
		}

		public void SetMMdeviceID(string MMDeviceID)
		{
			nahimicSettings3DSpeakers.MMDeviceID = MMDeviceID;
		}







	}
}
