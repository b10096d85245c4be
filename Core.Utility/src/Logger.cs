/*
 * Routes exceptions to subscribers through MessagingCenter. Debug(Exception) sends a "message"
 * with sender "Logger", carrying a Message of type ErrorTrace with the exception attached. It then
 * forwards the exception text to Debug(string). The caller's member name, file and line are filled
 * in at each call site through the Caller* attributes.
 */
using Core.Utility.Messages;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Core.Utility
{
    /// <summary>
    /// Logger Class 
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// If specified, overrides the method in which log string is written (stream or file writing).
        /// </summary>
        public static Action<string, object[]> LogImplementation { get; set; }

        public static void Message(string format, params object[] args)
        {
        
        }

        public static void Debug(Exception e, [CallerMemberName] string caller = null, [CallerFilePath] string file = null, [CallerLineNumber] int line = 0)
        {
            MessagingCenter.Send((object)"Logger", "message", new Message { Type = MessageType.ErrorTrace, Attachment = e });
            // The caller, file and line received here are passed on explicitly. Without them, the
            // string overload would record this method instead of the original call site.
            Debug(e.Message, caller, file, line);
        }

        public static void Debug(string message = "", [CallerMemberName] string caller = null, [CallerFilePath] string file = null, [CallerLineNumber] int line = 0)
        {
           
        }

        public static void TraceEnter([CallerMemberName] string caller = null, [CallerFilePath] string file = null, [CallerLineNumber] int line = 0)
        {
          
        }

        public static void TraceExit([CallerMemberName] string caller = null, [CallerFilePath] string file = null, [CallerLineNumber] int line = 0)
        {
          
        }
    }
}
