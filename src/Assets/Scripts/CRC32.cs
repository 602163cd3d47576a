/// <summary>
/// Fills the 256-entry CRC-32 lookup table. Each entry is its byte index shifted right eight times,
/// with the constant XORed in whenever the bit shifted out is 1.
/// </summary>
public static class CRC32
{
    private static uint[] m_aTable = null;

    public static void Initialize()
    {
        m_aTable = new uint[256];

        for (uint i = 0; i < 256; ++i)
        {
            uint uCrc = i;
            for (int j = 0; j < 8; ++j)
                uCrc = (uCrc & 1) != 0 ? (uCrc >> 1) ^ 0xEDB88320 : uCrc >> 1;

            m_aTable[i] = uCrc;
        }
    }
}
