/*
 * Wraps one Windows audio endpoint, an NAudio MMDevice, as a bindable object. Construction reads
 * ID, name, state, data flow, filter name and form factor into fields once, then derives impedance
 * from the driver's hardware gain and probes which of a fixed list of formats the mixer accepts.
 * Most later reads come from those cached fields, while NahimicType, MixerFormat and
 * isProductDevice query the settings object or device properties on each call. The NahimicType,
 * Impedance and CMediaOutputFormat setters push changes out through COM objects, and a NahimicType
 * change also rewrites the device description and reloads Name.
 */
namespace NhMainConfig
{
    using BriveriaUIProductInfos;
    using AudioDeviceManagerLib;
    using CMediaDriverAPICOMDllLib;
    using NAudio.CoreAudioApi;
    using NAudio.Wave;
    using NhBriveriaU5CommonsDefines;
    using nhBriveriaU5Utils;
    using NahimicSettingsIPCLib;
    using NahimicSettingsWPFControls;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows;

    public class AudioDevice : INotifyPropertyChanged
    {
        private BriveriaUIProductInfos.EImpedanceValues _impedance;
        private string _name;
        private CMediaDriverAPICOMDllLib.ECMediaAnalogDevices _cmOutputFormat;
        private bool _isDefault;
        private string _filterName;
        private string _id;
        private NAudio.CoreAudioApi.DataFlow _dataFlow;
        private NAudio.CoreAudioApi.DeviceState _state;
        private EAudioDeviceType _type;
        /// <summary>
        /// Set to false in Init and changed only through the SelectableFormFactor setter.
        /// </summary>
        private bool _selectableFormFactor;
        /// <summary>
        /// Filled by InitSupportedFormat with the KNOWN_AUDIO_FORMAT entries the mixer accepts;
        /// null only until InitSupportedFormat has run.
        /// </summary>
        private List<WaveFormatExtensible> _supportedAudioFormat;
        /// <summary>
        /// Kept after Init so that isProductDevice, getAudioType, MixerFormat and
        /// InitSupportedFormat can read device properties later.
        /// </summary>
        private MMDevice _mmDevice;

