/*
 * Defines single-byte command codes, each held in its own static readonly array, with the decimal
 * value noted beside it.
 */
namespace Core.BLE
{
    public static class GTDeviceCommands // komendy!!!
    {
        /// <summary>
        /// 0xD0 through 0xE0 form one unbroken run of seventeen codes, StartLogging to
        /// ReadErrorStatus.
        /// </summary>
        public static readonly byte[] StartLogging = { 0xD0 }; //208

        /// <summary>
        /// Callers must not write into these arrays: readonly fixes only the reference, and a
        /// changed byte would alter the command for every later user.
        /// </summary>
        public static readonly byte[] StopLogging = { 0xD1 }; //209

        public static readonly byte[] SetTime = { 0xD2 }; //210

        public static readonly byte[] Measure = { 0xD3 }; //211

        public static readonly byte[] Uart1Send = { 0xD4 }; //212

        public static readonly byte[] Uart1Receive = { 0xD5 }; //213

        public static readonly byte[] Suicide = { 0xD6 }; //214

        public static readonly byte[] ReadLog = { 0xD7 }; //215

        public static readonly byte[] ChangeCh = { 0xD8 }; //216

        public static readonly byte[] ResetSt = { 0xD9 };  //217

        public static readonly byte[] ShutDown = { 0xDA };  //218

        public static readonly byte[] SetInterval = { 0xDB }; //219

        public static readonly byte[] TimerTick = { 0xDC }; //220

        public static readonly byte[] UnlockV40 = { 0xDD }; //221

        public static readonly byte[] EraseFlash = { 0xDE }; //222

        public static readonly byte[] ReadInterval = { 0xDF }; //223

        public static readonly byte[] ReadErrorStatus = { 0xE0 }; //224

        /// <summary>
        /// The booster-related codes lie between 0xC9 and 0xCF, with 0xCC unused here; OneMPhy's
        /// 0x01 falls outside both ranges.
        /// </summary>
        public static readonly byte[] SetBoosterPhy = { 0xCB }; //203

        public static readonly byte[] OneMPhy = { 0x01 }; //1

        public static readonly byte[] StartSensorScanningFromBooster = { 0xCA }; //202

        public static readonly byte[] StopSensorScanningFromBooster = { 0xC9 };  //201
        
        public static readonly byte[] ConnectBoosterWithSensor = { 0xCF }; //207

        public static readonly byte[] DisconnectConnectSensorFromBooster = { 0xCE }; //206

        public static readonly byte[] ReadSensorCharacteristicFromBooster = { 0xCD }; //205
    }
}
