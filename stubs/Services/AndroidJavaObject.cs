// Plain stand-in for Unity's Android bridge: the "device" answers the package-info calls of Version.cs, with
// versionName read from the project's version setting, ProjectSettings/Version.txt beside the program.
using System;
using System.IO;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName);
        }

        public T Get<T>(string fieldName)
        {
            return Answer<T>(fieldName);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Answer<T>(fieldName);
        }

        static T Answer<T>(string name)
        {
            switch (name)
            {
                case "versionName":
                    return (T)(object)File.ReadAllText(
                        Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Version.txt")).Trim();
                case "getPackageName":
                    return (T)(object)"com.example.game";
                case "GET_ACTIVITIES":
                    return (T)(object)1;
                default:
                    return (T)(object)new AndroidJavaObject();
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
