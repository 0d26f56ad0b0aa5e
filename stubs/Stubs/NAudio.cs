// Stand-in for NAudio's wave format and Windows audio endpoint classes (NAudio.Wave,
// NAudio.CoreAudioApi), with only the members the program calls. The endpoints are a
// process-wide list that starts with one stand-in sound card; Windows is not asked.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace NAudio.Wave
{
    /// <summary>
    /// Field for field the layout of Windows' WAVEFORMATEXTENSIBLE.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class WaveFormatExtensible
    {
        private static readonly Guid PcmSubFormat = new Guid("00000001-0000-0010-8000-00aa00389b71");

        private ushort _formatTag;
        private ushort _channels;
        private uint _sampleRate;
        private uint _averageBytesPerSecond;
        private ushort _blockAlign;
        private ushort _bitsPerSample;
        private ushort _extraSize;
        private ushort _validBitsPerSample;
        private uint _channelMask;
        private Guid _subFormat;

        public WaveFormatExtensible(int rate, int bits, int channels)
            : this(rate, bits, bits, channels, (int)((1L << channels) - 1))
        {
        }

        /// <summary>
        /// The sub-format is always PCM in this stub, also for 32 bits, where NAudio's
        /// three-argument constructor picks IEEE float.
        /// </summary>
        public WaveFormatExtensible(int rate, int bits, int validBits, int channels, int channelMask)
        {
            _formatTag = 0xFFFE;
            _channels = (ushort)channels;
            _sampleRate = (uint)rate;
            _blockAlign = (ushort)(channels * bits / 8);
            _averageBytesPerSecond = (uint)(rate * _blockAlign);
            _bitsPerSample = (ushort)bits;
            _extraSize = 22;
            _validBitsPerSample = (ushort)validBits;
            _channelMask = (uint)channelMask;
            _subFormat = PcmSubFormat;
        }

        public static IntPtr MarshalToPtr(WaveFormatExtensible format)
        {
            IntPtr pointer = Marshal.AllocHGlobal(Marshal.SizeOf(format));
            Marshal.StructureToPtr(format, pointer, false);
            return pointer;
        }

        /// <summary>
        /// The bytes of the format as an endpoint property holds them.
        /// </summary>
        public static byte[] MarshalToBytes(WaveFormatExtensible format)
        {
            byte[] bytes = new byte[Marshal.SizeOf(format)];
            IntPtr pointer = MarshalToPtr(format);
            Marshal.Copy(pointer, bytes, 0, bytes.Length);
            Marshal.FreeHGlobal(pointer);
            return bytes;
        }

        public override bool Equals(object obj)
        {
            WaveFormatExtensible other = obj as WaveFormatExtensible;
            return other != null
                && _formatTag == other._formatTag
                && _channels == other._channels
                && _sampleRate == other._sampleRate
                && _averageBytesPerSecond == other._averageBytesPerSecond
                && _blockAlign == other._blockAlign
                && _bitsPerSample == other._bitsPerSample
                && _extraSize == other._extraSize
                && _validBitsPerSample == other._validBitsPerSample
                && _channelMask == other._channelMask
                && _subFormat == other._subFormat;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(HashCode.Combine(_formatTag, _channels, _sampleRate, _averageBytesPerSecond, _blockAlign),
                HashCode.Combine(_bitsPerSample, _extraSize, _validBitsPerSample, _channelMask, _subFormat));
        }
    }
}

namespace NAudio.CoreAudioApi
{
    public enum DataFlow
    {
        Render,
        Capture,
        All
    }

    [Flags]
    public enum DeviceState
    {
        Active = 1,
        Disabled = 2,
        NotPresent = 4,
        Unplugged = 8,
        All = 15
    }

    public enum Role
    {
        Console,
        Multimedia,
        Communications
    }

    public struct PropertyKey
    {
        public Guid formatId;
        public int propertyId;

        public PropertyKey(Guid formatId, int propertyId)
        {
            this.formatId = formatId;
            this.propertyId = propertyId;
        }
    }

    public static class PropertyKeys
    {
        public static readonly PropertyKey PKEY_AudioEndpoint_FormFactor = new PropertyKey(new Guid("1da5d803-d492-4edd-8c23-e0c0ffee7f0e"), 0);
        public static readonly PropertyKey PKEY_AudioEngine_DeviceFormat = new PropertyKey(new Guid("f19f064d-082c-4e27-bc73-6882a1bb8e4c"), 0);
        public static readonly PropertyKey PKEY_DeviceFormatForUI = new PropertyKey(new Guid("f19f064d-082c-4e27-bc73-6882a1bb8e4c"), 1);
    }

    public class PropertyStoreProperty
    {
        private object _value;

        public PropertyStoreProperty(object value)
        {
            _value = value;
        }

        public object Value
        {
            get
            {
                return _value;
            }
        }
    }

