/*
 * Integer result codes where zero is success and negative values are failures.
 */
namespace OnlineLibs.AnubisLib
{
	public static class ErrorCodes
	{
		public const int OPERATION_SUCCESSFULL = 0;
		public const int FAILED_TO_INIT_SERVICE = -1;
		public const int ACCOUNT_DOES_NOT_EXIST = -2;
	}
}
