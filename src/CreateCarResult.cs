/*
 * Async result that carries a created car's UID with its response code.
 */
using System;

public class CreateCarResult : Base.IAsyncResult
{
    #region IAsyncResult

    public int ResponseCode { get; set; }
    public object AsyncState { get; set; }

    #endregion

    public int UID { get; set; }
}
