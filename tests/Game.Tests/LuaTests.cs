/*
 * Runs Lua through the XLua backend: Backend writes a script under AppDataScriptUrl and runs it
 * with Core.ScriptImpl, booting with Lua enabled first unless told not to. The tests reach Lua
 * globals, functions and tables from C#, drive AreaManager from Lua through its CS wrapper, and
 * check that C# exceptions come back to pcall as Lua errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Base;
using UnityEngine;
using Xunit;

public class LuaTests
{
    static XluaScriptImpl Backend(string script, bool boot = true)
    {
        if (boot) Host.Boot(true);
        File.WriteAllText(Utility.AppDataScriptUrl + "LuaTest.lua", script);
        Core.ScriptImpl.DoFile("LuaTest.lua");
        return (XluaScriptImpl)Core.ScriptImpl;
    }

    [Fact]
    public void BackendRunsFilesOnceAndReachesFunctionsAndTables()
    {
        // Because the script increments count from (count or 0), count staying at 1 after a second
        // DoFile shows that the file runs only once.
        var lua = Backend("count = (count or 0) + 1\nfunction Twice(x) return x * 2 end\nfunction Bump(n) count = count + n end\n" +
                          "function Add(a, b) return a + b end\n" +
                          "T = { n = 1 }\nfunction T.add(a, b) T.n = T.n + a + b end");
        lua.DoFile("LuaTest.lua");
        Assert.Equal(1L, lua.GetProperty("_G", "count"));
        // Lua functions are called through delegate types, so 4 comes back doubled as the double 8
        // and 20 + 22 as the int 42.
        Assert.Equal(8.0, lua.GetFunction<Func<double, double>>("Twice")(4));
        Assert.Equal(42, lua.GetFunction<Func<int, int, int>>("Add")(20, 22));
        // Bump raises count from 1 to 11, a call to a function that does not exist does not throw,
        // and Lua integers come back as long.
        lua.CallFunction("Bump", 10);
        lua.CallFunction("NoSuchFunction");
        Assert.Equal(11L, lua.GetProperty("_G", "count"));
        // T.n grows from 1 by 2 + 3 to 6.
        lua.CallTableFunction("T", "add", 2, 3);
        Assert.Equal(6L, lua.GetProperty("T", "n"));
        lua.SetProperty("T", "n", "set");
        Assert.Equal("set", lua.GetProperty("T", "n"));
        Assert.Null(lua.GetProperty("Missing", "n"));
    }

    [Fact]
    public void ScriptsReachAreaManagerThroughItsWrapper()
    {
        Transform canvas = Host.Boot(true);
        Host.Click(canvas, "UIMainMenuPanel/Bottom/BT_Start");
        Host.Frames(10);
        // Boot is skipped here so the session already started by the click is kept; the script
        // records TwoWay before setting it, the first block's name and the first block handed to a
        // '+' handler, and uses pcall to catch the error from an invalid '*' operator.
        var lua = Backend(@"
local area = CS.AreaManager.Instance
before = area.TwoWay
area.TwoWay = true
first = area:GetBlock(0).name
changed = {}
area:BlockChangedEvent('+', function(block) changed.first = changed.first or block.name end)
ok, err = pcall(function() area:BlockChangedEvent('*', function() end) end)
", false);
        Assert.Equal(false, lua.GetProperty("_G", "before"));
        Assert.True(AreaManager.Instance.TwoWay);
        Assert.Equal("Block_0_0", lua.GetProperty("_G", "first"));
        Assert.Equal(false, lua.GetProperty("_G", "ok"));
        Assert.Contains("invalid arguments to AreaManager.BlockChangedEvent", (string)lua.GetProperty("_G", "err"));
        // After 1100 frames the first block has changed and the handler has recorded Block_0_0.
        Host.Frames(1100);
        Assert.Equal("Block_0_0", lua.GetProperty("changed", "first"));
    }

    [Fact]
    public void CSharpExceptionsComeBackAsLuaErrors()
    {
        Host.Boot(true);
        // AreaManager is set up with a single checkpoint, and then StartPass receives nil from
        // Lua; the resulting NullReferenceException reaches pcall as an error message prefixed
        // with "c# exception:".
        AreaManager.Instance.Init(null, new List<string>(), PassModeTemplate.NCd_Cp_Tp, new List<PassCfgInfo> { new PassCfgInfo { Type = PassCfgInfo.PointType.CheckPoint } }, 0, null, null);
        File.WriteAllText(Utility.AppDataScriptUrl + "LuaError.lua", "ok, err = pcall(function() CS.AreaManager.Instance:StartPass(nil, 0) end)");
        Core.ScriptImpl.DoFile("LuaError.lua");
        Assert.Equal(false, Core.ScriptImpl.GetProperty("_G", "ok"));
        Assert.Contains("c# exception:System.NullReferenceException", (string)Core.ScriptImpl.GetProperty("_G", "err"));
    }
}
