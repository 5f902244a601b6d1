/*
 * Runs Lua scripts through an xLua LuaEnv created once the base initialisation completes, with a
 * loader that routes every require through ReadScriptFile. Later calls look up globals, global
 * tables and their functions by name. Most of them do nothing or return null while the environment
 * doesn't exist yet.
 */
using System;
using Base;
using UnityEngine;
using XLua;

public class XluaScriptImpl : ScriptImpl
{
    private LuaEnv _luaenv = null;

    public XluaScriptImpl()
    {

    }

    public override void Init(Action onCompleted)
    {
        base.Init(delegate
        {
            _luaenv = new LuaEnv();
            _luaenv.AddLoader((ref string filename) =>
            {
                return ReadScriptFile(filename);
            });
            
            // onCompleted fires only after the environment and loader exist, so callers can run
            // scripts from inside it.
            if (onCompleted != null) onCompleted();
        });
    }

    public override void DoFile(string luaFileName)
    {
        if (_luaenv != null)
        {
            // Loads the file as a Lua module, so a name that was already required is not run
            // again.
            _luaenv.DoString("require '" + luaFileName + "'", "chunk", null);
        }
    }

    public override T GetFunction<T>(string functionName)
    {
        // A fresh table that is its own metatable with __index pointing at the globals, so a name
        // missing from it is read from the global table.
        LuaTable meta = _luaenv.NewTable();
        meta.Set("__index", _luaenv.Global);
        meta.SetMetaTable(meta);        
        return meta.Get<T>(functionName);
    }

    public override void CallFunction(string functionName, params object[] args)
    {
        if (_luaenv != null)
        {
            LuaTable meta = _luaenv.NewTable();
            meta.Set("__index", _luaenv.Global);
            meta.SetMetaTable(meta);

            meta.Set("self", this);

            LuaFunction luaLogic;
            // Reads the name through that table, so the global function is found; a missing name
            // leaves luaLogic null and nothing runs.
            meta.Get(functionName, out luaLogic);
            if (luaLogic != null)
            {
                luaLogic.Call(args);
            }
        }
    }

    public override void CallTableFunction(string tableName, string functionName, params object[] args)
    {
        if (_luaenv != null)
        {
            // Missing tables or functions are skipped without error.
            var table = _luaenv.Global.Get<LuaTable>(tableName);
            if (table != null)
            {
                var func = table.Get<LuaFunction>(functionName);
                if (func != null)
                {
                    func.Call(args);
                }
            }
        }
    }

    public override object GetProperty(string tableName, string propertyName)
    {
        if (_luaenv != null)
        {
            var table = _luaenv.Global.Get<LuaTable>(tableName);
            if (table != null)
            {
                return table.Get<object>(propertyName);
            }
            else
            {
                return null;
            }
        }
        return null;
    }

    public override void SetProperty(string tableName, string propertyName, object value)
    {
        if (_luaenv != null)
        {
            var table = _luaenv.Global.Get<LuaTable>(tableName);
            if (table != null)
            {
                table.Set(propertyName, value);
            }
        }
    }
}
