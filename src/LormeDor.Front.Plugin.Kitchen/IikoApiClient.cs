/*
 * Talks to the REST API of the server configured in IikoAddresServer through one shared
 * HttpClient. Each public call first opens a session with Authorize, which stores the returned key
 * and also sets it as a cookie. It then issues its request and calls Logout, so calls block and
 * each one costs an extra login and logout round trip. JSON list endpoints are read with Json.NET,
 * while production documents and store reports travel as XML through XmlSerializer. The list
 * methods report failures as IikoApiClientException; ProductionDocument and GetStoreReport log
 * them and return null instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Xml.Serialization;
using LormeDor.Front.Plugin.Kitchen.Models;
using Newtonsoft.Json;
using System.IO;
using Resto.Front.Api;
using LormeDor.Front.Plugin.Kitchen.Properties;

namespace LormeDor.Front.Plugin.Kitchen
{
    public class IikoApiClient
    {
        /// <summary>
        /// Holds the session key returned by the auth endpoint. Each Authorize overwrites it, and
        /// Logout and the key query parameters use it.
        /// </summary>
        private string _authorizationKey;
        private static IikoApiClient _instance;

        private readonly HttpClient _client;
        /// <summary>
        /// Kept so SetCookie can reach its CookieContainer, which the HttpClient built on this
        /// handler sends with later requests.
        /// </summary>
        private readonly HttpClientHandler _clientHandler;

        private IikoApiClient()
        {
            _clientHandler = new HttpClientHandler();
            _client = new HttpClient(_clientHandler) { BaseAddress = new Uri(Configuration.Default.IikoAddresServer) };
        }

        public static IikoApiClient Instance
        {
            // Created on first access; the setter lets another instance replace it.
            get { return _instance ?? (_instance = new IikoApiClient()); }
            set { _instance = value; }
        }

        private void Authorize()
        {
            try
            {
                var response = _client.GetAsync($"resto/api/auth?login={Configuration.Default.IikoLogin}&pass={Configuration.Default.IikoPassword}").Result;
                PluginContext.Log.Info($"Authorize {_client.BaseAddress}resto/api/auth?login={Configuration.Default.IikoLogin}&pass=***");

                var content = response.Content.ReadAsStringAsync().Result;
                // The body is read before the status check so the server's error text can be shown
                // through AddErrorMessage and placed into the exception.
                if (!response.IsSuccessStatusCode)
                {
                    PluginContext.Operations.AddErrorMessage(content ?? "", "Kitchen");
                    throw new IikoApiClientException(string.Format("Unable to authorize\nResposeCode: '{0}'; Reason: {1}; Content: {2}.", response.StatusCode, response.ReasonPhrase, content));
                }

                // The whole response body is taken as the key.
                _authorizationKey = content;

                PluginContext.Log.Info("Authorize token ***");
                SetCookie();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
                // Rethrows after logging, so a failed login aborts the calling method before its
                // own request is made.
                throw;
            }
        }

        private void Logout()
        {
            // Errors here, including a non-success status, are only logged, so a failed logout
            // never replaces the calling method's result or exception.
            try
            {
                var response = _client.GetAsync($"resto/api/logout?key={_authorizationKey}").Result;
                PluginContext.Log.Info($"Logout {_client.BaseAddress}resto/api/logout?key=***");
                PluginContext.Log.Info("Logout with token ***");
                if (!response.IsSuccessStatusCode)
                {
                    throw new IikoApiClientException(string.Format("Unable to logout\nResposeCode: '{0}'; Reason: {1}.", response.StatusCode, response.ReasonPhrase));
                }
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }

        public List<AccountEntity> GetAccountEntities()
        {
            PluginContext.Log.Info("Getting account entities");

            Authorize();

            var response = _client.GetAsync("resto/api/v2/entities/list?rootType=Account").Result;
            var content = response.Content.ReadAsStringAsync().Result;
            PluginContext.Log.Info(content ?? "");

            // Logout runs before the status check, so the session is closed even when the server
            // answered with an error status.
            Logout();

            if (!response.IsSuccessStatusCode)
            {
                throw new IikoApiClientException(string.Format("Unable to get account entities\nResposeCode: '{0}'; Reason: {1}; Content: {2}.", response.StatusCode, response.ReasonPhrase, content));
            }

            var result = JsonConvert.DeserializeObject<List<AccountEntity>>((string)content);

            return result;
        }

        public List<ConceptionModel> GetConceptions()
        {
            PluginContext.Log.Info("Getting account entities");

            Authorize();

            var response = _client.GetAsync("resto/api/v2/entities/list?rootType=Conception").Result;
            var content = response.Content.ReadAsStringAsync().Result;
            PluginContext.Log.Info(content ?? "");
            Logout();

            if (!response.IsSuccessStatusCode)
            {
                throw new IikoApiClientException(string.Format("Unable to GetConceptions\nResposeCode: '{0}'; Reason: {1}; Content: {2}.", response.StatusCode, response.ReasonPhrase, content));
            }

            var result = JsonConvert.DeserializeObject<List<ConceptionModel>>((string)content);

            return result;
        }

        public List<ProductByDepartment> GetProducts()
        {
            PluginContext.Log.Info("Getting product entities");

            Authorize();
            var hostRestaurant = PluginContext.Operations.GetHostRestaurant();
            var departmentId = hostRestaurant.DepartmentId;
            // Prices are requested starting from today's date, in yyyy-MM-dd form, for the host
            // restaurant's department. The key is sent in the query as well as in the cookie.
            var response = _client.GetAsync($"resto/api/v2/price?dateFrom={DateTime.Now:yyyy-MM-dd}&departmentId={departmentId}&key={_authorizationKey}").Result;
            var content = response.Content.ReadAsStringAsync().Result;
            Logout();

            if (!response.IsSuccessStatusCode)
            {
                throw new IikoApiClientException(string.Format("Unable to GetProducts\nResponseCode: '{0}'; Reason: {1}; Content: {2}.", response.StatusCode, response.ReasonPhrase,
                    content));
            }

            var result = JsonConvert.DeserializeObject<ProductsResponse>((string)content);

            // The body is an envelope whose Result must equal SUCCESS, ignoring case. Any other
            // value yields an empty list rather than an exception.
            if (string.Equals(result.Result, "SUCCESS", StringComparison.OrdinalIgnoreCase))
            {
                return result.Response;
            }

            PluginContext.Log.Error("Can't get products, result is " + result.Result);
            return Enumerable.Empty<ProductByDepartment>().ToList();
        }

        public DocumentValidationResult ProductionDocument(ProductionDocumentModel document)
        {
            PluginContext.Log.Info("Sending ProductionDocument");

            // Serialization happens before Authorize, so a document that cannot be serialized
            // fails without opening a session.
            var serializer = new XmlSerializer(typeof(ProductionDocumentModel));
            string serializedData;
            using (var sw = new Utf8StringWriter())
            {
                serializer.Serialize(sw, document);
                serializedData = sw.ToString();
            }
            var inputContent = new StringContent(serializedData, Encoding.UTF8, "application/xml");

            // Authorize is outside the try, so an authorization failure propagates to the caller
            // instead of returning null.
            Authorize();

            try
            {
                var response = _client.PostAsync("resto/api/documents/import/productionDocument", inputContent).Result;
                PluginContext.Log.Info($"Logout {_client.BaseAddress}resto/api/documents/import/productionDocument");
                PluginContext.Log.Info("ProductionDocument requestBody " + serializedData);

                if (!response.IsSuccessStatusCode)
                {
                    throw new IikoApiClientException(string.Format("Unable ProductionDocument: '{0}'; Reason: {1}.", response.StatusCode, response.ReasonPhrase));
                }

                var result = response.Content.ReadAsStreamAsync().Result;
                var resultSerializer = new XmlSerializer(typeof(DocumentValidationResult));
                // The server's validation answer is read as XML straight from the response stream.
                var resultOne = (DocumentValidationResult)resultSerializer.Deserialize(result);
                Logout();

                return resultOne;
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
                Logout();
                // Null means the import failed or its answer could not be read; the details are
                // only in the log.
                return null;
            }
        }

        public StoreReportItemDtoes GetStoreReport()
        {
            try
            {
                PluginContext.Log.Info("Getting account entities");
                var serializer = new XmlSerializer(typeof(StoreReportItemDtoes));
                Authorize();
                // Covers production documents from yesterday through today, with both dates in
                // dd.MM.yyyy form.
                var response = _client.GetAsync($"resto/api/reports/storeOperations?key={_authorizationKey}&dateFrom={DateTime.Now.AddDays(-1).ToString("dd.MM.yyyy")}&dateTo={DateTime.Now.ToString("dd.MM.yyyy")}&documentType=PRODUCTION_DOCUMENT").Result;
                if (!response.IsSuccessStatusCode)
                {
                    throw new IikoApiClientException(string.Format("Unable GetStoreReport: '{0}'; Reason: {1};", response.StatusCode, response.ReasonPhrase));
                }
                var content = response.Content.ReadAsStringAsync().Result;
                PluginContext.Log.Info(content ?? "");
                Logout();

                // GetAsync buffers the whole body, so this stream yields the same bytes that were
                // logged above.
                var stream = response.Content.ReadAsStreamAsync().Result;
                var result = (StoreReportItemDtoes)serializer.Deserialize(stream);

                return result;
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
                Logout();
                // Any failure, including one in Authorize, is logged and ends with a Logout
                // attempt and a null result.
                return null;
            }
        }

        private void SetCookie()
        {
            // The cookie is named key, scoped to the server host and marked Secure, so it is only
            // sent over HTTPS.
            Cookie authorizationCookie = new Cookie("key", _authorizationKey)
            {
                Domain = _client.BaseAddress.Host,
                Secure = true,
            };
            _clientHandler.CookieContainer.Add(authorizationCookie);
        }

        /// <summary>
        /// StringWriter reports UTF-16 by default, and XmlSerializer writes that into the XML
        /// declaration. Reporting UTF-8 makes the declaration match the UTF-8 StringContent the
        /// document is sent in.
        /// </summary>
        private sealed class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding => Encoding.UTF8;
        }
    }
}
