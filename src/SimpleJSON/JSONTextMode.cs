/*
 * Chooses between compact and indented output for SimpleJSON text.
 */
namespace SimpleJSON
{
	public enum JSONTextMode {
		Compact,
		Indent
	}
}
