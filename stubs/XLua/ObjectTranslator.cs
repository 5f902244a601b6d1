// Stand-in for xLua's ObjectTranslator, LuaDLL.Lua and Utils: C# objects live in Lua as userdata
// whose metatable comes from a generated wrapper (XLua.CSObjectWrap.<Type>Wrap.__Register) when
// one exists, or from reflection otherwise; Lua functions come back as delegates.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using KeraLua;
using XLua.LuaDLL;

namespace XLua
{
    public class ObjectTranslator
    {
        internal readonly LuaEnv Env;
        internal int MarkRef, WrapRef, FnIdRef;
        internal string PendingError;

        readonly List<object> _objects = new List<object>();
        readonly Dictionary<object, int> _ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        readonly List<KeraLua.LuaFunction> _keepAlive = new List<KeraLua.LuaFunction>();
        readonly Dictionary<Type, int> _typeMetas = new Dictionary<Type, int>();
        readonly Dictionary<Type, int> _classTables = new Dictionary<Type, int>();
        readonly Dictionary<(long, Type), Delegate> _delegates = new Dictionary<(long, Type), Delegate>();
        readonly HashSet<Type> _registering = new HashSet<Type>();
        int _userdataCacheRef;

        internal ObjectTranslator(LuaEnv env, IntPtr L)
        {
            Env = env;
            var lua = env.L;
            // The userdata cache is a plain table here and no __gc is set on object metatables, so
            // cached userdata and the objects in _objects stay alive for the life of the VM; xLua
            // keeps a weak cache and frees an object's slot when its userdata is collected.
            lua.NewTable();
            _userdataCacheRef = lua.Ref(LuaRegistry.Index);
        }

        static KeraLua.Lua S(IntPtr L) { return KeraLua.Lua.FromIntPtr(L); }

        internal LuaTable PopTable()
        {
            return new LuaTable(this, Env.L.Ref(LuaRegistry.Index));
        }

        /// <summary>Pushes a C# function wrapped so that a luaL_error inside it is raised by Lua.</summary>
        internal void PushCSFunction(IntPtr L, CSFunction fn)
        {
            var lua = S(L);
            KeraLua.LuaFunction tramp = (IntPtr ptr) =>
            {
                int n;
                try { n = fn(ptr); }
                catch (Exception e) { PendingError = "c# exception:" + e; n = 0; }
                if (PendingError != null)
                {
                    var s = S(ptr);
                    s.SetTop(0);
                    s.RawGetInteger(LuaRegistry.Index, MarkRef);
                    s.PushString(PendingError);
                    PendingError = null;
                    return 2;
                }
                return n;
            };
            _keepAlive.Add(tramp);
            lua.RawGetInteger(LuaRegistry.Index, WrapRef);
            lua.PushCFunction(tramp);
            lua.Call(1, 1);
        }

        /// <summary>Calls the function below the arguments above top + 1 and returns its results,
        /// the first one as firstType.</summary>
        internal object[] Call(int top, int nargs, Type firstType = null)
        {
            var L = Env.L;
            if (L.PCall(nargs, -1, 0) != LuaStatus.OK) Env.ThrowError(top);
            var results = new List<object>();
            for (int i = top + 1; i <= L.GetTop(); i++) results.Add(GetObject(L.Handle, i, (i == top + 1 ? firstType : null) ?? typeof(object)));
            L.SetTop(top);
            return results.ToArray();
        }

        #region push

        public void Push(IntPtr L, object o) { PushAny(L, o); }

        public void PushAny(IntPtr L, object o)
        {
            var lua = S(L);
            switch (o)
            {
                case null: lua.PushNil(); return;
                case bool b: lua.PushBoolean(b); return;
                case string s: lua.PushString(s); return;
                case int i: lua.PushInteger(i); return;
                case long l: lua.PushInteger(l); return;
                case float f: lua.PushNumber(f); return;
                case double d: lua.PushNumber(d); return;
                case LuaTable t: t.Push(lua); return;
            }
            if (o is Enum) { lua.PushInteger(Convert.ToInt64(o)); return; }
            PushObject(L, o);
        }

