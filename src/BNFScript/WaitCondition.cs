/*
 * Base for the conditions a wait command polls; Check returning true ends the wait.
 */
namespace BNFScript
{
	public abstract class WaitCondition : Token
	{
		public abstract bool Check (bool isFirstRun , float dt = 0);
	}
}
