using UnityEngine;
using BelroLix.Domain;

namespace UI.Models
{
	/// <summary>
	/// Stores whether a callback arrived and its message. Init overwrites both.
	/// </summary>
	public class NotificationModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UI.Models.NotificationModel"/> class.
		/// </summary>
		public NotificationModel()
		{

		}

		/// <summary>
		/// Inits the notification in
		/// </summary>
		/// <param name="callback">If set to <c>true</c> callback.</param>
		/// <param name="message">Message.</param>
		public void Init(bool callback, string message)
		{
			callbackDetected = callback;
			callbackMessage = message;
		}

		/// <summary>
		/// Was callback detected
		/// </summary>
		private	bool 	wasCallbackDetected = false; 
		public	bool	callbackDetected
		{ 
			get
			{ 
				return wasCallbackDetected; 
			} 

			set
			{ 
				wasCallbackDetected = value; 
			} 
		}

		/// <summary>
		/// The stored callback message
		/// </summary>
		private	string callbackString = string.Empty;
		public	string callbackMessage
		{ 
			get
			{ 
				return callbackString; 
			} 

			set
			{ 
				callbackString = value; 
			} 
		}
	}
}
