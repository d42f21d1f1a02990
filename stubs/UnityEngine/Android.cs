// Stand-in for Unity's AndroidJavaClass and AndroidJavaObject: the phone's Java side. There is no
// phone; the calls are answered as a phone with no install referrer and no Android id would answer,
// unless the host sets them (StandIn.Phone). A permission request waits for the host's answer, which
// the permission plugin sends back to the game object that asked, as its Java side does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class AndroidJavaObject : IDisposable
    {
        internal readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public T Call<T>(string methodName, params object[] args) => (T)StandIn.Phone.Answer(this, methodName, args);
        public void Call(string methodName, params object[] args) => StandIn.Phone.Answer(this, methodName, args);
        public void Dispose() { }
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
        public T CallStatic<T>(string methodName, params object[] args) => (T)StandIn.Phone.Answer(this, methodName, args);
        public void CallStatic(string methodName, params object[] args) => StandIn.Phone.Answer(this, methodName, args);
        public T GetStatic<T>(string fieldName) => (T)StandIn.Phone.Answer(this, fieldName, new object[0]);
    }

    public static partial class StandIn
    {
        /// <summary>The phone, as the host sets it up.</summary>
        public static class Phone
        {
            /// <summary>Settings.Secure.ANDROID_ID; empty when the host sets none.</summary>
            public static string androidId = string.Empty;
            /// <summary>The strings the install-referrer plugin stored ("referrer"); none unless the host sets them.</summary>
            public static readonly Dictionary<string, string> preferences = new Dictionary<string, string>();
            /// <summary>The permissions the game asked for that the player has not answered yet.</summary>
            public static readonly List<int> permissionRequests = new List<int>();

            public static void Reset() { androidId = string.Empty; preferences.Clear(); permissionRequests.Clear(); }

            /// <summary>
            /// The player answers the permission dialog: the permission plugin sends its result to
            /// its game object, "NoodlePermissionGranter", as a message.
            /// </summary>
            public static void AnswerPermission(bool granted)
            {
                permissionRequests.Clear();
                GameObject.Find("NoodlePermissionGranter")?.SendMessage("permissionRequestCallbackInternal", granted ? "PERMISSION_GRANTED" : "PERMISSION_DENIED");
            }

            internal static object Answer(AndroidJavaObject target, string member, object[] args)
            {
                switch (member)
                {
                    case "currentActivity": return new AndroidJavaObject("android.app.Activity");
                    case "getContentResolver": return new AndroidJavaObject("android.content.ContentResolver");
                    case "getString": return (string)args[1] == "android_id" ? androidId : null;
                    case "Instance": return new AndroidJavaObject(target.className);
                    case "getPreferenceString": return preferences.TryGetValue((string)args[0], out var value) ? value : string.Empty;
                    case "grantPermission": permissionRequests.Add((int)args[1]); return null;
                }
                throw new NotSupportedException("The stand-in phone has no " + target.className + "." + member);
            }
        }
    }
}
