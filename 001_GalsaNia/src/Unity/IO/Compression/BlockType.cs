/*
 * Deflate block types, numbered as the two-bit block header codes zero to two.
 */
namespace Unity.IO.Compression {
  internal enum BlockType
  {
    Uncompressed = 0,
    Static = 1,
    Dynamic = 2,
  }
}
