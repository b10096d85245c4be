/*
 * Sends named events to DiagnosticTool under the category "EventTracer". Each event carries either
 * the entity's UUID and name, or a free text under the "name" key.
 */
using System.Collections.Generic;
using Core.DAL.DBModel;
using Core.Utility;

namespace SharedCode.UI.Utility
{
    public static class EventTracer
    {
        public static void Trace(string eventName, IEntity dbEntity)
        {
            DiagnosticTool.LogEvent("EventTracer", eventName, new Dictionary<string, string> { { "uuid", dbEntity.UUID }, { "name", dbEntity.Name } });
        }

        public static void Trace(string eventName, string text = "")
        {
            DiagnosticTool.LogEvent("EventTracer", eventName, new Dictionary<string, string> { { "name", text } });
        }
    }
}
