/*
 * Keeps one lazily created registry of cars, keyed by integer IDs that start at 1000 and rise by
 * one per car, with each car on its own new GameObject. Init must run before any car is created,
 * because it builds the dictionary. Every add or remove rebuilds the ID list from the dictionary
 * keys. OnIdle ticks every car except the one whose UID equals PlayerUID. Each car's hit event
 * feeds OnHitSomething, which passes impacts to ImpactManager but drops a repeat of the last
 * self/hit pair; Reset forgets that pair.
 */
using System.Collections.Generic;
using UnityEngine;
using Base;

public class CarManager
{
    private static CarManager _instance = null;
    public static CarManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CarManager();
            }
            return _instance;
        }
    }

    public Transform DefaultHolder;
    public int PlayerUID;
    public static int PlayerLayer = LayerMask.NameToLayer("Player");
    public static int CarLayer = LayerMask.NameToLayer("Car");
    /// <summary>
    /// Static, so it is shared by every instance; ClearAllCars sets it back to 1000, so later cars
    /// reuse IDs from 1000 upward.
    /// </summary>
    private static int _vehicleID = 1000;

    /// <summary>
    /// Copy of the dictionary keys, replaced after each add or remove, so the loops can index cars
    /// by position.
    /// </summary>
    private List<int> _createdCarIDs = new List<int>();
    private Dictionary<int, Car> _createdCars;
    /// <summary>
    /// Hash codes of the last self and hit transforms sent to ImpactManager, used to skip a
    /// consecutive duplicate; both are zero after Reset.
    /// </summary>
    private int _selfHashCode;
    private int _hitHashCode;

    public void Init()
    {
        DefaultHolder = Core.RootObject.transform.Find("VehicleHolder");
        if (DefaultHolder == null)
        {
            DefaultHolder = Utility.CreateGameObject(Core.RootObject.transform, "VehicleHolder").transform;
        }
        _createdCars = new Dictionary<int, Car>();
    }

    public void Reset()
    {
        _selfHashCode = 0;
        _hitHashCode = 0;
    }

    public void OnIdle()
    {
        for (int i = 0; i < _createdCarIDs.Count; i++)
        {
            var car = _createdCars[_createdCarIDs[i]];
            if (car.UID != PlayerUID)
            {
                car.OnIdle();
            }
        }
    }

    public CarAsyncRequest CreateCarAsync(CarSetting setting, System.Action<CreateCarResult> carCallback, object state)
    {
        GameObject vehicleHolder = Base.Utility.CreateGameObject(null, "New Vehicle");
        // Post-increment: the first car gets 1000 and the counter moves to 1001.
        var id = _vehicleID++;
        vehicleHolder.name = "Car_" + id;

        Car car = vehicleHolder.AddComponent<Car>();
        _createdCars[id] = car;
        _createdCarIDs = new List<int>(_createdCars.Keys);
        CarAsyncRequest request = car.InitAsync(id, setting, carCallback, state);
        // The request carries the ID so a caller can later use GetCar or DestroyCar.
        request.UID = id;

        car.HitSomethingEvent += OnHitSomething;
        return request;
    }


    public int CreateCar(CarSetting setting)
    {
        GameObject vehicleHolder = Base.Utility.CreateGameObject(null, "New Vehicle");
        var id = _vehicleID++;
        vehicleHolder.name = "Car_" + id;

        Car car = vehicleHolder.AddComponent<Car>();
        _createdCars[id] = car;
        _createdCarIDs = new List<int>(_createdCars.Keys);
        car.Init(id, setting, vehicleHolder.transform);
        car.HitSomethingEvent += OnHitSomething;
        return id;
    }

    public void DestroyCar(int id)
    {
        // Unknown IDs are ignored; an entry whose car is null is still removed from both
        // collections.
        if (_createdCars.ContainsKey(id))
        {
            if (_createdCars[id] != null)
            {
                _createdCars[id].UnInit();
                _createdCars[id].HitSomethingEvent -= OnHitSomething;
                if (_createdCars[id].gameObject != null)
                {
                    GameObject.DestroyImmediate(_createdCars[id].gameObject);
                }
            }
            _createdCars.Remove(id);
            _createdCarIDs = new List<int>(_createdCars.Keys);
        }
    }

    public Car GetCar(int uid)
    {
        if (_createdCars.ContainsKey(uid))
        {
            return _createdCars[uid];
        }
        return null;
    }

    public void ClearAllCars()
    {
        for (int i = _createdCarIDs.Count - 1; i >= 0; i--)
        {
            var id = _createdCarIDs[i];
            if (_createdCars[id] != null)
            {
                _createdCars[id].UnInit();
                _createdCars[id].HitSomethingEvent -= OnHitSomething;
                if (_createdCars[id].gameObject != null)
                {
                    GameObject.DestroyImmediate(_createdCars[id].gameObject);
                }
            }
            _createdCars.Remove(id);
        }
        _createdCarIDs.Clear();
        _createdCars.Clear();
        // Both collections are emptied before the counter restarts, so a reused ID cannot collide
        // with an old entry.
        _vehicleID = 1000;
    }

    private void OnHitSomething(Transform self, List<RaycastHit> hitList)
    {
        var selfHashCode = self.GetHashCode();
        for (int i = 0; i < hitList.Count; i++)
        {
            var hitHashCode = hitList[i].transform.GetHashCode();
            // Example: if the same self hits transform A twice in a row, only the first hit is
            // added; a hit on B then updates the pair and is added.
            if (_selfHashCode != selfHashCode || _hitHashCode != hitHashCode)
            {
                _selfHashCode = selfHashCode;
                _hitHashCode = hitHashCode;
                ImpactManager.Instance.Add(self, hitList[i]);
            }
        }
    }
}
