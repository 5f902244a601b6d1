/*
 * Builds and drives one vehicle on top of DynamicObject in a lane-based road. InitAsync starts an
 * asset load whose callback runs Create, while Init runs Create at once. Create finds or
 * instantiates the model. OnCreate wires up its parts, controllers, collider and layer, and
 * OnCreateCompleted then attaches the effect and audio managers before the caller's callback
 * fires. Each OnIdle call derives gear and engine RPM from speed. Once IsStart is set, it also
 * runs the chosen controller, turns input into acceleration and deceleration, and tilts body,
 * chassis and wheels. Unity's Update separately switches the brake lights when braking input
 * changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Base;

public class Car : DynamicObject
{
    public CarEffectManager EffectMgr;
    public CarAudioManager AudioMgr;
    [SerializeField]
    private bool ShowDebugInfo;
    public bool CanControl;
    [SerializeField]
    public CarSetting Setting;
    /// <summary>
    /// Speed threshold for each gear, equal to TopSpeed times the matching GearSpeedRatios entry.
    /// OnIdle maps the current speed into these bands, so it needs at least two entries, and its
    /// band search assumes they ascend.
    /// </summary>
    public float[] GearSpeeds;

    public Transform TfCar;
    public Transform TfBody;
    public Transform TfChassis;
    public Transform TfCenterOfMass;
    /// <summary>
    /// Rotating pivots of the four wheels in the order Assemble adds them: left front, right front,
    /// left rear, right rear. UpdateWheels steers only indices 0 and 1.
    /// </summary>
    public List<Transform> D_Wheels;
    /// <summary>
    /// Tallest vertical bounds size among the left front wheel mesh renderers, used by UpdateWheels
    /// as the diameter for the spin rate.
    /// </summary>
    public float WheelDiameter;

    public Action<Car> ImpactCarEvent;
    public Action<Transform> ImpactOtherEvent;
    public Action<PassCfgInfo> ImpactPassPointEvent;

    /// <summary>
    /// Smoothed engine speed, moved 20% toward its target on each OnIdle call and zeroed by Reset.
    /// </summary>
    public float MotorRPM;

    private Action<CreateCarResult> _carCallback;
    private CreateCarResult _result;
    /// <summary>
    /// Handed to the caller by InitAsync. Its Progress runs from 0 to 0.9 during asset loading and
    /// becomes 1, with IsDone set, once OnCreate finishes.
    /// </summary>
    private CarAsyncRequest _request = new CarAsyncRequest();
    /// <summary>
    /// Pending asset load, polled by OnIdle for progress and cleared once done; it stays null on
    /// the Init path.
    /// </summary>
    private AsyncRequest _loadRequest;
    /// <summary>
    /// One controller per CarControlType below MAX, indexed by the enum value and built in
    /// OnCreate.
    /// </summary>
    private CarControl[] _controls;
    private ViewSettingManager _viewSettingMgr;
    private Animator _animator;

    /// <summary>
    /// Default tilt scales used by UpdateAction when the model has no ViewSettingManager.
    /// </summary>
    private float BodyVerticalOffset = 2f;
    private float BodyHorizontalOffset = 10f;
    private float ChassisHorizontalOffset = 5f;
    /// <summary>
    /// Fraction of the remaining angle covered per UpdateAction call, so tilts ease toward their
    /// targets instead of snapping.
    /// </summary>
    private float Delay = 0.1f;

    /// <summary>
    /// Last seen braking state, so Update toggles the brake lights only on a change instead of
    /// every frame.
    /// </summary>
    private bool _braking;
    private float _desiredBodyXDeg;
    private float _desiredBodyZDeg;
    private float _desiredChassisYDeg;
    /// <summary>
    /// Largest front wheel steer angle in degrees, reached at full steer input.
    /// </summary>
    private float _angleMax = 5.0f;
    /// <summary>
    /// Wheel spin angle accumulated from distance travelled, kept within one turn.
    /// </summary>
    private float _wheelRotateAroundX;
    private float _wheelRotateAroundY;

    #region PUBLIC FUNC

    /// <summary>
    /// Prepares settings, gear thresholds and the request, and starts loading the model. Progress
    /// starts at zero.
    /// </summary>
    public CarAsyncRequest InitAsync(int uid , CarSetting setting , Action<CreateCarResult> carCallback , object state)
    {
        UID = uid;
        // The setting is cloned into a new object, so later edits to the caller's instance don't
        // reach this car.
        Setting = new CarSetting();
        Setting.Clone(setting);
        CurAttribute.SpeedMax = Setting.Attribute.TopSpeed;
        CurAttribute.SpeedMin = Setting.SpeedMin;
        CurAttribute.Handling = Setting.Attribute.Handling;
        IsPlayer = Setting.IsPlayer;

        _carCallback = carCallback;
        _result = new CreateCarResult();
        _result.AsyncState = state;
        _result.UID = uid;
        _request.UID = uid;
        _request.Progress = 0f;
        _request.IsDone = false;
        IsStart = false;

        // Example: TopSpeed 100 with ratios {0, 0.3, 0.6, 1} gives thresholds {0, 30, 60, 100}.
        GearSpeeds = new float[Setting.Attribute.GearSpeedRatios.Length];
        for (int i = 0; i < Setting.Attribute.GearSpeedRatios.Length; ++i)
        {
            GearSpeeds[i] = Setting.Attribute.TopSpeed * Setting.Attribute.GearSpeedRatios[i];
        }

        // The model arrives through the asset manager; Create builds the car from it.
        ThisTransform = transform;
        // The car itself is passed as the async state, so the completion lambda can call Create on
        // it through lor.AsyncState.
        _loadRequest = Core.AssetMgr.LoadResourcesAsync(AssetPriorityLevel.Normal, Setting.AssetName, (lor) => (lor.AsyncState as Car).Create(), this);
        return _request;
    }

    /// <summary>
    /// Synchronous counterpart of InitAsync. The setup is the same, but the given transform becomes
    /// ThisTransform and Create runs at once, with no load request and no callback set here. Always
    /// returns true.
    /// </summary>
    public bool Init(int uid , CarSetting setting , Transform transform)
    {
        UID = uid;
        Setting = new CarSetting();
        Setting.Clone(setting);
        CurAttribute.SpeedMax = Setting.Attribute.TopSpeed;
        CurAttribute.SpeedMin = Setting.SpeedMin;
        CurAttribute.Handling = Setting.Attribute.Handling;
        IsPlayer = Setting.IsPlayer;
        ThisTransform = transform;
        IsStart = false;

        GearSpeeds = new float[Setting.Attribute.GearSpeedRatios.Length];
        for (int i = 0; i < Setting.Attribute.GearSpeedRatios.Length; ++i)
        {
            GearSpeeds[i] = Setting.Attribute.TopSpeed * Setting.Attribute.GearSpeedRatios[i];
        }

        this.Create();
        return true;
    }

    public void UnInit()
    {
        
    }

    public void ChangeColor(Color paintColor)
    {
        // Only a child at exterior/paint under the body is tinted; a model without one keeps its
        // colours.
        var car_paint = TfBody.Find("exterior/paint");
        if (car_paint != null)
        {
            var mr = car_paint.GetComponent<MeshRenderer>();
            // Renderer.materials returns per-renderer material instances, so the colour change
            // applies to this car and not to others sharing the asset.
            var materials = mr.materials;
            for (int i = 0; i < materials.Length; ++i)
            {
                materials[i].SetColor("_Color" , paintColor);
            }
        }
    }

    public void ToggleInvincible(bool on)
    {
        if (_animator != null)
        {
            _animator.SetBool("invincible" , on);
        }
        // While invincible, detection and collision are both off; turning invincibility off
        // enables them again.
        ToggleDetection(!on);
        ToggleCollision(!on);
    }

    public override void OnIdle()
    {
        if (_loadRequest != null)
        {
            if (!_loadRequest.IsDone)
            {
                // Loading fills only the first 90% of progress; OnCreate sets the final 1. Once
                // loading is done, progress is pinned at 0.9 and the request is dropped, so later
                // calls skip this block.
                _request.Progress = _loadRequest.Progress * 0.9f;
            }
            else
            {
                _request.Progress = 0.9f;
                _loadRequest = null;
            }
        }

        //Base update
        if (CurStatus.Speed <= GearSpeeds[1])
        {
            // Gear 0 covers speeds at or below GearSpeeds[1], and the top gear covers speeds at or
            // above the last threshold. In between, the gear is the band holding the speed. With
            // thresholds {0, 30, 60, 100}, speed 20 gives gear 0, 45 gives gear 1 and 100 gives
            // gear 3.
            CurStatus.Gear = 0;
        }
        else if (CurStatus.Speed >= GearSpeeds[GearSpeeds.Length - 1])
        {
            CurStatus.Gear = GearSpeeds.Length - 1;
        }
        else
        {
            for (int i = 0; i < GearSpeeds.Length - 1; ++i)
            {
                if (CurStatus.Speed >= GearSpeeds[i] && CurStatus.Speed < GearSpeeds[i + 1])
                {
                    CurStatus.Gear = i;
                    break;
                }
            }
        }

        // Each gear raises the idle floor by its share of the idle-to-shift range. The speed's
        // position inside the gear's band then lifts the target toward shift RPM, and the top gear
        // sits at shift RPM. Example: idle 1000, shift 7000, four gears, gear 1 at speed 45 in
        // band 30–60 gives a floor of 1000 + 1·6000/4 = 2500 and a target of Lerp(2500, 7000, 0.5)
        // = 4750.
        var idleRPM = Setting.Attribute.MotorIdleRPM + (CurStatus.Gear * (Setting.Attribute.MotorShiftGearRPM - Setting.Attribute.MotorIdleRPM) / GearSpeeds.Length);
        var revRanges = CurStatus.Gear < GearSpeeds.Length - 1 ?
            Mathf.Lerp(idleRPM , Setting.Attribute.MotorShiftGearRPM ,
            Mathf.InverseLerp(GearSpeeds[CurStatus.Gear] , GearSpeeds[CurStatus.Gear + 1] , CurStatus.Speed)) : Setting.Attribute.MotorShiftGearRPM;
        // Eases 20% per call, so going from 2500 toward 4750 the next value is 2950. The gear and
        // RPM updates above run even before IsStart is set.
        MotorRPM = Mathf.Lerp(MotorRPM , revRanges , 0.2f);

        if (!IsStart)
        {
            return;
        }

        base.OnIdle();

        //Control update
        if (Setting.ControlType != CarSetting.CarControlType.MAX)
        {
            // MAX means no controller runs; any other type selects its entry from the array built
            // in OnCreate.
            _controls[(int)Setting.ControlType].Update();
        }
        //Calculate acceleration and deceleration with inputs
        float power = Setting.Attribute.Power * 10 * CurInput.Front;
        float brake = Setting.Attribute.Brake * CurInput.Back;
        // Acceleration scales with the gear ratio, so GearRatios needs an entry for every gear
        // index, and Mass must be nonzero. Example: Power 200, full Front input, Mass 1000 and
        // gear ratio 2 give 200·10/1000·2 = 4.
        CurAttribute.Acceleration = power / Setting.Attribute.Mass * Setting.Attribute.GearRatios[CurStatus.Gear];
        CurAttribute.Deceleration = brake / Setting.Attribute.Mass;

        //Car action
        UpdateAction();

        //Wheels rotate
        UpdateWheels();
    }

    public override void Play()
    {
        // Play, Pause and Continue pass through to the base class, then start or stop the engine
        // audio to match.
        base.Play();
        AudioMgr.PlayAudioEngine();
    }

    public override void Pause()
    {
        base.Pause();
        AudioMgr.StopAudioEngine();
    }

    public override void Continue()
    {
        base.Continue();
        AudioMgr.PlayAudioEngine();
    }
    
    public override void Reset()
    {
        base.Reset();
        MotorRPM = 0;
        // Needs the controller array from OnCreate, which calls Reset itself right after building
        // it.
        for(int i = 0; i < _controls.Length; ++i)
        {
            _controls[i].Reset();
        }
        // The null check matters because OnCreate calls Reset before OnCreateCompleted has
        // attached the audio manager.
        if(AudioMgr != null)
        {
            AudioMgr.StopAudioEngine();
            AudioMgr.StopAudioSkid();
        }
    }

    public override void TurnLeftLane()
    {
        base.TurnLeftLane();
        // A first ToggleTurnLight argument of true picks the left side: the lane turns pair true
        // with left and false with right.
        EffectMgr.ToggleTurnLight(true , true);
    }

    public override void TurnRightLane()
    {
        base.TurnRightLane();
        EffectMgr.ToggleTurnLight(false , true);
    }

    public override void StopTurnLane()
    {
        base.StopTurnLane();
        // Unlike OnTurnLaneEnd, this tolerates a call before OnCreateCompleted has attached the
        // effect manager.
        if (EffectMgr != null)
        {
            EffectMgr.ToggleTurnLight(true , false);
            EffectMgr.ToggleTurnLight(false , false);
        }
    }

    public override void OnTurnLaneEnd()
    {
        base.OnTurnLaneEnd();
        EffectMgr.ToggleTurnLight(true , false);
        EffectMgr.ToggleTurnLight(false , false);
    }

    #endregion

    /// <summary>
    /// Unity calls this once per frame. The brake lights follow rear input above 0.01 and switch
    /// only when that state flips.
    /// </summary>
    private void Update()
    {
        bool isBrake = CurInput.Back > 0.01f;
        if (isBrake != _braking)
        {
            _braking = isBrake;
            if (_braking)
            {
                EffectMgr.ToggleBrakeLight(true);
            }
            else
            {
                EffectMgr.ToggleBrakeLight(false);
            }
        }
    }


    #region PRIVATE FUNC
    public void OnCreate(Transform obj)
    {
        // Parts are assembled first because ChangeColor needs TfBody.
        Assemble(obj);

        ChangeColor(Setting.PaintColor);

        // 创建每种控制器对象
        _controls = new CarControl[(int)CarSetting.CarControlType.MAX];
        _controls[(int)CarSetting.CarControlType.RacerUser] = new CarRacerUserControl(this);
        _controls[(int)CarSetting.CarControlType.ParkourUser] = new CarParkourUserControl(this);
        _controls[(int)CarSetting.CarControlType.NPCTraffic] = new CarNPCTrafficControl(this);
        
        // The collider may sit on the model root or on any child; the first one found is used.
        ThisCollider = obj.GetComponent<Collider>();
        if (ThisCollider == null)
        {
            ThisCollider = obj.GetComponentInChildren<Collider>();
        }
        this.Reset();
        
        // Marks loading complete for InitAsync callers, finishing the 0.9 that OnIdle left.
        _request.Progress = 1f;
        _request.IsDone = true;
        // The player car uses CarManager.PlayerLayer; every other car uses CarLayer.
        if (IsPlayer)
        {
            Utility.SetLayer(this.ThisTransform.gameObject , CarManager.PlayerLayer);
        }
        else
        {
            Utility.SetLayer(this.ThisTransform.gameObject , CarManager.CarLayer);
        }

        OnCreateCompleted();
    }

    public void OnCreateCompleted()
    {
        // create effect mgr
        EffectMgr = this.ThisTransform.GetComponent<CarEffectManager>();
        // Looked up on ThisTransform but, if absent, added to this component's own GameObject;
        // Init runs before the light calls use it.
        if (EffectMgr == null)
        {
            EffectMgr = this.gameObject.AddComponent<CarEffectManager>();
        }
        EffectMgr.Init(this);

        // create audio mgr
        AudioMgr = this.ThisTransform.GetComponent<CarAudioManager>();
        if (AudioMgr == null)
        {
            AudioMgr = this.gameObject.AddComponent<CarAudioManager>();
        }
        AudioMgr.Init(this);

        // Both come from the model root and may be missing; UpdateAction and ToggleInvincible
        // check for null.
        _viewSettingMgr = this.TfCar.GetComponent<ViewSettingManager>();
        _animator = this.TfCar.GetComponent<Animator>();
        OnAllCompleted();
    }

    public void OnAllCompleted()
    {
        // The callback is assigned only in InitAsync, so the Init path completes without calling
        // one; ResponseCode is set to 0 first.
        if (_carCallback != null)
        {
            _result.ResponseCode = 0;
            _carCallback(_result);
        }
    }

    public void Create()
    {
        if (string.IsNullOrEmpty(Setting.AssetName))
        {
            Debug.LogError("Create character AssetName is null");
        }
        // The child name is the last path segment, so "Cars/sport_01" gives "sport_01"; a path
        // without '/' is used whole.
        var tempIndex = Setting.AssetName.LastIndexOf('/');
        var tempName = tempIndex == -1 ? Setting.AssetName : Setting.AssetName.Substring(tempIndex + 1);
        // A model already placed under the car with that name is reused instead of loading a new
        // one.
        TfCar = ThisTransform.Find(tempName);
        if (TfCar != null)
        {
            TfCar.parent = ThisTransform;
            TfCar.localPosition = Vector3.zero;
            TfCar.localRotation = Quaternion.identity;
            OnCreate(TfCar);
        }
        else
        {

            // Loaded synchronously from Resources. Stripping "(Clone)" lets the name match the
            // Find above on later calls.
            GameObject go = (GameObject)GameObject.Instantiate(Resources.Load(Setting.AssetName));
            go.name = go.name.Replace("(Clone)" , string.Empty);
            TfCar = go.transform;
            TfCar.parent = ThisTransform;
            TfCar.localPosition = Vector3.zero;
            TfCar.localRotation = Quaternion.identity;
            OnCreate(TfCar);
        }
    }

    private void Assemble(Transform tf)
    {
        TfCar = tf;
        // Bounds come from the collider on the child named col, which must exist.
        ObjBounds = TfCar.Find("col").GetComponent<Collider>().bounds;
        TfBody = TfCar.Find("body");
        // A missing body, chassis, wheel anchor or wheel mesh logs an error and stops assembly, so
        // later parts such as D_Wheels and the mirrors are not built. A missing center_of_mass
        // only logs.
        if (TfBody == null)
        {
            Debug.LogError("There is no [body] in Car : " + Setting.AssetName);
            return;
        }
        TfChassis = TfCar.Find("chassis");
        if (TfChassis == null)
        {
            Debug.LogError("There is no [chassis] in Car : " + Setting.AssetName);
            return;
        }
        TfCenterOfMass = TfCar.Find("center_of_mass");
        if(TfCenterOfMass == null)
        {
            Debug.LogError("Can't find center_of_mass !");
        }
        var TfWheel1 = TfChassis.Find("wheel/d_wheel_lf");
        if (TfWheel1 == null)
        {
            Debug.LogError("There is no [d_wheel_lf] in Car : " + Setting.AssetName);
            return;
        }
        var TfWheel2 = TfChassis.Find("wheel/d_wheel_rf");
        if (TfWheel2 == null)
        {
            Debug.LogError("There is no [d_wheel_rf] in Car : " + Setting.AssetName);
            return;
        }
        var TfWheel3 = TfChassis.Find("wheel/d_wheel_lr");
        if (TfWheel3 == null)
        {
            Debug.LogError("There is no [d_wheel_lr] in Car : " + Setting.AssetName);
            return;
        }
        var TfWheel4 = TfChassis.Find("wheel/d_wheel_rr");
        if (TfWheel4 == null)
        {
            Debug.LogError("There is no [d_wheel_rr] in Car : " + Setting.AssetName);
            return;
        }
        // The left front wheel mesh is searched for under chassis/wheel first, then inside
        // d_wheel_lf/WheelMesh, where an earlier assembly moves it.
        var tfWheelMeshL = TfChassis.Find("wheel/wheel_lf");
        if (tfWheelMeshL == null)
        {
            var innerMesh = TfWheel1.Find("WheelMesh");
            if (innerMesh != null && innerMesh.Find("wheel_lf"))
            {
                tfWheelMeshL = innerMesh.Find("wheel_lf");
            }
            else
            {
                Debug.LogError("There is no [wheel_lf] in Car : " + Setting.AssetName);
                return;
            }
        }
        // The diameter is the tallest renderer bounds among the mesh and its children. Renderer
        // bounds are in world space, so the model's scale is included.
        var meshRenderer = tfWheelMeshL.GetComponent<MeshRenderer>();
        if (meshRenderer != null)
        {
            WheelDiameter = meshRenderer.bounds.size.y;
        }
        var rends = tfWheelMeshL.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < rends.Length; ++i)
        {
            WheelDiameter = Mathf.Max(WheelDiameter , rends[i].bounds.size.y);
        }

        D_Wheels = new List<Transform>();

        // Each anchor gets a WheelMesh pivot that UpdateWheels rotates. A missing pivot is made by
        // cloning the anchor's own object and parenting the clone at zero offset.
        var tfrd1 = TfWheel1.Find("WheelMesh");
        if (tfrd1 == null)
        {
            tfrd1 = Instantiate(TfWheel1.gameObject).transform;
            tfrd1.parent = TfWheel1;
            tfrd1.name = "WheelMesh";
            tfrd1.localPosition = Vector3.zero;
            tfrd1.localRotation = Quaternion.identity;
            tfrd1.localScale = Vector3.one;
        }
        // The original left front mesh is moved, not copied, into its pivot. The name check keeps
        // a reused model from gaining a second mesh.
        var check = tfrd1.Find(tfWheelMeshL.name);
        if (check == null)
        {
            tfWheelMeshL.parent = tfrd1;
            tfWheelMeshL.localPosition = Vector3.zero;
            tfWheelMeshL.localRotation = Quaternion.identity;
            tfWheelMeshL.localScale = Vector3.one;
        }

        D_Wheels.Add(tfrd1);

        var tfrd2 = TfWheel2.Find("WheelMesh");
        if (tfrd2 == null)
        {
            tfrd2 = Instantiate(TfWheel2.gameObject).transform;
            tfrd2.parent = TfWheel2;
            tfrd2.name = "WheelMesh";
            tfrd2.localPosition = Vector3.zero;
            tfrd2.localRotation = Quaternion.identity;
            tfrd2.localScale = Vector3.one;
        }
        check = tfrd2.Find(tfWheelMeshL.name);
        if (check == null)
        {
            // The other wheels get copies of the left front mesh. Copies on the right side are
            // turned 180° about Y; the left rear copy is not turned.
            GameObject go = GameObject.Instantiate(tfWheelMeshL.gameObject);
            go.name = go.name.Replace("(Clone)" , string.Empty);
            go.transform.parent = tfrd2;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.Euler(0f , 180f , 0f);
            go.transform.localScale = Vector3.one;
        }
        D_Wheels.Add(tfrd2);

        var tfrd3 = TfWheel3.Find("WheelMesh");
        if (tfrd3 == null)
        {
            tfrd3 = Instantiate(TfWheel3.gameObject).transform;
            tfrd3.parent = TfWheel3;
            tfrd3.name = "WheelMesh";
            tfrd3.localPosition = Vector3.zero;
            tfrd3.localRotation = Quaternion.identity;
            tfrd3.localScale = Vector3.one;
        }
        check = tfrd3.Find(tfWheelMeshL.name);
        if (check == null)
        {
            GameObject go = GameObject.Instantiate(tfWheelMeshL.gameObject);
            go.name = go.name.Replace("(Clone)" , string.Empty);
            go.transform.parent = tfrd3;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.Euler(0f , 0f , 0f);
            go.transform.localScale = Vector3.one;
        }
        D_Wheels.Add(tfrd3);

        var tfrd4 = TfWheel4.Find("WheelMesh");
        if (tfrd4 == null)
        {
            tfrd4 = Instantiate(TfWheel4.gameObject).transform;
            tfrd4.parent = TfWheel4;
            tfrd4.name = "WheelMesh";
            tfrd4.localPosition = Vector3.zero;
            tfrd4.localRotation = Quaternion.identity;
            tfrd4.localScale = Vector3.one;
        }
        check = tfrd4.Find(tfWheelMeshL.name);
        if (check == null)
        {
            GameObject go = GameObject.Instantiate(tfWheelMeshL.gameObject);
            go.name = go.name.Replace("(Clone)" , string.Empty);
            go.transform.parent = tfrd4;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.Euler(0f , 180f , 0f);
            go.transform.localScale = Vector3.one;
        }
        D_Wheels.Add(tfrd4);

        // Create mirrors
        if (Setting.UseMirrorLeft || Setting.UseMirrorMiddle || Setting.UseMirrorRight)
        {
            // Each enabled mirror loads its camera prefab from Resources and parents it at the
            // camera anchor. The mirror mesh then shows that camera's render texture. If any of
            // the three parts is missing, an error is logged and that mirror is skipped.
            if (Setting.UseMirrorLeft)
            {
                var mirror_left = TfBody.Find("door/door_lf/mirror_left");
                var d_camera_left = TfBody.Find("door/door_lf/d_camera_left");
                var mirrorLeftCameraAsset = Resources.Load("Camera/MirrorLeftCamera");
                if (mirror_left != null && d_camera_left != null && mirrorLeftCameraAsset != null)
                {
                    var mirrorLeftCamera = (GameObject)GameObject.Instantiate(mirrorLeftCameraAsset);
                    mirrorLeftCamera.transform.parent = d_camera_left;
                    mirrorLeftCamera.transform.localPosition = Vector3.zero;
                    mirrorLeftCamera.transform.localRotation = Quaternion.identity;
                    mirrorLeftCamera.transform.localScale = Vector3.one;
                    var mirrorLeftTexture = mirrorLeftCamera.GetComponent<Camera>().targetTexture;
                    // .material gives this renderer its own material instance, so each car's
                    // mirror shows its own camera.
                    mirror_left.GetComponent<MeshRenderer>().material.SetTexture("_MainTex" ,
                        mirrorLeftTexture);
                }
                else
                {
                    Debug.LogError("No mirror_left or d_camera_left or MirrorLeftCamera");
                }
            }
            if (Setting.UseMirrorRight)
            {
                var mirror_right = TfBody.Find("door/door_rf/mirror_right");
                var d_camera_right = TfBody.Find("door/door_rf/d_camera_right");
                var mirrorRightCameraAsset = Resources.Load("Camera/MirrorRightCamera");
                if (mirror_right != null && d_camera_right != null && mirrorRightCameraAsset != null)
                {
                    var mirrorRightCamera = (GameObject)GameObject.Instantiate(mirrorRightCameraAsset);
                    mirrorRightCamera.transform.parent = d_camera_right;
                    mirrorRightCamera.transform.localPosition = Vector3.zero;
                    mirrorRightCamera.transform.localRotation = Quaternion.identity;
                    mirrorRightCamera.transform.localScale = Vector3.one;
                    var mirrorRightTexture = mirrorRightCamera.GetComponent<Camera>().targetTexture;
                    mirror_right.GetComponent<MeshRenderer>().material.SetTexture("_MainTex" ,
                        mirrorRightTexture);
                }
                else
                {
                    Debug.LogError("No mirror_right / d_camera_right");
                }
            }
            if (Setting.UseMirrorMiddle)
            {
                var mirror_middle = TfBody.Find("mirror_middle");
                var d_camera_middle = TfBody.Find("d_camera_middle");
                var mirrorMiddleCameraAsset = Resources.Load("Camera/MirrorMiddleCamera");
                if (mirror_middle != null && d_camera_middle != null && mirrorMiddleCameraAsset != null)
                {
                    var mirrorMiddleCamera = (GameObject)GameObject.Instantiate(mirrorMiddleCameraAsset);
                    mirrorMiddleCamera.transform.parent = d_camera_middle;
                    mirrorMiddleCamera.transform.localPosition = Vector3.zero;
                    mirrorMiddleCamera.transform.localRotation = Quaternion.identity;
                    mirrorMiddleCamera.transform.localScale = Vector3.one;
                    var mirrorMiddleTexture = mirrorMiddleCamera.GetComponent<Camera>().targetTexture;
                    mirror_middle.GetComponent<MeshRenderer>().material.SetTexture("_MainTex" ,
                        mirrorMiddleTexture);
                }
                else
                {
                    Debug.LogError("No mirror_middle / d_camera_middle");
                }
            }
        }
    }

    private void UpdateAction()
    {
        // Tilt scales come from the current ViewSettingManager entry, or from the defaults 2, 10
        // and 5 when the model has none.
        var bodyVerticalOffset = _viewSettingMgr != null ? _viewSettingMgr.Settings[_viewSettingMgr.CurrentIndex].BodyVerticalOffset : BodyVerticalOffset;
        var bodyHorizontalOffset = _viewSettingMgr != null ? _viewSettingMgr.Settings[_viewSettingMgr.CurrentIndex].BodyHorizontalOffset : BodyHorizontalOffset;
        var chassisHorizontalOffset = _viewSettingMgr != null ? _viewSettingMgr.Settings[_viewSettingMgr.CurrentIndex].ChassisHorizontalOffset : ChassisHorizontalOffset;
        
        // Within 0.1 of the left or right edge position, only pitch follows the speed change,
        // while roll and chassis yaw ease back to zero. Elsewhere, steer input drives roll and yaw
        // too.
        if (Mathf.Abs(CurStatus.RoadwayHorizontal - _horizontalLeft) < 0.1f || Mathf.Abs(CurStatus.RoadwayHorizontal - _horizontalRight) < 0.1f)
        {
            // Behavior for the carside

            _desiredBodyXDeg = -CurStatus.DeltaSpeed * bodyVerticalOffset;
            var curXValue = TfBody.localEulerAngles.x;
            // LerpAngle takes the short way around, so 359° eased toward -2° moves to 358.9°
            // rather than swinging through 180°. Delay 0.1 closes a tenth of the gap per call.
            var bodyXAngle = Mathf.LerpAngle(curXValue , _desiredBodyXDeg , Delay);
    
            _desiredBodyZDeg = 0.0f;
            var curZValue = TfBody.localEulerAngles.z;
            var bodyZAngle = Mathf.LerpAngle(curZValue , _desiredBodyZDeg , Delay);

            _desiredChassisYDeg = 0.0f;
            var curChYValue = TfChassis.localEulerAngles.y;
            var chassisYAngle = Mathf.LerpAngle(curChYValue , _desiredChassisYDeg , Delay);

            TfBody.localRotation = Quaternion.Euler(bodyXAngle , chassisYAngle , bodyZAngle);
            TfChassis.localRotation = Quaternion.Euler(
                                      TfChassis.localRotation.eulerAngles.x , chassisYAngle , TfChassis.localRotation.eulerAngles.z
            );
        }
        else
        {
            // Pitch tips against the speed change: DeltaSpeed 1 with a vertical scale of 2 targets
            // -2°.
            _desiredBodyXDeg = -CurStatus.DeltaSpeed * bodyVerticalOffset;
            var curXValue = TfBody.localEulerAngles.x;
            var bodyXAngle = Mathf.LerpAngle(curXValue , _desiredBodyXDeg , Delay);

            // Roll and yaw shrink as Handling grows, so Handling must be nonzero. Example: Steer 1
            // and Handling 1.5 with scales 10 and 5 target 3° of roll and 1.5° of yaw.
            _desiredBodyZDeg = CurInput.Steer * 0.45f / Setting.Attribute.Handling * bodyHorizontalOffset;
            var curZValue = TfBody.localEulerAngles.z;
            var bodyZAngle = Mathf.LerpAngle(curZValue , _desiredBodyZDeg , Delay);

            _desiredChassisYDeg = CurInput.Steer * 0.45f / Setting.Attribute.Handling * chassisHorizontalOffset;
            var curChYValue = TfChassis.localEulerAngles.y;
            var chassisYAngle = Mathf.LerpAngle(curChYValue , _desiredChassisYDeg , Delay);

            // The body reuses the chassis yaw, and the chassis keeps its own pitch and roll.
            TfBody.localRotation = Quaternion.Euler(bodyXAngle , chassisYAngle , bodyZAngle);
            TfChassis.localRotation = Quaternion.Euler(
                                      TfChassis.localRotation.eulerAngles.x , chassisYAngle , TfChassis.localRotation.eulerAngles.z
            );
        }

    }

    private void UpdateWheels()
    {
        // Degrees added are distance over circumference times 360. Example: speed 10, a 0.02 s
        // frame and diameter 0.6 add 0.2/1.885·360 ≈ 38.2°. WheelDiameter must be nonzero.
        _wheelRotateAroundX += CurStatus.Speed * Time.deltaTime / (WheelDiameter * Mathf.PI) * 360f;
        // C# % keeps the sign, so reverse spin stays between -360 and 360.
        _wheelRotateAroundX = _wheelRotateAroundX % 360f;

        // Steer -1, 0 and 1 give -5°, 0° and 5°; Lerp clamps inputs beyond that range.
        _wheelRotateAroundY = Mathf.Lerp(-_angleMax , _angleMax , CurInput.Steer * 0.5f + 0.5f);

        // On the first or last lane all wheels point straight. Elsewhere only the front pair,
        // indices 0 and 1, takes the steer angle.
        if (Mathf.Abs(CurStatus.RoadwayHorizontal - InfiniteRoadway.LaneHorizontals[0]) < 0.1f || Mathf.Abs(CurStatus.RoadwayHorizontal - InfiniteRoadway.LaneHorizontals[InfiniteRoadway.LaneHorizontals.Length - 1]) < 0.1f)
        {
            for (int i = 0; i < D_Wheels.Count; ++i)
            {
                D_Wheels[i].transform.localRotation = Quaternion.Euler(new Vector3(_wheelRotateAroundX , 0f , 0f));
            }
        }
        else
        {
            for (int i = 0; i < D_Wheels.Count; ++i)
            {
                if (i <= 1)
                {
                    D_Wheels[i].transform.localRotation = Quaternion.Euler(new Vector3(_wheelRotateAroundX , _wheelRotateAroundY , 0f));
                }
                else
                {
                    D_Wheels[i].transform.localRotation = Quaternion.Euler(new Vector3(_wheelRotateAroundX , 0f , 0f));
                }
            }
        }
    }
    #endregion
}
