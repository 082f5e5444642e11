namespace IXVEVO.ActiveSupportLibrary
{
    // CRC-32			
    public class CRC32Util
    {
        protected uint[] tableCRC32_;

        /// <summary>
        /// Builds the reflected CRC-32 table for polynomial 0xEDB88320. Entry 0 is 0 and entry 1 is
        /// 0x77073096.
        /// </summary>
        public CRC32Util()
        {
            //-- Prepare the crc32 lookup table
            tableCRC32_ = new uint[256];

            uint value;
            uint poly = 0xEDB88320;
            for (int iter = 0; iter < 256; iter++)
            {
                value = (uint)iter;
                for (int inner = 8; inner > 0; inner--)
                    if ((value & 0x1) == 1)
                        value = (value >> 1) ^ poly;
                    else
                        value = value >> 1;

                tableCRC32_[iter] = value;
            }
        }


		public long getCRC32( System.IO.BufferedStream _obj_buff_stream )
		{
			
            int buffer = 0;
			uint result = uint.MaxValue;
            // Reads from the current position to the end; the stream is neither rewound nor
            // closed.
            while ((buffer = _obj_buff_stream.ReadByte()) != -1)
            {
                this.CalcCrc32((byte)buffer, ref result);
            }
			// The register starts at all ones and is complemented at the end. "123456789" yields
			// 0xCBF43926, returned as the non-negative long 3421780262.
			result = ~result;
			return result;
		}

        public long getCRC32(string _str_buff )
		{
            uint result = uint.MaxValue;
            for (int index = 0; index < _str_buff.Length; ++index)
            {
                // Each char is cast to its low byte, so only text up to U+00FF hashes like its
                // byte encoding.
                this.CalcCrc32((byte)_str_buff[index], ref result);
            }
			result = ~result;
			return result;
		}
        public long getCRC32(byte[] _buffer)
        {
            uint result = uint.MaxValue;
            for (int index = 0; index < _buffer.Length; ++index)
            {
                this.CalcCrc32(_buffer[index], ref result);
            }
            result = ~result;
            return result;
        }

		#region Private Member functions
		private void CalcCrc32( byte _byte_buff, ref uint _crc32_value )
		{
			_crc32_value = ((_crc32_value >> 8) ^ 
				tableCRC32_[ _byte_buff ^ ( _crc32_value & 0xFF ) ]);
		}

		#endregion Private Member functions

	}
}
