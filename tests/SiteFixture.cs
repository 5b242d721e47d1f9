using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Site.Tests
{
    /// <summary>
    /// The site as the README starts it, on ports and a database of its own; stopped afterwards.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        private readonly string data = Path.Combine(Path.GetTempPath(), "site-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Process site;
        public readonly string BaseUrl;

        public SiteFixture()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "site.sh"))) root = Path.GetDirectoryName(root);
            Directory.CreateDirectory(data);
            ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(root, "site.sh")) { UseShellExecute = false };
            start.EnvironmentVariables["PORT"] = FreePort();
            start.EnvironmentVariables["FCGI_PORT"] = FreePort();
            start.EnvironmentVariables["SITE_DATA"] = data;
            BaseUrl = "http://127.0.0.1:" + start.EnvironmentVariables["PORT"];
            site = Process.Start(start);
            for (int i = 0; i < 120; i++, Thread.Sleep(1000))
            {
                try { if (new Browser(this).Get("/stubs/Login.aspx") == HttpStatusCode.OK) return; }
                catch (AggregateException) { }
            }
            Dispose();
            throw new InvalidOperationException("the site did not start");
        }

        private static string FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Runs SQL on the site's database with the values as @p0, @p1, ...; gives the first value.
        /// </summary>
        public object Sql(string sql, params object[] values)
        {
            using (DbConnection connection = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection())
            {
                connection.ConnectionString = "Data Source=" + Path.Combine(data, "site.db");
                connection.Open();
                DbCommand command = connection.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + i;
                    parameter.Value = values[i];
                    command.Parameters.Add(parameter);
                }
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Adds a member, whose name is also the domain name; gives the user ID.
        /// </summary>
        public int AddMember(string userName, double usableMoney = 0, int administrator = 0)
        {
            return Convert.ToInt32(Sql("INSERT INTO Users (UserName, DisplayName, IsMemberAdministrator, UsableRMBMoney) VALUES (@p0, @p0, @p1, @p2); SELECT last_insert_rowid();", userName, administrator, usableMoney));
        }

        public void Dispose()
        {
            // Told to end, site.sh stops nginx and the FastCGI server.
            Process.Start("kill", site.Id.ToString()).WaitForExit();
            site.WaitForExit(30000);
            Directory.Delete(data, true);
        }
    }

    /// <summary>
    /// A browser with cookies, holding the page last fetched, whose form it posts back.
    /// </summary>
    public sealed class Browser
    {
        private readonly SiteFixture site;
        private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
        public string Url, Html;

        public Browser(SiteFixture site) { this.site = site; }

        public Browser SignIn(string userName)
        {
            Get("/stubs/Login.aspx");
            Post("UserName", userName, "SignIn", "");
            return this;
        }

        public HttpStatusCode Get(string path)
        {
            return Read(client.GetAsync(site.BaseUrl + path).Result);
        }

        /// <summary>
        /// Posts the form with its hidden fields and the given ones, named by their controls' ids (an image
        /// button's click as "Id.x"); "__EVENTTARGET" takes the id of the link button clicked.
        /// </summary>
        public HttpStatusCode Post(params string[] fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (Match hidden in Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                form[hidden.Groups[1].Value] = hidden.Groups[2].Value;
            for (int i = 0; i < fields.Length; i += 2)
            {
                bool target = fields[i] == "__EVENTTARGET";
                string[] id = fields[i + (target ? 1 : 0)].Split('.');
                string name = Regex.Match(Html, "[\\w$]*\\b" + id[0] + "\\b").Value + (id.Length > 1 ? "." + id[1] : "");
                if (target) form[fields[i]] = name;
                else form[name] = fields[i + 1];
            }
            return Read(client.PostAsync(Url, new FormUrlEncodedContent(form)).Result);
        }

        private HttpStatusCode Read(HttpResponseMessage response)
        {
            Url = response.RequestMessage.RequestUri.ToString();
            Html = Encoding.UTF8.GetString(response.Content.ReadAsByteArrayAsync().Result);
            return response.StatusCode;
        }
    }
}
