/*
 * Wraps the MSDK store: initialisation, listing store items, buying primary and secondary items,
 * crediting and consuming owned items, and restoring purchases. Asynchronous operations run as
 * coroutines on the injected ICoroutineStarter. Each one follows the same pattern: a Call function
 * starts the operation, its Status function is polled once per resumption while it reports
 * INVALID, then the Result is read and the operation is released. Two flags record whether init
 * has finished and whether in-app purchasing is usable; the init coroutine sets both, and the
 * refresh callback later updates availability.
 */
namespace BelroLix.Houston.Services
{
	using Core;
	using static MSDK;
	using Services.Helpers;
	using System.Collections;

	public class MSDKStoreService
	{
		public delegate void CreditItemDelegate( uint itemId, bool success );

		private ICoroutineStarter m_CoroutineStarter;

		private bool m_IsInitialized;
		private bool m_IsIAPAvailable;

		public MSDKStoreService( ICoroutineStarter coroutineStarter )
		{
			m_CoroutineStarter = coroutineStarter;
			m_IsIAPAvailable = m_IsInitialized = false;
		}

		public void Init( OnAsynCallCompleteDel callback )
		{
			// Both flags are cleared first, so IsInitialized and IsIAPAvailable report false until
			// the init coroutine finishes, also on a repeated Init.
			m_IsInitialized = false;
			m_IsIAPAvailable = false;
			m_CoroutineStarter.ExecuteCoroutine( InitializeDynamicStore( callback ) );
		}

		public void Deinit()
		{
			// Store_Release is called only once init has completed; a Deinit before then leaves
			// the flags as they are.
			if( m_IsInitialized )
			{
				MSDK.Store_Release();
				m_IsInitialized = m_IsIAPAvailable = false;
			}
		}

		public bool IsInitialized()
		{
			return m_IsInitialized;
		}

		public msdk_PrimaryStoreItem[] GetPrimaryStoreItems()
		{
			return MSDK.Store_PrimaryStore();
		}

		public msdk_SecondaryStoreItem[] GetSecondaryStoreItems()
		{
			return MSDK.Store_SecondaryStore();
		}

		public void BuyPrimaryItem( uint primaryStoreItemId, CreditItemDelegate creditItemDelegate, UI.Models.TelemetryModel telemetryModel )
		{
			m_CoroutineStarter.ExecuteCoroutine( BuyPrimaryItemAsync( primaryStoreItemId, creditItemDelegate, telemetryModel ) );
		}

		public void RestorePrimaryItemPurchases()
		{
			m_CoroutineStarter.ExecuteCoroutine( RestoreItemsAsync() );
		}

		#region Init more private stuff

		private IEnumerator InitializeDynamicStore( OnAsynCallCompleteDel callback )
		{
			MSDK.Store_RegisterRefreshCallback( new Store_RefreshCallback( OnStoreRefreshed ) );
			MSDK.Store_CallInit();
			msdk_Status status;
			// INVALID means the init is still pending; any other status ends the wait.
			while( ( status = MSDK.Store_StatusInit() ) == msdk_Status.INVALID )
			{
				yield return null;
			}

			m_IsInitialized = true;
			// Purchasing counts as available only when the status is OK and the init result is
			// SUCCESS; any other outcome still marks the service initialised.
			m_IsIAPAvailable = status == msdk_Status.OK;
			if( m_IsIAPAvailable )
			{
				msdk_Result result = MSDK.Store_ResultInit();
				m_IsIAPAvailable &= ( result == msdk_Result.SUCCESS );
			}

			if( callback != null ) { callback(); }
		}

		private void OnStoreRefreshed( char isIAPAvailable )
		{
			// MSDK reports availability as a char; any non-zero value means purchasing is
			// available.
			m_IsIAPAvailable = isIAPAvailable != '\0';
		}

		#endregion // Init more private stuff

		public bool IsIAPAvailable()
		{
			return m_IsIAPAvailable;
		}

		#region PrimaryStoreItem Buying Methods

		private IEnumerator BuyPrimaryItemAsync( uint primaryStoreItemId, CreditItemDelegate creditItemDelegate, UI.Models.TelemetryModel telemetryModel )
		{
			bool shouldCredit = false;

			msdk_PrimaryStoreItem[] primaryStoreItems = GetPrimaryStoreItems();
			// A null store list or an unknown id gives index -1, which skips the purchase and
			// reports false to the delegate.
			int index = ( primaryStoreItems == null ? -1 : System.Array.FindIndex( primaryStoreItems, ( psi ) => { return psi.itemId == primaryStoreItemId; } ) );
			if( index >= 0 )
			{
				msdk_PrimaryStoreItem psi = primaryStoreItems[ index ];
				MSDK.Store_CallBuyPrimaryItem( psi );
				msdk_Status status;
				while( ( status = MSDK.Store_StatusBuyPrimaryItem( psi ) ) == msdk_Status.INVALID )
				{
					yield return null;
				}

				if( status == msdk_Status.OK )
				{
					msdk_PrimaryPurchaseResult result = MSDK.Store_ResultBuyPrimaryItem( psi );
					// Repeat consumable purchases are credited too, but the telemetry below is
					// recorded only for a plain SUCCESS_PURCHASED.
					shouldCredit = (result.transactionStatus == msdk_TransactionStatus.SUCCESS_PURCHASED || result.transactionStatus == msdk_TransactionStatus.SUCCESS_PURCHASED_REPEAT_CONSUMABLE);
					if( shouldCredit && result.transactionStatus == msdk_TransactionStatus.SUCCESS_PURCHASED )
					{
						//record telemetry for the IAP purchasing events that credit an item to the player.
						telemetryModel.PurchasePrimary( psi.storePack.m_price, psi.storePack.m_localCurrency, psi.storePack.m_productIdentifier, psi.storePack.m_ubiTransactionId, psi.storePack.m_localizedTitle );
					}
				}

				// Released once the status has settled, whatever it was, before the delegate is
				// called.
				MSDK.Store_ReleaseBuyPrimaryItem( psi );
			}

			// This yield puts the delegate call on a later resumption than the release.
			yield return null;

			creditItemDelegate( primaryStoreItemId, shouldCredit );
		}

