/*
 * Message-only exception that proxy creation throws for unregistered contracts or unreachable
 * nodes.
 */
using System;

namespace Autodesk.Revit.RS.Common.ClientServer.Helper.Exceptions {
    public class ProxyGenerationException : Exception {
        public ProxyGenerationException(string message) : base(message) {
        }
    }
}
