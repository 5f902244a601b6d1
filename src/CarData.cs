/*
 * Wraps the current CarArchive as observable data; RefleshCar swaps it and calls Notify.
 */
using Base;

using UnityEngine;

public class CarData : Data
{
    public static int ID = 665974591;

    public CarArchive Archive;

    public CarData() : base(ID)
    {
    }

    public void RefleshCar(CarArchive archive)
    {
        Archive = archive;
        Notify();
    }
}
