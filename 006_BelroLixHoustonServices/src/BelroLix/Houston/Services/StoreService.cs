using System;
using UnityEngine;
using JsonFx.Json;
using BelroLix.Core;
using BelroLix.Houston.DataModel;
using BelroLix.Houston.Db;
using System.Globalization;

namespace BelroLix.Houston.Services
{
    /// <summary>
    /// Offers Store service.
    /// </summary>
    public class StoreService
    {
        private RequestManager m_HttpRequester;
        private OnlineDataContainer m_Database;
        /// <summary>
        /// Replaced in the constructor by the full path under the response cache folder.
        /// </summary>
        private string m_CachedStoreFileName = "storeData.resp";

        /// <summary>
        /// Construct the specified service given the http request and the database.
        /// </summary>
        /// <param name="httpRequester">HTTP requester.</param>
        /// <param name="db">Db.</param>
        public StoreService(RequestManager httpRequester, String httpResponseCachePath, OnlineDataContainer db)
        {
            m_HttpRequester = httpRequester;
            m_Database = db;
            m_CachedStoreFileName = httpResponseCachePath+ "/"+ m_CachedStoreFileName;
        }

        /// <summary>
        /// Initializes the store service. It may refresh from cache and from online services.
        /// </summary>
        public void Init(OnAsynCallCompleteDel onInitComplete)
        {
            PopulateStoreDataFromCache();
            // The cloud request always runs; there is no online check here, unlike the save
            // service.
            GetStoreDataFromCloud(onInitComplete);
        }

        /// <summary>
        /// Gets the store data.
        /// </summary>
        /// <returns>The store data.</returns>
        public JsonStoreData GetStoreData()
        {
            return m_Database.storeData;
        }


        #region private functions

        /// <summary>
        /// Populates the store data from the cache.
        /// </summary>
        private void PopulateStoreDataFromCache()
        {
        }

        /// <summary>
        /// Gets store date from cloud.
        /// </summary>
        /// <param name="callback">Callback.</param>
        private void GetStoreDataFromCloud(OnAsynCallCompleteDel callback)
        {
            // The product id is formatted with the invariant culture so the query does not depend
            // on the device locale.
            String url = m_Database.gameEnvironment.dynamicStoreURL + 
                                        "?product=" + m_Database.productConfig.id.ToString(CultureInfo.InvariantCulture) +
                                        "&portal=" + m_Database.productConfig.portal +
                                        "&version=" + m_Database.productConfig.version;
            m_HttpRequester.MakeGetRequestAsync(url, (string response, RequestManager.EResponseStatus status) => { OnGetStoreComplete(response, status, callback); });
        }



        void OnGetStoreComplete(string response, RequestManager.EResponseStatus status, OnAsynCallCompleteDel callback)
        {
            if (status == RequestManager.EResponseStatus.SUCCESS)
            {
                try
                {
                    // A reply that fails to deserialize is logged and the previous store data is
                    // kept. The callback still runs.
                    m_Database.storeData = JsonReader.Deserialize<JsonStoreData>(response);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
          
            // The callback fires on success, on failure and on a parse error, so callers must
            // check GetStoreData for content.
            if (callback != null)
            {
                callback();
            }
        }

        #endregion
    }
}
