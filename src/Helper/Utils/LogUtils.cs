/*
 * Writes a message, or an exception's full ToString text with its stack trace, to the
 * System.Diagnostics trace listeners.
 */
using System;
using System.Diagnostics;

namespace Autodesk.Revit.RS.Common.ClientServer.Helper.Utils {
    public static class LogUtils {
        public static void LogMessage(string message) {
            Trace.WriteLine(message);
        }

        public static void LogMessage(Exception exception) {
            Trace.WriteLine(exception.ToString());
        }
    }
}
