/*
 * Declares COM interop enums and interfaces through which managed code reaches the Windows
 * Firewall object model. The manager leads to a local policy, the policy to its current profile,
 * and the profile to the collections of authorized applications and globally open ports. Each
 * interface is ComImport with a fixed IID, so instances are COM objects cast to these types. The
 * runtime calls members through the vtable in declaration order, so inserting, removing or
 * reordering a member shifts every later call onto the wrong entry. Strings marshal as BSTR and
 * interface results as COM interface pointers.
 */
using System;
using System.Runtime.InteropServices;
// 
// This file contains the type definitions for INetFwMgr, 
// INetFwAuthorizedApplications, INetFwAuthorizedApplication,
// INetFwOpenPorts, INetFwOpenPort, INetFwProfile,
// and INetFwPolicy, as referenced in various MSDN articles. 

namespace NetFwTypeLib
{
    /// <summary>
    /// TCP 6 and UDP 17 are the IANA protocol numbers; 256 lies outside the 0–255 protocol range,
    /// so it cannot clash with a real protocol.
    /// </summary>
    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6,
        NET_FW_IP_PROTOCOL_UDP = 17,
        NET_FW_IP_PROTOCOL_ANY = 256
    }

    /// <summary>
    /// Values 0–2 select IPv4, IPv6 or either.
    /// </summary>
    public enum NET_FW_IP_VERSION_
    {
        NET_FW_IP_VERSION_V4 = 0,
        NET_FW_IP_VERSION_V6 = 1,
        NET_FW_IP_VERSION_ANY = 2,
        NET_FW_IP_VERSION_MAX = 3
    }

    /// <summary>
    /// Returned by INetFwProfile.Type to report which profile an object is.
    /// </summary>
    public enum NET_FW_PROFILE_TYPE_
    {
        NET_FW_PROFILE_DOMAIN = 0,
        NET_FW_PROFILE_STANDARD = 1,
        NET_FW_PROFILE_CURRENT = 2,
        NET_FW_PROFILE_TYPE_MAX = 3
    }
        [ComImport]
        [TypeLibType(TypeLibTypeFlags.FOleAutomation
            | TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual)]
        [Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050")]
        public interface INetFwAuthorizedApplication
        {
            // Properties:
            [DispId(1)]
            string Name
            {
                // Getter and setter both carry DispId 1 because they are the two accessors of one
                // COM property.
                [return: MarshalAs(UnmanagedType.BStr)]
                [DispId(1)]
                [TypeLibFunc(TypeLibFuncFlags.FHidden)]
                get;
                [param: In]
                [param: MarshalAs(UnmanagedType.BStr)]
                [DispId(1)]
                [TypeLibFunc(TypeLibFuncFlags.FHidden)]
                set;
            }

            [DispId(2)]
            string ProcessImageFileName
            {
                [return: MarshalAs(UnmanagedType.BStr)]
                [DispId(2)]
                [TypeLibFunc(TypeLibFuncFlags.FHidden)]
                get;
                [param: In]
                [param: MarshalAs(UnmanagedType.BStr)]
                [DispId(2)]
                [TypeLibFunc(TypeLibFuncFlags.FHidden)]
                set;
            }

        }

        /// <summary>
        /// Inheriting IEnumerable lets foreach walk the entries through the COM enumerator. Add
        /// takes a filled-in application object, while Remove finds the entry by a string.
        /// </summary>
        [ComImport]
        [TypeLibType(TypeLibTypeFlags.FOleAutomation
            | TypeLibTypeFlags.FDual)]
        [Guid("644EFD52-CCF9-486C-97A2-39F352570B30")]
        public interface INetFwAuthorizedApplications : System.Collections.IEnumerable
        {
            // Properties:
            [DispId(1)]
            int Count
            {
                [DispId(1)]
                get;
            }

            // Methods:
            [DispId(2)]
            [TypeLibFunc(TypeLibFuncFlags.FHidden)]
            void Add(
                [In]
                [MarshalAs(UnmanagedType.Interface)]
                NetFwTypeLib.INetFwAuthorizedApplication app);

            /// <summary>
            /// The string must match the ProcessImageFileName given when the entry was added.
            /// </summary>
            [DispId(3)]
            [TypeLibFunc(TypeLibFuncFlags.FHidden)]
            void Remove(
                [In]
                [MarshalAs(UnmanagedType.BStr)]
                string imageFileName);

        }

        /// <summary>
        /// Start of the chain: created from its CLSID, it leads on to the policy through
        /// LocalPolicy.
        /// </summary>
        [ComImport]
        [TypeLibType(TypeLibTypeFlags.FOleAutomation
            | TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual)]
        [Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2")]
        public interface INetFwMgr
        {
            // Properties:
            [DispId(1)]
            NetFwTypeLib.INetFwPolicy LocalPolicy
            {
                [return: MarshalAs(UnmanagedType.Interface)]
                [DispId(1)]
                [TypeLibFunc(TypeLibFuncFlags.FHidden)]
                get;
            }

        }

        /// <summary>
        /// One globally open port. The members stand in the COM interface's order, since each
        /// takes the next slot.
        /// </summary>
        [ComImport]
        [TypeLibType(TypeLibTypeFlags.FOleAutomation
                    | TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual)]
        [Guid("E0483BA0-47FF-4D9C-A6D6-7741D0B195F7")]
        public interface INetFwOpenPort
        {
            // Properties:
            [DispId(1)]
            string Name
            {
                [DispId(1)]
                [return: MarshalAs(UnmanagedType.BStr)]
                get;
                [DispId(1)]
                [param: In,
                    MarshalAs(UnmanagedType.BStr)]
                set;
            }

            /// <summary>
            /// Not set by Firewall.openFirewall, which assigns only Port, Protocol and Name.
            /// </summary>
            [DispId(2)]
            NetFwTypeLib.NET_FW_IP_VERSION_ IpVersion
            {
                [DispId(2)]
                get;
                [DispId(2)]
                [param: In]
                set;
            }

            /// <summary>
            /// Firewall.cs sets TCP (6), and the same value must be passed to
            /// INetFwOpenPorts.Remove to find the entry again.
            /// </summary>
            [DispId(3)]
            NetFwTypeLib.NET_FW_IP_PROTOCOL_ Protocol
            {
                [DispId(3)]
                get;
                [DispId(3)]
                [param: In]
                set;
            }

            /// <summary>
            /// A plain int with no range check on this side; TCP port numbers run from 0 to 65535.
            /// </summary>
            [DispId(4)]
            int Port
            {
                [DispId(4)]
                get;
                [DispId(4)]
                [param: In]
                set;
            }
        }

        /// <summary>
        /// Unlike Add, Remove identifies a port by number plus protocol rather than by an object.
        /// </summary>
        [ComImport]
        [TypeLibType(TypeLibTypeFlags.FOleAutomation
            | TypeLibTypeFlags.FDual)]
        [Guid("C0E9D7FA-E07E-430A-B19A-090CE82D92E2")]
        public interface INetFwOpenPorts : System.Collections.IEnumerable
        {
            // Properties:
            [DispId(1)]
            int Count
            {
                [DispId(1)]
                get;
            }

            // Methods:
            [DispId(2)]
            [TypeLibFunc(TypeLibFuncFlags.FHidden)]
            void Add(
                [In]
                [MarshalAs(UnmanagedType.Interface)]
                NetFwTypeLib.INetFwOpenPort Port);

            [DispId(3)]
            [TypeLibFunc(TypeLibFuncFlags.FHidden)]
            void Remove(
                [In]
                int portNumber,
                [In]
                NetFwTypeLib.NET_FW_IP_PROTOCOL_ ipProtocol);

        }

        /// <summary>
        /// Exposes only the current profile; Firewall.setProfile reads it once per call and keeps
        /// the result.
        /// </summary>
        [ComImport]
        [TypeLibType(TypeLibTypeFlags.FOleAutomation
            | TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual)]
        [Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC")]
        public interface INetFwPolicy
        {
            // Properties:
            [DispId(1)]
            NetFwTypeLib.INetFwProfile CurrentProfile
            {
                [return: MarshalAs(UnmanagedType.Interface)]
                [DispId(1)]
                [TypeLibFunc(TypeLibFuncFlags.FHidden)]
                get;
            }

        }

        /// <summary>
        /// The installer uses only the two collections; the members before and between them are
        /// declared to keep the COM interface's slots, and the interfaces they return stay object.
        /// </summary>
        [ComImport]
        [TypeLibType(TypeLibTypeFlags.FOleAutomation
            | TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual)]
        [Guid("174A0DDA-E9F9-449D-993B-21AB667CA456")]
        public interface INetFwProfile
        {
            // Properties:
            [DispId(1)]
            NetFwTypeLib.NET_FW_PROFILE_TYPE_ Type
            {
                // Read-only, so the profile type can be read here but not changed.
                [DispId(1)]
                get;
            }

            /// <summary>
            /// Firewall.cs writes none of these switches, but each getter and setter still takes a
            /// vtable entry that later members count on.
            /// </summary>
            [DispId(2)]
            bool FirewallEnabled
            {
                [DispId(2)]
                get;
                [DispId(2)]
                [param: In]
                set;
            }

            [DispId(3)]
            bool ExceptionsNotAllowed
            {
                [DispId(3)]
                get;
                [DispId(3)]
                [param: In]
                set;
            }

            [DispId(4)]
            bool NotificationsDisabled
            {
                [DispId(4)]
                get;
                [DispId(4)]
                [param: In]
                set;
            }

            [DispId(5)]
            bool UnicastResponsesToMulticastBroadcastDisabled
            {
                [DispId(5)]
                get;
                [DispId(5)]
                [param: In]
                set;
            }

            /// <summary>
            /// The two getters here are typed as object and their results go unused, yet each still
            /// fills one vtable entry.
            /// </summary>
            [DispId(6)]
            object RemoteAdminSettings
            {
                [return: MarshalAs(UnmanagedType.Interface)]
                [DispId(6)]
                get;
            }

            [DispId(7)]
            object IcmpSettings
            {
                [return: MarshalAs(UnmanagedType.Interface)]
                [DispId(7)]
                get;
            }

            /// <summary>
            /// After IDispatch's seven methods and the eleven accessors declared above, this getter
            /// is vtable entry 18, counting from zero; dropping any earlier accessor would send
            /// this call to a different member.
            /// </summary>
            [DispId(8)]
            NetFwTypeLib.INetFwOpenPorts GloballyOpenPorts
            {
                [return: MarshalAs(UnmanagedType.Interface)]
                [DispId(8)]
                [TypeLibFunc(TypeLibFuncFlags.FHidden)]
                get;
            }

            /// <summary>
            /// Occupies entry 19, which places the AuthorizedApplications getter at entry 20.
            /// </summary>
            [DispId(9)]
            object Services
            {
                [return: MarshalAs(UnmanagedType.Interface)]
                [DispId(9)]
                get;
            }

            [DispId(10)]
            NetFwTypeLib.INetFwAuthorizedApplications AuthorizedApplications
            {
                [return: MarshalAs(UnmanagedType.Interface)]
                [DispId(10)]
                [TypeLibFunc(TypeLibFuncFlags.FHidden)]
                get;
            }

        }
}
