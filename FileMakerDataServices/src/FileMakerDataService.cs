/*
 * Runs SQL over ODBC against a data source described by a FileMakerOdbcParams, opening a new
 * connection for each call and closing it in a finally block so it is released even when the
 * command throws. The connection string is built by filling bracketed placeholders in a fixed
 * template with the params' host, port, user, password and data source. Queries return the first
 * table of a filled DataSet, and updates return the driver's affected-row count.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Text;

namespace FileMakerDataServices
{
    public class FileMakerDataService
    {
        private const string CONNECTSTRING = "DRIVER=DataDirect 32-BIT SequeLink 5.5;HST=[HOST];PRT=[PORT];UID=[UID];PWD=[PWD];SDSN=[DSN]";

        public static DataTable execute( FileMakerOdbcParams pParams, string pSQL )
        {
            DataTable lReturn = null;

            OdbcConnection lConnection = new OdbcConnection( getConnectionString( pParams ));

            try
            {
                lConnection.Open();

                OdbcCommand lCommand = new OdbcCommand( pSQL, lConnection );

                OdbcDataAdapter lAdapter = new OdbcDataAdapter( lCommand );

                DataSet lDataSet = new DataSet();

                lAdapter.Fill( lDataSet );

                lReturn = lDataSet.Tables[0];
            }
            finally
            {
                lConnection.Close();
            }

            return lReturn;
        }

        public static int executeUpdate( FileMakerOdbcParams pParams, string pSQL )
        {
            int lReturn = 0;

            OdbcConnection lConnection = new OdbcConnection( getConnectionString( pParams ));

            try
            {
                lConnection.Open();

                OdbcCommand lCommand = new OdbcCommand( pSQL, lConnection );

                lReturn = lCommand.ExecuteNonQuery();
            }
            finally
            {
                lConnection.Close();
            }

            return lReturn;
        }

        public static string escapeValue( string pValue )
        {
            // Doubles each single quote for use inside a SQL string literal, so O'Neil becomes
            // O''Neil; null and empty input come back unchanged.
            if ( !String.IsNullOrEmpty( pValue ))
                pValue = pValue.Replace( "'", "''" );

            return pValue;
        }

        private static string getConnectionString( FileMakerOdbcParams pParams )
        {
            // StringBuilder.Replace swaps every occurrence of each placeholder, and a null field
            // value removes its placeholder, leaving that key empty.
            StringBuilder lBuilder = new StringBuilder( CONNECTSTRING );

            lBuilder.Replace( "[HOST]", pParams.host );
            lBuilder.Replace( "[PORT]", pParams.port );
            lBuilder.Replace( "[UID]", pParams.userID );
            lBuilder.Replace( "[PWD]", pParams.password );
            lBuilder.Replace( "[DSN]", pParams.dataSource );

            return lBuilder.ToString();
        }
    }
}
