/*
 * Exposes the AreaManager class to Lua scripts running under xLua. __Register fills the per-object
 * method, getter and setter tables and the class-level table for one Lua state, and each static
 * callback then serves one Lua call. Each callback finds the ObjectTranslator for the calling
 * state, takes the AreaManager from stack slot 1 when it works on an instance, converts the other
 * slots to C# values, calls the matching member and pushes any result back. Callbacks return how
 * many values they left on the Lua stack, and C# exceptions are caught and reported as Lua errors.
 * The two event entries take a "+" or "-" string plus a delegate, to subscribe or unsubscribe.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
namespace XLua.CSObjectWrap
{
    /// <summary>
    /// Holds no state, and all its work is in static callbacks. One set of functions therefore
    /// serves every Lua state and every AreaManager instance, and each call finds its own
    /// translator from the state pointer.
    /// </summary>
    public class AreaManagerWrap
    {
        /// <summary>
        /// Empty constructor; nothing in this class needs an instance to do its work.
        /// </summary>
        public AreaManagerWrap() { }

        /// <summary>
        /// Runs once per Lua state before scripts touch AreaManager. It only installs function
        /// entries and creates no AreaManager object.
        /// </summary>
        public static void __Register(IntPtr L)
        {
            // The translator belongs to this Lua state and maps Lua userdata to C# objects and
            // back. Every callback below looks it up again from the same pointer.
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            Type dataType = typeof(AreaManager);

            // Opens the tables for AreaManager instances. The counts 15, 12 and 12 match the
            // method, getter and setter entries registered next, so adding or removing a member
            // means changing both the entry and its count. While registration is open, the method
            // table is at -3, the getter table at -2 and the setter table at -1, which is why each
            // RegisterFunc below passes one of those indexes.
            Utils.BeginObjectRegister(dataType, L, translator, 0, 15, 12, 12, -1);
            Utils.RegisterFunc(L, -3, "Init", _m_Init);
            Utils.RegisterFunc(L, -3, "UnInit", _m_UnInit);
            Utils.RegisterFunc(L, -3, "DestoryAll", _m_DestoryAll);
            Utils.RegisterFunc(L, -3, "Start", _m_Start);
            Utils.RegisterFunc(L, -3, "StartPass", _m_StartPass);
            Utils.RegisterFunc(L, -3, "Restart", _m_Restart);
            Utils.RegisterFunc(L, -3, "ReturnPassPointToPool", _m_ReturnPassPointToPool);
            Utils.RegisterFunc(L, -3, "OnPlayerSamplePointUpdate", _m_OnPlayerSamplePointUpdate);
            Utils.RegisterFunc(L, -3, "OnIdle", _m_OnIdle);
            Utils.RegisterFunc(L, -3, "GetBlock", _m_GetBlock);
            Utils.RegisterFunc(L, -3, "UpdateSceneSetting", _m_UpdateSceneSetting);
            Utils.RegisterFunc(L, -3, "OnOutOfRoadway", _m_OnOutOfRoadway);
            Utils.RegisterFunc(L, -3, "UnloadScene", _m_UnloadScene);
            // Events go in the method table. Lua calls obj:BlockChangedEvent("+", fn) or
            // obj:BlockChangedEvent("-", fn), and the handler chooses between add and remove from
            // the string.
            Utils.RegisterFunc(L, -3, "BlockChangedEvent", _e_BlockChangedEvent);
            Utils.RegisterFunc(L, -3, "SceneSettingUpdateEvent", _e_SceneSettingUpdateEvent);

            // Getters and setters for the same name sit in separate tables. A Lua read such as
            // obj.PlayerUID runs the getter, and an assignment runs the matching setter registered
            // at -1.
            Utils.RegisterFunc(L, -2, "PlayerUID", _g_get_PlayerUID);
            Utils.RegisterFunc(L, -2, "OutOfRoadwayEvent", _g_get_OutOfRoadwayEvent);
            Utils.RegisterFunc(L, -2, "EnableRealtimeLightRoot", _g_get_EnableRealtimeLightRoot);
            Utils.RegisterFunc(L, -2, "PreLoadSceneBlockCount", _g_get_PreLoadSceneBlockCount);
            Utils.RegisterFunc(L, -2, "UsingBlockCountMax", _g_get_UsingBlockCountMax);
            Utils.RegisterFunc(L, -2, "TotalMileage", _g_get_TotalMileage);
            Utils.RegisterFunc(L, -2, "AreaRoot", _g_get_AreaRoot);
            Utils.RegisterFunc(L, -2, "UsingBlocks", _g_get_UsingBlocks);
            Utils.RegisterFunc(L, -2, "HasCountdown", _g_get_HasCountdown);
            Utils.RegisterFunc(L, -2, "HasCheckPoint", _g_get_HasCheckPoint);
            Utils.RegisterFunc(L, -2, "HasTerminalPoint", _g_get_HasTerminalPoint);
            Utils.RegisterFunc(L, -2, "TwoWay", _g_get_TwoWay);

            // Each name here has a getter above, so every instance property visible to Lua can
            // also be assigned from Lua.
            Utils.RegisterFunc(L, -1, "PlayerUID", _s_set_PlayerUID);
            Utils.RegisterFunc(L, -1, "OutOfRoadwayEvent", _s_set_OutOfRoadwayEvent);
            Utils.RegisterFunc(L, -1, "EnableRealtimeLightRoot", _s_set_EnableRealtimeLightRoot);
            Utils.RegisterFunc(L, -1, "PreLoadSceneBlockCount", _s_set_PreLoadSceneBlockCount);
            Utils.RegisterFunc(L, -1, "UsingBlockCountMax", _s_set_UsingBlockCountMax);
            Utils.RegisterFunc(L, -1, "TotalMileage", _s_set_TotalMileage);
            Utils.RegisterFunc(L, -1, "AreaRoot", _s_set_AreaRoot);
            Utils.RegisterFunc(L, -1, "UsingBlocks", _s_set_UsingBlocks);
            Utils.RegisterFunc(L, -1, "HasCountdown", _s_set_HasCountdown);
            Utils.RegisterFunc(L, -1, "HasCheckPoint", _s_set_HasCheckPoint);
            Utils.RegisterFunc(L, -1, "HasTerminalPoint", _s_set_HasTerminalPoint);
            Utils.RegisterFunc(L, -1, "TwoWay", _s_set_TwoWay);

            // Ends the instance registration and attaches the three filled tables to AreaManager
            // userdata. The null arguments pass no extra handlers.
            Utils.EndObjectRegister(dataType, L, translator, null, null,
                null, null, null);

            // The class-level table is what Lua sees as the AreaManager type itself. Calling it
            // runs __CreateInstance, and it carries the static Instance getter and the static
            // MarkPointLayer getter and setter, matching the counts 2 and 1.
            Utils.BeginClassRegister(dataType, L, __CreateInstance, 1, 2, 1);
            // Instance has a getter only, so Lua can read the shared object but cannot replace it
            // through this binding.
            Utils.RegisterFunc(L, -2, "Instance", _g_get_Instance);
            Utils.RegisterFunc(L, -2, "MarkPointLayer", _g_get_MarkPointLayer);
            Utils.RegisterFunc(L, -1, "MarkPointLayer", _s_set_MarkPointLayer);

            Utils.EndClassRegister(dataType, L, translator);
        }

        /// <summary>
        /// The attribute marks the static method as a native callback target. Ahead-of-time
        /// platforms need this before a managed method can be handed to the Lua C library.
        /// </summary>
        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int __CreateInstance(IntPtr L)
        {

            // Lua calls the class table, so slot 1 holds that table, and a stack top of exactly 1
            // means no constructor arguments. AreaManager() creates an object, while
            // AreaManager(x) skips this branch and reaches the argument error below.
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                if (LuaAPI.lua_gettop(L) == 1)
                {

                    // Builds a new object that is separate from AreaManager.Instance. Lua code
                    // that expects the shared manager should read Instance instead.
                    AreaManager gen_ret = new AreaManager();
                    // Push wraps the object so that later colon calls can recover it through
                    // FastGetCSObj. The returned 1 is the number of results left on the Lua stack.
                    translator.Push(L, gen_ret);
                    return 1;
                }

            }
            catch (System.Exception gen_e)
            {
                // The exception's ToString text, stack trace included, becomes the Lua error
                // message. The value luaL_error returns is handed back as the callback's result.
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            // Reached only when the argument count did not match and nothing threw.
            return LuaAPI.luaL_error(L, "invalid arguments to AreaManager constructor!");
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _m_Init(IntPtr L)
        {
            // Expects the colon form obj:Init(root, paths, template, cfgs, uid, cb, param), so the
            // arguments run from slot 2 through slot 8 in that order.
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // FastGetCSObj maps the userdata in slot 1 back to its C# object. If slot 1 holds
                // an object of another type, the cast throws and the catch turns that into a Lua
                // error.
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                UnityEngine.Transform _stageProliferationRoot = (UnityEngine.Transform)translator.GetObject(L, 2, typeof(UnityEngine.Transform));
                // GetObject converts slot 3 to the requested list type, and the cast gives it the
                // static type that Init's parameter needs.
                System.Collections.Generic.List<string> _scenePathList = (System.Collections.Generic.List<string>)translator.GetObject(L, 3, typeof(System.Collections.Generic.List<string>));
                PassModeTemplate _template;translator.Get(L, 4, out _template);
                System.Collections.Generic.List<PassCfgInfo> _passCfgList = (System.Collections.Generic.List<PassCfgInfo>)translator.GetObject(L, 5, typeof(System.Collections.Generic.List<PassCfgInfo>));
                // The player id is passed as a plain integer; this binding makes no range or
                // validity check.
                int _playerUID = LuaAPI.xlua_tointeger(L, 6);
                // The Lua function in slot 7 is wrapped as an Action<CreateAreaResult> so that C#
                // code can call back into Lua. Slot 8 is read as a plain object and passed beside
                // it as the callback's parameter.
                System.Action<CreateAreaResult> _createAreaCompleteCb = translator.GetDelegate<System.Action<CreateAreaResult>>(L, 7);
                System.Object _createAreaCompleteCbParam = (System.Object)translator.GetObject(L, 8, typeof(System.Object));
                
                    // Init's AsyncRequest result goes back to Lua, so scripts can hold the request
                    // object as well as the callback passed in slot 7.
                    Base.AsyncRequest gen_ret = gen_to_be_invoked.Init( _stageProliferationRoot, _scenePathList, _template, _passCfgList, _playerUID, _createAreaCompleteCb, _createAreaCompleteCbParam );
                    translator.Push(L, gen_ret);
                
                
                // One result, the pushed AsyncRequest, is left on the stack.
                return 1;
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _m_UnInit(IntPtr L)
        {
            // UnInit takes only self and gives Lua nothing back, hence the result count of 0.
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                
                gen_to_be_invoked.UnInit(  );
                
                
                return 0;
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _m_DestoryAll(IntPtr L)
        {
            // The Lua name keeps the member's spelling DestoryAll, so scripts must call it exactly
            // that way.
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                
                gen_to_be_invoked.DestoryAll(  );
                
                
                return 0;
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _m_Start(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // The start position is read from slot 2 as a LanePoint through the out overload
                // of Get, then passed to Start.
                LanePoint _startPos;translator.Get(L, 2, out _startPos);
                
                gen_to_be_invoked.Start( _startPos );
                
                
                return 0;
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _m_StartPass(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // Slot 2 is converted to InfiniteRoadway; a value of another type fails the cast
                // and is reported as a Lua error.
                InfiniteRoadway _roadway = (InfiniteRoadway)translator.GetObject(L, 2, typeof(InfiniteRoadway));
                // Lua numbers are doubles, and the cast to float drops precision. A Z of 0.1
                // arrives as the nearest float, about 0.100000001.
                float _startPosZ = (float)LuaAPI.lua_tonumber(L, 3);
                
                gen_to_be_invoked.StartPass( _roadway, _startPosZ );
                
                
                return 0;
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _m_Restart(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                
                // Restart takes no arguments beyond self and returns nothing to Lua.
                gen_to_be_invoked.Restart(  );
                
                
                return 0;
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _m_ReturnPassPointToPool(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // The point type comes from slot 2 and the GameObject from slot 3, and the two are
                // passed together to ReturnPassPointToPool.
                PassCfgInfo.PointType _passPointType;translator.Get(L, 2, out _passPointType);
                UnityEngine.GameObject _passPointGO = (UnityEngine.GameObject)translator.GetObject(L, 3, typeof(UnityEngine.GameObject));
                
                gen_to_be_invoked.ReturnPassPointToPool( _passPointType, _passPointGO );
                
                
                return 0;
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _m_OnPlayerSamplePointUpdate(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // The player's sample point is read from slot 2 as a LanePoint, and nothing is
                // returned to Lua.
                LanePoint _samplePointData;translator.Get(L, 2, out _samplePointData);
                
                gen_to_be_invoked.OnPlayerSamplePointUpdate( _samplePointData );
                
                
                return 0;
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _m_OnIdle(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                
                // OnIdle takes only self; the result count of 0 means Lua receives no values.
                gen_to_be_invoked.OnIdle(  );
                
                
                return 0;
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _m_GetBlock(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // The index is read as an integer from slot 2 and passed straight to GetBlock.
                // This binding does no bounds check, so any range rule belongs to GetBlock.
                int _index = LuaAPI.xlua_tointeger(L, 2);
                
                    BlockObject gen_ret = gen_to_be_invoked.GetBlock( _index );
                    // The BlockObject is pushed through the translator, and the returned 1 tells
                    // Lua to take one result.
                    translator.Push(L, gen_ret);
                
                
                return 1;
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _m_UpdateSceneSetting(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // The two blocks come from slots 2 and 3 in the order previous, then next, and are
                // passed in that same order.
                BlockObject _prevBlockObj = (BlockObject)translator.GetObject(L, 2, typeof(BlockObject));
                BlockObject _nextBlockObj = (BlockObject)translator.GetObject(L, 3, typeof(BlockObject));
                
                gen_to_be_invoked.UpdateSceneSetting( _prevBlockObj, _nextBlockObj );
                
                
                return 0;
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _m_OnOutOfRoadway(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // The roadway index comes from slot 2 and the roadway object from slot 3, and they
                // are passed in that order.
                int _roadwayIdx = LuaAPI.xlua_tointeger(L, 2);
                InfiniteRoadway _roadway = (InfiniteRoadway)translator.GetObject(L, 3, typeof(InfiniteRoadway));
                
                gen_to_be_invoked.OnOutOfRoadway( _roadwayIdx, _roadway );
                
                
                return 0;
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _m_UnloadScene(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // The scene path is read from slot 2 as a C# string and handed to UnloadScene.
                string _scenePath = LuaAPI.lua_tostring(L, 2);
                
                gen_to_be_invoked.UnloadScene( _scenePath );
                
                
                return 0;
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _g_get_Instance(IntPtr L)
        {
            // A static getter has no object in slot 1, so it reads AreaManager.Instance directly
            // and pushes one result.
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                translator.Push(L, AreaManager.Instance);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _g_get_MarkPointLayer(IntPtr L)
        {
            try
            {
                // MarkPointLayer is pushed as a Lua integer. No translator is needed because only
                // a primitive value crosses over.
                LuaAPI.xlua_pushinteger(L, AreaManager.MarkPointLayer);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _g_get_PlayerUID(IntPtr L)
        {
            // The instance getters that follow all share this shape: slot 1 is the object being
            // read, its property is pushed, and 1 is returned as the result count.
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                LuaAPI.xlua_pushinteger(L, gen_to_be_invoked.PlayerUID);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _g_get_OutOfRoadwayEvent(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // The delegate held in OutOfRoadwayEvent is pushed through the translator like any
                // other object.
                translator.Push(L, gen_to_be_invoked.OutOfRoadwayEvent);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _g_get_EnableRealtimeLightRoot(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // C# booleans map directly to Lua true or false.
                LuaAPI.lua_pushboolean(L, gen_to_be_invoked.EnableRealtimeLightRoot);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _g_get_PreLoadSceneBlockCount(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // Pushed as a Lua integer; the same conversion serves UsingBlockCountMax below.
                LuaAPI.xlua_pushinteger(L, gen_to_be_invoked.PreLoadSceneBlockCount);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _g_get_UsingBlockCountMax(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                LuaAPI.xlua_pushinteger(L, gen_to_be_invoked.UsingBlockCountMax);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _g_get_TotalMileage(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // The float widens to double without loss on the way out, unlike the setter, which
                // narrows on the way in.
                LuaAPI.lua_pushnumber(L, gen_to_be_invoked.TotalMileage);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _g_get_AreaRoot(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // AreaRoot is pushed as a Transform object through the translator.
                translator.Push(L, gen_to_be_invoked.AreaRoot);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _g_get_UsingBlocks(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.UsingBlocks);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _g_get_HasCountdown(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // The flags HasCountdown, HasCheckPoint, HasTerminalPoint and TwoWay are read the
                // same way, each as a Lua boolean.
                LuaAPI.lua_pushboolean(L, gen_to_be_invoked.HasCountdown);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _g_get_HasCheckPoint(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushboolean(L, gen_to_be_invoked.HasCheckPoint);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _g_get_HasTerminalPoint(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushboolean(L, gen_to_be_invoked.HasTerminalPoint);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _g_get_TwoWay(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushboolean(L, gen_to_be_invoked.TwoWay);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _s_set_MarkPointLayer(IntPtr L)
        {
            try
            {
                // In a static setter no object occupies the stack, so the new value is read from
                // slot 1.
                AreaManager.MarkPointLayer = LuaAPI.xlua_tointeger(L, 1);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _s_set_PlayerUID(IntPtr L)
        {
            try
            {
                // The instance setters that follow share this shape: the target comes from slot 1
                // and the new value from slot 2, and 0 is returned because an assignment leaves
                // nothing on the Lua stack.
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // The new id is stored as read, with no check in this binding.
                gen_to_be_invoked.PlayerUID = LuaAPI.xlua_tointeger(L, 2);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _s_set_OutOfRoadwayEvent(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // A Lua function assigned here is wrapped as Action<int, Roadway>. The assignment
                // replaces whatever handler was held before instead of adding to it, unlike the
                // "+" form of the event entries below.
                gen_to_be_invoked.OutOfRoadwayEvent = translator.GetDelegate<System.Action<System.Int32,Roadway>>(L, 2);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _s_set_EnableRealtimeLightRoot(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // lua_toboolean treats only nil and false as false, so assigning 0 from Lua sets
                // the flag to true. The other boolean setters below behave the same way.
                gen_to_be_invoked.EnableRealtimeLightRoot = LuaAPI.lua_toboolean(L, 2);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _s_set_PreLoadSceneBlockCount(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // No range check is made here, so a negative count is stored as given.
                gen_to_be_invoked.PreLoadSceneBlockCount = LuaAPI.xlua_tointeger(L, 2);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _s_set_UsingBlockCountMax(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.UsingBlockCountMax = LuaAPI.xlua_tointeger(L, 2);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _s_set_TotalMileage(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // The Lua double is narrowed to float, so large values lose their low digits. For
                // example, 16777217 is stored as 16777216, and reading it back gives the rounded
                // value.
                gen_to_be_invoked.TotalMileage = (float)LuaAPI.lua_tonumber(L, 2);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _s_set_AreaRoot(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // Replaces AreaRoot with the Transform converted from slot 2.
                gen_to_be_invoked.AreaRoot = (UnityEngine.Transform)translator.GetObject(L, 2, typeof(UnityEngine.Transform));
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _s_set_UsingBlocks(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // Assigns whatever list slot 2 converts to, so the manager's list reference is
                // swapped rather than its contents edited.
                gen_to_be_invoked.UsingBlocks = (System.Collections.Generic.List<BlockObject>)translator.GetObject(L, 2, typeof(System.Collections.Generic.List<BlockObject>));
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _s_set_HasCountdown(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // Uses the same Lua truthiness as EnableRealtimeLightRoot, so only nil and false
                // clear the flag.
                gen_to_be_invoked.HasCountdown = LuaAPI.lua_toboolean(L, 2);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _s_set_HasCheckPoint(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.HasCheckPoint = LuaAPI.lua_toboolean(L, 2);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _s_set_HasTerminalPoint(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.HasTerminalPoint = LuaAPI.lua_toboolean(L, 2);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _s_set_TwoWay(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.TwoWay = LuaAPI.lua_toboolean(L, 2);
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }


        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _e_BlockChangedEvent(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // The count is read first because a valid call passes exactly three values: self,
                // the operator string and the delegate.
                int gen_param_count = LuaAPI.lua_gettop(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // The delegate is fetched from slot 3 before the count is checked. A missing or
                // non-function third argument therefore reports the "#3 need" message even when
                // the count is also wrong.
                System.Action<BlockObject> gen_delegate = translator.GetDelegate<System.Action<BlockObject>>(L, 3);
                if(gen_delegate == null) 
                {
                    return LuaAPI.luaL_error(L, "#3 need System.Action<BlockObject>!");
                }
                if (gen_param_count == 3)
                {
                    // "+" subscribes with +=, so adding the same delegate twice makes it run twice
                    // per raise.
                    if (LuaAPI.xlua_is_eq_str(L, 2, "+"))
                    {
                        gen_to_be_invoked.BlockChangedEvent += gen_delegate;
                        return 0;
                    }
                    if (LuaAPI.xlua_is_eq_str(L, 2, "-"))
                    {
                        // "-" uses C# delegate removal, which removes one matching delegate and
                        // changes nothing when none matches.
                        gen_to_be_invoked.BlockChangedEvent -= gen_delegate;
                        return 0;
                    }
                }
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            // Reached when the count is not three, or when the operator string is neither "+" nor
            // "-".
            LuaAPI.luaL_error(L, "invalid arguments to AreaManager.BlockChangedEvent!");
            return 0;
        }
        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int _e_SceneSettingUpdateEvent(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                int gen_param_count = LuaAPI.lua_gettop(L);
                AreaManager gen_to_be_invoked = (AreaManager)translator.FastGetCSObj(L, 1);
                // Follows the same three-slot protocol as BlockChangedEvent, but the handler takes
                // a string and a SceneSetting.
                System.Action<string, SceneSetting> gen_delegate = translator.GetDelegate<System.Action<string, SceneSetting>>(L, 3);
                if(gen_delegate == null) 
                {
                    return LuaAPI.luaL_error(L, "#3 need System.Action<string, SceneSetting>!");
                }
                if (gen_param_count == 3)
                {
                    // As with BlockChangedEvent, each "+" call adds one more subscription, and
                    // each "-" call removes at most one.
                    if (LuaAPI.xlua_is_eq_str(L, 2, "+"))
                    {
                        gen_to_be_invoked.SceneSettingUpdateEvent += gen_delegate;
                        return 0;
                    }
                    if (LuaAPI.xlua_is_eq_str(L, 2, "-"))
                    {
                        gen_to_be_invoked.SceneSettingUpdateEvent -= gen_delegate;
                        return 0;
                    }
                }
            }
            catch (System.Exception gen_e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            // Reached for the same bad-argument cases as the BlockChangedEvent entry, with this
            // event's name in the message.
            LuaAPI.luaL_error(L, "invalid arguments to AreaManager.SceneSettingUpdateEvent!");
            return 0;
        }
    }
}
