// Stand-in for the Unity engine (headless): AndroidJavaObject and AndroidJavaClass. There is no Android (no Java VM) here:
// every call is reported and answers the default value of its type.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

        T Absent<T>(string member)
        {
            Debug.LogWarning("No Android here: " + m_ClassName + "." + member + " not called");
            return default(T);
        }

        public void Call(string methodName, params object[] args) { Absent<object>(methodName); }
        public T Call<T>(string methodName, params object[] args) { return Absent<T>(methodName); }
        public T CallStatic<T>(string methodName, params object[] args) { return Absent<T>(methodName); }
        public T GetStatic<T>(string fieldName) { return Absent<T>(fieldName); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
