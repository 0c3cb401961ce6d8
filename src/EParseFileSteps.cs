/// <summary>
/// Two parse phases, reading an identifier and then its value, fixed at 0 and 1.
/// </summary>
internal enum EParseFileSteps
{
	ReadID = 0,
	ReadValue = 1
}
