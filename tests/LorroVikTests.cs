/*
 * Tests the firewall and ODBC setup steps against a throwaway Mono registry in a fresh temporary
 * folder, watching firewall changes through a state file and ODBC changes through randomly named
 * FileMaker version keys.
 */
using System;
using System.IO;
using LorroVik;
using Microsoft.Win32;
using Xunit;

public class LorroVikTests
{
    private readonly string lDir = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString() );

    // Mono reads MONO_REGISTRY_PATH at the process's first registry access, so it is set before each test.
    public LorroVikTests()
    {
        Directory.CreateDirectory( lDir );
        Environment.SetEnvironmentVariable( "MONO_REGISTRY_PATH", lDir );
    }

    [Fact]
    public void firewallOpensAndClosesTheGatewaysProgramAndPort()
    {
        string lState = Path.Combine( lDir, "firewall.txt" );
        // The test reads the firewall rules back from the file named by FIREWALL_STATE.
        Environment.SetEnvironmentVariable( "FIREWALL_STATE", lState );
        // Opening is expected to take the program path from the service's ImagePath with its
        // quotes removed.
        Registry.LocalMachine.CreateSubKey( @"SYSTEM\CurrentControlSet\Services\BrimeTraGateway" )
            .SetValue( "ImagePath", "\"/opt/brimetra/BrimeTraGateway.exe\"" );

        new Firewall().openFirewall();
        Assert.Equal( new[] { "app\t/opt/brimetra/BrimeTraGateway.exe\tBrimeTra Gateway", "port\t8680\t6\tBrimeTra Gateway Port" },
            File.ReadAllLines( lState ));

        new Firewall().closeFirewall();
        Assert.Empty( File.ReadAllLines( lState ));
    }

    [Fact]
    public void odbcEnableTakesOnlyRdacOutAndSkipsVersionsWithoutPlugIns()
    {
        string lVersion = @"Software\FileMaker\FileMaker Pro\" + Guid.NewGuid();
        // Enabling is expected to drop only RDAC from the Disabled value, leaving the rest joined.
        Registry.CurrentUser.CreateSubKey( lVersion + @"\PlugIns" ).SetValue( "Disabled", "XMplRDACSmpl" );
        Registry.CurrentUser.CreateSubKey( lVersion + "-noplugins" );
        try
        {
            new ODBC().enable();
            Assert.Equal( "XMplSmpl", Registry.CurrentUser.OpenSubKey( lVersion + @"\PlugIns" ).GetValue( "Disabled" ));
            // A version key without a PlugIns subkey must be left without one.
            Assert.Null( Registry.CurrentUser.OpenSubKey( lVersion + @"-noplugins\PlugIns" ));
        }
        finally
        {
            Registry.CurrentUser.DeleteSubKeyTree( lVersion );
            Registry.CurrentUser.DeleteSubKeyTree( lVersion + "-noplugins" );
        }
    }
}
