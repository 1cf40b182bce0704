// Заглушка сервера iiko (REST API resto/api/): HTTP на адресе из настроек плагина (127.0.0.1). Проверяет логин и пароль,
// выдаёт ключи, отвечает сущностями, ценами, складами и отчётом по складу из своих данных (их задаёт тест),
// принимает акты приготовления и даёт каждому верному акту следующий номер.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace Stubs
{
    public class IikoServer : IDisposable
    {
        private readonly string _prefix;
        private readonly string _login;
        private readonly string _password;
        private readonly HashSet<string> _keys = new HashSet<string>();
        private readonly List<(string Number, DateTime Date, XElement Document)> _documents = new List<(string, DateTime, XElement)>();
        private HttpListener _listener;

        /// <summary>Сущности по rootType (Account, Conception).</summary>
        public Dictionary<string, List<object>> Entities { get; } = new Dictionary<string, List<object>>();
        /// <summary>Продукты с ценой по подразделениям: departmentId → productId.</summary>
        public Dictionary<string, List<string>> Prices { get; } = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        public List<string> Stores { get; } = new List<string>();

        public IikoServer(string prefix, string login, string password)
        {
            _prefix = prefix;
            _login = login;
            _password = password;
        }

        public void Start()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(_prefix);
            _listener.Start();
            var listener = _listener;
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    Reply(context);
                }
            });
        }

        public void Stop() => _listener?.Close();

        public void Dispose() => Stop();

        private void Reply(HttpListenerContext context)
        {
            int status;
            string body;
            try
            {
                string content;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    content = reader.ReadToEnd();
                lock (_keys)
                    (status, body) = Answer(context.Request.Url.AbsolutePath, context.Request.QueryString, content);
            }
            catch (Exception e)
            {
                (status, body) = (500, e.Message);
            }

            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = body.StartsWith("<") ? "application/xml" : "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private (int, string) Answer(string path, System.Collections.Specialized.NameValueCollection query, string content)
        {
            if (path == "/resto/api/auth")
            {
                if (query["login"] != _login || query["pass"] != _password)
                    return (401, "Неверный логин или пароль");
                var key = Guid.NewGuid().ToString();
                _keys.Add(key);
                return (200, key);
            }

            // Ключ из cookie с пометкой Secure по HTTP не приходит: запрос без ключа принимается, с чужим ключом - нет.
            if (query["key"] != null && !_keys.Contains(query["key"]))
                return (401, "Неверный ключ");

            switch (path)
            {
                case "/resto/api/logout":
                    _keys.Remove(query["key"]);
                    return (200, "");
                case "/resto/api/v2/entities/list":
                    return (200, JsonConvert.SerializeObject(Entities.TryGetValue(query["rootType"], out var entities) ? entities : new List<object>()));
                case "/resto/api/v2/price":
                    var products = Prices.TryGetValue(query["departmentId"] ?? "", out var priced) ? priced : new List<string>();
                    // Each price row carries only departmentId and productId, with no price value,
                    // unlike the price records of the iiko server.
                    return (200, JsonConvert.SerializeObject(new { result = "SUCCESS", response = products.Select(p => new { departmentId = query["departmentId"], productId = p }) }));
                case "/resto/api/corporation/stores":
                    return (200, new XElement("corporateItemDtoes",
                        Stores.Select(s => new XElement("corporateItemDto", new XElement("id", s), new XElement("type", "STORE")))).ToString());
                case "/resto/api/documents/import/productionDocument":
                    return (200, Import(XElement.Parse(content)).ToString());
                case "/resto/api/reports/storeOperations":
                    return (200, Report(Date(query["dateFrom"]), Date(query["dateTo"]).AddDays(1)).ToString());
                default:
                    return (404, "Not found");
            }
        }

        private XElement Import(XElement document)
        {
            var known = Prices.Values.SelectMany(p => p).ToList();
            var items = document.Element("items")?.Elements("item").ToList() ?? new List<XElement>();
            var valid = Stores.Contains((string)document.Element("storeFrom"))
                        && Stores.Contains((string)document.Element("storeTo"))
                        && items.Count > 0
                        && items.All(i => known.Contains((string)i.Element("product"), StringComparer.OrdinalIgnoreCase));
            if (!valid)
                return new XElement("documentValidationResult", new XElement("valid", false));

            var number = (_documents.Count + 1).ToString();
            _documents.Add((number, DateTime.Now, document));
            return new XElement("documentValidationResult", new XElement("valid", true), new XElement("documentNumber", number));
        }

        private XElement Report(DateTime dateFrom, DateTime dateTo)
        {
            return new XElement("storeReportItemDtoes",
                from d in _documents
                where d.Date >= dateFrom && d.Date < dateTo
                from item in d.Document.Element("items").Elements("item")
                select new XElement("storeReportItemDto",
                    new XElement("date", d.Date.ToString("s")),
                    new XElement("documentNum", d.Number),
                    new XElement("incoming", true),
                    new XElement("product", (string)item.Element("product"))));
        }

        private static DateTime Date(string value) => DateTime.ParseExact(value, "dd.MM.yyyy", CultureInfo.InvariantCulture);
    }
}
