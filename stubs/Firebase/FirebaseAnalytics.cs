// Stand-in for Firebase Analytics (Firebase.Analytics; a service, not rebuilt): nothing is sent
// anywhere; the events and the user id are recorded for the host to read.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public readonly string Name;
        public readonly string Value;
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
    }

    public static class FirebaseAnalytics
    {
        public const string ParameterSource = "source";
        public const string ParameterMedium = "medium";
        public const string ParameterTerm = "term";
        public const string ParameterContent = "content";
        public const string ParameterCampaign = "campaign";

        /// <summary>Stand-in only: every logged event with its parameters, oldest first.</summary>
        public static readonly List<(string name, Parameter[] parameters)> logged = new List<(string, Parameter[])>();
        /// <summary>Stand-in only: the last user id set.</summary>
        public static string userId;

        public static void LogEvent(string name) => logged.Add((name, new Parameter[0]));
        public static void LogEvent(string name, Parameter parameter) => logged.Add((name, new[] { parameter }));
        public static void LogEvent(string name, params Parameter[] parameters) => logged.Add((name, parameters));
        public static void SetUserId(string id) => userId = id;
    }
}
