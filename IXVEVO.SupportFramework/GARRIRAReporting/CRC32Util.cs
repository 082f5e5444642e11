using System;
using System.IO;

namespace IXVEVO.SupportFramework.GARRIRAReporting{ 
  /// <summary>
  /// CRC-32 using the reflected polynomial 0xEDB88320 and a 256-entry lookup table. The check value
  /// for the ASCII text "123456789" is 0xCBF43926.
  /// </summary>
  class CRC32Util{
   
    protected uint[] tableCRC32_;
    public  CRC32Util(){
      tableCRC32_ = new uint[256];

	   uint crcValue;
	   uint crcTablePolynomial = 0xEDB88320;

	   // Each entry is its byte value after eight least-significant-first shift steps, so
	   // CalcCrc32 handles a whole byte with a single lookup.
	   for (int i=0; i < 256; i++) {
		   crcValue = (uint)i;

		   for (int j=8; j>0; j--) {
			   if ((crcValue&1) == 1){
			       crcValue = (crcValue >> 1)^crcTablePolynomial;}			   
			   else{
				   crcValue >>=1;}
		   }

		   tableCRC32_[i] = crcValue;
	   }

    }

    public long getCRC32(BufferedStream _obj_buff_stream){
      int  _int_value;
      // The value starts at all ones and is inverted on return, so empty input gives 0. The result
      // fits in long and is never negative.
      uint _crc32_value = 0xffffffff;
      
      // Reads from the stream's current position to its end and leaves it there.
      while( (_int_value = _obj_buff_stream.ReadByte()) != -1)
        CalcCrc32( (byte) _int_value, ref _crc32_value);
    
      return  _crc32_value = ~_crc32_value;
    }

   public long getCRC32(String _str_buff){
      uint _crc32_value = 0xffffffff;

      // Each char is cast to byte, so only its low eight bits count.
      for(int i=0; i < _str_buff.Length; i++)
        CalcCrc32((byte) _str_buff[i], ref _crc32_value);

      return _crc32_value = ~_crc32_value;
    }


    public long getCRC32(byte[] _buffer){
      uint _crc32_value = 0xffffffff;

      for(int i=0; i < _buffer.Length; i++)
        CalcCrc32(_buffer[i], ref _crc32_value);

      return _crc32_value = ~_crc32_value;
    }

    private void CalcCrc32( byte _byte_buff, ref uint _crc32_value ){
      // The running value's low byte, combined with the input byte, selects the table entry.
      _crc32_value = (_crc32_value >> 8) ^ tableCRC32_[( _byte_buff ^ _crc32_value ) & 0xff];
    }
  }
}
