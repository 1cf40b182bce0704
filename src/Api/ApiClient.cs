/*
 * Wraps the server's REST API for the plugin behind one shared HttpClient. Each public call runs
 * Authorize to get a session key, sends its own request, runs Logout, and then parses the JSON or
 * XML reply into model types. The key is kept in _authorizationKey and is also added to the
 * handler's cookie container. Authorize and Logout set the shared Stickers4KitchenPlugin offline
 * flags on network failure, and they clear the offline flag as soon as any response arrives. Every
 * request blocks on .Result, so calls run synchronously on the caller's thread.
 */
using LormeDor.Plugins.Stickers4Kitchen.Extensions;
using LormeDor.Plugins.Stickers4Kitchen.Models;
using Newtonsoft.Json;
using Resto.Front.Api;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Serialization;
using LormeDor.Plugins.Stickers4Kitchen.Exceptions;

namespace LormeDor.Plugins.Stickers4Kitchen.Api
{
    public class ApiClient
    {
        /// <summary>
        /// Lazily created singleton; the public setter lets another instance replace it.
        /// </summary>
        private static ApiClient _instance;

        private readonly HttpClient _client;
        /// <summary>
        /// Kept as a field so SetCookie can reach its CookieContainer after the client is built.
        /// </summary>
        private readonly HttpClientHandler _clientHandler;
        /// <summary>
        /// Session key from the last successful Authorize; some requests send it as a query
        /// parameter, and SetCookie also stores it as a cookie.
        /// </summary>
        private string _authorizationKey;
        
        /// <summary>
        /// The base address is read from settings only here, so a changed server address takes
        /// effect only with a new instance.
        /// </summary>
        private ApiClient()
        {
            _clientHandler = new HttpClientHandler();
            _client = new HttpClient(_clientHandler)
            {
                BaseAddress = new Uri(Properties.Settings.Default.IikoAddresServer)
            };
        }

        public static ApiClient Instance
        {
            get => _instance ?? (_instance = new ApiClient());
            set => _instance = value;
        }
        
        private void Authorize()
        {
            try
            {
                // When the network fails, .Result throws an AggregateException, which the first
                // catch below handles.
                var response = _client
                    .GetAsync($"resto/api/auth?login={Properties.Settings.Default.IikoLogin}" +
                              $"&pass={Properties.Settings.Default.IikoPassword}").Result;

                PluginContext.Log.Info($"Authorize {_client.BaseAddress}resto/api/auth?" +
                                       $"login={Properties.Settings.Default.IikoLogin}" +
                                       $"&pass=***");

                var authorizationKey = response.Content.ReadAsStringAsync().Result;

                // Any response, even one with an error status, shows the server is reachable, so
                // offline mode ends here before the status is checked.
                if (Stickers4KitchenPlugin.IsOfflineMode)
                    Stickers4KitchenPlugin.IsOfflineMode = false;

                if (response.IsSuccessStatusCode == false)
                {
                    // The raw response body becomes the error text shown to the user.
                    PluginContext.Operations.AddErrorMessage(authorizationKey ?? "", "Kitchen");
                    // This is not an AggregateException, so the general catch below logs it and
                    // rethrows it to the caller.
                    throw new IikoApiClientException(
                        $"Unable to authorize\n" +
                        $"ResposeCode: '{response.StatusCode}'; Reason: {response.ReasonPhrase}; Content: {authorizationKey}.");
                }

                _authorizationKey = authorizationKey;
                PluginContext.Log.Info($"Authorize token {_authorizationKey}");

                SetCookie();
            }
            catch (AggregateException e)
            {
                // Non-network failures propagate. A network failure is turned into offline mode
                // and swallowed, so the caller goes on to send its own request.
                if (e.IsNetworkError() == false)
                    throw;
                // The message is shown only on the switch into offline mode, not on every failed
                // call made while already offline.
                if (Stickers4KitchenPlugin.IsOfflineMode)
                    return;

                Stickers4KitchenPlugin.IsOfflineMode = true;
                Stickers4KitchenPlugin.ConnectFailed = true;

                PluginContext.Operations.AddErrorMessage(
                    "Нет связи с сервером. Проверьте подключение к интернету. Плагин работает в оффлайн режиме.",
                    "Kitchen");
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
                throw;
            }
        }

