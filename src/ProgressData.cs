/*
 * Carries one progress value and is built through the base Data constructor with ID.
 */
using Base;
/// <summary>
/// 进度条数据
/// </summary>
public partial class ProgressData : Data
{
   
    public float ProgressValue;

    public ProgressData() : base(ID) { }

    public static int ID = 652643469;
}
