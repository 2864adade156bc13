using System;
using System.Text;
using System.IO;
using Zentevik.EvvaVex.Private.Interfaces.CRC;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.CRC
{
	/// <summary>
	/// Calculates CRC values for bytes, text, files and streams.
	/// </summary>

	public class CRCCalculate : ICRCCalculate
	{
		#region Member Variables
		/// <summary>
		/// 524288 bytes (512 KiB) is the largest chunk read per call, and also the exact buffer
		/// size taken from the cache.
		/// </summary>
		private const int maxBufferSize = 524288;
		private int bitOrder = 32;
		private ulong maskCRCWith;
		private ulong crcHighBit;

		private ulong crcPolynomial = 0x04C11DB7;
		private ulong crcInitialValue = 0xFFFFFFFF;
		private ulong crcXORFinalValueWith = 0xFFFFFFFF;
		private int reflectDataByte = 1;
		private int reflectOutGoingCRC = 1;
		/// <summary>
		/// There is one entry per byte value, built from the current width, polynomial and reflect
		/// flag, so it must be rebuilt whenever those change.
		/// </summary>
		private ulong[] crcTable = new ulong[256];
		private ulong crcCalculated = 0;
		#endregion

		#region Constructor

		/// <summary>
		/// Constructor which sets the default CRC algorithm to CRC32
		/// </summary>
		public CRCCalculate()
		{
			Init(CRCAlgorithmTypes.CRC32);
		}

		/// <summary>
		/// Constructor which sets the CRC algorithm respective to the one sent in.
		/// </summary>
		public CRCCalculate(CRCAlgorithmTypes theCRCAlgorithmType)
		{
			Init(theCRCAlgorithmType);
		}
		#endregion

		#region ICRCCalculate Methods
		/// <summary>
		/// This methods calculates the CRC for the Input Byte Array Type.
		/// </summary>
		/// <param name="theInputData">Byte Array</param>
		/// <returns>UInt64 which represents the CRC for the input data sent in.</returns>
		public virtual ulong CalculateCRCForBytes(byte[] theInputData)
		{
			// crcCalculated holds the initial value, so every call starts a fresh calculation. A
			// null array maps to length 0, but the overload rejects null before it checks the
			// length.
			return CalculateCRCForBytes(crcCalculated, theInputData, ((theInputData != null) ? theInputData.Length : 0));
		}

		/// <summary>
		/// This methods calculates the CRC for input text.
		/// It internally converts the data to Bytes Array and calls the respective methods.
		/// </summary>
		/// <param name="theInputText">string</param>
		/// <returns>UInt64 which represents the CRC for the text sent in.</returns>
		public virtual ulong CalculateCRCForText(string theInputText)
		{
			if (theInputText == null)
			{
				throw new ArgumentNullException("The sent in Input text Cannot be null.");
			}

			if (theInputText.Length == 0)
			{
				throw new ArgumentException("The sent in Input Text string Cannot be empty.");
			}

			// Encoding.Default depends on the platform, so CRCs of the same text match only when
			// the same encoding applies.
			return CalculateCRCForBytes(System.Text.Encoding.Default.GetBytes(theInputText));
		}

		/// <summary>
		/// This methods calculates the CRC for the Input file.
		/// It internally converts the data to Bytes Array and calls the respective methods.
		/// </summary>
		/// <param name="theInputFilePath">File as a string</param>
		/// <returns>UInt64 which represents the CRC for the file sent in.</returns>
		public virtual ulong CalculateCRCForFile(string theInputFilePath)
		{
			if (string.IsNullOrEmpty(theInputFilePath))
			{
				throw new ArgumentException("The input file path cannot be null or empty.");

			}
			if (!File.Exists(theInputFilePath))
			{
				throw new FileNotFoundException("The input file does not exist.");

			}
			ulong calculatedCRC = 0;
			using (FileStream fileStr = new FileStream(theInputFilePath, FileMode.Open, FileAccess.Read))
			{
				calculatedCRC = CalculateCRCForStream(fileStr);
			}

			return calculatedCRC;
		}
			/// <summary>
		/// This methods calculates the CRC for the Input stream.
		/// The stream is read in chunks of at most maxBufferSize bytes.
		/// </summary>
		/// <param name="stream">Input stream</param>
		/// <returns>UInt64 which represents the CRC for the stream sent in.</returns>
		public virtual ulong CalculateCRCForStream(System.IO.Stream stream)
		{
            if (stream == null)
            {
                throw new ArgumentNullException("The sent in Input stream Cannot be null.");
            }

			// Length requires a seekable stream. An empty stream throws instead of returning the
			// initial value.
			long streamLength = stream.Length;
			if (streamLength == 0)
			{
				throw new ArgumentException("The sent in Input stream Cannot be empty.");
			}

            byte[] buffer = ByteArrayCacheExactSize.Cache.Alloc(maxBufferSize);
            ulong calculatedCRC = crcCalculated;
            long totalRead = 0;
            int readChunk = 0;

            // The loop is bounded by the length measured up front. A Read returning 0 ends it
            // early with the CRC of the bytes read so far.
            while (totalRead < streamLength)
            {
                long remaining = streamLength - totalRead;
                readChunk = (remaining > maxBufferSize) ? maxBufferSize : (int)remaining;
                readChunk = stream.Read(buffer, 0, readChunk);
                if (readChunk <= 0)
                {
                    break;
                }
                calculatedCRC = CalculateCRCForBytes(calculatedCRC, buffer, readChunk);
                totalRead += readChunk;
            }
            ByteArrayCacheExactSize.Cache.Free(ref buffer);
			return calculatedCRC;
		}
		#endregion

		#region Methods to calculate the CRC
		/// <summary>
		/// This method initializes all the data used by the algorithms respective to the sent in algorithm
		/// </summary>
		/// <param name="theCRCAlgorithmType"></param>
		private void Init(CRCAlgorithmTypes theCRCAlgorithmType)
		{
			switch (theCRCAlgorithmType)
			{
				case CRCAlgorithmTypes.CRC32:
					bitOrder = 32;
					crcPolynomial = 0x04C11DB7;
					crcInitialValue = 0xFFFFFFFF;
					crcXORFinalValueWith = 0xFFFFFFFF;
					reflectDataByte = 1;
					reflectOutGoingCRC = 1;
					break;

				case CRCAlgorithmTypes.CRC16:
					bitOrder = 16;
					crcPolynomial = 0x8005;
					crcInitialValue = 0;
					crcXORFinalValueWith = 0;
					reflectDataByte = 1;
					reflectOutGoingCRC = 1;
					break;

				case CRCAlgorithmTypes.CRC_CCITT:
					bitOrder = 16;
					crcPolynomial = 0x1021;
					crcInitialValue = 0xFFFF;
					crcXORFinalValueWith = 0;
					reflectDataByte = 0;
					reflectOutGoingCRC = 0;
					break;

				default:
					throw new NotSupportedException("Only one of the values defined in the ENUM CRCAlgorithmTypes is allowed");
			}

			// This builds a mask of bitOrder low bits without shifting by the full width. For 32
			// it gives 0xFFFFFFFF and for 16 it gives 0xFFFF, and it still works for 64, where 1UL
			// << 64 would shift by 0.
			maskCRCWith = (((1UL << (bitOrder - 1)) - 1) << 1) | 1;
			crcHighBit = 1UL << (bitOrder - 1);
			// The table reads bitOrder, the polynomial, the reflect flag and the masks, so it must
			// be built after they are set.
			InitCRCTable();

			crcCalculated = crcInitialValue;
			ulong tmp = crcInitialValue;

			for (int i = 0; i < bitOrder; i++)
			{
				ulong crchigh = (tmp & 1);
				if (crchigh != 0)
				{
					tmp ^= crcPolynomial;
				}
				tmp >>= 1;
				if (crchigh != 0)
				{
					tmp |=	crcHighBit;
				}
			}
		}

		/// <summary>
		/// This method calculates the CRC for data sent in as a byte array along with the partial crc calculated so far and the length of the data used.
		/// </summary>
		/// <param name="partialCrc">Partial CRC as of the point the method is called.</param>
		/// <param name="theInputData">Input Data as Byte Array</param>
		/// <param name="length">Length of the byte array to be used.</param>
		/// <returns></returns>
		private ulong CalculateCRCForBytes(ulong partialCrc, byte[] theInputData, int length)
		{
			if (theInputData == null)
			{
				throw new ArgumentNullException("The sent in Input Byte Array Cannot be null.");
			}

			if (length == 0)
			{
				throw new ArgumentException("The sent in Input Byte Array does not contain any data");
			}
			ulong CRCValue = partialCrc;
			if (reflectDataByte != 0)
			{
				// In the reflected form the register is kept bit-reversed, so the start value is
				// converted to that form too. 0xFFFFFFFF is unchanged by this.
				CRCValue = Reflect(CRCValue, bitOrder);
			}

			if (reflectDataByte == 0)
			{
				for (int counter = 0; counter < length; counter++)	// Perform the algorithm on each character in the string, using the lookup table values.
				{
					// MSB-first: the top byte of the register, taken from bit bitOrder-8 up, is
					// combined with the data byte. Bits pushed above bitOrder by << 8 never reach
					// the index because of the & 0xff, and they are cleared by the final mask.
					CRCValue = (CRCValue << 8) ^ crcTable[((CRCValue >> (bitOrder - 8)) & 0xff) ^ theInputData[counter]];
				}
			}
			else
			{
				for (int counter = 0; counter < length; counter++)	// Perform the algorithm on each character in the string, using the lookup table values.
				{
					// LSB-first: the low byte picks the table entry and the register shifts right.
					CRCValue = (CRCValue >> 8) ^ crcTable[(CRCValue & 0xff) ^ theInputData[counter]];
				}
			}

			// The register is already reflected when the input is reflected, so output reflection
			// is needed only when the two flags differ.
			if ((reflectOutGoingCRC ^ reflectDataByte) != 0)
			{
				CRCValue = Reflect(CRCValue, bitOrder);
			}

			CRCValue = CRCValue ^crcXORFinalValueWith;	// The final XOR value
			// This clears bits left above bitOrder by the left shifts and by the final XOR.
			CRCValue &= maskCRCWith;						// mask off bits higher than we want.

			return CRCValue;
		}

		/// <summary>
		///  This function reflects the bits of the data sent in.
		/// </summary>
		/// <param name="theNumberToReflect"></param>
		/// <param name="theSize">bits to be reflected</param>
		/// <returns></returns>
		private static ulong Reflect(ulong theNumberToReflect, int theSize)
		{
			ulong i = 1;
			ulong j;
			ulong returnVal = 0;
			// Swap bit 0 for bit 7, bit 1 For bit 6, etc....

			for (j = 1UL << (theSize - 1); j != 0; j >>= 1)
			{
				if ((theNumberToReflect & j) != 0)
				{
					returnVal |= i;
				}
				i <<= 1;
			}

			return returnVal;
		}

		/// <summary>
		/// This method just propagates the CRC Table in memory.
		/// </summary>
		private void InitCRCTable()
		{

			for (int cnt = 0; cnt < 256; cnt++)
			{
				ulong crcValue = (ulong)cnt;
				if (reflectDataByte != 0)
				{
					// For reflected algorithms a normal MSB-first entry is built from the reversed
					// byte and then reversed back, so it suits the right-shifting loop.
					crcValue = Reflect(crcValue, 8);
				}
				crcValue <<= bitOrder - 8;
				for (int bitCalcCnt = 0; bitCalcCnt < 8; bitCalcCnt++)
				{
					// The high bit is tested before the shift, so it is not lost even when
					// bitOrder is 64.
					ulong crchigh = crcValue & crcHighBit;
					crcValue <<= 1;
					if (crchigh != 0)
					{
						crcValue = crcValue ^ crcPolynomial;
					}
				}
				if (reflectDataByte != 0)
				{
					crcValue = Reflect(crcValue, bitOrder);
				}
				crcValue &= maskCRCWith;
				crcTable[cnt] = crcValue;
			}
		}
		#endregion


		/// <summary>
		/// Enum of the different types of CRC Algorithms we can use. Currently we can use CRC32, CRC16 and CRC_CCITT
		/// </summary>
		public enum CRCAlgorithmTypes
		{
			///<summary>
			///CRC 32 Algorithm
			///</summary>
			CRC32,
			///<summary>
			///CRC 16 Algorithm
			///</summary>
			CRC16,
            ///<summary>
            ///CRC_CCITT Algorithm
            ///</summary>
			CRC_CCITT,
		}

	}
}
