/*
 * Adds and removes Windows Firewall exceptions for a Windows service whose executable path is read
 * from the service's registry entry. openFirewall and closeFirewall each read that path first
 * through getImageFilename. They then call setProfile, which stores the current firewall profile
 * in the shared fwProfile field, and edit that profile's authorized applications and globally open
 * ports. The COM objects come from getInstance, which creates them by CLSID, and callers cast the
 * returned object to the interop interface they need.
 */
using System;
using NetFwTypeLib;
using Microsoft.Win32;

namespace LorroVik
{
    public class Firewall
    {
        /// <summary>
        /// TCP ports opened as global exceptions. openFirewall adds each entry and closeFirewall
        /// removes hfPorts[0]; with the one entry here, both act on port 8680.
        /// </summary>
        protected int[] hfPorts
            = { 8680 };
        /// <summary>
        /// Assigned by setProfile and read right after it in each public method, so it is null
        /// until setProfile has run once.
        /// </summary>
        protected INetFwProfile fwProfile;

        /// <summary>
        /// Registers the service executable as an authorized application and opens every port in
        /// hfPorts for TCP in the current profile.
        /// </summary>
        public void openFirewall()
            {
                string imageFilename
                    = getImageFilename();

                // Must run before fwProfile is read on the next statement, because this call is
                // what assigns the field.
                setProfile();

                INetFwAuthorizedApplications apps
                    = fwProfile.AuthorizedApplications;

                INetFwAuthorizedApplication gatewayApp
                    = (INetFwAuthorizedApplication)getInstance("INetAuthApp");

                gatewayApp.Name = "BrimeTra Gateway";
                gatewayApp.ProcessImageFileName = imageFilename;

                apps.Add(gatewayApp);

                apps = null;

                INetFwOpenPorts globalPorts
                    = fwProfile.GloballyOpenPorts;

                INetFwOpenPort gatewayPort;

                // A new port object is created on each pass, so each Add receives its own entry
                // rather than one object changed in place.
                foreach (int port in hfPorts)
                {
                    gatewayPort
                        = (INetFwOpenPort)getInstance("INetOpenPort");

                    gatewayPort.Port = port;
                    gatewayPort.Protocol = NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
                    gatewayPort.Name = "BrimeTra Gateway Port";

                    globalPorts.Add(gatewayPort);
                }

                globalPorts = null;
            }

        /// <summary>
        /// Undoes openFirewall. The application entry is found by the same image path, and the port
        /// by number plus protocol, which must be the TCP value used when it was added.
        /// </summary>
        public void closeFirewall()
            {
                string imageFilename
                    = getImageFilename();

                setProfile();

                INetFwAuthorizedApplications apps
                    = fwProfile.AuthorizedApplications;

                apps.Remove(imageFilename);

                apps = null;

                INetFwOpenPorts globalPorts
                    = fwProfile.GloballyOpenPorts;

                globalPorts.Remove(hfPorts[0], NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP);

                globalPorts = null;
            }

        /// <summary>
        /// Reads the service's ImagePath value under HKLM and strips every double quote, so
        /// "C:\x\svc.exe" in quotes becomes the plain path C:\x\svc.exe. The service key and its
        /// value must exist; otherwise key or imagePath is null and the call throws
        /// NullReferenceException.
        /// </summary>
        protected string getImageFilename()
            {
                RegistryKey key
                    = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\BrimeTraGateway");

                object imagePath
                    = key.GetValue("ImagePath");

                key.Close();

                return imagePath.ToString().Replace("\"", string.Empty);
            }

        /// <summary>
        /// Walks from the firewall manager to its local policy to the current profile, keeps only
        /// the profile, and drops the manager and policy references.
        /// </summary>
        protected void setProfile()
            {
                INetFwMgr mgr
                    = (INetFwMgr)getInstance("INetFwMgr");

                INetFwPolicy pol
                    = mgr.LocalPolicy;

                fwProfile
                    = pol.CurrentProfile;

                mgr = null;
                pol = null;
            }

        /// <summary>
        /// Maps one of three names to a fixed CLSID, resolves the COM type with
        /// Type.GetTypeFromCLSID and creates an instance. Any unlisted name returns null.
        /// </summary>
        protected object getInstance(string typeName)
            {
                switch(typeName)
                {
                    case "INetFwMgr":
                        Type typeFwMgr
                            = Type.GetTypeFromCLSID(
                                new Guid("{304CE942-6E39-40D8-943A-B913C40C9CD4}"));
                        return Activator.CreateInstance(typeFwMgr);
                    case "INetAuthApp":
                        Type typeAuthApp
                            = Type.GetTypeFromCLSID(
                                new Guid("{EC9846B3-2762-4A6B-A214-6ACB603462D2}"));
                        return Activator.CreateInstance(typeAuthApp);
                    case "INetOpenPort":
                        Type typeOpenPort
                            = Type.GetTypeFromCLSID(
                                new Guid("{0CA545C6-37AD-4A6C-BF92-9F7610067EF5}"));
                        return Activator.CreateInstance(typeOpenPort);
                    default:
                        return null;
                }
            }
    }
}
