/*
 * Holds the internal action-type identifiers: lowercase strings for buffered and streamed TCP
 * transfer, upload and download, shared as constants inside the assembly.
 */
#region Namespaces
using System;
#endregion

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions
{
    /// <summary>
    /// Represents the Action type.
    /// </summary>
    public static class ActionType
    {
        internal const string TCP_BUFFER = "tcpbuffer";
        internal const string TCP_STREAM = "tcpstream";
        internal const string UPLOAD = "upload";
        internal const string DOWNLOAD = "download";
    }

}
