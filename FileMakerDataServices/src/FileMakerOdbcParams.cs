/*
 * Carries ODBC connection settings and is serializable, so it crosses remoting calls by value.
 */
using System;

namespace FileMakerDataServices
{
    [Serializable]
    public class FileMakerOdbcParams
    {
        public string host;
        public string port;
        public string userID;
        public string password;
        public string dataSource;
    }
}
