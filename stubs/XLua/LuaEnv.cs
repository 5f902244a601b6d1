// Stand-in for xLua, written from the game's calls, on a real Lua 5.4 VM (KeraLua): LuaEnv,
// LuaTable, the C API names the generated wrappers use (XLua.LuaDLL.Lua), ObjectTranslator and
// Utils, and the global CS through which scripts reach C# types.
using System;
using System.Collections.Generic;
using KeraLua;

namespace XLua
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }

    public delegate byte[] CustomLoader(ref string filepath);

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message) { }
    }

    public class LuaEnv
    {
        internal readonly KeraLua.Lua L;
        internal readonly ObjectTranslator translator;
        readonly List<CustomLoader> _loaders = new List<CustomLoader>();

        // Wrapped C# functions: a result led by the error mark is raised as a Lua error here, on
        // the Lua side, so no error unwinds through a managed frame.
        const string Bootstrap = @"
local MARK, fnids, nextid = ...
local function check(a, ...)
    if rawequal(a, MARK) then error((...), 2) end
    return a, ...
end
local function wrap(f) return function(...) return check(f(...)) end end
local function fnid(f)
    local id = fnids[f]
    if not id then id = nextid[1]; nextid[1] = id + 1; fnids[f] = id end
    return id
end
return wrap, fnid";

        public LuaEnv()
        {
            L = new KeraLua.Lua();
            translator = new ObjectTranslator(this, L.Handle);
            ObjectTranslatorPool.Instance.Add(L.Handle, translator);

            if (L.LoadString(Bootstrap, "xlua") != LuaStatus.OK) throw new LuaException(L.ToString(-1, false));
            L.NewTable();
            translator.MarkRef = L.Ref(LuaRegistry.Index);
            L.RawGetInteger(LuaRegistry.Index, translator.MarkRef);
            L.NewTable();
            L.NewTable();
            L.PushString("k");
            L.SetField(-2, "__mode");
            L.SetMetaTable(-2);
            L.NewTable();
            L.PushInteger(1);
            L.RawSetInteger(-2, 1);
            L.Call(3, 2);
            translator.FnIdRef = L.Ref(LuaRegistry.Index);
            translator.WrapRef = L.Ref(LuaRegistry.Index);

            translator.PushCSFunction(L.Handle, Print);
            L.SetGlobal("print");
            translator.PushCSFunction(L.Handle, TypeOf);
            L.SetGlobal("typeof");
            translator.PushNamespace("");
            L.SetGlobal("CS");

            // The loaders are asked before Lua's own searchers.
            L.GetGlobal("package");
            L.GetField(-1, "searchers");
            L.GetGlobal("table");
            L.GetField(-1, "insert");
            L.PushCopy(-3);
            L.PushInteger(2);
            translator.PushCSFunction(L.Handle, Searcher);
            L.Call(3, 0);
            L.SetTop(0);
        }

        public LuaTable Global
        {
            get
            {
                L.PushGlobalTable();
                return translator.PopTable();
            }
        }

        public void AddLoader(CustomLoader loader) { _loaders.Add(loader); }

        public LuaTable NewTable()
        {
            L.NewTable();
            return translator.PopTable();
        }

        /// <summary>
        /// The env argument is ignored in this stub, so the chunk always runs with the global table
        /// as its environment; xLua makes a given env table the chunk's environment.
        /// </summary>
        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            int top = L.GetTop();
            if (L.LoadString(chunk, chunkName) != LuaStatus.OK) ThrowError(top);
            return translator.Call(top, 0);
        }

        internal void ThrowError(int top)
        {
            string msg = L.ToString(-1, false);
            L.SetTop(top);
            throw new LuaException(msg);
        }

        int Print(IntPtr ptr)
        {
            var lua = KeraLua.Lua.FromIntPtr(ptr);
            var parts = new List<string>();
            for (int i = 1; i <= lua.GetTop(); i++) parts.Add(lua.ToString(i, true) ?? "nil");
            lua.SetTop(0);
            UnityEngine.Debug.Log("LUA: " + string.Join("\t", parts));
            return 0;
        }

        int TypeOf(IntPtr ptr)
        {
            translator.PushAny(ptr, translator.ClassTableType(ptr, 1));
            return 1;
        }

        int Searcher(IntPtr ptr)
        {
            string name = LuaDLL.Lua.lua_tostring(ptr, 1);
            foreach (var loader in _loaders)
            {
                string file = name;
                byte[] bytes = loader(ref file);
                if (bytes == null) continue;
                var lua = KeraLua.Lua.FromIntPtr(ptr);
                if (lua.LoadBuffer(bytes, "@" + file) != LuaStatus.OK) return LuaDLL.Lua.luaL_error(ptr, lua.ToString(-1, false));
                lua.PushString(file);
                return 2;
            }
            KeraLua.Lua.FromIntPtr(ptr).PushString("\n\tno custom loader found '" + name + "'");
            return 1;
        }
    }

    /// <summary>
    /// LuaTable has no Dispose in this stub, so the registry reference it holds is never released;
    /// xLua's LuaTable frees its reference when it is disposed.
    /// </summary>
    public class LuaTable
    {
        readonly ObjectTranslator _translator;
        internal readonly int Ref;

        internal LuaTable(ObjectTranslator translator, int reference)
        {
            _translator = translator;
            Ref = reference;
        }

        internal void Push(KeraLua.Lua L) { L.RawGetInteger(LuaRegistry.Index, Ref); }

        /// <summary>Reads a member, honouring the table's metatable, as T.</summary>
        public T Get<T>(string key)
        {
            T value;
            Get(key, out value);
            return value;
        }

        public void Get<TKey, TValue>(TKey key, out TValue value)
        {
            var L = _translator.Env.L;
            int top = L.GetTop();
            Push(L);
            _translator.PushAny(L.Handle, key);
            L.GetTable(-2);
            value = (TValue)_translator.GetObject(L.Handle, -1, typeof(TValue));
            L.SetTop(top);
        }

        public void Set<TKey, TValue>(TKey key, TValue value)
        {
            var L = _translator.Env.L;
            int top = L.GetTop();
            Push(L);
            _translator.PushAny(L.Handle, key);
            _translator.PushAny(L.Handle, value);
            L.SetTable(-3);
            L.SetTop(top);
        }

        public void SetMetaTable(LuaTable metaTable)
        {
            var L = _translator.Env.L;
            int top = L.GetTop();
            Push(L);
            metaTable.Push(L);
            L.SetMetaTable(-2);
            L.SetTop(top);
        }
    }

    public class LuaFunction
    {
        readonly ObjectTranslator.LuaFunctionRef _function;

        internal LuaFunction(ObjectTranslator.LuaFunctionRef function) { _function = function; }

        public object[] Call(params object[] args) { return _function.Call(args); }
    }

    public class ObjectTranslatorPool
    {
        public static readonly ObjectTranslatorPool Instance = new ObjectTranslatorPool();
        readonly Dictionary<IntPtr, ObjectTranslator> _translators = new Dictionary<IntPtr, ObjectTranslator>();

        internal void Add(IntPtr L, ObjectTranslator translator) { _translators[L] = translator; }

        public ObjectTranslator Find(IntPtr L) { return _translators[L]; }
    }
}
