/*
 * Tests the escaping helper directly and the gateway end to end: the test starts the service under
 * mono-service, waits for its port, runs updates and a query through a remote proxy against a
 * local database, and checks that a failing query is thrown back and logged.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using FileMakerDataServices;
using Xunit;

public class FileMakerDataServicesTests
{
    [Fact]
    public void escapeValueDoublesQuotesAndLeavesNullAndEmpty()
    {
        // Each single quote becomes two, the SQL escape for a quote inside a string literal.
        Assert.Equal( "O''Brien''s", FileMakerDataService.escapeValue( "O'Brien's" ));
        Assert.Null( FileMakerDataService.escapeValue( null ));
        Assert.Equal( "", FileMakerDataService.escapeValue( "" ));
    }

    [Fact]
    public void gatewayRunsQueriesUpdatesAndLogsErrors()
    {
        string lDir = AppDomain.CurrentDomain.BaseDirectory;
        string lLog = Path.Combine( lDir, "gateway.log" );
        string lLock = Path.Combine( lDir, "gateway.lock" );
        // Deleting the old log and lock first keeps an earlier run's log text or lock from
        // affecting this run.
        File.Delete( lLog );
        File.Delete( lLock );
        Process lGateway = Process.Start( new ProcessStartInfo( "mono-service",
            "--no-daemon -l:" + lLock + " BrimeTraGateway.exe" ) { WorkingDirectory = lDir, UseShellExecute = false } );
        try
        {
            // Polls every 200 ms for at most 100 tries, about 20 seconds, before failing.
            for ( int i = 0; !portOpen(); i++ )
            {
                Assert.True( i < 100, "gateway did not listen on 8680" );
                Thread.Sleep( 200 );
            }
            // GetObject only builds a proxy; nothing reaches the gateway until the first call.
            FileMakerRemoteObject lGatewayObject = (FileMakerRemoteObject)Activator.GetObject( typeof( FileMakerRemoteObject ), "tcp://localhost:8680/FileMakerRemoteObject" );
            FileMakerOdbcParams lParams = new FileMakerOdbcParams { host = "localhost", port = "5432", userID = "brimetra", password = "brimetra", dataSource = "brimetra" };

            lGatewayObject.executeUpdate( lParams, "DROP TABLE IF EXISTS contacts" );
            lGatewayObject.executeUpdate( lParams, "CREATE TABLE contacts (id INT, name VARCHAR(40))" );
            Assert.Equal( 1, lGatewayObject.executeUpdate( lParams, "INSERT INTO contacts VALUES (2, '" + FileMakerDataService.escapeValue( "O'Brien" ) + "')" ));
            Assert.Equal( 2, lGatewayObject.executeUpdate( lParams, "INSERT INTO contacts VALUES (1, 'Ann'), (3, 'Cy')" ));

            DataTable lRows = lGatewayObject.execute( lParams, "SELECT id, name FROM contacts ORDER BY id" );
            // ORDER BY id yields Ann (1), O'Brien (2), Cy (3) whatever the insert order, and the
            // doubled quote comes back as one.
            Assert.Equal( new object[] { "Ann", "O'Brien", "Cy" }, new object[] { lRows.Rows[0]["name"], lRows.Rows[1]["name"], lRows.Rows[2]["name"] } );
            Assert.Equal( 3, lRows.Rows.Count );

            // A bad query must surface as an exception and be logged with the method name, the SQL
            // text and the same message.
            Exception lError = Assert.ThrowsAny<Exception>( () => lGatewayObject.execute( lParams, "SELECT nothing FROM nowhere" ));
            string lLogged = File.ReadAllText( lLog );
            Assert.Contains( "FileMakerRemoteObject.execute(SELECT nothing FROM nowhere)", lLogged );
            Assert.Contains( lError.Message, lLogged );
        }
        finally
        {
            if ( !lGateway.HasExited )
                lGateway.Kill();
        }
    }

    private static bool portOpen()
    {
        try
        {
            new TcpClient( "localhost", 8680 ).Close();
            return true;
        }
        catch ( SocketException )
        {
            return false;
        }
    }
}
