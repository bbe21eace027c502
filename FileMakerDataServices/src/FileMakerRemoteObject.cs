/*
 * Exposes the data service through a MarshalByRefObject, so remoting clients invoke these methods
 * on the instance living in the server's process. Each method forwards to the matching static
 * FileMakerDataService call, and on failure logs the SQL text and exception message before
 * rethrowing.
 */
using System;
using System.Data;

namespace FileMakerDataServices
{
    public class FileMakerRemoteObject : MarshalByRefObject
    {
        public DataTable execute( FileMakerOdbcParams pConnectionParams, string pSQL )
        {
            DataTable lReturn = null;
            try
            {
                lReturn = FileMakerDataService.execute( pConnectionParams, pSQL );

            }
            catch ( Exception ex )
            {
                FileMakerLogger.logEntry( "Error processing FileMakerRemoteObject.execute(" + pSQL + ")" );
                FileMakerLogger.logEntry( ex.Message );
                throw ex;
            }

            return lReturn;
        }

        public int executeUpdate( FileMakerOdbcParams pConnectionParams, string pSQL )
        {
            // The initial -1 is never returned, because success overwrites it and failure
            // rethrows.
            int lReturn = -1;
            try
            {
                lReturn = FileMakerDataService.executeUpdate( pConnectionParams, pSQL );
            }
            catch ( Exception ex )
            {
                FileMakerLogger.logEntry( "Error processing FileMakerRemoteObject.executeUpdate(" + pSQL + ")" );
                FileMakerLogger.logEntry( ex.Message );
                throw ex;
            }

            return lReturn;
        }
    }
}
