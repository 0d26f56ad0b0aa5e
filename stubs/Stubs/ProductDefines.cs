// Stand-in for the product's shared definitions (BriveriaUIProductInfos,
// NhBriveriaU5CommonsDefines, nhBriveriaU5Utils), with only the members the program names.
using NAudio.CoreAudioApi;
using System;

namespace BriveriaUIProductInfos
{
    /// <summary>
    /// Each value is the hardware gain in dB that the driver is set to.
    /// </summary>
    public enum EImpedanceValues
    {
        eLowImpedance = -12,
        eMediumImpedance = -6,
        eHighImpedance = 0
    }
}

namespace NhBriveriaU5CommonsDefines
{
    /// <summary>
    /// The Windows endpoint form-factor numbers.
    /// </summary>
    public enum EAudioDeviceType
    {
        Speakers = 1,
        LineLevel = 2,
        Headphones = 3,
        Microphone = 4,
        Headset = 5,
        UnknownFormFactor = 10
    }
}

namespace nhBriveriaU5Utils
{
    public static class CustomPropertyKeys
    {
        public static readonly PropertyKey PKEY_ProductDevice = new PropertyKey(new Guid("5f1a0002-0000-4000-8000-000000000000"), 1);
        public static readonly PropertyKey PKEY_AudioEngine_FilterName = new PropertyKey(new Guid("5f1a0002-0000-4000-8000-000000000000"), 2);
    }
}
