/*
 * Wraps asynchronous asset loads as Task objects so a task manager can track them. Each Start
 * hands the load to Core.AssetMgr, passing the task itself as the async state. The completion
 * lambda casts that state back to the task and calls its completion method. That method stores the
 * loaded object in the task's result, invokes the caller's callback and then marks the task's
 * Request done. Result classes carry the caller's state object and names alongside the loaded
 * object. PreloadCarTask only loads a car resource and completes with progress 1.
 */
using Base;

using UnityEngine;

using System;


public class LoadAssetTask :Task
{
	/// <summary>
	/// The asset name, id (empty by default) and the caller's state are stored on the result, so
	/// the callback receives them back.
	/// </summary>
	public LoadAssetTask(string assetName,AssetPriorityLevel level,AssetType type,Action<LoadAssetResult> callback,System.Object state,string id="")
	{
		_level= level;
		_type = type;
		_callback = callback;
		_result.AsyncState = state;
		_result.AssetName = assetName;
		_result.Id = id;
	}

	private Action<LoadAssetResult> _callback;
	private LoadAssetResult _result = new LoadAssetResult();
	private Base.AsyncRequest _loadRequest;

	private AssetType _type;
	private AssetPriorityLevel _level;

	public override void Start ()
	{
		// Bundle loads go through LoadBundleAsync and Resource loads through LoadResourcesAsync;
		// any other AssetType starts no load and leaves Request.IsDone unset.
		switch(_type)
		{
			case AssetType.Bundle:
			{
				_loadRequest = Core.AssetMgr.LoadBundleAsync(_level,_result.AssetName,(lor)=>
				{
					// The task is recovered from AsyncState because this was passed as the state
					// argument.
					var task = lor.AsyncState as LoadAssetTask;
					task.OnLoadAssetAsyncCompleted(lor.Obj);
				},this);
				break;
			}
			case AssetType.Resource:
			{
				_loadRequest =  Core.AssetMgr.LoadResourcesAsync(_level,_result.AssetName,(lor)=>
				{
					var task = lor.AsyncState as LoadAssetTask;
					task.OnLoadAssetAsyncCompleted(lor.Obj);
				},this);
				break;
			}
		}
	}
	public void OnLoadAssetAsyncCompleted(UnityEngine.Object obj)
	{
		_result.Obj = obj;

		if(_callback!=null)
		{
			_callback(_result);
		}
		// IsDone is set after the callback, so the task still counts as in progress while the
		// callback runs.
		this.Request.IsDone = true;
	}

}


/// <summary>
/// Result for audio loads, returning the Root transform the caller supplied along with the loaded
/// object.
/// </summary>
public class LoadAudioAssetResult: Base.IAsyncResult
{
	public int ResponseCode { get; set; }
	public System.Object AsyncState { get ; set ; }
	public Transform  Root{ get ; set ; }
	public string AssetName{ get ; set ; }
	public UnityEngine.Object Obj { get ; set ; }
}


public class LoadAudioAssetTask :Task
{
	public LoadAudioAssetTask(Base.AssetPriorityLevel level,Transform root,string assetName,Action<LoadAudioAssetResult> callback,System.Object state)
	{
		_level= level;
		_callback = callback;
		_result.AsyncState = state;
		_result.Root = root;
		_result.AssetName = assetName;
	}
	private Action<LoadAudioAssetResult> _callback;
	private LoadAudioAssetResult _result = new LoadAudioAssetResult();

	private Base.AsyncRequest _loadRequest;
	private Base.AssetPriorityLevel _level;

	public override void Start ()
	{
		// Audio always loads from resources at the caller's priority.
		_loadRequest =  Core.AssetMgr.LoadResourcesAsync(_level,_result.AssetName,(lor)=>
			{
				var task = lor.AsyncState as LoadAudioAssetTask;
				task.OnLoadAssetAsyncCompleted(lor.Obj);
			},this);
	}
	public void OnLoadAssetAsyncCompleted(UnityEngine.Object obj)
	{
		_result.Obj = obj;

		if(_callback!=null)
		{
			_callback(_result);
		}

		Request.IsDone = true;
	}
}

/// <summary>
/// Result for fx light loads, returning the caller's root name along with the loaded object.
/// </summary>
public class LoadFxLightAssetResult: Base.IAsyncResult
{
	public int ResponseCode { get; set; }
	public System.Object AsyncState { get ; set ; }
	public string RootName{ get ; set ; }
	public  string AssetName{ get ; set ; }
	public UnityEngine.Object Obj { get ; set ; }
}

public class LoadFxLightAssetTask :Task
{
	public LoadFxLightAssetTask(string rootName,string assetName,Action<LoadFxLightAssetResult> callback,System.Object state)
	{
		_callback = callback;
		_result.AsyncState = state;
		_result.RootName = rootName;
		_result.AssetName = assetName;
	}

	private Action<LoadFxLightAssetResult> _callback;
	private LoadFxLightAssetResult _result = new LoadFxLightAssetResult();
	private Base.AsyncRequest _loadRequest;

	public override void Start ()
	{
		// This load always runs at high priority.
		_loadRequest =  Core.AssetMgr.LoadResourcesAsync(AssetPriorityLevel.High,_result.AssetName,(lor)=>
			{
				var task = lor.AsyncState as LoadFxLightAssetTask;
				task.OnLoadAssetAsyncCompleted(lor.Obj);
			},this);
	}
	public void OnLoadAssetAsyncCompleted(UnityEngine.Object obj)
	{
		_result.Obj = obj;

		if(_callback!=null)
		{
			_callback(_result);
		}

		Request.IsDone = true;
	}
}


/// <summary>
/// Loads a car resource without using the loaded object; completion sets Progress to 1 before
/// IsDone.
/// </summary>
internal class PreloadCarTask : Task
{
	public string CarDataName = string.Empty;

	public PreloadCarTask(string carDataName)
	{
		CarDataName = carDataName;
	}

	/// <summary>
	/// Two preload tasks are equal when they name the same car data.
	/// </summary>
	public override bool Equals(object obj)
	{
		var other = obj as PreloadCarTask;
		return other != null && other.CarDataName == CarDataName;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public override void Start()
	{
		base.Start();

		Core.AssetMgr.LoadResourcesAsync(AssetPriorityLevel.Normal, CarDataName, (lor) =>
		{
			var task = lor.AsyncState as PreloadCarTask;
			// The null check covers a state that is not a PreloadCarTask.
			if (task != null)
			{
				task.Request.Progress = 1.0f;
				task.Request.IsDone = true;
			}
		}, this);

		base.Start();
	}
}
