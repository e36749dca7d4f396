// Stand-in for the old PlayFab SDK's error answer: the error object, its codes (numbered as PlayFab's service
// numbers them) and the error callback that every client call takes.
namespace PlayFab
{
	public delegate void ErrorCallback(PlayFabError error);

	public class PlayFabError
	{
		public PlayFabErrorCode Error;
		public string ErrorMessage;
	}

	public enum PlayFabErrorCode
	{
		Unknown = 1,
		AccountNotFound = 1001,
		InvalidUsernameOrPassword = 1003,
		UsernameNotAvailable = 1009,
		AccountAlreadyLinked = 1011,
		LinkedAccountAlreadyClaimed = 1012,
		InvalidFacebookToken = 1013,
		InvalidReceipt = 1021,
		ReceiptAlreadyUsed = 1022,
		ItemNotFound = 1047,
		InvalidVirtualCurrency = 1051,
		WrongVirtualCurrency = 1052,
		WrongPrice = 1053,
		InsufficientFunds = 1059,
		NoRemainingUses = 1062,
		NotAuthenticated = 1074,
		ServiceUnavailable = 1123,
		ReceiptRejected = 1124
	}
}
