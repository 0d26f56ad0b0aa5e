using AudioDeviceManagerLib;
using BriveriaUIProductInfos;
using CMediaDriverAPICOMDllLib;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using NahimicSettingsIPCLib;
using NhBriveriaU5CommonsDefines;
using nhBriveriaU5Utils;
using System.Runtime.InteropServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NhMainConfig.Tests
{
    public class AudioDeviceTests
    {
        /// <summary>
        /// Adds an endpoint of the test's own to the stand-in list; by default its filter name is
        /// "{2}.\\?\test#id\id_wave".
        /// </summary>
        private static MMDevice AddEndpoint(string id, DataFlow dataFlow, DeviceState state, uint formFactor, string filterName = null)
        {
            // The ID doubles as description, so the endpoint's friendly name reads "id (Test
            // Card)".
            MMDevice endpoint = new MMDevice(id, id, "Test Card", dataFlow, state);
            endpoint.Properties.SetValue(PropertyKeys.PKEY_AudioEndpoint_FormFactor, formFactor);
            endpoint.Properties.SetValue(CustomPropertyKeys.PKEY_AudioEngine_FilterName, filterName ?? @"{2}.\\?\test#" + id + @"\" + id + "_wave");
            // The endpoint stays in the shared list for the rest of the run.
            MMDeviceEnumerator.Endpoints.Add(endpoint);
            return endpoint;
        }

        /// <summary>
        /// For an endpoint made by AddEndpoint with the default filter name, the impedance tests
        /// expect AudioDevice to reach the driver under this path, e.g. "impedance-read" gives
        /// \\?\test#impedance-read\globaltopo.
        /// </summary>
        private static string TopologyPath(string id)
        {
            return @"\\?\test#" + id + @"\globaltopo";
        }

        [Fact]
        public void SnapshotReadsTheEndpoint()
        {
            AddEndpoint("snapshot", DataFlow.Capture, DeviceState.Active, 4);
            AudioDevice device = new AudioDevice("snapshot");

            Assert.Equal("snapshot", device.ID);
            Assert.Equal("snapshot (Test Card)", device.Name);
            Assert.Equal(DeviceState.Active, device.State);
            Assert.Equal(DataFlow.Capture, device.DataFlow);
            Assert.False(device.IsDefault);
            // The "{2}." prefix of the stored filter name is dropped.
            Assert.Equal(@"\\?\test#snapshot\snapshot_wave", device.FilterName);
            Assert.Equal(EAudioDeviceType.Microphone, device.Type);

            Assert.True(new AudioDevice(new MMDeviceEnumerator().GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia)).IsDefault);
            // Form factor 1 with this filter name is expected to report Headphones, so Type
            // depends on more than the form-factor property.
            Assert.Equal(EAudioDeviceType.Headphones, new AudioDevice(AddEndpoint("outfront", DataFlow.Render, DeviceState.Active, 1, @"\\?\test#outfront\x_outfront_wave")).Type);

            // A filter name without the "{n}." prefix gives a null FilterName and an unknown type.
            AudioDevice unmarked = new AudioDevice(AddEndpoint("unmarked", DataFlow.Render, DeviceState.Active, 1, @"test#unmarked\x_wave"));
            Assert.Null(unmarked.FilterName);
            Assert.Equal(EAudioDeviceType.UnknownFormFactor, unmarked.Type);

            // An unknown ID makes the endpoint lookup throw, and the constructor lets the
            // COMException through.
            Assert.Throws<COMException>(() => new AudioDevice("no such endpoint"));
        }

        [Fact]
        public void NahimicTypePrefersTheStoredOverride()
        {
            INahimicSettingsCOMCtrl settings = new NahimicSettingsCOMCtrlClass();
            AudioDevice headphones = new AudioDevice(AddEndpoint("type-headphones", DataFlow.Render, DeviceState.Active, 3));
            AudioDevice speakers = new AudioDevice(AddEndpoint("type-speakers", DataFlow.Render, DeviceState.Active, 1));
            // The overrides are stored after both devices were built, so NahimicType must consult
            // them when read, not at construction.
            settings.SetNahimicFormFactorOverride("type-headphones", ENahimicFormFactorOverride.eSpeaker);
            settings.SetNahimicFormFactorOverride("type-speakers", ENahimicFormFactorOverride.eHeadphone);

            // Form factor 3 with an eSpeaker override reads Speakers, and form factor 1 with
            // eHeadphone reads Headphones.
            Assert.Equal(EAudioDeviceType.Speakers, headphones.NahimicType);
            Assert.Equal(EAudioDeviceType.Headphones, speakers.NahimicType);
            // With no override, form factor 5 on a render endpoint reads Headphones and a capture
            // endpoint with form factor 4 reads Microphone.
            Assert.Equal(EAudioDeviceType.Headphones, new AudioDevice(AddEndpoint("type-headset", DataFlow.Render, DeviceState.Active, 5)).NahimicType);
            Assert.Equal(EAudioDeviceType.Microphone, new AudioDevice(AddEndpoint("type-microphone", DataFlow.Capture, DeviceState.Active, 4)).NahimicType);
        }

        [Fact]
        public void ImpedanceIsReadFromTheDriverGainOfHeadphones()
        {
            ICMediaDriverAPICOM driver = new CMediaDriverAPICOMClass();
            MMDevice headphones = AddEndpoint("impedance-read", DataFlow.Render, DeviceState.Active, 3);

            // Gain maps to impedance: −15 dB reads low, −8 dB medium and −5 dB high.
            driver.SetHardwareGainDB(TopologyPath("impedance-read"), -15);
            Assert.Equal(EImpedanceValues.eLowImpedance, new AudioDevice(headphones).Impedance);
            driver.SetHardwareGainDB(TopologyPath("impedance-read"), -8);
            Assert.Equal(EImpedanceValues.eMediumImpedance, new AudioDevice(headphones).Impedance);
            driver.SetHardwareGainDB(TopologyPath("impedance-read"), -5);
            Assert.Equal(EImpedanceValues.eHighImpedance, new AudioDevice(headphones).Impedance);

            // A speaker endpoint reads low even at −5 dB, so only headphones take their impedance
            // from the driver gain.
            driver.SetHardwareGainDB(TopologyPath("impedance-speakers"), -5);
            Assert.Equal(EImpedanceValues.eLowImpedance, new AudioDevice(AddEndpoint("impedance-speakers", DataFlow.Render, DeviceState.Active, 1)).Impedance);
        }

        [Fact]
        public void ImpedanceIsWrittenToTheDriverOnce()
        {
            AudioDevice device = new AudioDevice(AddEndpoint("impedance-write", DataFlow.Render, DeviceState.Active, 3));
            int notifications = 0;
            device.PropertyChanged += (sender, e) => notifications += e.PropertyName == "Impedance" ? 1 : 0;

            // The same value is set twice, and only the first assignment is expected to notify.
            device.Impedance = EImpedanceValues.eMediumImpedance;
            device.Impedance = EImpedanceValues.eMediumImpedance;

            int db;
            new CMediaDriverAPICOMClass().GetHardwareGainDB(TopologyPath("impedance-write"), out db);
            // Medium impedance is written as −6 dB, which the read mapping above also reads back
            // as medium.
            Assert.Equal(-6, db);
            Assert.Equal(1, notifications);
        }

        [Fact]
        public void ProductDeviceNeedsTheFlagOne()
        {
            MMDevice product = AddEndpoint("product", DataFlow.Render, DeviceState.Active, 1);
            // Only the value 1 marks a product device; 2 or a missing property both give false.
            product.Properties.SetValue(CustomPropertyKeys.PKEY_ProductDevice, 1u);
            MMDevice other = AddEndpoint("product-other", DataFlow.Render, DeviceState.Active, 1);
            other.Properties.SetValue(CustomPropertyKeys.PKEY_ProductDevice, 2u);

            Assert.True(new AudioDevice(product).isProductDevice());
            Assert.False(new AudioDevice(other).isProductDevice());
            Assert.False(new AudioDevice(AddEndpoint("product-none", DataFlow.Render, DeviceState.Active, 1)).isProductDevice());
        }

        [Fact]
        public void MixerFormatPrefersTheUserInterfaceFormat()
        {
            MMDevice endpoint = AddEndpoint("mixer", DataFlow.Render, DeviceState.Active, 1);
            // With only the engine format stored, MixerFormat reports that format: 96000 Hz, 24
            // bits, 8 channels.
            endpoint.Properties.SetValue(PropertyKeys.PKEY_AudioEngine_DeviceFormat, WaveFormatExtensible.MarshalToBytes(new WaveFormatExtensible(96000, 24, 8)));
            AudioDevice device = new AudioDevice(endpoint);

            WAVEFORMATEXTENSIBLE engineFormat = device.MixerFormat;
            Assert.Equal(96000u, engineFormat.nSamplesPerSec);
            Assert.Equal(24, engineFormat.wBitsPerSample);
            Assert.Equal(8, engineFormat.nChannels);

            // Set after the device was built, so MixerFormat is read again on each access, and the
            // interface format wins once present.
            endpoint.Properties.SetValue(PropertyKeys.PKEY_DeviceFormatForUI, WaveFormatExtensible.MarshalToBytes(new WaveFormatExtensible(44100, 16, 6)));
            WAVEFORMATEXTENSIBLE uiFormat = device.MixerFormat;
            Assert.Equal(44100u, uiFormat.nSamplesPerSec);
            Assert.Equal(16, uiFormat.wBitsPerSample);
            Assert.Equal(6, uiFormat.nChannels);
        }

        [Fact]
        public void FormatsAreThoseTheEngineFormatCovers()
        {
            byte[] engineFormat = WaveFormatExtensible.MarshalToBytes(new WaveFormatExtensible(48000, 24, 2));
            MMDevice active = AddEndpoint("formats", DataFlow.Render, DeviceState.Active, 1);
            active.Properties.SetValue(PropertyKeys.PKEY_AudioEngine_DeviceFormat, engineFormat);
            MMDevice disabled = AddEndpoint("formats-disabled", DataFlow.Render, DeviceState.Disabled, 1);
            disabled.Properties.SetValue(PropertyKeys.PKEY_AudioEngine_DeviceFormat, engineFormat);
            AudioDevice device = new AudioDevice(active);

            // Against a 48000 Hz, 24-bit stereo engine format, 16-bit stereo at 48000 Hz fits,
            // while 96000 Hz or six channels do not.
            Assert.True(device.IsFormatSupported(new WaveFormatExtensible(48000, 16, 2)));
            Assert.False(device.IsFormatSupported(new WaveFormatExtensible(96000, 16, 2)));
            Assert.False(device.IsFormatSupported(new WaveFormatExtensible(48000, 16, 6)));
            // The disabled endpoint has the same engine format and is still refused.
            Assert.False(new AudioDevice(disabled).IsFormatSupported(new WaveFormatExtensible(48000, 16, 2)));
        }

        [Fact]
        public void DevicesOfOneEndpointAreEqual()
        {
            MMDevice endpoint = AddEndpoint("equal", DataFlow.Render, DeviceState.Active, 1);
            AudioDevice first = new AudioDevice(endpoint);
            AudioDevice second = new AudioDevice("equal");

            // Equality follows the endpoint, whether the device was built from the MMDevice or
            // from its ID.
            Assert.Equal(first, second);
            Assert.Equal(first.GetHashCode(), second.GetHashCode());
            Assert.NotEqual(first, new AudioDevice(AddEndpoint("equal-other", DataFlow.Render, DeviceState.Active, 1)));
        }

        [Fact]
        public void ReverbLoadStoresItsNumber()
        {
            new Reverb("Cave", 3).Load();

            int preset;
            new NahimicSettingsCOMCtrlClass().GetLongSetting(ENahimicSetting.ReverbPreset, out preset);
            Assert.Equal(3, preset);
        }
    }
}
