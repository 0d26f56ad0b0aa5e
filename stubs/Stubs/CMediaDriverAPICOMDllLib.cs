// Stand-in for the sound-card driver's COM API (CMediaDriverAPICOMDllLib). The driver's state is
// kept process-wide, per topology path; no hardware is reached.
using System.Collections.Generic;

namespace CMediaDriverAPICOMDllLib
{
    /// <summary>
    /// The two inputs that the line/mic mux selects.
    /// </summary>
    public enum ECMediaAnalogDevices
    {
        eMicIn,
        eLineIn
    }

    public interface ICMediaDriverAPICOM
    {
        void SetHardwareGainDB(string path, int db);

        void GetHardwareGainDB(string path, out int db);

        void SetAnalogDevice(string path, ECMediaAnalogDevices device);
    }

    public class CMediaDriverAPICOMClass : ICMediaDriverAPICOM
    {
        private static Dictionary<string, int> _gains = new Dictionary<string, int>();
        private static Dictionary<string, ECMediaAnalogDevices> _analogDevices = new Dictionary<string, ECMediaAnalogDevices>();

        public void SetHardwareGainDB(string path, int db)
        {
            _gains[path] = db;
        }

        /// <summary>
        /// A path never set reads 0 dB.
        /// </summary>
        public void GetHardwareGainDB(string path, out int db)
        {
            _gains.TryGetValue(path, out db);
        }

        public void SetAnalogDevice(string path, ECMediaAnalogDevices device)
        {
            _analogDevices[path] = device;
        }
    }
}
