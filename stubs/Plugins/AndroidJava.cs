// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass), through which the game calls
// its Android plug-in (local notifications, the cloud-data message): no Java runs; each call is recorded in
// AndroidJavaObject.Calls, and a static field reads as the default value.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Every call made through the bridge, in order: Java class, member, arguments.</summary>
        public static readonly List<(string className, string member, object[] args)> Calls = new List<(string, string, object[])>();

        private readonly string className;

        protected AndroidJavaObject(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args) { Calls.Add((className, methodName, args)); }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            Calls.Add((className, fieldName, new object[0]));
            return default(FieldType);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
