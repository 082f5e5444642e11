using System;
using System.IO;

namespace IXVEVO.ActiveSupportLibrary.Security
{
    /// <summary>
    /// Table-driven reflected CRC-32 with polynomial 0xEDB88320, starting at 0xFFFFFFFF and
    /// inverted at the end. The ASCII bytes of "123456789" give 0xCBF43926.
    /// </summary>
    class CheckSumUtil
    {
        protected uint[] tableCRC32_;

        public CheckSumUtil()
        {
            // Entry i holds the CRC of the single byte i after eight shift steps. For example,
            // entry 1 is 0x77073096.
            tableCRC32_ = new uint[256];
            uint _calc_crc32 = 0;
            const uint _e = 0xedb88320;

            for (int i = 0; i < 256; i++)
            {
                _calc_crc32 = (uint)i;

                for (int j = 8; j > 0; j--)
                {
                    //shift right & oper
                    if ((_calc_crc32 & 0x00000001) == 1)
                    {
                        _calc_crc32 = (_calc_crc32 >> 1) ^ _e;
                    }
                    else
                    {
                        _calc_crc32 >>= 1;
                    }
                }

                tableCRC32_[i] = _calc_crc32;
            }
        }

        public Int64 getCRC32(BufferedStream _obj_buff_stream)
        {
            int _byte_buff = 0;
            UInt32 _crc32_value = 0xffffffff;

            while ((_byte_buff = _obj_buff_stream.ReadByte()) != -1)
            {
                CalcCrc32((Byte)_byte_buff, ref _crc32_value);
            }

            // Returned as Int64, so the result always lies in 0..4294967295 and is never negative.
            return (_crc32_value = ~_crc32_value);
        }

        public Int64 getCRC32(String _str_buff)
        {
            UInt32 _crc32_value = 0xffffffff;

            for (int i = 0; i < _str_buff.Length; i++)
            {
                // The cast keeps only the low 8 bits of each char, so this matches the byte[]
                // overload only for characters below 256.
                CalcCrc32((Byte)_str_buff[i], ref _crc32_value);
            }

            return (_crc32_value = ~_crc32_value);
        }

        public Int64 getCRC32(Byte[] _buffer)
        {
            UInt32 _crc32_value = 0xffffffff;

            for (int i = 0; i < _buffer.Length; i++)
            {
                CalcCrc32(_buffer[i], ref _crc32_value);
            }

            return (_crc32_value = ~_crc32_value);
        }

        private void CalcCrc32(Byte _byte_buff, ref UInt32 _crc32_value)
        {
            // & binds tighter than ^, so the index is the byte XOR the low 8 bits of the CRC,
            // always 0..255.
            _crc32_value = (_crc32_value >> 8) ^ tableCRC32_[_byte_buff ^ _crc32_value & 0xff];
        }
    }
}
