/*
 * Tells whether a node parses as an IPv6 literal: "::1" gives true, while a host name or an IPv4
 * address gives false.
 */
using System.Net;
using System.Net.Sockets;

namespace Autodesk.Revit.RS.Common.ClientServer.Helper.Utils {
    public static class SharedUtils {
        public static bool isPrimaryIPv6Address(string node) {
            IPAddress address;
            return IPAddress.TryParse(node, out address) && address.AddressFamily == AddressFamily.InterNetworkV6;
        }
    }
}
