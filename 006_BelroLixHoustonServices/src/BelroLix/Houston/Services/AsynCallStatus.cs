namespace BelroLix.Houston.Services
{
	/// <summary>
	/// How an online call ended. The services' files name the same outcome differently, so each
	/// outcome has all of its names.
	/// </summary>
	public enum AsynCallStatus
	{
		SUCCESS = 0,
		ACS_SUCCESS = SUCCESS,
		eSuccess = SUCCESS,
		FAILURE = 1,
		FAILED = FAILURE,
		FAIL = FAILURE,
		ACS_FAILURE = FAILURE,
		/// <summary>
		/// The player cancelled (a social network login).
		/// </summary>
		ACS_NON_CRITICAL_FAIL = 2,
		eNetworkConnectionCanceled = ACS_NON_CRITICAL_FAIL,
		NOT_FOUND = 3,
		ERROR_SOCIAL_NW_AUTHENTICATION_FAILED_NETWORK = 4,
	}
}
