/*
 * Enums for the zlib code: direction, strategy, flush level, block progress, deflate speed tier
 * and stream framing.
 */
namespace Ionic.Zlib
{
	internal enum BlockState
	{
		NeedMore,
		BlockDone,
		FinishStarted,
		FinishDone
	}
	public enum CompressionMode
	{
		Compress,
		Decompress
	}
	public enum CompressionStrategy
	{
		Default,
		Filtered,
		HuffmanOnly
	}
	internal enum DeflateFlavor
	{
		Store,
		Fast,
		Slow
	}
	internal enum ZlibStreamFlavor
	{
		/// <summary>
		/// ZLIB is set to 1950, so DEFLATE and GZIP follow as 1951 and 1952.
		/// </summary>
		ZLIB = 1950,
		DEFLATE,
		GZIP
	}
	public enum FlushType
	{
		None,
		Partial,
		Sync,
		Full,
		Finish
	}
}
