/*
 * Two-state value that says whether the network can be reached.
 */
namespace DORNEVAN.OSX
{
    public enum NetworkStatus
    {
        NotReachable,
        Reachable
    }
}
