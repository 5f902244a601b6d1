/*
 * Boots the game and drives its top-level states. Init finds the scene anchor transforms and
 * initialises the framework. Once Game.Init calls back, it registers configs, data models and UI
 * panels, loads the saved archives and enters the menu state. That order matters: InitArchive
 * reads models registered by InitModel and the car config from InitCfg, and InitState comes last
 * so the menu starts with archives loaded. Archives are stored as UTF-8 text of their serialized
 * bytes under a key. Pay charges currency from PlayerData and reports the result through its
 * callback before returning.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using Base;
public class App : StateMachine
{
	public Transform StartupObj;
	public Transform DP_Player;
	public Transform DP_NPC;

	#region archive function.
	/// <summary>
	/// Reads the string stored under key, turns it back into bytes and deserializes it; an empty
	/// stored string gives default(T), which InitArchive treats as no saved archive.
	/// </summary>
	public static T LoadArchive<T>(string key)
	{
		var source = Utility.LoadDataString(key);
		var bytes = UTF8Encoding.UTF8.GetBytes(source);
		if (bytes == null || bytes.Length == 0) { return default(T); }
		return UnSerialize<T>(bytes);
	}
	/// <summary>
	/// Inverse of LoadArchive: the serialized bytes are stored as UTF-8 text under key, and
	/// LoadArchive re-encodes that text before deserializing.
	/// </summary>
	public static void SaveArchive<T>(string key, T instance)
	{
		var source = Serialize<T>(instance);
		Utility.SaveDataString(key, System.Text.Encoding.UTF8.GetString(source));
	}
	public static byte[] Serialize<T>(T instance)
	{
		return Utility.Serialize(instance);
	}
	public static T UnSerialize<T>(byte[] bytes)
	{
		return Utility.UnSerialize<T>(bytes);
	}

	#endregion archive function.

	/// <summary>
	/// These hold the arguments of the latest Pay call; Pay overwrites all three before using them.
	/// </summary>
	static int _currencyType = 0;
	static int _currencyCount = 0;
	static Action<bool, int, int> _onCompleted = null;

	/// <summary>
	/// Pays in-game currency. Copper, silver and gold are taken when there is enough; any other
	/// currency is not held by the archive and is reported unpaid.
	/// </summary>
	public static void Pay(int currencyType, int currencyCount, Action<bool, int, int> onCompleted)
	{
		_currencyType = currencyType;
		_currencyCount = currencyCount;
		_onCompleted = onCompleted;

		bool paid = false;
		// needCount starts as the full price, so a currency outside the copper-to-gold range
		// reports paid false with the whole amount still needed.
		int needCount = _currencyCount;
		PlayerData playerData = (PlayerData)Framework.Model.GetData(PlayerData.ID);
		if (_currencyType >= (int)PlayerArchive.CurrencyType.Copper && _currencyType <= (int)PlayerArchive.CurrencyType.Gold)
		{
			// CheckCurrency decides whether the player can afford it and sets needCount; the
			// balance changes only when it returns true, by the negated amount.
			paid = playerData.CheckCurrency(_currencyType, _currencyCount, out needCount);
			if (paid)
			{
				playerData.ChangeCurrency(_currencyType, -_currencyCount);
			}
		}
		if (_onCompleted != null) _onCompleted(paid, _currencyType, needCount);
	}

	public void Init()
	{
		StartupObj = GameObject.Find("Startup").transform;
		DP_Player = StartupObj.Find("DP_Player");
		DP_NPC = StartupObj.Find ("DP_Area/Root/DP_NPC");
		Base.Framework.Init();
		// The init steps run only once Game.Init calls back; models must be registered before
		// InitArchive fetches them.
		Game.Init(() =>
		{
			InitCfg();
			InitModel();
			InitView();
			InitController();
			InitArchive();
			InitState();
		});
	}
	/// <summary>
	/// Per-frame tick: the current state idles first, then the Game services.
	/// </summary>
	public override void OnIdle()
	{
		if (CurState != null)
		{
			CurState.OnIdle();
		}

		Game.OnIdle();
	}
	public void OnGUI()
	{
	}
	private void InitCfg()
	{
		LocalizationCfg.Init();
		CarCfg.Init ();
		StoreCfg.Init();
	}

	void InitModel()
	{
		Framework.Model.RegisterData(new LocalData());
		Framework.Model.RegisterData(new ProgressData());
		Framework.Model.RegisterData(new PlayerData ());
		Framework.Model.RegisterData (new CarData());
	}
	void InitView()
	{
        Game.UIPanelMgr.AddPanel(new UILoadingPanel());
        Game.UIPanelMgr.AddPanel(new UICommonPanel());
        Game.UIPanelMgr.AddPanel(new UIMainMenuPanel());
        Game.UIPanelMgr.AddPanel(new UIGaragePanel());
        Game.UIPanelMgr.AddPanel(new UIStorePanel());
        Game.UIPanelMgr.AddPanel(new UIOptionsPanel ());
        Game.UIPanelMgr.AddPanel(new UIPlayerPanel());
	}
	void InitController()
	{
	}
	void InitArchive()
	{
		PlayerData playerData = (PlayerData)Framework.Model.GetData(PlayerData.ID);
		CarData carData = (CarData)Framework.Model.GetData(CarData.ID);
		LocalData localData = (LocalData) Framework.Model.GetData(LocalData.ID);

		// The nickname is appended to the player's save key before loading, so each nickname reads
		// its own archive.
		playerData.SaveKey += playerData.Nickname;
		playerData.Archive = LoadArchive<PlayerArchive>(playerData.SaveKey);
		if(playerData.Archive == null)
		{
			playerData.Archive = new PlayerArchive();
			List<int> allIds = CarCfg.GetAssetIDs();
			// Taking allIds[0] requires CarCfg to list at least one car.
			var firstCarCfg = CarCfg.GetCfg(allIds[0]);

			CarArchive firstCarArchive = new CarArchive();
			firstCarArchive.AssetID = allIds[0];
			// The first paint colour is owned and the rest are not, so PaintColorHads ends up with
			// one entry per colour in the PaintColor slot; with 4 colours it is 1,0,0,0.
			firstCarArchive.PaintColorHads.Add(1);
			var COLOR_LIST = (List<Color>)firstCarCfg[(int)CarCfg.Key.PaintColor];
			for(int i = 1; i < COLOR_LIST.Count; i++)
			{
				firstCarArchive.PaintColorHads.Add(0);
			}
			playerData.RefleshCar(firstCarArchive);
		}
		if(carData.Archive == null)
		{
			// carData.Archive is filled from the player's archive entry for the current car ID.
			playerData.GetCarArchive(playerData.Archive.CurrentCarAssetID,out carData.Archive);
		}
		localData.Archive = LoadArchive<LocalArchive>(localData.SaveKey);
		if(localData.Archive == null)
		{
			localData.Archive = new LocalArchive();
		}
		// A fresh LocalArchive supplies the default language when nothing was saved.
		LocalizationCfg.CurrentLanguage = localData.Archive.Language;
	}
	void InitState()
	{
		RegisterState(new MenuState());
		RegisterState(new PlayState());

		// Both states must be registered before ChangeState; the menu is entered first.
		ChangeState(MenuState.ID);
	}
}
