using System;
using System.Runtime.InteropServices;

/// <summary>
/// Calculates the CRC32 polynomial (IEEE 802.3)
/// for a stream of bytes.
/// </summary>
[ComVisible(false)]
public sealed class Crc32Calculator {
  /// <summary>
  /// Initializes a new instance of the <c>Crc32Calculator</c> class.
  /// </summary>
  public Crc32Calculator() {
    // FInitialized starts false on every instance, so each new instance builds its own table.
    if (!FInitialized)
      Initialize();
    }
  /// <summary>
  /// See constructor.
  /// </summary>
  private void Initialize() {
    uint C;
    int I;
    // Entry N is byte N after eight reflected shift steps; CrcTable[0] is 0 and CrcTable[128] is
    // 0xEDB88320.
    for (uint N = 0; N < ByteBound; N++) {
      C = N;
      for (I = ByteSize; I > 0; I--) {
        if ((C & Even) != 0)
          C = (C >> 1) ^ PolynomialReversed;
        else 
          C >>= 1;
        }
      CrcTable[N] = C;
      }
    FInitialized = true;
    }
  /// <summary>
  /// Calculates the CRC32 polynomial for a stream of bytes.
  /// </summary>
  public uint ComputeBytes(byte[] aBuffer) {
    // No final inversion is applied; an empty buffer returns 0xFFFFFFFF.
    uint Result = StartValue;
    for (int I = 0; I < aBuffer.Length; I++)
      Result = ((Result >> ByteSize) & AndBits) ^ CrcTable[(Result ^ aBuffer[I]) & ModuloBits];
    return Result;
    }
  /// <summary>
  /// Calculates the CRC32 polynomial for a string.
  /// </summary>
  public uint ComputeString(string aString) {
    uint Result = StartValue, C;
    byte A;
    for (int I = 0; I < aString.Length; I++) {
      C = (uint)Convert.ToUInt32(aString[I]);
      // Codes are reduced modulo 255: 256 gives 1, and 0 and 255 both give 0.
      A = (byte)(C % ModuloBits);
      Result = ((Result >> ByteSize) & AndBits) ^ CrcTable[(Result ^ A) & ModuloBits];
      }
    return Result;
    }
  private const int ByteBound = 256;
  private const int ByteSize = 8;
  private const uint Even = 1;
  private const uint PolynomialReversed = 0xEDB88320;
  private const uint StartValue = uint.MaxValue;
  private const uint AndBits = 0x00FFFFFF;
  private const uint ModuloBits = 255;
  private bool FInitialized = false;
  private uint[] CrcTable = new uint[ByteBound];
  }
