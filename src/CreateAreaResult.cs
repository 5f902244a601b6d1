/*
 * Holds a response code, an identifier and caller state as the IAsyncResult of an area creation.
 */
using Base;
/// <summary>
/// 创建区域
/// </summary>
public class CreateAreaResult : IAsyncResult
{
    public CreateAreaResult()
    {
    }

    public int ResponseCode
    {
        get;
        set;
    }

    public object AsyncState
    {
        get;
        set;
    }

    public string Id
    {
        get;
        set;
    }
}