        /// <summary>
        /// Candidate formats that InitSupportedFormat probes in this order; each group of four
        /// repeats one sample size and channel setup at 44100, 48000, 96000 and 192000 Hz. Entries
        /// built with five arguments pass their extra values to the WaveFormatExtensible
        /// constructor exactly as written.
        /// </summary>
        private static WaveFormatExtensible[] KNOWN_AUDIO_FORMAT = new WaveFormatExtensible[] {
            new NAudio.Wave.WaveFormatExtensible(44100, 16, 2),
            new NAudio.Wave.WaveFormatExtensible(48000, 16, 2),
            new NAudio.Wave.WaveFormatExtensible(96000, 16, 2),
            new NAudio.Wave.WaveFormatExtensible(192000, 16, 2),
            new NAudio.Wave.WaveFormatExtensible(44100, 16, 4),
            new NAudio.Wave.WaveFormatExtensible(48000, 16, 4),
            new NAudio.Wave.WaveFormatExtensible(96000, 16, 4),
            new NAudio.Wave.WaveFormatExtensible(192000, 16, 4),
            new NAudio.Wave.WaveFormatExtensible(44100, 16, 6),
            new NAudio.Wave.WaveFormatExtensible(48000, 16, 6),
            new NAudio.Wave.WaveFormatExtensible(96000, 16, 6),
            new NAudio.Wave.WaveFormatExtensible(192000, 16, 6),
            new NAudio.Wave.WaveFormatExtensible(44100, 16, 0x10, 6, 0x60f),
            new NAudio.Wave.WaveFormatExtensible(48000, 16, 0x10, 6, 0x60f),
            new NAudio.Wave.WaveFormatExtensible(96000, 16, 0x10, 6, 0x60f),
            new NAudio.Wave.WaveFormatExtensible(192000, 16, 0x10, 6, 0x60f),
            new NAudio.Wave.WaveFormatExtensible(44100, 16, 8),
            new NAudio.Wave.WaveFormatExtensible(48000, 16, 8),
            new NAudio.Wave.WaveFormatExtensible(96000, 16, 8),
            new NAudio.Wave.WaveFormatExtensible(192000, 16, 8),
            new NAudio.Wave.WaveFormatExtensible(44100, 24, 2),
            new NAudio.Wave.WaveFormatExtensible(48000, 24, 2),
            new NAudio.Wave.WaveFormatExtensible(96000, 24, 2),
            new NAudio.Wave.WaveFormatExtensible(192000, 24, 2),
            new NAudio.Wave.WaveFormatExtensible(44100, 24, 4),
            new NAudio.Wave.WaveFormatExtensible(48000, 24, 4),
            new NAudio.Wave.WaveFormatExtensible(96000, 24, 4),
            new NAudio.Wave.WaveFormatExtensible(192000, 24, 4),
            new NAudio.Wave.WaveFormatExtensible(44100, 24, 6),
            new NAudio.Wave.WaveFormatExtensible(48000, 24, 6),
            new NAudio.Wave.WaveFormatExtensible(96000, 24, 6),
            new NAudio.Wave.WaveFormatExtensible(192000, 24, 6),
            new NAudio.Wave.WaveFormatExtensible(44100, 24, 0x18, 6, 0x60f),
            new NAudio.Wave.WaveFormatExtensible(48000, 24, 0x18, 6, 0x60f),
            new NAudio.Wave.WaveFormatExtensible(96000, 24, 0x18, 6, 0x60f),
            new NAudio.Wave.WaveFormatExtensible(192000, 24, 0x18, 6, 0x60f),
            new NAudio.Wave.WaveFormatExtensible(44100, 24, 8),
            new NAudio.Wave.WaveFormatExtensible(48000, 24, 8),
            new NAudio.Wave.WaveFormatExtensible(96000, 24, 8),
            new NAudio.Wave.WaveFormatExtensible(192000, 24, 8),
            new NAudio.Wave.WaveFormatExtensible(44100, 0x20, 0x18, 2, 3),
            new NAudio.Wave.WaveFormatExtensible(48000, 0x20, 0x18, 2, 3),
            new NAudio.Wave.WaveFormatExtensible(96000, 0x20, 0x18, 2, 3),
            new NAudio.Wave.WaveFormatExtensible(192000, 0x20, 0x18, 2, 3),
            new NAudio.Wave.WaveFormatExtensible(44100, 0x20, 0x18, 4, 0x33),
            new NAudio.Wave.WaveFormatExtensible(48000, 0x20, 0x18, 4, 0x33),
            new NAudio.Wave.WaveFormatExtensible(96000, 0x20, 0x18, 4, 0x33),
            new NAudio.Wave.WaveFormatExtensible(192000, 0x20, 0x18, 4, 0x33),
            new NAudio.Wave.WaveFormatExtensible(44100, 0x20, 0x18, 6, 0x3f),
            new NAudio.Wave.WaveFormatExtensible(48000, 0x20, 0x18, 6, 0x3f),
            new NAudio.Wave.WaveFormatExtensible(96000, 0x20, 0x18, 6, 0x3f),
            new NAudio.Wave.WaveFormatExtensible(192000, 0x20, 0x18, 6, 0x3f),
            new NAudio.Wave.WaveFormatExtensible(44100, 0x20, 0x18, 6, 0x60f),
            new NAudio.Wave.WaveFormatExtensible(48000, 0x20, 0x18, 6, 0x60f),
            new NAudio.Wave.WaveFormatExtensible(96000, 0x20, 0x18, 6, 0x60f),
            new NAudio.Wave.WaveFormatExtensible(192000, 0x20, 0x18, 6, 0x60f),
            new NAudio.Wave.WaveFormatExtensible(44100, 0x20, 0x18, 8, 0x63f),
            new NAudio.Wave.WaveFormatExtensible(48000, 0x20, 0x18, 8, 0x63f),
            new NAudio.Wave.WaveFormatExtensible(96000, 0x20, 0x18, 8, 0x63f),
            new NAudio.Wave.WaveFormatExtensible(192000, 0x20, 0x18, 8, 0x63f),
            new NAudio.Wave.WaveFormatExtensible(44100, 0x20, 2),
            new NAudio.Wave.WaveFormatExtensible(48000, 0x20, 2),
            new NAudio.Wave.WaveFormatExtensible(96000, 0x20, 2),
            new NAudio.Wave.WaveFormatExtensible(192000, 0x20, 2),
            new NAudio.Wave.WaveFormatExtensible(44100, 0x20, 4),
            new NAudio.Wave.WaveFormatExtensible(48000, 0x20, 4),
            new NAudio.Wave.WaveFormatExtensible(96000, 0x20, 4),
            new NAudio.Wave.WaveFormatExtensible(192000, 0x20, 4),
            new NAudio.Wave.WaveFormatExtensible(44100, 0x20, 6),
            new NAudio.Wave.WaveFormatExtensible(48000, 0x20, 6),
            new NAudio.Wave.WaveFormatExtensible(96000, 0x20, 6),
            new NAudio.Wave.WaveFormatExtensible(192000, 0x20, 6),
            new NAudio.Wave.WaveFormatExtensible(44100, 0x20, 0x20, 6, 0x60f),
            new NAudio.Wave.WaveFormatExtensible(48000, 0x20, 0x20, 6, 0x60f),
            new NAudio.Wave.WaveFormatExtensible(96000, 0x20, 0x20, 6, 0x60f),
            new NAudio.Wave.WaveFormatExtensible(192000, 0x20, 0x20, 6, 0x60f),
            new NAudio.Wave.WaveFormatExtensible(44100, 0x20, 8),
            new NAudio.Wave.WaveFormatExtensible(48000, 0x20, 8),
            new NAudio.Wave.WaveFormatExtensible(96000, 0x20, 8),
            new NAudio.Wave.WaveFormatExtensible(192000, 0x20, 8)
        };

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when there are no subscribers; after Init the class's own
        /// AudioDevice_PropertyChanged handler is always attached.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public bool IsDefault
        {
            get
            {
                return _isDefault;
            }
            set
            {
                _isDefault = value;
                NotifyPropertyChanged("IsDefault");
            }
        }