    public class PropertyStore
    {
        private Dictionary<PropertyKey, object> _values = new Dictionary<PropertyKey, object>();

        /// <summary>
        /// Null where the endpoint has no such property.
        /// </summary>
        public PropertyStoreProperty this[PropertyKey key]
        {
            get
            {
                object value;
                return _values.TryGetValue(key, out value) ? new PropertyStoreProperty(value) : null;
            }
        }

        public void SetValue(PropertyKey key, object value)
        {
            _values[key] = value;
        }
    }

    public class AudioClient
    {
    }

    public class MMDevice
    {
        private string _id;
        private string _description;
        private string _interfaceName;
        private DataFlow _dataFlow;
        private DeviceState _state;
        private PropertyStore _properties = new PropertyStore();

        public MMDevice(string id, string description, string interfaceName, DataFlow dataFlow, DeviceState state)
        {
            _id = id;
            _description = description;
            _interfaceName = interfaceName;
            _dataFlow = dataFlow;
            _state = state;
        }

        public string ID
        {
            get
            {
                return _id;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        public string FriendlyName
        {
            get
            {
                // Built here from the description and interface name, whereas NAudio reads the
                // friendly name from the endpoint's property store.
                return _description + " (" + _interfaceName + ")";
            }
        }

        public DeviceState State
        {
            get
            {
                return _state;
            }
        }

        public DataFlow DataFlow
        {
            get
            {
                return _dataFlow;
            }
        }

        public PropertyStore Properties
        {
            get
            {
                return _properties;
            }
        }

        /// <summary>
        /// In this stub it only checks that the endpoint is active and returns an empty object,
        /// whereas NAudio activates a real audio client on the endpoint.
        /// </summary>
        public AudioClient AudioClient
        {
            get
            {
                if (_state != DeviceState.Active)
                {
                    throw new COMException("The endpoint is not active.", unchecked((int)0x88890004));
                }
                return new AudioClient();
            }
        }
    }

    public class MMDeviceEnumerator
    {
        /// <summary>
        /// The endpoints of the system, shared by every enumerator. It starts with the stand-in
        /// sound card.
        /// </summary>
        public static readonly List<MMDevice> Endpoints = new List<MMDevice>
        {
            StandInEndpoint("{0.0.0.00000000}.{5f1a0001-0000-4000-8000-000000000001}", "Speakers", DataFlow.Render, 1, @"\\?\standin#audio#0001\speaker_wave", new NAudio.Wave.WaveFormatExtensible(192000, 24, 8)),
            StandInEndpoint("{0.0.1.00000000}.{5f1a0001-0000-4000-8000-000000000002}", "Microphone", DataFlow.Capture, 4, @"\\?\standin#audio#0001\mic_wave", new NAudio.Wave.WaveFormatExtensible(48000, 16, 2))
        };

        private static MMDevice StandInEndpoint(string id, string description, DataFlow dataFlow, uint formFactor, string filterName, NAudio.Wave.WaveFormatExtensible format)
        {
            MMDevice device = new MMDevice(id, description, "Stand-in Audio", dataFlow, DeviceState.Active);
            device.Properties.SetValue(PropertyKeys.PKEY_AudioEndpoint_FormFactor, formFactor);
            device.Properties.SetValue(PropertyKeys.PKEY_AudioEngine_DeviceFormat, NAudio.Wave.WaveFormatExtensible.MarshalToBytes(format));
            device.Properties.SetValue(nhBriveriaU5Utils.CustomPropertyKeys.PKEY_ProductDevice, 1u);
            device.Properties.SetValue(nhBriveriaU5Utils.CustomPropertyKeys.PKEY_AudioEngine_FilterName, "{1}." + filterName);
            return device;
        }

        public MMDevice GetDevice(string id)
        {
            MMDevice device = Endpoints.FirstOrDefault(d => d.ID == id);
            if (device == null)
            {
                throw new COMException("Element not found.", unchecked((int)0x80070490));
            }
            return device;
        }

        /// <summary>
        /// The role is ignored in this stub and the first active endpoint of the flow is returned,
        /// whereas NAudio asks Windows for the default endpoint of that role.
        /// </summary>
        public MMDevice GetDefaultAudioEndpoint(DataFlow dataFlow, Role role)
        {
            MMDevice device = Endpoints.FirstOrDefault(d => d.DataFlow == dataFlow && d.State == DeviceState.Active);
            if (device == null)
            {
                throw new COMException("Element not found.", unchecked((int)0x80070490));
            }
            return device;
        }

        public IEnumerable<MMDevice> EnumerateAudioEndPoints(DataFlow dataFlow, DeviceState stateMask)
        {
            return Endpoints.Where(d => (dataFlow == DataFlow.All || d.DataFlow == dataFlow) && (d.State & stateMask) != 0).ToList();
        }
    }
}
