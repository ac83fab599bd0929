/*
 * Selects whether a compression stream decompresses or compresses data.
 */
namespace Unity.IO.Compression {
  public enum CompressionMode {
	  Decompress,
	  Compress
  }
}