        /// <summary>
        /// Unlike Authorize, this method never lets an exception escape: network errors switch to
        /// offline mode as above, and other errors, including the failed-status exception, are only
        /// logged.
        /// </summary>
        private void Logout()
        {
            try
            {
                var response = _client.GetAsync($"resto/api/logout?key={_authorizationKey}").Result;

                PluginContext.Log.Info($"Logout {_client.BaseAddress}resto/api/logout?key={_authorizationKey}");
                PluginContext.Log.Info($"Logout with token {_authorizationKey}");

                if (Stickers4KitchenPlugin.IsOfflineMode)
                    Stickers4KitchenPlugin.IsOfflineMode = false;

                if (response.IsSuccessStatusCode == false)
                {
                    throw new IikoApiClientException(
                        $"Unable to logout\n" +
                        $"ResposeCode: '{response.StatusCode}'; Reason: {response.ReasonPhrase}.");
                }
            }
            catch (AggregateException e)
            {
                // Aggregate failures that are not network errors are dropped here without being
                // logged.
                if (Stickers4KitchenPlugin.IsOfflineMode || e.IsNetworkError() == false)
                    return;

                Stickers4KitchenPlugin.IsOfflineMode = true;
                Stickers4KitchenPlugin.ConnectFailed = true;

                PluginContext.Operations.AddErrorMessage(
                    "Нет связи с сервером. Проверьте подключение к интернету. Плагин работает в оффлайн режиме.",
                    "Kitchen");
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

            var accountsResponse = _client.GetAsync("resto/api/v2/entities/list?rootType=Account").Result;

            var responseJson = accountsResponse.Content.ReadAsStringAsync().Result;
            
            if (Properties.Settings.Default.AdvancedLogging)
                PluginContext.Log.Info(responseJson ?? "");

            // Logout runs before the status check, so the session is closed even when the request
            // failed.
            Logout();

            if (accountsResponse.IsSuccessStatusCode == false)
            {
                throw new IikoApiClientException(
                    $"Unable to get account entities\n" +
                    $"ResposeCode: '{accountsResponse.StatusCode}'; Reason: {accountsResponse.ReasonPhrase}; Content: {responseJson}.");
            }

            var entity = JsonConvert.DeserializeObject<List<AccountEntity>>(responseJson);

            return entity;
        }

        public List<ConceptionModel> GetConceptions()
        {
            PluginContext.Log.Info("Getting account entities");
            Authorize();

            var conceptionsResponse = _client.GetAsync("resto/api/v2/entities/list?rootType=Conception").Result;

            var responseJson = conceptionsResponse.Content.ReadAsStringAsync().Result;
            
            PluginContext.Log.Info(responseJson ?? "");

            // Logout runs before the status check, so the session is closed even when the request
            // failed.
            Logout();

            if (conceptionsResponse.IsSuccessStatusCode == false)
            {
                throw new IikoApiClientException(
                    $"Unable to GetConceptions\n" +
                    $"ResposeCode: '{conceptionsResponse.StatusCode}'; Reason: {conceptionsResponse.ReasonPhrase}; Content: {responseJson}.");
            }

            var entity = JsonConvert.DeserializeObject<List<ConceptionModel>>(responseJson);

            return entity;
        }

        public List<ProductByDepartment> GetProducts()
        {
            PluginContext.Log.Info("Getting product entities");
            Authorize();

            // Prices are requested for the host restaurant's department, starting from today's
            // date in yyyy-MM-dd form.
            var departmentId = PluginContext.Operations.GetHostRestaurant().DepartmentId;
            var pricesResponse = _client.GetAsync($"resto/api/v2/price?dateFrom={DateTime.Now:yyyy-MM-dd}&departmentId={departmentId}&key={_authorizationKey}").Result;

            var responseJson = pricesResponse.Content.ReadAsStringAsync().Result;
            Logout();

            if (pricesResponse.IsSuccessStatusCode == false)
            {
                throw new IikoApiClientException(
                    $"Unable to GetProducts\n" +
                    $"ResponseCode: '{pricesResponse.StatusCode}'; Reason: {pricesResponse.ReasonPhrase}; Content: {responseJson}.");
            }

            var entity = JsonConvert.DeserializeObject<ProductsResponse>(responseJson);

            // The body carries its own Result field. Any value other than SUCCESS, in any letter
            // case, gives an empty list rather than an exception.
            if (string.Equals(entity.Result, "SUCCESS", StringComparison.OrdinalIgnoreCase))
            {
                return entity.Response;
            }

            PluginContext.Log.Error($"Can't get products, result is {entity.Result}");
            return Enumerable.Empty<ProductByDepartment>().ToList();
        }

        public DocumentValidationResult ProductionDocument(ProductionDocumentModel document)
        {
            PluginContext.Log.Info("Sending ProductionDocument");
            // The document is serialized before Authorize, so a serialization error reaches the
            // caller without a session being opened.
            var serializer = new XmlSerializer(typeof(ProductionDocumentModel));
            string requestBody;
            // Utf8StringWriter makes the XML declaration name utf-8, which matches the UTF-8
            // encoding of the StringContent below.
            using (var stringWriter = new Utf8StringWriter())
            {
                serializer.Serialize(stringWriter, document);
                requestBody = stringWriter.ToString();
            }

            var content = new StringContent(requestBody, Encoding.UTF8, "application/xml");

            // This call is outside the try, so an authorization failure propagates instead of
            // returning null.
            Authorize();
            try
            {
                var productionDocumentResponse =
                    _client.PostAsync($"resto/api/documents/import/productionDocument", content).Result;

                var responseJson =
                    productionDocumentResponse.Content.ReadAsStringAsync().Result;

                PluginContext.Log.Info($"Logout {_client.BaseAddress}resto/api/documents/import/productionDocument");
                PluginContext.Log.Info("ProductionDocument requestBody "+ requestBody);

                if (productionDocumentResponse.IsSuccessStatusCode == false)
                {
                    PluginContext.Operations.AddErrorMessage("Ошибка при формировании документа на сервере",
                        "Kitchen");

                    // The catch below handles this, so the caller receives null rather than the
                    // exception.
                    throw new IikoApiClientException(
                        $"Unable ProductionDocument: '{productionDocumentResponse.StatusCode}'; Reason: {productionDocumentResponse.ReasonPhrase}.");
                }

                var stream = productionDocumentResponse.Content.ReadAsStreamAsync().Result;

                var resultSerializer = new XmlSerializer(typeof(DocumentValidationResult));
                // The reply body is parsed as XML into the validation result the caller receives.
                var resp = (DocumentValidationResult)resultSerializer.Deserialize(stream);
                Logout();
                return resp;
            }
            catch (Exception e)
            {
                // Any failure, including a bad status or an unparsable reply, is logged, the
                // session is closed and null is returned, so callers must check for null.
                PluginContext.Log.Error($"{e}");
                Logout();
                return null;
            }
        }
        
        public StoreReportItemDtoes GetStoreReport()
        {
            try
            {
                PluginContext.Log.Info("Getting store report");
                var serializer = new XmlSerializer(typeof(StoreReportItemDtoes));
                // Authorize runs inside the try, so its exceptions also end in the null return
                // below.
                Authorize();
                // Asks for production-document operations from one day before now through now,
                // with both dates in dd.MM.yyyy form.
                var response =
                    _client.GetAsync(
                            $"resto/api/reports/storeOperations?key={_authorizationKey}&dateFrom={DateTime.Now.AddDays(-1):dd.MM.yyyy}&dateTo={DateTime.Now:dd.MM.yyyy}&documentTypes=PRODUCTION_DOCUMENT")
                        .Result;

                if (response.IsSuccessStatusCode == false)
                {
                    throw new IikoApiClientException(
                        $"Unable GetStoreReport: '{response.StatusCode}'; Reason: {response.ReasonPhrase};");
                }

                var responseJson =
                    response.Content.ReadAsStringAsync().Result;
                
                if (Properties.Settings.Default.AdvancedLogging)
                    PluginContext.Log.Info(responseJson ?? "");
                
                // The session is closed before parsing, so a parse failure calls Logout again from
                // the catch.
                Logout();

                // The XML is parsed from the content stream after its text was read for logging.
                var stream = response.Content.ReadAsStreamAsync().Result;

                var result = (StoreReportItemDtoes)serializer.Deserialize(stream);

                // A null result is replaced by an object with an empty item list, so callers can
                // iterate it.
                if (result == null)
                {
                    result = new StoreReportItemDtoes();
                    result.StoreReportItemDto = new List<StoreReportItemDto>();
                }
                
                return result;
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
                Logout();
                return null;
            }
        }

        public CorporateItemDtoes GetStores()
        {
            try
            {
                PluginContext.Log.Info("Getting stores");
                var serializer = new XmlSerializer(typeof(CorporateItemDtoes));
                Authorize();
                var response = _client.GetAsync($"resto/api/corporation/stores?key={_authorizationKey}").Result;

                if (response.IsSuccessStatusCode == false)
                {
                    throw new IikoApiClientException(
                        $"Unable GetStores: '{response.StatusCode}'; Reason: {response.ReasonPhrase};");
                }

                // Logout runs before the parse, so a parse error below leads to a second Logout in
                // the catch.
                var stream = response.Content.ReadAsStreamAsync().Result;
                Logout();

                return (CorporateItemDtoes)serializer.Deserialize(stream);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
                Logout();
                return null;
            }
        }

        /// <summary>
        /// Stores the session key as a cookie for the server's host. Because it is marked Secure,
        /// the handler sends it only over HTTPS.
        /// </summary>
        private void SetCookie()
        {
            var cookie = new Cookie("key", _authorizationKey)
            {
                Domain = _client.BaseAddress.Host,
                Secure = true
            };

            _clientHandler.CookieContainer.Add(cookie);
        }
        
        /// <summary>
        /// Returns false only when a network failure left the plugin offline. A login the server
        /// rejects still throws from Authorize.
        /// </summary>
        public bool Ping()
        {
            Authorize();
            Logout();
            return !Stickers4KitchenPlugin.IsOfflineMode;
        }

        
        
        // StringWriter с кодировкой UTF-8 для XmlSerializer
        private sealed class Utf8StringWriter : StringWriter
        {
            /// <summary>
            /// XmlSerializer reads this Encoding to write encoding="utf-8" in the declaration,
            /// instead of the utf-16 that a plain StringWriter reports.
            /// </summary>
            public override Encoding Encoding => Encoding.UTF8;
        }
    }
}