		#endregion // PrimaryStoreItem Buying Methods

		#region SecondaryStoreItem Buying Methods

		public bool BuySecondaryStoreItem( uint secondaryStoreItemId )
		{
			msdk_SecondaryStoreItem[] secondaryStoreItems = GetSecondaryStoreItems();
			int index = ( secondaryStoreItems == null ? -1 : System.Array.FindIndex( secondaryStoreItems, ( psi ) => { return psi.itemId == secondaryStoreItemId; } ) );

			bool success = false;

			if( index >= 0 )
			{
				msdk_SecondaryStoreItem ssi = secondaryStoreItems[ index ];
				// Runs synchronously: the purchase counts as successful when MSDK returns a
				// non-null result.
				if( MSDK.Store_BuySecondaryItem( ssi ) != null )
				{
					success = true;
				}
			}

			return success;
		}

		#endregion // SecondaryStoreItem Buying Methods

		#region CreditStoreItem Base Method

		public bool CreditStoreItem( uint itemId, uint amount, bool cappedItem, uint capAmount )
		{
			bool proceed = false;

			if( cappedItem )
			{
				// Only do this if the resulting amount is capAmount (not exceed it)
				msdk_StoreItem[] userItems = MSDK.Store_UserItems();
				// An item the user does not hold at all is credited with the full requested
				// amount.
				int index = ( userItems == null ? -1 : System.Array.FindIndex( userItems, ( psi ) => { return psi.itemId == itemId; } ) );

				if( index >= 0 )
				{
					// A held entry whose amount is zero is raised straight to capAmount, whatever
					// amount was requested.
					if( userItems[ index ].amount == 0 )
					{
						amount = capAmount;
						proceed = true;
					}
					else
					{
						uint temp = userItems[ index ].amount + amount;
						// Example: with capAmount 5, the user holding 3 and amount 4, temp is 7,
						// so amount becomes 5 - 3 = 2; if the user already holds 5 or more,
						// nothing is credited.
						if( temp > capAmount )
						{
							if( userItems[ index ].amount >= capAmount )
							{
								proceed = false;
							}
							else
							{
								amount = capAmount - userItems[ index ].amount;
								proceed = true;
							}
						}
					}
				}
				else
				{
					proceed = true;
				}
			}
			else
			{
				proceed = true;
			}

			if( proceed )
			{
				// The credit is sent using the game's catalogue entry for the item with its amount
				// replaced; false is returned only when this entry cannot be found.
				msdk_StoreItem[] gameItems = MSDK.Store_GameItems();
				int index = ( gameItems == null ? -1 : System.Array.FindIndex( gameItems, ( psi ) => { return psi.itemId == itemId; } ) );
				if( index < 0 )
				{
					return false;
				}

				msdk_StoreItem si = gameItems[ index ];
				si.amount = amount;
				MSDK.Store_CreditItem( si );
			}

			return true;
		}

		public uint StoreItemIdForItemTag( string itemTag )
		{
			// Returns the id of the first game item whose args contain itemTag as a value, or 0
			// when none does.
			uint itemId = 0;

			msdk_StoreItem[] items = MSDK.Store_GameItems();
			foreach( msdk_StoreItem msi in items )
			{
				if( msi.args.ContainsValue( itemTag ) )
				{
					itemId = msi.itemId;
					break;
				}
			}

			return itemId;
		}

		#endregion // CreditStoreItem Base Method

		#region ConsumeStoreItem Base Method

		public bool ConsumeStoreItem( uint itemId, uint amount )
		{
			msdk_StoreItem[] userItems = MSDK.Store_UserItems();
			int index = ( userItems == null ? -1 : System.Array.FindIndex( userItems, ( psi ) => { return psi.itemId == itemId; } ) );

			if( index >= 0 )
			{
				// The owned entry is sent with its amount replaced by the amount to consume; an
				// item the user does not hold is not consumed.
				msdk_StoreItem msi = userItems[ index ];
				msi.amount = amount;
				MSDK.Store_ConsumeItem( msi );
			}

			return false;
		}

		#endregion // ConsumeStoreItem Base Method

		#region RestoreItems Methods

		private IEnumerator RestoreItemsAsync()
		{
			MSDK.Store_CallRestoreItems();
			// The restored secondary list is read and released before the restore status is
			// polled.
			int[] items = MSDK.Store_RestoreSecondaryStore();
			foreach( int secondaryItemId in items )
			{
			}

			MSDK.Store_ReleaseRestoreSecondaryStore();

			msdk_Status status;
			while( ( status = MSDK.Store_StatusRestoreItems() ) == msdk_Status.INVALID )
			{
				yield return null;
			}

			if( status == msdk_Status.OK )
			{
				msdk_Result result = MSDK.Store_ResultRestoreItems();
				if( result == msdk_Result.SUCCESS )
				{
					msdk_StoreItem[] storeUserItems = MSDK.Store_UserItems();
					foreach( msdk_StoreItem sui in storeUserItems )
					{
					}
				}
			}

			MSDK.Store_ReleaseRestoreItems();
		}

		#endregion // RestoreItems Methods
	}
}
