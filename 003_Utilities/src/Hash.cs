namespace Utilities
{
    public static class Hash
    {
        /// <summary>
        /// CRC-8 of the sensor box lines: the Dallas/Maxim polynomial x^8+x^5+x^4+1, bits taken
        /// least significant first, starting from seed.
        /// </summary>
        public static byte SensorboxCRC8(byte[] data, byte seed)
        {
            byte crc = seed;
            foreach (byte b in data)
            {
                byte value = b;
                for (int i = 0; i < 8; i++)
                {
                    bool mix = ((crc ^ value) & 0x01) != 0;
                    crc >>= 1;
                    if (mix)
                        crc ^= 0x8C;
                    value >>= 1;
                }
            }
            return crc;
        }
    }
}