        public bool SelectableFormFactor
        {
            get
            {
                return _selectableFormFactor;
            }
            set
            {
                _selectableFormFactor = value;
                NotifyPropertyChanged("SelectableFormFactor");
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Read-only and set once in Init; it is null when reading the MMDevice ID failed there.
        /// </summary>
        public string ID
        {
            get
            {
                try
                {
                    return _id;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public NAudio.CoreAudioApi.DeviceState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                NotifyPropertyChanged("State");
            }
        }

        /// <summary>
        /// Holds DataFlow.All when reading the flow failed in Init.
        /// </summary>
        public NAudio.CoreAudioApi.DataFlow DataFlow
        {
            get
            {
                return _dataFlow;
            }
        }

        /// <summary>
        /// The raw form factor computed by getAudioType during Init; it never changes afterwards,
        /// unlike NahimicType.
        /// </summary>
        public EAudioDeviceType Type { get { return _type; } }

        /// <summary>
        /// Effective form factor: a stored override wins, and otherwise the raw Type is used with
        /// Headset folded into Headphones. For example, a Headset with no override reads as
        /// Headphones, and a Speakers device overridden to eHeadphone also reads as Headphones.
        /// </summary>
        public EAudioDeviceType NahimicType
        {
            get
            {
                // Each query is bracketed by UseNahimicSettings and ReleaseNahimicSettings, and
                // the override is looked up by this device's ID on every read.
                NahimicSettingsBaseControl.UseNahimicSettings();
                ENahimicFormFactorOverride overrideType = ENahimicFormFactorOverride.eNoOverride;
                NahimicSettingsBaseControl.s_NahimicSettings.GetNahimicFormFactorOverride(this.ID, out overrideType);
                NahimicSettingsBaseControl.ReleaseNahimicSettings();

                if (overrideType == ENahimicFormFactorOverride.eHeadphone)
                {
                    return EAudioDeviceType.Headphones;
                }
                
                if (overrideType == ENahimicFormFactorOverride.eSpeaker)
                {
                    return EAudioDeviceType.Speakers;
                }

                // Only reached when no override is stored; every type other than Headphones and
                // Headset passes through unchanged.
                if (this.Type == EAudioDeviceType.Headphones || this.Type == EAudioDeviceType.Headset)
                {
                    return EAudioDeviceType.Headphones;
                }

                return this.Type;
            }

            set
            {
                try
                {
                    ENahimicFormFactorOverride overrideType = ENahimicFormFactorOverride.eNoOverride;

                    // Only Speakers and Headphones map to an override; any other value stores
                    // eNoOverride, which makes the getter fall back to Type.
                    if (value == EAudioDeviceType.Speakers)
                    {
                        overrideType = ENahimicFormFactorOverride.eSpeaker;
                    }
                    else if (value == EAudioDeviceType.Headphones)
                    {
                        overrideType = ENahimicFormFactorOverride.eHeadphone;
                    }

                    NahimicSettingsBaseControl.UseNahimicSettings();
                    NahimicSettingsBaseControl.s_NahimicSettings.SetNahimicFormFactorOverride(this.ID, overrideType);
                    NahimicSettingsBaseControl.ReleaseNahimicSettings();

                    // HACK : here, we want to patch the device name according to Nahimic
                    UpdateDeviceNameWithNahimicType();

                    // Raised after the name refresh. The class's own handler turns this event into
                    // an IsImpedanceSupported notification, because that property depends on
                    // NahimicType.
                    NotifyPropertyChanged("NahimicType");
                }
                catch (Exception e)
                {
                    // Any failure in storing the override or updating the name is shown as a stack
                    // trace and not rethrown, so NahimicType is not raised in that case.
                    MessageBox.Show(e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Writes the description through the device manager and then re-reads the friendly name
        /// from a newly created enumerator.
        /// </summary>
        private void UpdateDeviceNameWithNahimicType()
        {
            AudioDeviceManagerLib.AudioDeviceManagerCOM audioDeviceManager = new AudioDeviceManagerLib.AudioDeviceManagerCOMClass();
            // NahimicType is read again here, so the value passed reflects the override that the
            // setter has just stored.
            audioDeviceManager.SetDeviceDescription(ID, (UInt32)NahimicType);

            // Update device name information : OS cache is not up to date => notify and update settings after having retrieved the new name from a fresh enumerator
            try {
                NAudio.CoreAudioApi.MMDeviceEnumerator enumerator = new NAudio.CoreAudioApi.MMDeviceEnumerator();
                NAudio.CoreAudioApi.MMDevice device = enumerator.GetDevice(this.ID);

                // Going through the Name setter raises a Name notification; if the lookup fails,
                // Name keeps its old value.
                Name = device.FriendlyName;
            }
            catch
            {

            }


        }

        public string FilterName { get { return _filterName; } }

        /// <summary>
        /// Reads the custom PKEY_ProductDevice property on each call.
        /// </summary>
        public bool isProductDevice()
        {
            bool isProduct = false;

            try
            {
                NAudio.CoreAudioApi.PropertyStoreProperty isProductPropertyValue = _mmDevice.Properties[CustomPropertyKeys.PKEY_ProductDevice];
                if (isProductPropertyValue != null)
                {
                    // True only when the value is exactly 1; a missing property, a value that
                    // cannot be cast to UInt32, or any other failure gives false.
                    isProduct = ((UInt32)isProductPropertyValue.Value == 1);
                }
            }
            catch
            {

            }

            return isProduct;
        }

        /// <summary>
        /// Requires both an Active state and an effective form factor of Headphones, so a Headset
        /// with no override qualifies but a Speakers device does not.
        /// </summary>
        public bool IsImpedanceSupported
        {
            get
            {
                return this.State == NAudio.CoreAudioApi.DeviceState.Active && this.NahimicType == EAudioDeviceType.Headphones;
            }
        }

        /// <summary>
        /// The setter only acts when the value changes, and it then writes the enum's numeric value
        /// to the driver as a gain in dB.
        /// </summary>
        public BriveriaUIProductInfos.EImpedanceValues Impedance
        {
            get
            {
                return this._impedance;
            }
            set
            {
                if (value != _impedance)
                {
                    _impedance = value;
                    ICMediaDriverAPICOM driver = new CMediaDriverAPICOMClass();
                    // Keeps FilterName up to and including its last backslash and appends
                    // "globaltopo", so \\?\A\B becomes \\?\A\globaltopo. With no backslash the
                    // index is -1, and the path becomes just "globaltopo". FilterName must not be
                    // null here.
                    string path =   FilterName.Substring(0, FilterName.LastIndexOf("\\") + 1) + "globaltopo";
                    driver.SetHardwareGainDB(path, (int)_impedance);
                    NotifyPropertyChanged("Impedance");
                }
            }
        }

        /// <summary>
        /// The setter calls the driver on every assignment, even when the value has not changed,
        /// and raises no notification.
        /// </summary>
        public CMediaDriverAPICOMDllLib.ECMediaAnalogDevices CMediaOutputFormat
        {
            get
            {
                return _cmOutputFormat;
            }
            set
            {

                // The path is built before the field is assigned, so when FilterName is null the
                // call throws and _cmOutputFormat keeps its old value.
                ICMediaDriverAPICOM driver = new CMediaDriverAPICOMClass();
                string path = FilterName.Substring(0, FilterName.LastIndexOf("\\") + 1) + "globaltopo";
                _cmOutputFormat = value;
                driver.SetAnalogDevice(path, _cmOutputFormat);
            }
        }

        public bool IsMuxLineMic
        {
            get
            {
                // Uses the raw Type, so a NahimicType override does not affect this result.
                return Type == EAudioDeviceType.LineLevel || Type == EAudioDeviceType.Microphone;
            }
        }

        /// <summary>
        /// Returns UnknownFormFactor when there is no filter name, when the form factor property is
        /// missing, or when any read fails.
        /// </summary>
        private EAudioDeviceType getAudioType()
        {
            if (FilterName == null)
            {
                return EAudioDeviceType.UnknownFormFactor;
            }

            try
            {
                // A filter name that contains "_outfront_wave" is treated as Headphones whatever
                // the endpoint property says.
                if (FilterName.Contains("_outfront_wave"))
                {
                    return EAudioDeviceType.Headphones;
                }

                NAudio.CoreAudioApi.PropertyStoreProperty formFactorPropertyValue = _mmDevice.Properties[NAudio.CoreAudioApi.PropertyKeys.PKEY_AudioEndpoint_FormFactor];

                if (formFactorPropertyValue != null)
                {
                    // The stored form factor number is cast straight to EAudioDeviceType, so the
                    // numeric values of the two must match.
                    return (EAudioDeviceType)(UInt32)formFactorPropertyValue.Value;
                }
                else
                {
                    return EAudioDeviceType.UnknownFormFactor;
                }
            }
            catch
            {
                return EAudioDeviceType.UnknownFormFactor;
            }
        }

        /// <summary>
        /// Reads the endpoint's format blob from its property store on every call and decodes it
        /// into a WAVEFORMATEXTENSIBLE.
        /// </summary>
        public WAVEFORMATEXTENSIBLE MixerFormat
        {
            get
            {
                NAudio.CoreAudioApi.PropertyStoreProperty wfx_prop = null;
                WAVEFORMATEXTENSIBLE wfx = new WAVEFORMATEXTENSIBLE();

                byte[] propBuf = null;
                try
                {
                    wfx_prop = _mmDevice.Properties[NAudio.CoreAudioApi.PropertyKeys.PKEY_DeviceFormatForUI];
                    propBuf = (byte[])wfx_prop.Value;
                }
                catch (Exception)
                { 
                    // Fallback taken only when the first property read or cast throws; an
                    // exception here is not caught and reaches the caller.
                    wfx_prop = _mmDevice.Properties[NAudio.CoreAudioApi.PropertyKeys.PKEY_AudioEngine_DeviceFormat];
                    propBuf = (byte[])wfx_prop.Value;
                }
                // A property value of null also ends up here as null, which selects the default
                // format below.
                if (propBuf != null)
                {
                    // The buffer is pinned so the garbage collector cannot move it while
                    // PtrToStructure copies from its address; the handle is freed right after the
                    // copy.
                    GCHandle pinnedArray = GCHandle.Alloc(propBuf, GCHandleType.Pinned);
                    wfx = (WAVEFORMATEXTENSIBLE)Marshal.PtrToStructure(pinnedArray.AddrOfPinnedObject(), typeof(WAVEFORMATEXTENSIBLE));
                    pinnedArray.Free();

                    return wfx;
                }

                // Default used when no blob is available: 2 channels, 16 bits, 48000 Hz, with
                // every other field left at zero.
                wfx.nChannels = 2;
                wfx.wBitsPerSample = 16;
                wfx.nSamplesPerSec = 48000;

                return wfx;
            }
        }

        public AudioDevice(MMDevice mmDevice)
        {
            Init(mmDevice);
        }

        /// <summary>
        /// Resolves the ID through a new enumerator; if GetDevice throws, construction fails.
        /// </summary>
        public AudioDevice(String mmDeviceId)
        {
            MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
            MMDevice device = enumerator.GetDevice(mmDeviceId);

            Init(device);
        }

        /// <summary>
        /// Order matters here: ID, state and filter name must be set before getAudioType and
        /// IsImpedanceSupported run, because those read ID, State, FilterName and Type. Every read
        /// has its own fallback, so one failed property does not stop the others.
        /// </summary>
        void Init(MMDevice mmDevice)
        {
            _mmDevice = mmDevice;

            // Have we the default audio output device ?
            _isDefault = false;
            _selectableFormFactor = false;

            try
            {
                MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
                // Compares this device against the default endpoint for its own data flow in the
                // Multimedia role; any failure leaves _isDefault false.
                MMDevice defaultDevice = enumerator.GetDefaultAudioEndpoint(_mmDevice.DataFlow, Role.Multimedia);

                if (defaultDevice != null && _mmDevice !=null)
                {
                    try
                    {
                        _isDefault = _mmDevice.ID == defaultDevice.ID;
                    }
                    catch
                    {
                        _isDefault = false;
                    }
                }

            }
            catch
            {
                _isDefault = false;
            }

            // Get device id
            try {
                _id = _mmDevice.ID;
            }
            catch
            {
                _id = null;
            }


            // Get device name
            try
            {
                _name = _mmDevice.FriendlyName;
            }
            catch
            {
                _name = "unknown";
            }

            // Get device state
            try {
                _state = _mmDevice.State;
            }
            catch
            {
                _state = NAudio.CoreAudioApi.DeviceState.NotPresent;
            }

            // Get data flow
            try
            {
                _dataFlow = _mmDevice.DataFlow;
            }
            catch
            {
                _dataFlow = NAudio.CoreAudioApi.DataFlow.All;
            }

            // Get filter name
            try
            {
                // The filter name is cut to start at the first \\?\ prefix. If the prefix is
                // absent, IndexOf returns -1, Substring throws, and _filterName becomes null.
                NAudio.CoreAudioApi.PropertyStoreProperty filterNamePropertyValue = _mmDevice.Properties[CustomPropertyKeys.PKEY_AudioEngine_FilterName];

                if (filterNamePropertyValue != null)
                {
                    _filterName = (string)(filterNamePropertyValue.Value);

                    if (_filterName != null)
                    {
                        _filterName = _filterName.Substring(_filterName.IndexOf("\\\\?\\"));
                    }
                }

            }
            catch
            {
                _filterName = null;
            }


            // Must run after _filterName is set, since a filter name check can decide the type
            // before the property store is read.
            _type = getAudioType();

            // just in case whereas the device state is awful
            {
                // Low impedance is the default whenever impedance is not supported or the driver
                // query fails.
                _impedance = EImpedanceValues.eLowImpedance;
            }

            // Impedance
            if (IsImpedanceSupported)
            {

                try
                {
                    int db;
                    ICMediaDriverAPICOM driver = new CMediaDriverAPICOMClass();
                    // Same globaltopo path derivation as in the Impedance setter.
                    string path = FilterName.Substring(0, FilterName.LastIndexOf("\\") + 1) + "globaltopo";
                    driver.GetHardwareGainDB(path, out db);

                    // Maps the gain in dB to a level: -12 and below is low, above -12 up to -6 is
                    // medium, and above -6 is high. For example, -9 gives medium and 0 gives high.
                    if (db <= -12)
                    {
                        _impedance = EImpedanceValues.eLowImpedance;
                    }
                    else if (db <= -6)
                    {
                        _impedance = EImpedanceValues.eMediumImpedance;
                    }
                    else
                    {
                        _impedance = EImpedanceValues.eHighImpedance;
                    }
                }
                catch {
                    _impedance = EImpedanceValues.eLowImpedance;
                }
            }

            // supported audio format
            InitSupportedFormat();

            // Subscribed last, so the direct field writes above raise no events; from here on,
            // each NahimicType notification also raises IsImpedanceSupported.
            PropertyChanged += new PropertyChangedEventHandler(AudioDevice_PropertyChanged);
        }

        /// <summary>
        /// Probes every KNOWN_AUDIO_FORMAT entry against the mixer by device ID. A failing entry is
        /// skipped, and a failure outside the loop leaves whatever was collected up to that point.
        /// </summary>
        private void InitSupportedFormat()
        {
            // Created outside the try, so a failure to create this COM object reaches the
            // constructor.
            AudioDeviceManagerCOM audioDeviceManager = new AudioDeviceManagerCOMClass();
            try
            {
                _supportedAudioFormat = new List<WaveFormatExtensible>();

                AudioClient audioClient = _mmDevice.AudioClient;

                bool supported = false;
                foreach (WaveFormatExtensible wfx in KNOWN_AUDIO_FORMAT)
                {
                    // Each managed format is marshalled to native memory and copied into the
                    // native struct the manager expects; the native block is freed immediately
                    // after the copy.
                    IntPtr formatPtr = WaveFormatExtensible.MarshalToPtr(wfx);
                    WAVEFORMATEXTENSIBLE nativeStruct = (WAVEFORMATEXTENSIBLE)Marshal.PtrToStructure(formatPtr, typeof(WAVEFORMATEXTENSIBLE));
                    Marshal.FreeHGlobal(formatPtr);

                    supported = false;

                    try
                    {
                        audioDeviceManager.IsMixerAudioFormatSupported(_id, ref nativeStruct, out supported);
                        if (supported)
                        {
                            // The instance from the static table is stored, and IsFormatSupported
                            // later compares callers' formats against these entries.
                            _supportedAudioFormat.Add(wfx);
                        }
                    }
                    catch
                    {

                    }

                }
            }
            catch
            {

            }
        }

        public bool IsFormatSupported(WaveFormatExtensible wfx)
        {
            // Guards against use before InitSupportedFormat has created the list.
            if (_supportedAudioFormat == null)
            {
                return false;
            }

            // Relies on WaveFormatExtensible's Equals, and returns false for any format outside
            // KNOWN_AUDIO_FORMAT.
            return _supportedAudioFormat.Contains(wfx);
        }

        void AudioDevice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards NahimicType changes because IsImpedanceSupported is computed from
            // NahimicType.
            if (e.PropertyName == "NahimicType")
            {
                NotifyPropertyChanged("IsImpedanceSupported");
            }
        }

        /// <summary>
        /// Returns the current Name, so the text changes after a NahimicType update refreshes the
        /// name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            // Requires the exact runtime type AudioDevice, so an instance of a derived class never
            // compares equal.
            if (obj == null || !(obj.GetType() == typeof(AudioDevice)))
            {
                return false;
            }

            try {
                AudioDevice device = (AudioDevice)obj;

                // Identity is the endpoint ID only, so two wrappers around the same endpoint are
                // equal; two devices whose IDs are both null also compare equal.
                return ID == device.ID;
            }
            catch
            {
            }

            return false;
        }

        public override int GetHashCode()
        {
            try
            {
                // Consistent with Equals because both use the ID; a null _id throws here and falls
                // through to the fixed value below.
                return _id.GetHashCode();
            }
            catch {
            }
            
            // Every device with a null ID hashes to -1, which matches the way Equals treats two
            // null IDs as equal.
            return -1;
        }
    }
}