        void PushObject(IntPtr L, object o)
        {
            var lua = S(L);
            bool valueType = o.GetType().IsValueType;
            int id;
            if (valueType || !_ids.TryGetValue(o, out id))
            {
                id = _objects.Count;
                _objects.Add(o);
                if (!valueType) _ids[o] = id;
            }
            else
            {
                lua.RawGetInteger(LuaRegistry.Index, _userdataCacheRef);
                if (lua.RawGetInteger(-1, id) == LuaType.UserData) { lua.Remove(-2); return; }
                lua.Pop(2);
            }
            IntPtr block = lua.NewUserData(4);
            Marshal.WriteInt32(block, id);
            int meta = TypeMetatable(L, o.GetType());
            lua.RawGetInteger(LuaRegistry.Index, meta);
            lua.SetMetaTable(-2);
            if (!valueType)
            {
                lua.RawGetInteger(LuaRegistry.Index, _userdataCacheRef);
                lua.PushCopy(-2);
                lua.RawSetInteger(-2, id);
                lua.Pop(1);
            }
        }

        #endregion

        #region get

        public object FastGetCSObj(IntPtr L, int index)
        {
            var lua = S(L);
            if (lua.Type(index) != LuaType.UserData) return null;
            return _objects[Marshal.ReadInt32(lua.ToUserData(index))];
        }

        public object GetObject(IntPtr L, int index, Type type)
        {
            var lua = S(L);
            if (type.IsByRef) type = type.GetElementType();
            switch (lua.Type(index))
            {
                case LuaType.Nil:
                case LuaType.None:
                    return type.IsValueType ? Activator.CreateInstance(type) : null;
                case LuaType.Boolean:
                    return lua.ToBoolean(index);
                case LuaType.Number:
                    if (type.IsEnum) return Enum.ToObject(type, lua.ToInteger(index));
                    if (type == typeof(object)) return lua.IsInteger(index) ? (object)lua.ToInteger(index) : lua.ToNumber(index);
                    return Convert.ChangeType(lua.ToNumber(index), type);
                case LuaType.String:
                    if (type.IsEnum) return Enum.Parse(type, lua.ToString(index, false));
                    return lua.ToString(index, false);
                case LuaType.Function:
                    if (typeof(Delegate).IsAssignableFrom(type)) return GetDelegate(L, index, type);
                    if (type == typeof(LuaFunction))
                    {
                        lua.PushCopy(index);
                        return new LuaFunction(new LuaFunctionRef(this, lua.Ref(LuaRegistry.Index)));
                    }
                    break;
                case LuaType.UserData:
                    return FastGetCSObj(L, index);
                case LuaType.Table:
                    if (type == typeof(Type)) return ClassTableType(L, index);
                    break;
            }
            // A table read as any type other than Type comes back as a LuaTable, so a caller that
            // casts to its own type fails; xLua converts Lua tables into arrays, lists,
            // dictionaries and plain classes or structs.
            lua.PushCopy(index);
            return PopTable();
        }

        public void Get<T>(IntPtr L, int index, out T value)
        {
            value = (T)GetObject(L, index, typeof(T));
        }

        public T GetDelegate<T>(IntPtr L, int index) where T : class
        {
            return GetDelegate(L, index, typeof(T)) as T;
        }

