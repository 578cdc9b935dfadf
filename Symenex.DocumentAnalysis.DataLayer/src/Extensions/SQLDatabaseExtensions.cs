using System;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using System.Configuration;

namespace Symenex.DocumentAnalysis.DataLayer.Extensions
{
    public static class SQLDatabaseExtensions
    {
        /// <summary>
        /// Switch the database at runtime by changing the specified properties in the connection string.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="initialCatalog">The name of the database initially connected to.</param>
        /// <param name="dataSource">The name or network address of the instance of SQL Server to connect to.</param>
        /// <param name="userId">SQL Server authentication ID to be used when connecting to the database.</param>
        /// <param name="password">SQL Server authentication password to be used when connecting to the database.</param>
        /// <param name="integratedSecuity">Whether AD integrated security should be used to connect to the database.</param>
        /// <param name="configConnectionStringName"></param>
        public static void ChangeDatabase(this DbContext source, string initialCatalog = "", string dataSource = "", string userId = "", string password = "", bool integratedSecuity = false, string configConnectionStringName = "")
        {
            try
            {
                // use the const name if it's not null, otherwise using the convention
                var constr = string.IsNullOrEmpty(configConnectionStringName) ? source.GetType().Name : configConnectionStringName;

                // Read the connection string from the configuration file
                var sb = new SqlConnectionStringBuilder(new EntityConnectionStringBuilder(ConfigurationManager.ConnectionStrings[constr].ConnectionString).ProviderConnectionString);

                if (!string.IsNullOrEmpty(initialCatalog))
                {
                    sb.InitialCatalog = initialCatalog;
                }

                if (!string.IsNullOrEmpty(dataSource))
                {
                    sb.DataSource = dataSource;
                }

                if (!string.IsNullOrEmpty(userId))
                {
                    sb.UserID = userId;
                }

                if (!string.IsNullOrEmpty(password))
                {
                    sb.Password = password;
                }

                // Assigned only when requested or when a user ID is given, so the configured
                // setting is otherwise kept.
                if (integratedSecuity || !string.IsNullOrEmpty(userId))
                {
                    sb.IntegratedSecurity = integratedSecuity;
                }

                // This takes effect only while the connection is closed; setting it on an open
                // connection throws and is passed on to the caller.
                source.Database.Connection.ConnectionString = sb.ConnectionString;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
