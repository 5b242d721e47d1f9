using System;
using System.Configuration;
using System.Data.Common;
using System.Web;
using SpaceBuilder.Configuration;
using SpaceBuilder.Extendable;
using SpaceBuilder.Framework.Entities;

namespace SpaceBuilder.Components
{
    /// <summary>
    /// The context of one request.
    /// </summary>
    public class SBContext
    {
        public static SBContext Current
        {
            get
            {
                HttpContext context = HttpContext.Current;
                SBContext current = context.Items[typeof(SBContext)] as SBContext;
                if (current == null) context.Items[typeof(SBContext)] = current = new SBContext();
                return current;
            }
        }

        /// <summary>
        /// The query string's value as a number, or the default where it is missing or not a number.
        /// </summary>
        public int GetIntFromQueryString(string key, int defaultValue)
        {
            int value;
            return int.TryParse(HttpContext.Current.Request.QueryString[key], out value) ? value : defaultValue;
        }
    }

    public enum SBExceptionType
    {
        UserDomainNotFound,
        Authority_Groups
    }

    public class SBException : Exception
    {
        public SBException(SBExceptionType exceptionType) : base(exceptionType.ToString()) { }
    }

    public static class Globals
    {
        public static string SiteName { get { return SiteSettingsManager.GetSiteSettings().SiteName; } }
    }

    public enum UserDomainMenuType
    {
        Default
    }

    public class UserUrls
    {
        private static readonly UserUrls instance = new UserUrls();

        public static UserUrls Instance() { return instance; }

        /// <summary>
        /// The member's home in the site, a page of the larger site that is not part of this module.
        /// </summary>
        public string UserChannelHome(int userID, UserDomainMenuType menuType)
        {
            return "/Channel/Home.aspx?UserID=" + userID;
        }
    }

    /// <summary>
    /// The members table.
    /// </summary>
    public static class Users
    {
        /// <summary>
        /// The member of that name, which is also the member's domain name, or null.
        /// </summary>
        public static User GetUser(string userName)
        {
            using (DbConnection connection = Database.Open())
            using (DbDataReader reader = Database.Command(connection, "SELECT UserID, DisplayName, UserType, IsMemberAdministrator, UsableRMBMoney FROM Users WHERE UserName = @p0", userName).ExecuteReader())
            {
                if (!reader.Read()) return null;
                User user = new User();
                user.UserID = Convert.ToInt32(reader[0]);
                user.DisplayName = reader[1].ToString();
                user.UserType = (UserType)Convert.ToInt32(reader[2]);
                user.IsMemberAdministrator = Convert.ToBoolean(reader[3]);
                user.Statistics.UsableRMBMoney = Convert.ToSingle(reader[4]);
                return user;
            }
        }
    }

    /// <summary>
    /// Opens the site's database, from the connection string and provider in Web.config; SITE_DATA, where set,
    /// names the folder that |DataDirectory| stands for.
    /// </summary>
    internal static class Database
    {
        static Database()
        {
            string dataDirectory = Environment.GetEnvironmentVariable("SITE_DATA");
            if (!string.IsNullOrEmpty(dataDirectory)) AppDomain.CurrentDomain.SetData("DataDirectory", dataDirectory);
        }

        public static DbConnection Open()
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["SiteDatabase"];
            DbConnection connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
            connection.ConnectionString = settings.ConnectionString;
            connection.Open();
            return connection;
        }

        /// <summary>
        /// A command whose values are the parameters @p0, @p1, ... in order.
        /// </summary>
        public static DbCommand Command(DbConnection connection, string sql, params object[] values)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = values[i] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }
    }
}