        /// <summary>One delegate a Lua function and type, so += and -= of the same function pair up.</summary>
        Delegate GetDelegate(IntPtr L, int index, Type type)
        {
            var lua = S(L);
            if (lua.Type(index) != LuaType.Function) return null;
            lua.RawGetInteger(LuaRegistry.Index, FnIdRef);
            lua.PushCopy(index < 0 ? index - 1 : index);
            lua.Call(1, 1);
            long fnId = lua.ToInteger(-1);
            lua.Pop(1);
            if (_delegates.TryGetValue((fnId, type), out var cached)) return cached;

            lua.PushCopy(index);
            var function = new LuaFunctionRef(this, lua.Ref(LuaRegistry.Index));
            MethodInfo invoke = type.GetMethod("Invoke");
            var parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression call = Expression.Call(Expression.Constant(function), typeof(LuaFunctionRef).GetMethod("Invoke"),
                Expression.Constant(invoke.ReturnType),
                Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object)))));
            Expression body = invoke.ReturnType == typeof(void) ? (Expression)call : Expression.Convert(call, invoke.ReturnType);
            Delegate d = Expression.Lambda(type, body, parameters).Compile();
            _delegates[(fnId, type)] = d;
            return d;
        }

        internal class LuaFunctionRef
        {
            readonly ObjectTranslator _translator;
            readonly int _ref;

            public LuaFunctionRef(ObjectTranslator translator, int reference) { _translator = translator; _ref = reference; }

            public object Invoke(Type returnType, object[] args)
            {
                if (returnType == typeof(void)) { Call(args); return null; }
                object[] results = Call(args, returnType);
                return results.Length > 0 ? results[0] : (returnType.IsValueType ? Activator.CreateInstance(returnType) : null);
            }

            public object[] Call(object[] args, Type firstType = null)
            {
                var L = _translator.Env.L;
                int top = L.GetTop();
                L.RawGetInteger(LuaRegistry.Index, _ref);
                foreach (var a in args) _translator.PushAny(L.Handle, a);
                return _translator.Call(top, args.Length, firstType);
            }
        }

        #endregion

        #region types

        /// <summary>The registry ref of a type's object metatable, built on first use.</summary>
        int TypeMetatable(IntPtr L, Type type)
        {
            if (_typeMetas.TryGetValue(type, out int meta)) return meta;
            if (RegisterWrap(L, type) && _typeMetas.TryGetValue(type, out meta)) return meta;
            var lua = S(L);
            // A reflected type gets only __index in this stub, so assigning a field or property of
            // such an object from Lua raises an error, unlike xLua's reflection, which also sets
            // members.
            lua.NewTable();
            PushCSFunction(L, ptr => ReflectIndex(ptr, type));
            lua.SetField(-2, "__index");
            meta = lua.Ref(LuaRegistry.Index);
            _typeMetas[type] = meta;
            return meta;
        }

        /// <summary>Registers the type through its generated wrapper, when it has one.</summary>
        bool RegisterWrap(IntPtr L, Type type)
        {
            if (_registering.Contains(type)) return false;
            Type wrap = Type.GetType("XLua.CSObjectWrap." + type.Name + "Wrap, " + type.Assembly.FullName)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("XLua.CSObjectWrap." + type.Name + "Wrap")).FirstOrDefault(t => t != null);
            if (wrap == null) return false;
            _registering.Add(type);
            var lua = S(L);
            int top = lua.GetTop();
            wrap.GetMethod("__Register").Invoke(null, new object[] { L });
            lua.SetTop(top);
            return true;
        }

        internal void SetTypeMetatable(Type type, int meta) { _typeMetas[type] = meta; }
        internal void SetClassTable(Type type, int table) { _classTables[type] = table; }

        /// <summary>Pushes the table that stands for a class in CS.</summary>
        internal void PushClassTable(IntPtr L, Type type)
        {
            var lua = S(L);
            if (!_classTables.ContainsKey(type)) RegisterWrap(L, type);
            if (!_classTables.TryGetValue(type, out int table))
            {
                // A reflected class table has no __call or __newindex here, so calling it to
                // construct an object fails, and assigning a static member stores the value in the
                // table itself rather than in the C# field; xLua constructs and sets static
                // members through reflection.
                lua.NewTable();
                lua.PushString(type.AssemblyQualifiedName);
                lua.SetField(-2, "__type");
                lua.NewTable();
                PushCSFunction(L, ptr => ReflectStaticIndex(ptr, type));
                lua.SetField(-2, "__index");
                lua.SetMetaTable(-2);
                table = lua.Ref(LuaRegistry.Index);
                _classTables[type] = table;
            }
            lua.RawGetInteger(LuaRegistry.Index, table);
        }

        internal Type ClassTableType(IntPtr L, int index)
        {
            var lua = S(L);
            if (lua.Type(index) != LuaType.Table) return null;
            lua.PushString("__type");
            lua.RawGet(index < 0 ? index - 1 : index);
            string name = lua.ToString(-1, false);
            lua.Pop(1);
            return name != null ? Type.GetType(name) : null;
        }

        /// <summary>CS and its namespaces: a name is a type when one has that full name.</summary>
        internal void PushNamespace(string prefix)
        {
            var lua = Env.L;
            lua.NewTable();
            lua.NewTable();
            PushCSFunction(lua.Handle, ptr =>
            {
                var s = S(ptr);
                string full = prefix + s.ToString(2, false);
                Type type = FindType(full);
                if (type != null) PushClassTable(ptr, type);
                else PushNamespace(full + ".");
                s.PushCopy(2);
                s.PushCopy(-2);
                s.RawSet(1);
                return 1;
            });
            lua.SetField(-2, "__index");
            lua.SetMetaTable(-2);
        }

        static Type FindType(string fullName)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = asm.GetType(fullName);
                if (t != null) return t;
            }
            return null;
        }

        #endregion

        #region reflection

        const BindingFlags InstanceFlags = BindingFlags.Instance | BindingFlags.Public;
        const BindingFlags StaticFlags = BindingFlags.Static | BindingFlags.Public;

        int ReflectIndex(IntPtr L, Type type) { return Index(L, type, FastGetCSObj(L, 1), InstanceFlags); }
        int ReflectStaticIndex(IntPtr L, Type type) { return Index(L, type, null, StaticFlags); }

        int Index(IntPtr L, Type type, object target, BindingFlags flags)
        {
            string name = S(L).ToString(2, false);
            var field = type.GetField(name, flags);
            if (field != null) { PushAny(L, field.GetValue(target)); return 1; }
            var prop = type.GetProperty(name, flags);
            if (prop != null) { PushAny(L, prop.GetValue(target)); return 1; }
            var methods = type.GetMethods(flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
            if (methods.Length > 0)
            {
                bool isStatic = target == null;
                PushCSFunction(L, ptr => InvokeMethod(ptr, methods, isStatic));
                return 1;
            }
            S(L).PushNil();
            return 1;
        }

        /// <summary>Calls the overload whose parameter count fits; an instance method takes its
        /// object as the first argument (obj:Method(...)).</summary>
        int InvokeMethod(IntPtr L, MethodInfo[] methods, bool isStatic)
        {
            var lua = S(L);
            int first = isStatic ? 1 : 2;
            int argc = lua.GetTop() - first + 1;
            object target = isStatic ? null : FastGetCSObj(L, 1);
            // Overloads are told apart only by argument count and the rough check in ArgsFit;
            // params arrays, optional parameters and out or ref results are not handled, all of
            // which xLua's reflection supports.
            var method = methods.FirstOrDefault(m => m.GetParameters().Length == argc && ArgsFit(L, m, first))
                ?? methods.FirstOrDefault(m => m.GetParameters().Length == argc);
            if (method == null) return LuaDLL.Lua.luaL_error(L, "invalid arguments to " + methods[0].Name);
            var ps = method.GetParameters();
            var args = new object[argc];
            for (int i = 0; i < argc; i++) args[i] = GetObject(L, first + i, ps[i].ParameterType);
            object result;
            try { result = method.Invoke(target, args); }
            catch (TargetInvocationException e) { return LuaDLL.Lua.luaL_error(L, "c# exception:" + e.InnerException); }
            if (method.ReturnType == typeof(void)) return 0;
            PushAny(L, result);
            return 1;
        }

        bool ArgsFit(IntPtr L, MethodInfo m, int first)
        {
            var lua = S(L);
            var ps = m.GetParameters();
            for (int i = 0; i < ps.Length; i++)
            {
                Type pt = ps[i].ParameterType;
                switch (lua.Type(first + i))
                {
                    case LuaType.String: if (pt != typeof(string) && !pt.IsEnum && pt != typeof(object)) return false; break;
                    case LuaType.Number: if (!pt.IsPrimitive && !pt.IsEnum && pt != typeof(object)) return false; break;
                    case LuaType.UserData:
                        var o = FastGetCSObj(L, first + i);
                        if (o != null && !pt.IsInstanceOfType(o)) return false;
                        break;
                    case LuaType.Table: if (pt != typeof(Type) && pt != typeof(LuaTable) && pt != typeof(object)) return false; break;
                }
            }
            return true;
        }

        #endregion
    }

    public static class Utils
    {
        /// <summary>Pushes the object metatable and its method, getter and setter tables.</summary>
        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int meta_count, int method_count, int getter_count, int setter_count, int type_id = -1)
        {
            var lua = KeraLua.Lua.FromIntPtr(L);
            lua.NewTable();
            lua.NewTable();
            lua.NewTable();
            lua.NewTable();
        }

        public static void RegisterFunc(IntPtr L, int idx, string name, CSFunction func)
        {
            var lua = KeraLua.Lua.FromIntPtr(L);
            ObjectTranslatorPool.Instance.Find(L).PushCSFunction(L, func);
            lua.SetField(idx - 1, name);
        }

        /// <summary>Makes __index look up methods, then getters; __newindex calls the setters.</summary>
        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, CSFunction csIndexer, CSFunction csNewIndexer, Type base_type, CSFunction arrayIndexer, CSFunction arrayNewIndexer)
        {
            // The indexer functions, base_type and both array indexers are ignored here, so
            // members inherited from a base class and integer-keyed indexing are not reachable
            // through the wrapper's metatable, whereas xLua falls back to them.
            var lua = KeraLua.Lua.FromIntPtr(L);
            int top = lua.GetTop();
            lua.LoadString(@"
local meta, methods, getters, setters = ...
meta.__index = function(obj, key)
    local m = methods[key]
    if m ~= nil then return m end
    local g = getters[key]
    if g ~= nil then return g(obj) end
    return nil
end
meta.__newindex = function(obj, key, value)
    local s = setters[key]
    if s == nil then error('no setter for ' .. tostring(key), 2) end
    s(obj, value)
end", "wrap");
            for (int i = top - 3; i <= top; i++) lua.PushCopy(i);
            lua.Call(4, 0);
            lua.SetTop(top - 3);
            translator.SetTypeMetatable(type, lua.Ref(LuaRegistry.Index));
        }

        /// <summary>Pushes the class table and its static getter and setter tables.</summary>
        public static void BeginClassRegister(Type type, IntPtr L, CSFunction creator, int class_field_count, int static_getter_count, int static_setter_count)
        {
            var lua = KeraLua.Lua.FromIntPtr(L);
            var translator = ObjectTranslatorPool.Instance.Find(L);
            lua.NewTable();
            lua.PushString(type.AssemblyQualifiedName);
            lua.SetField(-2, "__type");
            translator.PushCSFunction(L, creator);
            lua.SetField(-2, "__create");
            lua.NewTable();
            lua.NewTable();
        }

        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator)
        {
            var lua = KeraLua.Lua.FromIntPtr(L);
            int top = lua.GetTop();
            lua.LoadString(@"
local cls, getters, setters = ...
local create = rawget(cls, '__create')
setmetatable(cls, {
    __index = function(t, key)
        local g = getters[key]
        if g ~= nil then return g() end
        return nil
    end,
    __newindex = function(t, key, value)
        local s = setters[key]
        if s == nil then error('no static setter for ' .. tostring(key), 2) end
        s(value)
    end,
    __call = function(t, ...) return create(t, ...) end,
})", "wrap");
            for (int i = top - 2; i <= top; i++) lua.PushCopy(i);
            lua.Call(3, 0);
            lua.SetTop(top - 2);
            translator.SetClassTable(type, lua.Ref(LuaRegistry.Index));
        }
    }
}

