// Stand-in for the LZMA SDK's SevenZip namespace: the coder property ids the game sets and the progress interface its
// coders take.
namespace SevenZip
{
	public enum CoderPropID
	{
		DictionarySize,
		PosStateBits,
		LitContextBits,
		LitPosBits,
		Algorithm,
		NumFastBytes,
		MatchFinder,
		EndMarker
	}

	// A coder's progress report; the coders here report none.
	public interface ICodeProgress
	{
	}
}
