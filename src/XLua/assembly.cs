using System;
#pragma warning disable 1591
namespace XLua
{
	public interface RawObject
	{
		object Target { get; }
	}
	/// <summary>
	/// These numbers are the Lua C API type codes and must stay as they are.
	/// </summary>
	public enum LuaTypes
	{
		LUA_TNONE = -1, LUA_TNIL = 0, LUA_TBOOLEAN = 1, LUA_TLIGHTUSERDATA = 2, LUA_TNUMBER = 3, LUA_TSTRING = 4, LUA_TTABLE = 5, LUA_TFUNCTION = 6, LUA_TUSERDATA = 7, LUA_TTHREAD = 8
	}

	/// <summary>
	/// These must keep the Lua C API numbers for the garbage collector options.
	/// </summary>
	public enum LuaGCOptions
	{
		LUA_GCSTOP = 0, LUA_GCRESTART = 1, LUA_GCCOLLECT = 2, LUA_GCCOUNT = 3, LUA_GCCOUNTB = 4, LUA_GCSTEP = 5, LUA_GCSETPAUSE = 6, LUA_GCSETSTEPMUL = 7
	}

	public enum LuaThreadStatus
	{
		LUA_RESUME_ERROR = -1, LUA_OK = 0, LUA_YIELD = 1, LUA_ERRRUN = 2, LUA_ERRSYNTAX = 3, LUA_ERRMEM = 4, LUA_ERRERR = 5
	}

	/// <summary>
	/// Flag values are single bits, so they combine with bitwise OR.
	/// </summary>
	[System.Flags]
	public enum OptimizeFlag
	{
		Default = 0, PackAsTable = 1
	}

	/// <summary>
	/// Both delegates receive the Lua state pointer and a stack index.
	/// </summary>
	public delegate object ObjectCast(IntPtr L, int idx, object target);

	public delegate bool ObjectCheck(IntPtr L, int idx);

	/// <summary>
	/// Bits combine, so ValueTypeBoxing | IntKey is 34. Stateless, being 0, is the absence of all
	/// flags.
	/// </summary>
	[System.FlagsAttribute]
	public enum HotfixFlag
	{
		/// <summary>
		/// Stateful is marked obsolete as an error, so any use of it fails to compile.
		/// </summary>
		Stateless = 0, [System.ObsoleteAttribute("use xlua.util.state instead!", true)]
		Stateful = 1, ValueTypeBoxing = 2, IgnoreProperty = 4, IgnoreNotPublic = 8, Inline = 16, IntKey = 32
	}

	public enum GenFlag
	{
		/// <summary>
		/// GCOptimize is obsolete with a warning only, so it still compiles.
		/// </summary>
		No = 0, [System.ObsoleteAttribute("use GCOptimizeAttribute instead")]
		GCOptimize = 1
	}

	public enum LazyMemberTypes
	{
		Method = 0, FieldGet = 1, FieldSet = 2, PropertyGet = 3, PropertySet = 4, Event = 5
	}
}

namespace XLua.LuaDLL
{
	/// <summary>
	/// This follows the Lua C function convention: it gets the state and returns how many results
	/// it pushed.
	/// </summary>
	public delegate int lua_CSFunction(IntPtr L);
}

namespace XLua.TemplateEngine
{
	public enum TokenType
	{
		Code, Eval, Text
	}
}


namespace GoogleMobileAds.Common
{
	/// <summary>
	/// This interface is required by the actual implementation used by
	/// <c>AdLoader</c>.
	/// </summary>
	public interface IAdLoaderClient
	{
		/// <summary>
		/// A failed load is reported through this event, and a loaded custom template ad through
		/// the next.
		/// </summary>
		event System.EventHandler<GoogleMobileAds.Api.AdFailedToLoadEventArgs> OnAdFailedToLoad;

		event System.EventHandler<GoogleMobileAds.Api.CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

		void LoadAd(GoogleMobileAds.Api.AdRequest request);
	}
}

namespace GoogleMobileAds.Api
{
	/// <summary>
	/// Optional position for an ad that is added to the view.
	/// </summary>
	public enum AdPosition
	{
		/// <summary>
		/// The values are explicit, so reordering members leaves the numbers unchanged.
		/// </summary>
		Top = 0,
		Bottom = 1,
		TopLeft = 2,
		TopRight = 3,
		BottomLeft = 4,
		BottomRight = 5,
		Center = 6
	}

	public enum Gender
	{
		/// <summary>
		/// Constant indicating an unspecified or unset value.
		/// </summary>
		Unknown = 0, /// <summary>
		/// Constant indicating that the user is Male.
		/// </summary>
		Male = 1, /// <summary>
		/// Constant indicating that the user is Female.
		/// </summary>
		Female = 2
	}

	/// <summary>
	/// Enum for native ad types.
	/// </summary>
	public enum NativeAdType
	{
		/// <summary>
		/// Indicates that the ad's assets will be specified by a user defined template.
		/// </summary>
		CustomTemplate = 0
	}
}

namespace GoogleMobileAds.Common
{
	/// <summary>
	/// This interface is required by the actual implementation used by
	/// <c>MobileAds</c> class.
	/// </summary>
	public interface IMobileAdsClient
	{
		void Initialize(string appId);

		void SetApplicationVolume(float volume);

		void SetApplicationMuted(bool muted);

		void SetiOSAppPauseOnBackground(bool pause);
	}
}

namespace GoogleMobileAds.Common
{
	public interface ICustomNativeTemplateClient
	{
		string GetTemplateId();

		/// <summary>
		/// Assets are fetched by the names GetAvailableAssetNames returns.
		/// </summary>
		byte[] GetImageByteArray(string key);

		System.Collections.Generic.List<string> GetAvailableAssetNames();

		string GetText(string key);

		void PerformClick(string assetName);

		void RecordImpression();
	}
}

public enum PassModeTemplate
{
	/// <summary>
	/// Eight values cover every combination of the three two-way parts in the names, numbered 1 to
	/// 8. Since none is 0, default(PassModeTemplate) is not a member.
	/// </summary>
	Cd_Cp_Tp = 1, Cd_NCp_Tp = 2, Cd_Cp_NTp = 3, Cd_NCp_NTp = 4, NCd_Cp_Tp = 5, NCd_NCp_Tp = 6, NCd_Cp_NTp = 7, NCd_NCp_NTp = 8
}