namespace XLua.LuaDLL
{
    /// <summary>A C function as the wrappers write them (the game declares the same shape as
    /// lua_CSFunction); method groups convert to either.</summary>
    public delegate int CSFunction(IntPtr L);

    /// <summary>The Lua C API under the names the generated wrappers call.</summary>
    public static class Lua
    {
        static KeraLua.Lua S(IntPtr L) { return KeraLua.Lua.FromIntPtr(L); }

        public static int lua_gettop(IntPtr L) { return S(L).GetTop(); }
        public static double lua_tonumber(IntPtr L, int index) { return S(L).ToNumber(index); }
        public static bool lua_toboolean(IntPtr L, int index) { return S(L).ToBoolean(index); }
        public static string lua_tostring(IntPtr L, int index) { return S(L).ToString(index, false); }
        public static void lua_pushnumber(IntPtr L, double number) { S(L).PushNumber(number); }
        public static void lua_pushboolean(IntPtr L, bool value) { S(L).PushBoolean(value); }
        public static int xlua_tointeger(IntPtr L, int index) { return (int)S(L).ToInteger(index); }
        public static void xlua_pushinteger(IntPtr L, int value) { S(L).PushInteger(value); }

        public static bool xlua_is_eq_str(IntPtr L, int index, string str)
        {
            return S(L).Type(index) == LuaType.String && S(L).ToString(index, false) == str;
        }

        /// <summary>Marks a Lua error for the running C# function; Lua raises it once the function
        /// has returned, so no longjmp crosses a managed frame.</summary>
        public static int luaL_error(IntPtr L, string message)
        {
            // Unlike the C luaL_error, which never returns, this one does, so any code the calling
            // function runs after it still takes effect before the error is raised.
            ObjectTranslatorPool.Instance.Find(L).PendingError = message;
            return 0;
        }
    }
}
