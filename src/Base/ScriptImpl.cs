using System;
using System.IO;

namespace Base
{
    /// <summary>
    /// The script backend's base: it runs nothing itself.
    /// </summary>
    public class ScriptImpl
    {
        public virtual void Init(Action onCompleted)
        {
            if (onCompleted != null) onCompleted();
        }

        public virtual void DoFile(string luaFileName) { }

        public virtual T GetFunction<T>(string functionName) { return default(T); }

        public virtual void CallFunction(string functionName, params object[] args) { }

        public virtual void CallTableFunction(string tableName, string functionName, params object[] args) { }

        public virtual object GetProperty(string tableName, string propertyName) { return null; }

        public virtual void SetProperty(string tableName, string propertyName, object value) { }

        /// <summary>
        /// The bytes of that file under AppDataScriptUrl, or null when it is not there.
        /// </summary>
        public byte[] ReadScriptFile(string filename)
        {
            string path = Utility.AppDataScriptUrl + filename;
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }
    }
}
