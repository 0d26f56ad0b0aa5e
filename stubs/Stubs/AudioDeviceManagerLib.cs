// Stand-in for the COM server that manages the audio endpoints and the jack panel
// (AudioDeviceManagerLib). It works on the stand-in endpoint list of NAudio.CoreAudioApi and on a
// fixed panel of six jacks.
using NAudio.CoreAudioApi;
using NhBriveriaU5CommonsDefines;
using System;
using System.Runtime.InteropServices;

namespace AudioDeviceManagerLib
{
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct WAVEFORMATEXTENSIBLE
    {
        public ushort wFormatTag;
        public ushort nChannels;
        public uint nSamplesPerSec;
        public uint nAvgBytesPerSec;
        public ushort nBlockAlign;
        public ushort wBitsPerSample;
        public ushort cbSize;
        public ushort wValidBitsPerSample;
        public uint dwChannelMask;
        public Guid SubFormat;
    }

    public struct KSJACK_DESCRIPTION
    {
        public uint ChannelMapping;
        public uint Color;
    }

    [ComImport]
    [Guid("5f1a0003-0000-4000-8000-000000000000")]
    [CoClass(typeof(AudioDeviceManagerCOMClass))]
    public interface AudioDeviceManagerCOM
    {
        void SetDeviceDescription(string id, uint type);

        void IsMixerAudioFormatSupported(string id, ref WAVEFORMATEXTENSIBLE format, out bool supported);

        void UpdateWinJackInfo();

        void GetWinJackCount(out int count);

        void GetWinJackInfo(int jackId, out KSJACK_DESCRIPTION description);

        void UninitializeWinJackInfo();
    }

    public class AudioDeviceManagerCOMClass : AudioDeviceManagerCOM
    {
        /// <summary>
        /// The jack panel: front (green), rear (black), center/subwoofer (orange), side (grey),
        /// microphone (pink) and line in (blue), colours as 0x00RRGGBB.
        /// </summary>
        private static readonly KSJACK_DESCRIPTION[] JackPanel = new KSJACK_DESCRIPTION[]
        {
            new KSJACK_DESCRIPTION { ChannelMapping = 0x3, Color = 0x00008000 },
            new KSJACK_DESCRIPTION { ChannelMapping = 0x30, Color = 0x00000000 },
            new KSJACK_DESCRIPTION { ChannelMapping = 0xC, Color = 0x00FFA500 },
            new KSJACK_DESCRIPTION { ChannelMapping = 0x600, Color = 0x00808080 },
            new KSJACK_DESCRIPTION { ChannelMapping = 0x3, Color = 0x00FFC0CB },
            new KSJACK_DESCRIPTION { ChannelMapping = 0x3, Color = 0x000000FF }
        };

        private KSJACK_DESCRIPTION[] _jacks;

        /// <summary>
        /// The endpoint's description becomes the name of the type, as Windows shows it.
        /// </summary>
        public void SetDeviceDescription(string id, uint type)
        {
            new MMDeviceEnumerator().GetDevice(id).Description = ((EAudioDeviceType)type).ToString();
        }

        /// <summary>
        /// Supported when the engine format has at least the format's channels, sample rate and
        /// bits per sample.
        /// </summary>
        public void IsMixerAudioFormatSupported(string id, ref WAVEFORMATEXTENSIBLE format, out bool supported)
        {
            PropertyStoreProperty property = new MMDeviceEnumerator().GetDevice(id).Properties[PropertyKeys.PKEY_AudioEngine_DeviceFormat];
            supported = false;
            if (property != null)
            {
                WAVEFORMATEXTENSIBLE engine = MemoryMarshal.Read<WAVEFORMATEXTENSIBLE>((byte[])property.Value);
                supported = engine.nChannels >= format.nChannels
                    && engine.nSamplesPerSec >= format.nSamplesPerSec
                    && engine.wBitsPerSample >= format.wBitsPerSample;
            }
        }

        public void UpdateWinJackInfo()
        {
            _jacks = JackPanel;
        }

        public void GetWinJackCount(out int count)
        {
            count = _jacks.Length;
        }

        public void GetWinJackInfo(int jackId, out KSJACK_DESCRIPTION description)
        {
            description = _jacks[jackId];
        }

        public void UninitializeWinJackInfo()
        {
            _jacks = null;
        }
    }
}
