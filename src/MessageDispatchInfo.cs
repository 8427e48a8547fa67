/// <summary>
/// Dispatch counters; init zeroes dispatchCount and dispatchSize but leaves both total fields
/// untouched.
/// </summary>
public struct MessageDispatchInfo
{
    public int dispatchCount;
    public int dispatchSize;
    public int totalDispatchCount;
    public int totalDispatchSize;
    
    public void init()
    {
        dispatchCount = 0;
        dispatchSize = 0;
    }
}
