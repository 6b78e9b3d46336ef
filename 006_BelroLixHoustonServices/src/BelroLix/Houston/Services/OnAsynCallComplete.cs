namespace BelroLix.Houston.Services
{
	/// <summary>
	/// Called when an online call has ended.
	/// </summary>
	public delegate void OnAsynCallCompleteDel();

	/// <summary>
	/// Called with how an online call ended.
	/// </summary>
	public delegate void OnAsynCallCompleteStatusDel(AsynCallStatus status);

	/// <summary>
	/// Called with how an online call ended and what it brought back.
	/// </summary>
	public delegate void OnAsynCallCompleteResultDel<T>(AsynCallStatus status, T result);
}
