using System;

namespace Core.Utility.Extentions
{
    public static class NumberExtentions
    {
        /// <summary>
        /// The full 128-bit UUID of a 16-bit Bluetooth SIG number, on the base UUID
        /// 0000xxxx-0000-1000-8000-00805F9B34FB; e.g. 0x180A gives 0000180a-0000-1000-8000-00805f9b34fb.
        /// </summary>
        public static Guid UuidFromPartial(this int partial)
        {
            return new Guid(string.Format("0000{0:X4}-0000-1000-8000-00805F9B34FB", partial & 0xFFFF));
        }

        /// <summary>
        /// Two bytes, lowest first, e.g. 0x1234 gives { 0x34, 0x12 }.
        /// </summary>
        public static byte[] ToLittleEndianBytes(this ushort value)
        {
            return new[] { (byte)(value & 0xFF), (byte)(value >> 8) };
        }
    }
}
