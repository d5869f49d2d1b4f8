// Stand-in for ArabicSupport (namespace ArabicSupport): text shaping for Arabic script is a rendering concern, and
// nothing is rendered here, so Fix returns the text as given.
namespace ArabicSupport {
	public static class ArabicFixer {
		public static string Fix(string text, bool showTashkeel, bool useHinduNumbers) {
			return text;
		}
	}
}
