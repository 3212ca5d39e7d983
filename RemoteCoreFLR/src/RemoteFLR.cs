namespace Talrelor.ACQUITY
{
    /// <summary>
    /// The remote FLR detector on a server library: connects to the instrument with the given id.
    /// </summary>
    public class RemoteFLR : RemoteCoreFLR
    {
        public RemoteFLR(Remote.IServerLib serverLib, string instrumentId)
        {
            this.serverLib = serverLib;
            Initialize(null, instrumentId);
        }
    }
}
